// Stand-in for ULua's LuaScriptMgr: owns the game's Lua state and its C# <-> Lua traffic, over NLua/KeraLua.
using System;
using System.Text;
using LuaInterface;

public class LuaScriptMgr
{
    public LuaState lua;

    private static readonly KeraLua.LuaFunction luaPathFunction = LuaPathForLua;

    // Lua's require finds "a.b" at Util.LuaPath("a/b.lua"), looked up when required (the path changes).
    private const string SearcherChunk = @"
local luaPath = ...
local function search(name)
    local path = luaPath((string.gsub(name, '%.', '/')) .. '.lua')
    local file = io.open(path, 'rb')
    if file == nil then
        return ""no file '"" .. path .. ""'""
    end
    file:close()
    local chunk, message = loadfile(path)
    if chunk == nil then
        error(""error loading module '"" .. name .. ""' from file '"" .. path .. ""':\n\t"" .. message, 2)
    end
    return chunk, path
end
table.insert(package.searchers, 2, search)
";

    // Adds functions and fields to the global table libName, keeping what is there. A field is read as
    // getter(table, key) and written as setter(table, key, value), through the table's metatable. Each C#
    // function is wrapped so that an error it reports (the error value, then the message) is raised here.
    private const string LibChunk = @"
local name, functions, getters, setters, errorValue = ...
local function check(first, ...)
    if rawequal(first, errorValue) then
        error((...), 2)
    end
    return first, ...
end
local function wrap(f)
    return function(...)
        return check(f(...))
    end
end
local lib = rawget(_G, name)
if type(lib) ~= 'table' then
    lib = {}
    rawset(_G, name, lib)
end
for key, value in pairs(functions) do
    rawset(lib, key, wrap(value))
end
local meta = getmetatable(lib)
if meta == nil then
    meta = {}
    setmetatable(lib, meta)
end
local get, set = rawget(meta, '.get'), rawget(meta, '.set')
if get == nil then
    get, set = {}, {}
    meta['.get'], meta['.set'] = get, set
    meta.__index = function(t, key)
        local getter = get[key]
        if getter ~= nil then
            return getter(t, key)
        end
        return nil
    end
    meta.__newindex = function(t, key, value)
        local setter = set[key]
        if setter ~= nil then
            return setter(t, key, value)
        elseif get[key] ~= nil then
            error(name .. '.' .. tostring(key) .. ' is read-only', 2)
        end
        rawset(t, key, value)
    end
end
for key, value in pairs(getters) do
    get[key] = wrap(value)
end
for key, value in pairs(setters) do
    set[key] = wrap(value)
end
";

    public LuaScriptMgr()
    {
        lua = new LuaState();
    }

    public void Start()
    {
        lock (LuaState.Sync)
        {
            KeraLua.Lua state = KeraLua.Lua.FromIntPtr(lua.L);
            int top = state.GetTop();
            LoadChunk(state, SearcherChunk, "=LuaScriptMgr.Start", top);
            state.PushCFunction(luaPathFunction);
            CallChunk(state, 1, top);
        }
    }

    public IntPtr GetL()
    {
        return lua.L;
    }

    // name is relative to the Lua folder, e.g. "GC/GcMain.Lua"; the file is read from Util.LuaPath(name).
    public object[] DoFile(string fileName)
    {
        return lua.DoFile(Util.LuaPath(fileName));
    }

    public object[] DoString(string code)
    {
        return lua.DoString(code);
    }

    // Calls the global function name with args (each pushed as Push does); null when there is no such function.
    public object[] CallLuaFunction(string name, params object[] args)
    {
        return lua.CallGlobal(name, args);
    }

    public void FixedUpdate()
    {
        lua.CallGlobal("FixedUpdate", null);
    }

    public void Destroy()
    {
        lua.Close();
    }

