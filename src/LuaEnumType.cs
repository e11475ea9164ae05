/*
 * Four named values numbered 1 to 4; the default value 0 has no name.
 */
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;

public enum LuaEnumType : int
{
    AAA = 1,
    BBB = 2,
    CCC = 3,
    DDD = 4,
};
