/*
 * Builds outgoing packets in the framing that ClientConnect reads: a 4-byte length, then a header
 * struct copied byte for byte, then the body Lua left in BuYuLuaProtol.LuaSendData.buffer.
 * SendFrameMessage uses a HEAD_BASE for platform commands and SendGameMessage a GameDataHeader
 * addressed to a room, and both go through SendPack to ClientConnect.Instance. The MD5 helpers
 * return lowercase hex digests.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class SocketSend : MonoBehaviour
{
    public static void SendFrameMessage(int nMsg, int nSeverType, int nServerID)
    {
        HEAD_BASE head = new HEAD_BASE();
        // Convert throws OverflowException if a value does not fit: the message and server ID must
        // be 0–65535 and the server type 0–255.
        head.nCommand = Convert.ToUInt16(nMsg);
        head.iTargetType = Convert.ToByte(nSeverType);
        head.iServerID = Convert.ToUInt16(nServerID);
        head.reve = 0;
        head.dwReserve = 0;

        // The body is whatever LuaSendData.buffer holds at this moment, so Lua must fill it before
        // calling.
        SendPack(head, BuYuLuaProtol.LuaSendData.buffer);
    }

    public static void SendGameMessage(int nMsg, int nRoomId)
    {
        GameDataHeader sendHead = new GameDataHeader();
        // Game messages are sent as CMD_GAME_DATA, with the message number in tag and the room ID
        // in m_NodeID.
        sendHead.header.m_Command = SocketDefine.CMD_GAME_DATA;
        sendHead.header.m_NodeType = Convert.ToByte(NODE_TYPE.NODE_TYPE_GS);
        sendHead.header.m_Reserve = 0;
        sendHead.header.m_NodeID = System.Convert.ToUInt32(nRoomId);
        sendHead.tag = nMsg;

        SendPack(sendHead, BuYuLuaProtol.LuaSendData.buffer);
    }

    /// <summary>
    /// 将结构体和byte[]数组连接后进行发送
    /// </summary>
    /// <param name="head"></param>
    /// <param name="BODY"></param>
    public static void SendPack(HEAD_BASE head, byte[] BODY)
    {
        //首先将结构体转换为byte[]数组
        byte[] headPack = MakeHeader(head);
        // The length prefix counts the header and body but not itself: a header of H bytes and a
        // body of B bytes give the value H+B and a packet of 4+H+B bytes.
        byte[] len = BitConverter.GetBytes(headPack.Length + BODY.Length);
        //将头部byte[]数组和身体byte[]数组拼装起来
        byte[] packet = Enumerable.ToArray(Enumerable.Concat(len, Enumerable.Concat(headPack, BODY)));
        ClientConnect.Instance.SendData(packet);
    }

    /// <summary>
    /// 将结构体和byte[]数组连接后进行发送
    /// </summary>
    /// <param name="head"></param>
    /// <param name="BODY"></param>
    public static void SendPack(GameDataHeader head, byte[] BODY)
    {
        //首先将结构体转换为byte[]数组
        byte[] headPack = MakeHeader(head);

        byte[] len = BitConverter.GetBytes(headPack.Length + BODY.Length);
        //将头部byte[]数组和身体byte[]数组拼装起来
        byte[] packet = Enumerable.ToArray(Enumerable.Concat(len, Enumerable.Concat(headPack, BODY)));
        ClientConnect.Instance.SendData(packet);
    }

   

    #region MD5加密算法

    /// <summary>
    /// 获取md5加密数据
    /// </summary>
    /// <param name="input">加密原串</param>
    /// <returns></returns>
    public static string Md5Encrypt(string input)
    {
        MD5 md5 = MD5.Create();
        byte[] bytes = Encoding.UTF8.GetBytes(input);
        byte[] result = md5.ComputeHash(bytes);
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < result.Length; i++)
        {
            // Two lowercase hex digits per byte give a 32-character string.
            stringBuilder.Append(result[i].ToString("x2"));
        }

        return stringBuilder.ToString();
    }

    public static string Md5Encrypt_Gb2312(string input)
    {
        MD5 md5 = MD5.Create();
        string result = string.Empty;
        // Produces the same kind of digest as Md5Encrypt but over the GB2312 bytes of the input,
        // so non-ASCII text hashes differently from the UTF-8 version.
        byte[] inbytes = md5.ComputeHash(System.Text.Encoding.GetEncoding("gb2312").GetBytes(input));
        for (int i = 0; i < inbytes.Length; i++)
        {
            result += inbytes[i].ToString("x2");
        }
        return result;
    }

    #endregion

    /// <summary>
    /// 将结构体转换成数组
    /// </summary>
    /// <param name="def">需要转换的结构体</param>
    /// <returns></returns>
    private static unsafe byte[] MakeHeader(HEAD_BASE def)
    {
        // The array is exactly the struct's size and receives its in-memory bytes, mirroring
        // GetHead on the receive side.
        byte[] arr = new Byte[sizeof(HEAD_BASE)];
        fixed (byte* pByte = arr)
        {
            *(HEAD_BASE*)pByte = def;
        }
        return arr;
    }

    private static unsafe byte[] MakeHeader(GameDataHeader def)
    {
        byte[] arr = new Byte[sizeof(GameDataHeader)];
        fixed (byte* pByte = arr)
        {
            *(GameDataHeader*)pByte = def;
        }
        return arr;
    }
}
