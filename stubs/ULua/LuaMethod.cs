// Stand-in for ULua's LuaMethod: a name and the C# function that RegisterLib puts under it.
namespace LuaInterface
{
    public class LuaMethod
    {
        public string name;
        public LuaCSFunction func;

        public LuaMethod(string name, LuaCSFunction func)
        {
            this.name = name;
            this.func = func;
        }
    }
}
