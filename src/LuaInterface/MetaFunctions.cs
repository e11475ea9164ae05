/*
 * Internal helper types: a delegate that reads a value at a stack position of a Lua state, and
 * structs that pair it with argument index and params-array details or a class with its return
 * types.
 */
using System;

namespace LuaInterface
{
    internal delegate object ExtractValue(IntPtr luaState, int stackPos);

    internal struct MethodArgs
    {
        public int index;
        public ExtractValue extractValue;
        public bool isParamsArray;
        public Type paramsArrayType;
    }

    internal struct LuaClassType
    {
        public Type klass;
        public Type[][] returnTypes;
    }
}
