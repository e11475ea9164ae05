using System;

public class Util
{
    /// <summary>
    /// Where a Lua file lies: the scripts are unpacked under AppConst.mLluaPath + "lua/" with lower-case names.
    /// </summary>
    public static string LuaPath(string name)
    {
        return AppConst.mLluaPath + "lua/" + name.ToLower();
    }

    public static void ClearMemory()
    {
        GC.Collect();
    }
}
