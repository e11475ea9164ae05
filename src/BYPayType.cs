using UnityEngine;
using FENVEVEX;

/// <summary>
/// Payment type panel; Close only dismisses it.
/// </summary>
public class BYPayType : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    public void Close()
    {
        Destroy(this.gameObject);
    }
	// Update is called once per frame
	void Update () {
	
	}
}
