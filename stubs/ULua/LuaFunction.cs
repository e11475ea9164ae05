// Stand-in for ULua's LuaFunction: a Lua function held from C#, called under the Lua lock.
namespace LuaInterface
{
    public class LuaFunction
    {
        private readonly LuaState owner;
        internal readonly NLua.LuaFunction function;

        internal LuaFunction(LuaState owner, NLua.LuaFunction function)
        {
            this.owner = owner;
            this.function = function;
        }

        // Arguments go in as LuaScriptMgr.Push puts them; the results come back in order.
        public object[] Call(params object[] args)
        {
            return owner.Call(function, args);
        }
    }
}
