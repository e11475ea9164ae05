using UnityEngine;
using FENVEVEX;

/// <summary>
/// Store panel; Buy opens payment types over the store.
/// </summary>
public class BYStore : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}


    public void Buy()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_payType);
    }

    public void Back()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_room);
        Destroy(this.gameObject);
    }
	// Update is called once per frame
	void Update () {
	
	}
}
