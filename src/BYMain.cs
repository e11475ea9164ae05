using UnityEngine;
using UnityEngine.UI;
using FENVEVEX;

/// <summary>
/// Main menu; each button raises its screen's event and destroys this menu.
/// </summary>
public class BYMain : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        

    }
    /// <summary>
    /// 切换账号
    /// </summary>
    public void ChangeAccount()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_ChangeAccount);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 用户信息
    /// </summary>
    public void UserInfo()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_userInfo);
        Destroy(this.gameObject);
    }
	/// <summary>
	/// 设置
	/// </summary>
    public void Option()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_option);
        Destroy(this.gameObject);
    }
	/// <summary>
	/// 帮助
	/// </summary>
    public void Help()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_help);
        Destroy(this.gameObject);
    }
	/// <summary>
	/// 更多游戏
	/// </summary>
    public void MoreGame()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_moreGame);
        Destroy(this.gameObject);
    }
	/// <summary>
	/// 游戏列表
	/// </summary>
    public void Room()
    {

        UIManager.MessageHashDistribute(UIButtonType.bt_room);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 直接进入游戏
    /// </summary>
    public void FastStart()
    {
        

    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
