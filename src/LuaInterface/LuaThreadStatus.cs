/*
 * Status codes run from LUA_YIELD = 1 to LUA_ERRERR = 5; a delegate that maps a name to bytes sits
 * beside them.
 */
namespace LuaInterface
{
    public enum LuaThreadStatus
    {
        LUA_YIELD = 1,
        LUA_ERRRUN,
        LUA_ERRSYNTAX,
        LUA_ERRMEM,
        LUA_ERRERR
    }

    public delegate byte[] ReadLuaFile(string name);
}
