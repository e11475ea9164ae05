/// <summary>
/// AssetsBundleControl.SetLuaPath sets mLluaPath (in its Awake, before anything reads it).
/// </summary>
public class AppConst
{
    /// <summary>
    /// The writable folder that holds the current Lua scripts, ending in "/".
    /// </summary>
    public static string mLluaPath = string.Empty;
}
