namespace FENVEVEX
{
    /// <summary>
    /// UI按钮类型
    /// </summary>
    public enum UIButtonType
    {
        /// <summary>
        /// 游戏升级
        /// </summary>
        bt_UpdateAsset,

        /// <summary>
        /// 连接服务器
        /// </summary>
        bt_Connect,

        /// <summary>
        /// 注册
        /// </summary>
        bt_Register,     

        /// <summary>
        /// 登陆
        /// </summary>
        bt_Login,        

        /// <summary>
        /// 断开连接
        /// </summary>
        bt_DisConnect,

        /// <summary>
        /// 菜单
        /// </summary>
        bt_menu,
        
        /// <summary>
        /// 包厢
        /// </summary>
        bt_room,
        
	    /// <summary>
        /// 开始游戏
        /// </summary>
        bt_fastStart,

        /// <summary>
        /// 个人资料
        /// </summary>
        bt_userInfo,

        /// <summary>
        /// 游戏设置
        /// </summary>
        bt_option,

        /// <summary>
        /// 帮助信息
        /// </summary>
        bt_help,

        /// <summary>
        /// 更多游戏
        /// </summary>
        bt_moreGame,
        
        /// <summary>
        /// 修改密码
        /// </summary>
        bt_ChangePassword,

        /// <summary>
        /// 切换账号
        /// </summary>
        bt_ChangeAccount,

        /// <summary>
        /// 账号保护
        /// </summary>
        bt_AccountProtection,

        /// <summary>
        /// 电话咨询
        /// </summary>
        bt_PhoneAsk,

        /// <summary>
        /// exmail咨询
        /// </summary>
        bt_EmailAsk,

        /// <summary>
        /// 邮件信息
        /// </summary>
        bt_Emails,
       
	    /// <summary>
        /// 任务信息
        /// </summary>
        bt_Task,

        /// <summary>
        /// 商店
        /// </summary>
        bt_store,     

        /// <summary>
        /// 优惠活动
        /// </summary>
        bt_activity,

        /// <summary>
        /// 付费类型UI
        /// </summary>
        bt_payType,

        /// <summary>
        /// 付费UI
        /// </summary>
        bt_needPay,

        /// <summary>
        /// 滚动UI
        /// </summary>
        bt_gundong,

        /// <summary>
        /// 列表UI
        /// </summary>
        bt_list,

        /// <summary>
        /// 弹出窗UI
        /// </summary>
        bt_pop,

        /// <summary>
        /// 速度倍数
        /// </summary>
        bt_timescale,       

        /// <summary>
        /// 下载页面
        /// </summary>
        bt_download,

        /// <summary>
        /// 兵种图片
        /// </summary>
        bt_soldierItem,

        /// <summary>
        /// 地鼠地图
        /// </summary>
        bt_map,     

        /// <summary>
        /// These values are implicit from 0 in declaration order, continuing after bt_map.
        /// </summary>
        bt_mapleft,
        bt_mapright,
        bt_mapback,

        /// <summary>
        /// Every member's value is its position, starting at bt_UpdateAsset = 0. Inserting,
        /// removing or reordering any member renumbers everything after it, so any stored or
        /// transmitted number then points at a different button. Add new kinds after bt_message to
        /// keep the existing numbers unchanged.
        /// </summary>
        bt_pause,
        bt_Continue,
        bt_BackMain,
        bt_Win,
        bt_failed,
        bt_battle,
        bt_ownSoldier,
        bt_message,
    }
}
