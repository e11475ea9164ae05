/*
 * Two pop-up helpers built from prefabs loaded through UnityToLua.CreatResouce. ShowMessageBox
 * creates an ask panel in its constructor and wires the OK button and the optional cancel button.
 * Cancel, or a call to OnClickCancel, destroys the panel and unloads assets. MessageBlackPanel is
 * a lazily created component singleton that shows a waiting panel with a message. It hides the
 * panel either after a number of seconds, through a coroutine, or when HideMessageBlackPanel is
 * called, and it reuses the same panel until that panel is destroyed.
 */
using Kernel;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using LuaInterface;

///<summary>
///消息框 （确定或者确定、取消）
///</summary>
public class ShowMessageBox
{
    GameObject m_uiPanel;             ///<summary>UI框</summary>
    GameObject m_btnOBJCancel;		///<summary>消息框 取消按键</summary>
    Button m_btnCancel;           ///<summary>消息框 取消按键</summary>
    GameObject m_btnOBJOK;			///<summary>消息框 确认按键</summary>
    Button m_btnOK;               ///<summary>消息框 确认按键</summary>
    Text m_messageText;                        ///<summary>消息框 提示文字</summary>

    /// <summary>
    /// 构造函数
    /// </summary>
    public ShowMessageBox( string msgText, bool isOneButton = false )
    {

        // If loading fails, the constructor returns early and every field stays null. Of the
        // methods below, only SetMsgText checks for that case.
        m_uiPanel = (GameObject)UnityToLua.CreatResouce("basic_uis/AskPanel", "UIS/Canvas/Panel/panel_center", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), new Vector3(0f, 0f, 0f), true);
        if (null == m_uiPanel)
        {
            Debug.LogError("ShowMessageBox NULL OBJ m_uiPanel .CreatResouce basic_uis/AskPanel");
            return;
        }

        // The prefab must have children named ok, no and Message; otherwise FindChild returns null
        // and the following access throws.
        m_btnOBJOK = m_uiPanel.transform.FindChild("ok").gameObject;
        m_btnOK = m_btnOBJOK.GetComponent<Button>();

        m_btnOBJCancel = m_uiPanel.transform.FindChild("no").gameObject;
        m_btnCancel = m_btnOBJCancel.GetComponent<Button>();

        m_messageText = m_uiPanel.transform.FindChild("Message").transform.GetComponent<Text>();
        m_messageText.text = msgText;

        // One-button mode hides cancel and moves OK to x 0, y -88. Two-button mode wires cancel to
        // close the box.
        if (isOneButton)
        {
            m_btnOBJCancel.SetActive(false);
            m_btnOBJOK.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -88f, 0);
        }
        else
        {
            m_btnCancel.onClick.AddListener(delegate() { this.OnClickCancel(m_btnOBJCancel); });
        }

        // Messages of 128 characters or more widen the text area by 1.35 and the Image background
        // by 1.3. For example, a text box 400 wide becomes 540 wide.
        if( msgText.Length >= 128 )
        {
            var sz = m_messageText.GetComponent<RectTransform>().sizeDelta;
            sz.x *= 1.35f;
            m_messageText.GetComponent<RectTransform>().sizeDelta = sz;
            sz = m_uiPanel.transform.FindChild("Image").GetComponent<RectTransform>().sizeDelta;
            sz.x *= 1.3f;
            m_uiPanel.transform.FindChild("Image").GetComponent<RectTransform>().sizeDelta = sz;
        }
    }

    /// <summary>
    /// 消息框确认
    /// </summary>
    public void SetCallBackOK(UnityEngine.Events.UnityAction call)
    {
        // Adds a listener to the OK button. This class puts no close handler on OK; calling
        // OnClickCancel from the callback closes the box.
        m_btnOK.onClick.AddListener(call);
    }

    /// <summary>
    /// 设置文字
    /// </summary>
    /// <param name="msgText">消息框文字</param>
    public void SetMsgText(string msgText)
    {
        if (null == m_uiPanel)
        {
            return;
        }

        m_messageText.text = msgText;
    }

    /// <summary>
    /// 返回取消回调
    /// </summary>
    public void SetCallBackCancel(UnityEngine.Events.UnityAction call)
    {
        // Runs after the built-in close listener added in the constructor. In one-button mode the
        // cancel button is hidden, so clicking cannot reach this callback.
        m_btnCancel.onClick.AddListener(call);
    }

    /// <summary>
    /// 销毁消息框
    /// </summary>
    /// <param name="button">按钮</param>
    public void OnClickCancel( GameObject button=null ) 
    {
        // Hides the panel, destroys it, then unloads assets. The panel cannot be shown again
        // afterwards.
        m_uiPanel.SetActive(false);
        UnityToLua.DestroyGameObject(m_uiPanel);
        UnityToLua.UnloadAssets();
    }

}

