/*
 * User-info panel: ChangePassword and CancelChange only show and hide the askchangepassword
 * object. SureChange, AccountProtection, ChangeAccount and Back each pass a UIButtonType to
 * UIManager.MessageHashDistribute and destroy this panel.
 */
using UnityEngine;
using UnityEngine.UI;
using FENVEVEX;

public class BYUserInfo : MonoBehaviour
{
    public InputField username;
    public InputField userNickName;

    public GameObject askchangepassword;


    // Use this for initialization
    void Start () {
	
	}

    /// <summary>
    /// Shows the confirmation first; of the two confirmation buttons, only SureChange leaves the
    /// panel.
    /// </summary>
    public void ChangePassword()
    {
        askchangepassword.SetActive(true);
    }
    public void CancelChange()
    {
        askchangepassword.SetActive(false);
    }
    public void SureChange()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_ChangePassword);
        Destroy(this.gameObject);
    }

    public void AccountProtection()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_AccountProtection);
        Destroy(this.gameObject);
    }
    public void ChangeAccount()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_ChangeAccount);
        Destroy(this.gameObject);
    }
    public void Back()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_menu);
        Destroy(this.gameObject);
    }
    void Update() { }
}
