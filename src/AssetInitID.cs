using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using LuaInterface;

/// <summary>
/// AssetInitID_None is 0 and the other values are explicit, not in declaration order.
/// </summary>
public enum AssetInitID : int
{
    AssetInitID_None,
    AssetInitID_Hall = 1,

    /// <summary>
    /// 鱼1 40个
    /// </summary>
    AssetInitID_Game = 119,

    /// <summary>
    /// 鱼2 20个
    /// </summary>
    AssetInitID_Game2 = 117,

    /// <summary>
    /// 鱼3 20个
    /// </summary>
    AssetInitID_End = 118,
};
