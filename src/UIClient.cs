/*
 * Reacts to button events sent out by FENVEVEX.UIManager, and is subscribed only while the
 * component is enabled. For connect and login, a null argument array or a first argument of 0
 * starts the request. The values 1 and -1 come back later and switch which panel is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Login系统,界面处理
/// </summary>
public class UIClient : MonoBehaviour
{

    /// <summary>
    /// 用户名
    /// </summary>
    public InputField userName;

    /// <summary>
    /// 用户密码
    /// </summary>
    public InputField userPassword;

    /// <summary>
    /// 连接ip
    /// </summary>
    public InputField ipText;

    /// <summary>
    /// 连接端口
    /// </summary>
    public InputField portText;

    private void OnEnable()
    {
        // Delegates compare by target and method, so removing a new instance in OnDisable detaches
        // this same handler.
        FENVEVEX.UIManager.HashListener += new FENVEVEX.UIManager.ButtonHandler(GetButtonAction);
    }

    private void OnDisable()
    {
        FENVEVEX.UIManager.HashListener -= new FENVEVEX.UIManager.ButtonHandler(GetButtonAction);
    }

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 具体执行方法
    /// </summary>
    /// <param name="btype">Button的类型</param>
    /// <param name="Getargs">参数</param>
    public void GetButtonAction(FENVEVEX.UIButtonType btype, params object[] Getargs)
    {
        switch (btype)
        {
            case FENVEVEX.UIButtonType.bt_Connect:
                // The address comes from the fields; int.Parse throws if the port text is not a
                // whole number.
                if (Getargs == null || Convert.ToInt32(Getargs[0]) == 0)
                {
                    ClientConnect.Instance.IP = ipText.text;
                    ClientConnect.Instance.Port = int.Parse(portText.text);
                    ClientConnect.Instance.ConnectServer();

                    // Hides the panel that holds the IP field and shows the waiting indicator
                    // until a 1 or -1 result arrives.
                    ipText.transform.parent.gameObject.SetActive(false);
                    Waiting.WaitStatus(true);
                }
                else if (Convert.ToInt32(Getargs[0]) == 1)
                {
                    userName.transform.parent.gameObject.SetActive(true);

                    Waiting.WaitStatus(false);
                }
                else if (Convert.ToInt32(Getargs[0]) == -1)
                {
                    ipText.transform.parent.gameObject.SetActive(true);

                    Waiting.WaitStatus(false);
                }
                break;

            case FENVEVEX.UIButtonType.bt_Login:
                if (Getargs == null || Convert.ToInt32(Getargs[0]) == 0)
                {
                    // Nothing is sent if either field is empty.
                    if (userName.text == string.Empty || userPassword.text == string.Empty)
                        break;

                    object[] info = new object[]{ userName.text, userPassword.text };
                    // Passes the name and then the password to the Lua function Login.
                    UnityToLua.CallLua(string.Empty, "Login", info);
                    Waiting.WaitStatus(true);
                }
                else if (Convert.ToInt32(Getargs[0]) == 1)
                {

                    userName.transform.parent.gameObject.SetActive(true);
                }
                else if (Convert.ToInt32(Getargs[0]) == -1)
                {

                    ipText.transform.parent.gameObject.SetActive(true);
                }
                break;

            case FENVEVEX.UIButtonType.bt_DisConnect:
                // Does nothing when no connection object exists.
                if (ClientConnect.Instance == null)
                    break;

                ClientConnect.Instance.DisConnect();
                break;
         }
     }
}
