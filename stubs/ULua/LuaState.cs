// Stand-in for ULua's LuaState: one Lua interpreter, kept by an NLua.Lua (luanet included).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace LuaInterface
{
    public class LuaState
    {
        // One lock for every call into Lua, whatever the state: socket callbacks call Lua from worker threads.
        internal static readonly object Sync = new object();

        // Main-thread handle -> state, so that the static IntPtr calls find the state they work on.
        private static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();

        private static readonly PropertyInfo translatorProperty =
            typeof(NLua.Lua).GetProperty("Translator", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        // Registry key of the value that C# functions return first to say "raise the message that follows".
        internal const string ErrorKey = "LuaInterface.error";

        // Lua's print goes to the log (standard output) rather than the C library's stdout.
        private const string PrintChunk = @"
local write, tostring, select, concat = ...
print = function(...)
    local count = select('#', ...)
    local parts = {...}
    for i = 1, count do
        parts[i] = tostring(parts[i])
    end
    write(concat(parts, '\t', 1, count))
end
";

        // Static, so never collected while native code holds them.
        private static readonly KeraLua.LuaFunction writeFunction = Write;
        private static readonly KeraLua.LuaFunction tracebackFunction = Traceback;

        internal readonly NLua.Lua nlua;
        internal readonly NLua.ObjectTranslator translator;
        private readonly IntPtr handle;
        private readonly List<Delegate> keptDelegates = new List<Delegate>();
        private bool closed;

        public LuaState()
        {
            nlua = new NLua.Lua();
            nlua.State.Encoding = Encoding.UTF8;
            nlua.UseTraceback = true;
            translator = (NLua.ObjectTranslator)translatorProperty.GetValue(nlua);
            handle = nlua.State.Handle;
            KeraLua.Lua state = nlua.State;
            state.NewTable();
            state.SetField((int)KeraLua.LuaRegistry.Index, ErrorKey);
            state.LoadString(PrintChunk, "=print");
            state.PushCFunction(writeFunction);
            state.GetGlobal("tostring");
            state.GetGlobal("select");
            state.GetGlobal("table");
            state.GetField(-1, "concat");
            state.Remove(-2);
            state.Call(4, 0);
            lock (Sync)
            {
                states[handle] = this;
            }
        }

        internal IntPtr L
        {
            get { return handle; }
        }

        public object[] DoString(string chunk)
        {
            lock (Sync)
            {
                CheckOpen();
                return Wrap(nlua.DoString(chunk));
            }
        }

        internal object[] DoFile(string fileName)
        {
            lock (Sync)
            {
                CheckOpen();
                return Wrap(nlua.DoFile(fileName));
            }
        }

        // The function at the global path, or null when there is none.
        public LuaFunction GetFunction(string name)
        {
            lock (Sync)
            {
                CheckOpen();
                NLua.LuaFunction function = nlua[name] as NLua.LuaFunction;
                return function == null ? null : new LuaFunction(this, function);
            }
        }

        public LuaFunction RegisterFunction(string path, object target, MethodBase function)
        {
            lock (Sync)
            {
                CheckOpen();
                return new LuaFunction(this, nlua.RegisterFunction(path, target, function));
            }
        }

        internal static LuaState Find(IntPtr L)
        {
            KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
            IntPtr main = state.MainThread.Handle;
            lock (Sync)
            {
                LuaState owner;
                if (!states.TryGetValue(main, out owner))
                {
                    throw new InvalidOperationException("No open LuaState owns this lua_State");
                }
                return owner;
            }
        }

        // Wraps a C# function for native code and keeps it alive as long as the state is open. An exception
        // (LuaDLL.luaL_error among them) comes back as the error value and its message, which the Lua side raises.
        internal KeraLua.LuaFunction Keep(LuaCSFunction function)
        {
            KeraLua.LuaFunction native = delegate (IntPtr L)
            {
                try
                {
                    return function(L);
                }
                catch (Exception e)
                {
                    KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
                    state.GetField(KeraLua.LuaRegistry.Index, ErrorKey);
                    state.PushBuffer(Encoding.UTF8.GetBytes(e is LuaErrorException ? e.Message : e.ToString()));
                    return 2;
                }
            };
            keptDelegates.Add(native);
            return native;
        }

        internal void PushObject(KeraLua.Lua state, object o)
        {
            translator.PushMultiple(state, o);
        }

        // Calls the global function name; null when the global is not a function.
        internal object[] CallGlobal(string name, object[] args)
        {
            lock (Sync)
            {
                if (closed)
                {
                    return null;
                }
                KeraLua.Lua state = nlua.State;
                int oldTop = state.GetTop();
                state.GetGlobal(name);
                if (!state.IsFunction(-1))
                {
                    state.SetTop(oldTop);
                    return null;
                }
                return CallPushed(oldTop, args);
            }
        }

        internal object[] Call(NLua.LuaFunction function, object[] args)
        {
            lock (Sync)
            {
                CheckOpen();
                KeraLua.Lua state = nlua.State;
                int oldTop = state.GetTop();
                PushObject(state, function);
                return CallPushed(oldTop, args);
            }
        }

        // The function is on top of the stack, above oldTop.
        private object[] CallPushed(int oldTop, object[] args)
        {
            KeraLua.Lua state = nlua.State;
            state.PushCFunction(tracebackFunction);
            state.Insert(oldTop + 1);
            int count = args == null ? 0 : args.Length;
            state.CheckStack(count + 1);
            for (int i = 0; i < count; i++)
            {
                LuaScriptMgr.Push(handle, args[i]);
            }
            KeraLua.LuaStatus status = state.PCall(count, -1, oldTop + 1);
            if (status != KeraLua.LuaStatus.OK)
            {
                object error = nlua.Pop();
                state.SetTop(oldTop);
                NLua.Exceptions.LuaScriptException scriptException = error as NLua.Exceptions.LuaScriptException;
                if (scriptException != null)
                {
                    throw scriptException;
                }
                throw new NLua.Exceptions.LuaScriptException(error == null ? "unknown Lua error" : error.ToString(), string.Empty);
            }
            int results = state.GetTop() - (oldTop + 1);
            object[] values = new object[results];
            for (int i = results - 1; i >= 0; i--)
            {
                values[i] = nlua.Pop();
            }
            state.SetTop(oldTop);
            return Wrap(values);
        }

        internal void Close()
        {
            lock (Sync)
            {
                if (closed)
                {
                    return;
                }
                closed = true;
                states.Remove(handle);
                nlua.Dispose();
                keptDelegates.Clear();
            }
        }

        private void CheckOpen()
        {
            if (closed)
            {
                throw new ObjectDisposedException("LuaState");
            }
        }

        // Lua tables and functions come back as this namespace's types.
        private object[] Wrap(object[] values)
        {
            if (values == null)
            {
                return null;
            }
            for (int i = 0; i < values.Length; i++)
            {
                NLua.LuaTable table = values[i] as NLua.LuaTable;
                if (table != null)
                {
                    values[i] = new LuaTable(table);
                    continue;
                }
                NLua.LuaFunction function = values[i] as NLua.LuaFunction;
                if (function != null)
                {
                    values[i] = new LuaFunction(this, function);
                }
            }
            return values;
        }

        private static int Write(IntPtr L)
        {
            KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
            Debug.Log(Encoding.UTF8.GetString(state.ToBuffer(1, false)));
            return 0;
        }

        // Message handler for calls: a Lua error message gets a stack traceback; C# exceptions stay as they are.
        private static int Traceback(IntPtr L)
        {
            KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
            if (state.Type(1) == KeraLua.LuaType.String)
            {
                state.Traceback(state, Encoding.UTF8.GetString(state.ToBuffer(1, false)), 1);
            }
            return 1;
        }
    }
}
