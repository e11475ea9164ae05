/*
 * The delegate takes a Lua state pointer and returns an int; Cdecl sets how it is marshalled to
 * native code.
 */
using System;
using System.Runtime.InteropServices;

namespace LuaInterface
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int LuaCSFunction(IntPtr luaState);
}
