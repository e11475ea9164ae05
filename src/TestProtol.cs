/*
 * Exposes a single static Lua string buffer, which stays null until assigned.
 */
using UnityEngine;

public static class TestProtol
{
	 public static  LuaStringBuffer data;
	
}
