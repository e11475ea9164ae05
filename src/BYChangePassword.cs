/*
 * Password-change panel whose Save and Back buttons both pass bt_menu to
 * UIManager.MessageHashDistribute and then destroy the panel's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using FENVEVEX;

public class BYChangePassword : MonoBehaviour
{

    public InputField oldpassword;
    public InputField newpassword;
    public InputField confirmpassword;

    // Use this for initialization
    void Start () {
	
	}
	
	public void Save()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_menu);
        Destroy(this.gameObject);
    }
    public void Back()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_menu);
        Destroy(this.gameObject);
    }
}
