/*
 * Hands packet bodies from the socket thread to the main thread and routes each one to Lua by
 * command. GetDataFromSever appends to the queue under a lock, and UpdateDo, called from the main
 * thread, dispatches the queue and clears it under the same lock. Dispatch reads a HEAD_BASE from
 * the start of the packet, and for game data also a GameDataHeader. It then places the remaining
 * bytes in the shared BuYuLuaProtol.LuaGetData buffer before calling the Lua handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SocketReceive
{
    private static List<byte[]> receivedPackets = new List<byte[]>();

    //用于分包！！！
    private static unsafe int headLength = sizeof(HEAD_BASE);
    private static unsafe int nGDHLength = sizeof(GameDataHeader);

    /// <summary>
    /// 从服务器接受数据，缓存后在主线程分发
    /// </summary>
    /// <param name="data">数据byte[]</param>

    public static void GetDataFromSever(byte[] data)//系统方法
    {
        lock (receivedPackets)
        {
            receivedPackets.Add(data);
        }
    }

    public static void UpdateDo()//系统方法
    {
        lock (receivedPackets)
        {
            // Dispatch happens while the lock is held, so the network thread has to wait until the
            // batch is done before it can enqueue.
            if (receivedPackets.Count > 0)
            {
                for (int i = 0; i < receivedPackets.Count; i++)
                {
                    DoDistribution(receivedPackets[i]);
                }
                receivedPackets.Clear();
            }
        }
    }

    /// <summary>
    /// 根据服务器回传的数据进行分发其下的方法
    /// </summary>
    /// <param name="data">服务器数据</param>
    private static void DoDistribution(byte[] data)//系统方法
    {
        // Packets shorter than a HEAD_BASE are dropped without a log entry.
        if (data == null || data.Length < headLength)
        {
            return;
        }

        byte[] headData = new byte[headLength];

        Buffer.BlockCopy(data, 0, headData, 0, headData.Length);

        // The command of every packet, game data included, is read through HEAD_BASE from the
        // first bytes.
        HEAD_BASE head = GetHead(headData);

        object[] param;

        switch (head.nCommand)
        {
            case SocketDefine.CMD_GS_HALL_GAMEDATA:
                Debug.Log("recive a old message:" + head.nCommand);
                break;
            case SocketDefine.CMD_GAME_DATA:
                // A game data packet must hold a full GameDataHeader; shorter packets are skipped.
                if (data.Length < nGDHLength)
                {
                    break;
                }

                // 解析GameDataHeader出来
                byte[] gamedataHeadBuff = new byte[nGDHLength];
                Buffer.BlockCopy(data, 0, gamedataHeadBuff, 0, gamedataHeadBuff.Length);
                GameDataHeader gdh = GetGameDataHeader(gamedataHeadBuff);

                //刨去gdh的数据
                byte[] buff = new byte[data.Length - nGDHLength];
                Buffer.BlockCopy(data, nGDHLength, buff, 0, buff.Length);

                // LuaGetData is one shared object whose buffer is replaced for each packet, so Lua
                // has to read it during the call.
                BuYuLuaProtol.LuaGetData.buffer = buff;

                param = new object[] { gdh.tag, BuYuLuaProtol.LuaGetData };
                try
                {
                    UnityToLua.CallLua("OnGameMessage", param);//调用Lua方法，传输进去的参数是type,数据体类型为table
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
                break;
            default:
                // Other commands pass the bytes after HEAD_BASE to ServerPack; a packet of exactly
                // header size gives an empty body.
                byte[] datasBuff = new byte[(data.Length - headLength)];
                Buffer.BlockCopy(data, headLength, datasBuff, 0, datasBuff.Length);

                BuYuLuaProtol.LuaGetData.buffer = datasBuff;

                param = new object[] { head.nCommand, BuYuLuaProtol.LuaGetData };
                try
                {
                    UnityToLua.CallLua("ServerPack", param);//调用Lua方法，传输进去的参数是type,数据体类型为table
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
                break;
        }
    }

    /// <summary>
    /// 将数组转换成结构体
    /// </summary>
    /// <param name="arr">需要转换的数组</param>
    /// <returns></returns>
    private static unsafe HEAD_BASE GetHead(byte[] arr)
    {
        // Copies the leading bytes straight into the struct, so its fields take the machine's byte
        // order and the struct's memory layout.
        if (arr.Length < sizeof(HEAD_BASE))
        {
            throw new ArgumentException();
        }

        HEAD_BASE def;
        fixed (byte* pByte = arr)
        {
            def = *(HEAD_BASE*)pByte;
        }
        return def;
    }

    /// <summary>
    /// 将数组转换成结构体
    /// </summary>
    /// <param name="arr">需要转换的数组</param>
    /// <returns></returns>
    private static unsafe GameDataHeader GetGameDataHeader(byte[] arr)
    {
        if (arr.Length < sizeof(GameDataHeader))
        {
            throw new ArgumentException();
        }

        GameDataHeader def;
        fixed (byte* pByte = arr)
        {
            def = *(GameDataHeader*)pByte;
        }
        return def;
    }
}
