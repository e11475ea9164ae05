/*
 * Exposes the static string fields LuaSendData and LuaGetData of BuYuLuaProtol to Lua as a library
 * with getters and setters. New only raises a Lua error, and GetClassType pushes the C# type.
 */
using System;
using LuaInterface; 
 
public class LuaProtolWrap
{
	static Type classType = typeof(BuYuLuaProtol);
		
	public static void Register(IntPtr L)
    {				
		LuaMethod[] regs= new LuaMethod[]    
		{			    
			new LuaMethod("New", _CreateBuYuLuaProtol),
			new LuaMethod("GetClassType", GetClassType),     
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("LuaSendData", get_LuaSendData, set_LuaSendData),
		};

		LuaField[] fields1 = new LuaField[]
		{
			new LuaField("LuaGetData", get_LuaGetData, set_LuaGetData),
		};
		// The library is registered twice under the same name, once with each field list.
		LuaScriptMgr.RegisterLib(L, "BuYuLuaProtol", typeof(BuYuLuaProtol), regs,  fields, null);

		LuaScriptMgr.RegisterLib(L, "BuYuLuaProtol", typeof(BuYuLuaProtol), regs,  fields1, null);
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateBuYuLuaProtol(IntPtr L)
	{
		LuaDLL.luaL_error(L, "BuYuLuaProtol class does not have a constructor function");
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_LuaSendData(IntPtr L)
	{
		LuaScriptMgr.Push(L, BuYuLuaProtol.LuaSendData);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_LuaSendData(IntPtr L)
	{
		// The new value is read from stack slot 3, after the table and key of a Lua field
		// assignment; returning 0 pushes no results.
		BuYuLuaProtol.LuaSendData = LuaScriptMgr.GetStringBuffer(L, 3);
		return 0;
	}


	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_LuaGetData(IntPtr L)
	{
		LuaScriptMgr.Push(L, BuYuLuaProtol.LuaGetData);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_LuaGetData(IntPtr L)
	{
		BuYuLuaProtol.LuaGetData = LuaScriptMgr.GetStringBuffer(L, 3);
		return 0;
	}
} 
