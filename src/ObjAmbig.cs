/*
 * A bit-flag set in which All (0x03) equals U3dObj | NetObj (0x01 | 0x02).
 */
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using LuaInterface;

public enum ObjAmbig : int
{
    None = 0x00,
    U3dObj = 0x01,
    NetObj = 0x02,
    All = 0x03,
}
