/*
 * Keeps one TCP connection to the game server and reads a stream of length-prefixed packets with
 * asynchronous socket calls. Each packet is a 4-byte body length in machine byte order followed by
 * that many body bytes. RecvHeader gathers the 4 length bytes, then Receive gathers the body and
 * hands a copy to SocketReceive, which queues it for the main thread. The two callbacks alternate,
 * each starting the next read, until a zero-byte read, an exception or a negative length calls
 * DisConnect. Connection and disconnection are reported to Lua by function name.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

using UnityEngine;
using Message;

public class ClientConnect
{
    public static ClientConnect Instance;

    public Socket clientSocket;

    public string IP = "127.0.0.1";
    public int Port = 4444;

    /// <summary>
    /// Shared 4-byte buffer for the length prefix; lLen counts how many of its bytes have arrived,
    /// since one read may return fewer than four.
    /// </summary>
    private byte[] headData = new byte[4];
    private int lLen = 0;

    // 包身缓冲区初始大小，随实际收到的数据逐步扩大
    private const int RecvChunkSize = 4096;

    public void ConnectServer()
    {
        // A previous socket that is still connected is closed before a new one replaces it.
        if (clientSocket != null)
        {
            if (clientSocket.Connected)
            {
                clientSocket.Close();
            }
        }

        clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        clientSocket.SendTimeout = 10000;
        clientSocket.ReceiveTimeout = 10000;

        IPAddress ip;
        // A host name given instead of an address is resolved by DNS, and the first address
        // returned is used.
        if (!IPAddress.TryParse(IP, out ip))
        {
            Debug.Log("游戏服务器域名：" + IP);
            IPHostEntry addrEntry = Dns.GetHostEntry(IP);
            ip = addrEntry.AddressList[0];
        }

        clientSocket.BeginConnect(ip, Port, new AsyncCallback(ConnectCallback), clientSocket);
    }

    private void SendCallback(IAsyncResult aResult)  //异步传输回调
    {
        Socket clientsend = (Socket)aResult.AsyncState;
        try
        {
            clientsend.EndSend(aResult);
        }
        catch (Exception e)
        {
            UIDeBug.LogError(e.ToString());
        }
    }

    private void ConnectCallback(IAsyncResult asyncConnect)  //异步连接回调
    {
        Socket clientconnect = (Socket)asyncConnect.AsyncState;
        try
        {
            clientconnect.EndConnect(asyncConnect);
            UIDeBug.Log("服务器连接成功！");
            // Reading starts only after the connection succeeds, and OnConnected is called from
            // this callback.
            clientSocket.BeginReceive(headData, 0, headData.Length, SocketFlags.None, new AsyncCallback(RecvHeader), clientSocket);
            UnityToLua.CallLua("OnConnected");
        }
        catch (Exception e)
        {
            UnityToLua.CallLua("ConnectTimeOut");
            Debug.LogError("连接服务器失败！" + e.ToString());
        }
    }

    /// <summary>
    /// 异步接收身体长度包头数据
    /// </summary>
    /// <param name="aResult"></param>
    void RecvHeader(IAsyncResult aResult)
    {
        try
        {
            // Callbacks from a socket that ConnectServer has since replaced are ignored.
            if (aResult.AsyncState != clientSocket || !clientSocket.Connected)
            {
                return;
            }
            int cnt = clientSocket.EndReceive(aResult);
            // 0 字节：服务器已关闭连接
            if (cnt == 0)
            {
                DisConnect();
                return;
            }
            lLen += cnt;

            // 4个字节接收完成
            if (lLen == 4)
            {
                lLen = 0;
                int bodySize = BitConverter.ToInt32(headData, 0);
                if (bodySize < 0)
                {
                    DisConnect();
                    return;
                }
                SocketData r = new SocketData();
                r.bodySize = bodySize;
                // The body buffer starts at no more than 4096 bytes and grows as data arrives, so
                // a large announced length is not allocated all at once.
                r.bodyData = new byte[Math.Min(bodySize, RecvChunkSize)];

                // 开始接受包身
                clientSocket.BeginReceive(r.bodyData, 0, r.bodyData.Length, SocketFlags.None, new AsyncCallback(Receive), r);
            }
            else
            {
                // For a partial header, the remaining 4 - lLen bytes are read into the rest of
                // headData.
                clientSocket.BeginReceive(headData, lLen, headData.Length - lLen, SocketFlags.None, new AsyncCallback(RecvHeader), clientSocket);
            }
        }
        catch (Exception e)
        {
            DisConnect();
            Debug.Log(e.ToString());
        }
    }

    /// <summary>
    /// 异步接收包身数据
    /// </summary>
    /// <param name="aResult"></param>
    void Receive(IAsyncResult aResult)
    {
        try
        {
            if (!clientSocket.Connected)
            {
                return;
            }
            // r carries this packet's expected size, the bytes received so far and the buffer from
            // one callback to the next.
            SocketData r = (aResult.AsyncState as SocketData);
            int cnt = clientSocket.EndReceive(aResult);
            if (cnt == 0)
            {
                DisConnect();
                return;
            }
            r.nowSize += cnt;

            // 包身体接受完毕
            if (r.nowSize == r.bodySize)
            {
                if (r.bodySize > 0)
                {
                    // A fresh array of exactly bodySize bytes is handed on, so later reads never
                    // touch it.
                    byte[] data = new byte[r.bodySize];
                    Array.Copy(r.bodyData, 0, data, 0, r.bodySize);
                    SocketReceive.GetDataFromSever(data);
                }
                // 开始接受新包
                clientSocket.BeginReceive(headData, 0, 4, SocketFlags.None, new AsyncCallback(RecvHeader), clientSocket);
            }
            else
            {
                // A full buffer doubles in size, capped at bodySize: for a 10000-byte body it goes
                // 4096, 8192, then 10000.
                if (r.nowSize == r.bodyData.Length)
                {
                    int newSize = (int)Math.Min((long)r.bodySize, (long)r.bodyData.Length * 2);
                    Array.Resize(ref r.bodyData, newSize);
                }
                clientSocket.BeginReceive(r.bodyData, r.nowSize, r.bodyData.Length - r.nowSize, SocketFlags.None, new AsyncCallback(Receive), r);
            }
        }
        catch (Exception e)
        {
            DisConnect();
            Debug.Log(e.ToString());
        }
    }

    /// <summary>
    /// 异步发送
    /// </summary>
    /// <param name="datas"> 发送的数据</param>
    public void SendData(byte[] datas)
    {
        if (clientSocket.Connected)
        {
            clientSocket.BeginSend(datas, 0, datas.Length, SocketFlags.None, new AsyncCallback(SendCallback), clientSocket);
        }
        else
            DisConnect();
    }

    /// <summary>
    /// 断开连接
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void DisConnect()
    {
        // Synchronized locks on the instance, so socket callbacks and the main thread cannot tear
        // the socket down twice; a later call finds it disconnected and does nothing.
        if (clientSocket != null && clientSocket.Connected)
        {
            UnityToLua.CallLua("OnDisconnect");
            clientSocket.Disconnect(true);
            clientSocket.Close();
            Debug.Log("已经成功断开连接。By GameConnect");
            GameResUpdate.ForceStopUpdate();
        }
    }
}

/// <summary>
/// 缓存信息
/// </summary>
public class SocketData
{
    /// <summary>
    /// Body length announced in the 4-byte prefix.
    /// </summary>
    public int bodySize;
    /// <summary>
    /// Body bytes received so far; the packet is complete when this equals bodySize.
    /// </summary>
    public int nowSize;
    /// <summary>
    /// Receive buffer, grown up to bodySize.
    /// </summary>
    public byte[] bodyData;
}
