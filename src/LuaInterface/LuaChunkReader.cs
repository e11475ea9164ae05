/*
 * The reader delegate gets a Lua state, returns chunk text and can change the ReaderInfo and size
 * through its ref parameters.
 */
using UnityEngine;
using System;

namespace LuaInterface
{
    public struct ReaderInfo
    {
        public string chunkData;
        public bool finished;
    }

    public delegate string LuaChunkReader(IntPtr luaState, ref ReaderInfo data, ref uint size);
}