    public static void RegisterLib(IntPtr L, string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
    {
        lock (LuaState.Sync)
        {
            LuaState owner = LuaState.Find(L);
            KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
            int top = state.GetTop();
            LoadChunk(state, LibChunk, "=LuaScriptMgr.RegisterLib", top);
            state.PushBuffer(Encoding.UTF8.GetBytes(libName));
            state.NewTable();
            if (regs != null)
            {
                foreach (LuaMethod method in regs)
                {
                    state.PushCFunction(owner.Keep(method.func));
                    state.SetField(-2, method.name);
                }
            }
            state.NewTable();
            state.NewTable();
            if (fields != null)
            {
                foreach (LuaField field in fields)
                {
                    if (field.getter != null)
                    {
                        state.PushCFunction(owner.Keep(field.getter));
                        state.SetField(-3, field.name);
                    }
                    if (field.setter != null)
                    {
                        state.PushCFunction(owner.Keep(field.setter));
                        state.SetField(-2, field.name);
                    }
                }
            }
            state.GetField(KeraLua.LuaRegistry.Index, LuaState.ErrorKey);
            CallChunk(state, 5, top);
        }
    }

    // Pushes o onto the Lua stack: LuaStringBuffer as a string of its bytes, strings, numbers, booleans
    // and null as themselves, Lua tables and functions as they are, an object[] as a table of its elements
    // pushed the same way (args[0] .. args[args.Length - 1], as ULua indexes it), anything else as an NLua object.
    public static void Push(IntPtr L, object o)
    {
        KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
        if (o == null)
        {
            state.PushNil();
            return;
        }
        LuaStringBuffer stringBuffer = o as LuaStringBuffer;
        if (stringBuffer != null)
        {
            if (stringBuffer.buffer == null)
            {
                state.PushNil();
            }
            else
            {
                state.PushBuffer(stringBuffer.buffer);
            }
            return;
        }
        string text = o as string;
        if (text != null)
        {
            state.PushBuffer(Encoding.UTF8.GetBytes(text));
            return;
        }
        if (o is bool)
        {
            state.PushBoolean((bool)o);
            return;
        }
        if (o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long)
        {
            state.PushInteger(Convert.ToInt64(o));
            return;
        }
        if (o is ulong || o is float || o is double || o is decimal)
        {
            state.PushNumber(Convert.ToDouble(o));
            return;
        }
        object[] array = o as object[];
        if (array != null)
        {
            state.CreateTable(array.Length, 1);
            for (int i = 0; i < array.Length; i++)
            {
                Push(L, array[i]);
                state.RawSetInteger(-2, i);
            }
            state.PushInteger(array.Length);
            state.SetField(-2, "Length");
            return;
        }
        LuaState owner = LuaState.Find(L);
        LuaFunction function = o as LuaFunction;
        if (function != null)
        {
            owner.PushObject(state, function.function);
            return;
        }
        LuaTable table = o as LuaTable;
        if (table != null)
        {
            owner.PushObject(state, table.table);
            return;
        }
        owner.PushObject(state, o);
    }

    // The bytes of the Lua string (or number) at index, unchanged; null for nil.
    public static LuaStringBuffer GetStringBuffer(IntPtr L, int index)
    {
        KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
        if (state.IsNoneOrNil(index))
        {
            return null;
        }
        if (!state.IsString(index))
        {
            LuaDLL.luaL_error(L, "bad argument #" + index + " (string expected, got " + state.TypeName(index) + ")");
        }
        return new LuaStringBuffer(state.ToBuffer(index, false));
    }

    private static int LuaPathForLua(IntPtr L)
    {
        KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
        string name = Encoding.UTF8.GetString(state.ToBuffer(1, false));
        state.PushBuffer(Encoding.UTF8.GetBytes(Util.LuaPath(name)));
        return 1;
    }

    private static void LoadChunk(KeraLua.Lua state, string code, string chunkName, int top)
    {
        if (state.LoadBuffer(Encoding.UTF8.GetBytes(code), chunkName) != KeraLua.LuaStatus.OK)
        {
            string message = state.ToString(-1, false);
            state.SetTop(top);
            throw new NLua.Exceptions.LuaScriptException(message, chunkName);
        }
    }

    private static void CallChunk(KeraLua.Lua state, int argCount, int top)
    {
        if (state.PCall(argCount, 0, 0) != KeraLua.LuaStatus.OK)
        {
            string message = state.ToString(-1, false);
            state.SetTop(top);
            throw new NLua.Exceptions.LuaScriptException(message, string.Empty);
        }
        state.SetTop(top);
    }
}
