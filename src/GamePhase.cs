/*
 * Lists the application phases, running from the logo through hall setup, the update downloads and
 * bundle loading, then in the hall or in a game.
 */
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;

public enum GamePhase
{
    /// <summary>
    /// As value 0, this is what an unset GamePhase holds.
    /// </summary>
    GamePhase_None,
    GamePhase_ShowLOGO,
    GamePhase_HallInit,         //  大厅初始化
    GamePhase_ConnectUpdateServer,  // 连接更新服务器
    GamePhase_HallAPKUpdate,    //  下载大厅apk
    GamePhase_HallUpdate,       // 下载大厅资源文件
    GamePhase_LoadHallBundle,   // 加载大厅资源文件bundle

    GamePhase_InHall,           // 在大厅中
    GamePhase_InGame,           // 在房间中
};
