/*
 * Login panel that drives connecting and logging in through UIManager messages. GetButtonAction is
 * attached to UIManager.HashListener while the panel is enabled, and Start raises bt_Connect to
 * begin connecting. For bt_Connect and bt_Login the first argument selects the step: null or 0
 * starts the request and shows the Waiting indicator, 1 means success and -1 failure.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FENVEVEX;



public class BYLogin : MonoBehaviour {

    public InputField userName;

    public InputField userPassword;

    /// <summary>
    /// 游戏服务器地址和端口
    /// </summary>
    public string IP = "192.168.4.10";
    /// <summary>
    /// IP and Port are public serialized fields, so Inspector values replace these defaults; both
    /// are copied into ClientConnect.Instance at every bt_Connect start.
    /// </summary>
    public int Port = 19999;

    void OnEnable()
    {
        // OnEnable runs before Start, so the listener is already attached when Start raises
        // bt_Connect.
        UIManager.HashListener += GetButtonAction;
    }
    void OnDisable()
    {
        UIManager.HashListener -= GetButtonAction;
    }
    
	// Use this for initialization
	void Start () {
        UIManager.MessageHashDistribute(UIButtonType.bt_Connect, null);
    }

    public void FastGame()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_menu);
        Destroy(this.gameObject);
    }

    public void Login()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_Login, null);
    }

    public void Back()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_menu);
        Destroy(this.gameObject);
    }

	// Update is called once per frame
	void Update () {
	
	}

    public void GetButtonAction(UIButtonType btype, params object[] Getargs)
    {
        switch (btype)
        {
            case UIButtonType.bt_Connect:
                // Connects to IP and Port, showing the wait indicator until a 1 or -1
                // reply arrives.
                if (Getargs == null || Convert.ToInt32(Getargs[0]) == 0)
                {
                    ClientConnect.Instance.IP = IP;
					ClientConnect.Instance.Port = Port;
                    ClientConnect.Instance.ConnectServer();
                    Waiting.WaitStatus(true);
                }
                else if (Convert.ToInt32(Getargs[0]) == 1)
                {
                    Waiting.WaitStatus(false);
                }
                else if (Convert.ToInt32(Getargs[0]) == -1)
                {
                    Waiting.WaitStatus(false);
                }
               
                break;
            case UIButtonType.bt_Login:
                // A non-null argument array must hold at least one element; Convert.ToInt32 turns
                // a null first element into 0, which is the start case.
                if (Getargs == null || Convert.ToInt32(Getargs[0]) == 0)
                {
                    // An empty name or password returns without showing the indicator or calling
                    // Lua.
                    if (userName.text == string.Empty || userPassword.text == string.Empty)
                        return;
                    UnityToLua.CallLua(string.Empty, "Login", new object[]{ userName.text, userPassword.text });
                    Waiting.WaitStatus(true);
                }
                else if (Convert.ToInt32(Getargs[0]) == 1)
                {
                    // On success the panel moves on to the menu the same way as the FastGame
                    // button, which destroys this panel.
                    FastGame();
                }
                else if (Convert.ToInt32(Getargs[0]) == -1)
                {
                    Waiting.WaitStatus(false);
                }
                break;
            case UIButtonType.bt_DisConnect:
                if (ClientConnect.Instance == null)
                    return;
                ClientConnect.Instance.DisConnect();
                break;
        }
    }
}
