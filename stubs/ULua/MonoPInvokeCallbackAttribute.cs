// Stand-in for the AOT marker attribute on C# functions that native Lua calls back.
using System;

namespace LuaInterface
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public Type type;

        public MonoPInvokeCallbackAttribute(Type type)
        {
            this.type = type;
        }
    }
}
