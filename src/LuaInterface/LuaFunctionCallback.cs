/*
 * The delegate takes a Lua state pointer and returns an int, and declares no calling convention.
 */
using UnityEngine;
using System;
namespace LuaInterface
{
    public delegate int LuaFunctionCallback(IntPtr luaState);
}
