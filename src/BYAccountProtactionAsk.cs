/*
 * Account-protection question panel: PhoneAsk, EmailAsk, BackAsk and Backmenu each pass a
 * UIButtonType to UIManager.MessageHashDistribute and then destroy this panel's GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FENVEVEX;

public class BYAccountProtactionAsk : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    public void PhoneAsk()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_PhoneAsk);
        Destroy(this.gameObject);
    }

    public void EmailAsk()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_EmailAsk);
        Destroy(this.gameObject);
    }

    public void SendEMS()
    {
        
    }

    public void SureProtaction()
    {
        
    }

    public void SendEmail()
    {
        
    }

    /// <summary>
    /// Goes back to the bt_AccountProtection step, whereas Backmenu goes back to bt_userInfo.
    /// </summary>
    public void BackAsk()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_AccountProtection);
        Destroy(this.gameObject);
    }

    public void Backmenu()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_userInfo);
        Destroy(this.gameObject);
    }
}