/// <summary>
/// 阻挡层
/// </summary>
public class MessageBlackPanel : MonoBehaviour
{
    /// <summary>
    /// Set by GetInstance, which adds the component to GameCentreUpdate.Instance's object on first
    /// use. That object must exist before the first call.
    /// </summary>
    public static MessageBlackPanel Instance;

    GameObject m_uiPanel;             ///<summary>UI框</summary>
    Text m_messageText;                        ///<summary>消息框 提示文字</summary>

    /// <summary>
    /// 等待时间 0表示无限等待，直到手动调用HideMessageBlackPanel()方法
    /// </summary>
    int m_nWaitingSec;
    /// <summary>
    /// Together with the null check, this recreates the panel after it has been destroyed, because
    /// a destroyed Unity object compares equal to null.
    /// </summary>
    bool m_bInited = false;

    Coroutine mCoroutine;

    public static MessageBlackPanel GetInstance()
    {
        if(Instance == null)
        {
            Instance = GameCentreUpdate.Instance.gameObject.AddComponent<MessageBlackPanel>();
        }
        return Instance;
    }

    /// <summary>
    /// 等待一定时间后关闭阻挡层
    /// </summary>
    /// <param name="msgText">等待时，显示的文字描述</param>
    /// <param name="nWaitingSec">等待时间 0表示无限等待，直到手动调用HideMessageBlackPanel()方法</param>
    public void ShowMessageBlackPanel( string msgText, int nWaitingSec )
    {
        if( !m_bInited || null == m_uiPanel )
        {
            m_uiPanel = (GameObject)UnityToLua.CreatResouce("basic_uis/Waiting", "UIS/Canvas/Panel/panel_centerfront", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), new Vector3(0f, 0f, 0f), true);
            if (null == m_uiPanel)
            {
                Debug.LogError("MessageBlackPanel NULL OBJ m_uiPanel .CreatResouce basic_uis/Waiting");
                return;
            }
            m_messageText = m_uiPanel.transform.FindChild("message").transform.GetComponent<Text>();
            m_bInited = true;
        }

        m_uiPanel.SetActive(true);
        m_messageText.text = msgText;
        // Stops the timer from an earlier call, so it cannot hide this newer message early. A wait
        // of 0 or less leaves the panel up until HideMessageBlackPanel is called.
        if (mCoroutine != null)
        {
            StopCoroutine(mCoroutine);
        }

        m_nWaitingSec = nWaitingSec;
        if (m_nWaitingSec > 0)
        {
            mCoroutine = StartCoroutine(WaitToDestroy());
        }
    }

    /// <summary>
    /// 调用该方法关闭等待层
    /// </summary>
    public void HideMessageBlackPanel()
    {
        if (!m_bInited || null == m_uiPanel)
        {
            return;
        }

        m_uiPanel.SetActive(false);
        // Stops the pending timer so it cannot act after a later show.
        if (mCoroutine != null)
        {
            StopCoroutine(mCoroutine);
        }
    }

    /// <summary>
    /// 开启一个等待，时间到了自动隐藏阻挡层
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitToDestroy()
    {
        // WaitForSeconds follows Time.timeScale. The panel is then only hidden, not destroyed, and
        // is kept for reuse.
        yield return new WaitForSeconds(m_nWaitingSec);
        if (null != m_uiPanel)
        {
            m_uiPanel.SetActive(false);
        }
    }

    /// <summary>
    /// 设置文字
    /// </summary>
    /// <param name="msgText">等待时显示的消息文字</param>
    public void SetMsgText(string msgText)
    {
        // Ignored until the first ShowMessageBlackPanel call has created the panel.
        if (!m_bInited)
        {
            return;
        }

        m_messageText.text = msgText;
    }


}
