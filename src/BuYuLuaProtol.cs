/*
 * Keeps two static Lua string buffers that all callers share; LuaSendData stays null until
 * assigned.
 */
using UnityEngine;

public static class BuYuLuaProtol
{
	 public static  LuaStringBuffer LuaSendData;
	 public static  LuaStringBuffer LuaGetData = new LuaStringBuffer(null);
	
}
