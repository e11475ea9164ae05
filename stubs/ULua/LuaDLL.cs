// Stand-in for ULua's LuaDLL (the native Lua API): the one call the scripts make.
using System;

namespace LuaInterface
{
    public class LuaDLL
    {
        // As luaL_error: raises message as a Lua error at the calling Lua code's position; does not return.
        // Raised as a C# exception that the function's RegisterLib wrapper turns into the Lua error, so that no
        // longjmp crosses C# frames.
        public static void luaL_error(IntPtr luaState, string message)
        {
            throw new LuaErrorException(message);
        }
    }

    // A Lua error raised from C#: the message goes to Lua as it is.
    internal class LuaErrorException : Exception
    {
        public LuaErrorException(string message) : base(message)
        {
        }
    }
}
