// Stand-in for ULua's LuaTable: a Lua table held from C# (what calls into Lua return for tables).
namespace LuaInterface
{
    public class LuaTable
    {
        internal readonly NLua.LuaTable table;

        internal LuaTable(NLua.LuaTable table)
        {
            this.table = table;
        }
    }
}
