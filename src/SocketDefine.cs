/*
 * Command numbers used in packet headers; SocketReceive only logs CMD_GS_HALL_GAMEDATA and routes
 * CMD_GAME_DATA packets to Lua's OnGameMessage.
 */
using UnityEngine;

public class SocketDefine {

    #region 平台定义
    public const int CONNECT_SEND = 1;
    public const int LOGIN_SEND = 2;
    public const int REGISTER_SEND = 3;
    #endregion

    public const int GS_MSG_BASE = 1024;

    /// <summary>
    /// 大厅GS下发的渔场数据（服务器列表）
    /// </summary>
    public const int CMD_GS_HALL_GAMEDATA = 1026;

    /// <summary>
    /// 大厅GS下发的游戏数据
    /// </summary>
    public const int CMD_GAME_DATA = 1039;
}
