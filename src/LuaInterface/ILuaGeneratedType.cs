/*
 * Sets a contract for objects that can return their associated LuaTable.
 */
namespace LuaInterface
{
    public interface ILuaGeneratedType
    {
        LuaTable __luaInterface_getLuaTable();
    }
}
