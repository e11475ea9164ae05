/*
 * Room-list panel. Most buttons pass a UIButtonType to UIManager.MessageHashDistribute and destroy
 * this panel; InterGame raises bt_needPay and keeps the panel; ismove centres the scroller on an
 * item.
 */
using UnityEngine;
using FENVEVEX;

public class BYRoom : MonoBehaviour
{
    public Transform[] tags;

    public ScrollbarItemCenter siCenter;
    // Use this for initialization
    void Start()
    {

    }
    /// <summary>
    /// 用户信息界面
    /// </summary>
    public void UserInfo()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_userInfo);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 邮件界面
    /// </summary>
    public void UserEmail()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_Emails);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// 任务界面
    /// </summary>
    public void UserTask()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_Task);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 商城界面
    /// </summary>
    public void UserStore()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_store);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 活动界面
    /// </summary>
    public void UserActivity()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_activity);
        Destroy(this.gameObject);
    }
	/// <summary>
	/// 进入游戏
	/// </summary>
    public void InterGame()
    {
        // Unlike the other navigation buttons, this one leaves the panel in place.
        UIManager.MessageHashDistribute(UIButtonType.bt_needPay);
    }

    public void back()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_menu);
        Destroy(this.gameObject);
    }

    public void ismove(GameObject obj)
    {
        // The clicked object's name must be an integer index, for example "3" centres item 3. Any
        // other name makes int.Parse throw, and SetPoint ignores out-of-range indices.
        siCenter.SetPoint(int.Parse(obj.name));
    }

    public void Right()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
	
}
