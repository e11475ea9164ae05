using UnityEngine;
using FENVEVEX;

/// <summary>
/// Shown before entering a game; Buy opens payment types, Close only dismisses.
/// </summary>
public class BYNeedPay : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    public void Buy()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_payType);
        Destroy(this.gameObject);
    }
    public void Close()
    {
        Destroy(this.gameObject);

    }
	// Update is called once per frame
	void Update () {
	
	}
}
