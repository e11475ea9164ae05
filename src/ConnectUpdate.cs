/*
 * Asks a version server over TCP for one game and platform. The reported big version and version
 * go to GameResUpdate.CheckVersion or GameCentreUpdate.CheckVersion, chosen by _bGameResUpdate.
 * ConnectUpdateServer resolves the host and starts an asynchronous connect, and ConnectCallback
 * sends one length-prefixed ReqFullVersion request. RecvHeader and Receive then read a two-byte
 * length header and a body that is read back as ReqFullVersion. Socket callbacks and TimeControl
 * ticks share haddone, connecting and getHead, so only the first of each racing pair reports an
 * outcome.
 */
using System;
using System.Text;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Static fields are shared by all code and are not affected by the Serializable attribute, which
/// applies only to instance fields.
/// </summary>
[Serializable]
public class FrameTips
{
    public static string m_strDownLoadGameResTimeOut = "下载失败，请检查网络配置";
    public static string m_strDownLoadApkVersionFile = "正在获取版本...";
    public static string m_strLoadingGameFile = "正在加载游戏...";
    public static string m_strDownLoadApkVersionFileError = "未能获取到版本信息...";
    public static string m_strConnectToUpdateServerError = "请切换网络环境再试...";
}

public class ConnectUpdate
{
    // 静态
    public static ConnectUpdate Instance;

    /// <summary>
    /// A new socket replaces this one on each accepted ConnectUpdateServer call, and DisConnect
    /// closes it.
    /// </summary>
    public Socket clientSocket;
    public int _nGameID;
    public int _lPlatform;
    /// <summary>
    /// 判断是否为游戏资源更新
    /// </summary>
    public bool _bGameResUpdate;
    /// <summary>
    /// 连接版本服务器只有一次操作
    /// </summary>
    private bool haddone = false;
    /// <summary>
    /// 判断是否收到信息
    /// </summary>
    private bool getHead = false;
    /// <summary>
    /// 连接尚未回调
    /// </summary>
    private bool connecting = false;
    /// <summary>
    /// 长度
    /// </summary>
    private int lLen = 0;

    /// <summary>
    /// 头
    /// </summary>
    private byte[] headData = new byte[2];
    /// <summary>
    /// Byte size of ReqFullVersion, sent as the length prefix. As a short, BitConverter.GetBytes
    /// turns it into exactly two bytes, matching the size of headData on the receiving side.
    /// </summary>
    private static unsafe short FullVersionLen = (short)sizeof(ReqFullVersion);

    /// <summary>
    /// 连接版本服务器
    /// </summary>
    public void ConnectUpdateServer(string IP, int Port, int gameid, int lplatform)
    {
        // A call is refused while the socket is still connected or an earlier attempt's haddone is
        // still set. The refusal is reported through the Lua ConnectUpdateTimeOut function.
        if ((clientSocket != null && clientSocket.Connected) || haddone)
        {
            UnityToLua.CallLua("ConnectUpdateTimeOut");
            return;
        }
        _nGameID = gameid;
        _lPlatform = lplatform;
        clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        IPAddress ip;
        if (!IPAddress.TryParse(IP, out ip))
        {
            Debug.Log("版本服务器域名：" + IP);
            // A name that is not a literal address is resolved with a blocking Dns.GetHostEntry,
            // and its first address is used. A failed lookup throws out of this method.
            IPHostEntry hostEntry = Dns.GetHostEntry(IP);
            ip = hostEntry.AddressList[0];
        }
        Debug.LogFormat("版本更新服务器=========>IP={0}:{1}\tGameID={2}\tPlatform={3}", ip, Port, gameid, lplatform);
        // Set before BeginConnect so a CheckConnect tick sees the attempt as outstanding until
        // ConnectCallback clears it.
        connecting = true;
        clientSocket.BeginConnect(ip, Port, ConnectCallback, clientSocket);
        // Schedules CheckConnect through TimeControl, with a delay argument of 3, to catch a
        // connect that never calls back.
        TimeControl.TC.AddTick(CheckConnect, 3);
    }

    /// <summary>
    /// 检查是否收到连接成功
    /// </summary>
    public void CheckConnect()
    {
        // The connect callback has already handled this attempt, or is about to.
        if (haddone || !connecting)
            return;
        if (clientSocket.Connected)
            return;

        haddone = true;

        if (_bGameResUpdate)
        {
            // (-1, -1) is the failure value that the timeout and refused-connect paths pass to
            // CheckVersion.
            GameResUpdate.CheckVersion(-1, -1);
        }
        else
        {
            GameCentreUpdate.CheckVersion(-1, -1);
        }
        // Closing the hanging socket ends the connect; its callback then clears haddone.
        DisConnect();
        LogSystem.Log("CheckConnect 连接版本服务器超时！");
    }

    private void SendCallback(IAsyncResult asyncConnect)
    {
        // Finishes the send. Errors are only logged; if no reply follows, HeadTimeOut ends the
        // attempt.
        Socket myClientSocket = (Socket)asyncConnect.AsyncState;
        try
        {
            myClientSocket.EndSend(asyncConnect);
        }
        catch (Exception ex)
        {
            LogSystem.Log(ex.ToString());
        }
    }
    //异步回调  
    private void ConnectCallback(IAsyncResult asyncConnect)
    {
        connecting = false;
        // Only the first of this callback and CheckConnect acts on the attempt; once CheckConnect
        // has reported it, the attempt is over and another may start.
        if (haddone)
        {
            haddone = false;
            return;
        }
        haddone = true;
        // Connected is tested before EndConnect, so the exception EndConnect would raise for a
        // failed connect never occurs here. The else branch reports that failure instead.
        if (clientSocket.Connected)
        {
            Socket myClientSocket = (Socket)asyncConnect.AsyncState;
            myClientSocket.EndConnect(asyncConnect);
            SendData();
            Debug.Log("数据更新服务器连接成功！");
            getHead = false;
            //异步接收请求头
            clientSocket.BeginReceive(headData, 0, headData.Length, SocketFlags.None, RecvHeader, clientSocket);
            // HeadTimeOut fails the check if the two header bytes have not arrived by the time it
            // runs.
            TimeControl.TC.AddTick(HeadTimeOut, 3);
        }
        else
        {
            if (_bGameResUpdate)
            {
                GameResUpdate.CheckVersion(-1, -1);
            }
            else
            {
                GameCentreUpdate.CheckVersion(-1, -1);
            }
            haddone = false;
            DisConnect();
            LogSystem.Log("连接版本服务器失败！");
        }
    }

    /// <summary>
    /// 超时的时候检查
    /// </summary>
    void HeadTimeOut()
    {
        // RecvHeader sets getHead when the header arrives, so whichever of the two runs first
        // decides the outcome.
        if (getHead)
            return;
        getHead = true;
        if (_bGameResUpdate)
        {
            GameResUpdate.CheckVersion(-1, -1);
        }
        else
        {
            GameCentreUpdate.CheckVersion(-1, -1);
        }
        // The silent link is dropped, so a later check connects again instead of being refused.
        DisConnect();
        LogSystem.Log("HeadTimeOut 连接版本服务器超时！");
    }

    private void RecvHeader(IAsyncResult aResult)
    {
        try
        {
            // A receive that completes after DisConnect has closed the socket ends here without
            // reading.
            if (!clientSocket.Connected)
                return;
            // A receive can return fewer bytes than asked; lLen accumulates until both header
            // bytes are in. None means the server closed the link, and reading on would never end.
            int nRead = clientSocket.EndReceive(aResult);
            if (nRead == 0)
            {
                lLen = 0;
                DisConnect();
                return;
            }
            lLen += nRead;

            // For example, a first read of 1 byte leaves lLen at 1, and the next receive asks for
            // the one missing byte at offset 1.
            if (lLen == 2)
            {
                // HeadTimeOut has already reported this check as failed.
                if (getHead)
                    return;
                getHead = true;
                lLen = 0;
                // The length uses this machine's byte order: on a little-endian device, header
                // bytes 0x20 0x00 mean a 32-byte body. A negative value makes the array allocation
                // throw, which the catch below only logs.
                int bodySize = BitConverter.ToInt16(headData, 0);
                SocketData state = new SocketData();
                state.bodySize = bodySize;
                state.bodyData = new byte[bodySize];
                //开始接收具体数据包
                clientSocket.BeginReceive(state.bodyData, 0, state.bodySize, SocketFlags.None, Receive, state);
            }
            else
            {
                clientSocket.BeginReceive(headData, lLen, headData.Length - lLen, SocketFlags.None, RecvHeader, clientSocket);
            }
        }
        catch (System.Exception err)
        {
            Debug.Log(err.ToString());
        }
    }

    private void Receive(IAsyncResult asyncConnect)
    {
        try
        {
            if (!clientSocket.Connected)
                return;
            SocketData state = asyncConnect.AsyncState as SocketData;
            int nRead = clientSocket.EndReceive(asyncConnect);
            // None read while body bytes are still owed means the server closed the link.
            if (nRead == 0 && state.nowSize < state.bodySize)
            {
                DisConnect();
                return;
            }
            state.nowSize += nRead;
            if (state.nowSize == state.bodySize)
            {
                // A zero-length body carries no version, so the code just waits for the next
                // header.
                if (state.bodySize > 0)
                {
                    var newdata = new byte[state.bodySize];
                    Array.Copy(state.bodyData, 0, newdata, 0, state.bodySize);
                    // A body shorter than ReqFullVersion throws here, outside the inner try. The
                    // outer catch then disconnects without any CheckVersion call.
                    ReqFullVersion tFullVersion = GetReqFullVersion(newdata);
                    string temp = string.Format("获得版本信息=> lBigVersion:{0}\nlPlatform:{1}\nlReserved1:{2}\nlUpdateFlag:{3}\nlVersion:{4}\nlVersionSize:{5}\nError:{6}\nGameID:{7}", tFullVersion.lBigVersion, tFullVersion.lPlatform, tFullVersion.lReserved1, tFullVersion.lUpdateFlag, tFullVersion.lVersion, tFullVersion.lVersionSize, tFullVersion.nError, tFullVersion.nGameID);
                    Debug.Log(temp);
                    try
                    {
                        if (_bGameResUpdate)
                        {
                            GameResUpdate.CheckVersion(tFullVersion.lBigVersion, tFullVersion.lVersion);
                        }
                        else
                        {
                            GameCentreUpdate.CheckVersion(tFullVersion.lBigVersion, tFullVersion.lVersion);
                        }
                        DisConnect();
                    }
                    catch (System.Exception err)
                    {
                        Debug.LogError(err.ToString());
                    }
                }
                //异步接收请求头
                clientSocket.BeginReceive(headData, 0, headData.Length, SocketFlags.None, RecvHeader, clientSocket);
            }
            else
            {
                //如果没接完，则继续接收
                clientSocket.BeginReceive(state.bodyData, state.nowSize, state.bodySize - state.nowSize, SocketFlags.None, Receive, state);
            }
        }
        catch (System.Exception err)
        {
            DisConnect();
            Debug.Log(err.ToString());
        }
    }

    /// <summary>
    /// 发送数据
    /// </summary>
    public void SendData()
    {
        // Only nGameID and lPlatform are set; the other request fields keep their zero defaults.
        // The packet is the two length bytes followed by the raw struct bytes, so an N-byte
        // ReqFullVersion is sent as N + 2 bytes.
        if (clientSocket.Connected)
        {
            //开始异步发送消息（先传发送的长度）
            ReqFullVersion stTemp = new ReqFullVersion();
            stTemp.nGameID = _nGameID;
            stTemp.lPlatform = _lPlatform;
            byte[] LenData = BitConverter.GetBytes(FullVersionLen);
            byte[] SendStruct = StructToBytes(stTemp);
            var newdata = LenData.Concat(SendStruct).ToArray();
            clientSocket.BeginSend(newdata, 0, newdata.Length, SocketFlags.None, SendCallback, clientSocket);
        }
        else
        {
            DisConnect();
        }
    }

    /// <summary>
    /// 断开链接
    /// </summary>
    public void DisConnect()
    {
        // Only a connected socket is shut down and has haddone cleared; an unconnected one is just
        // closed, and haddone keeps its value.
        if (clientSocket != null && clientSocket.Connected)
        {
            clientSocket.Disconnect(false);
            clientSocket.Close();
            haddone = false;
            Debug.Log("已经成功断开连接。 By ConnectedUpdate");
        }
        else if (clientSocket != null)
        {
            clientSocket.Close();
        }
    }

    private static unsafe byte[] StructToBytes(ReqFullVersion head)
    {
        // Copies the struct's raw memory, so its field layout and this machine's byte order are
        // what go on the wire.
        byte[] arr = new byte[sizeof(ReqFullVersion)];
        fixed (byte* p = arr)
        {
            *(ReqFullVersion*)p = head;
        }
        return arr;
    }

    private static unsafe ReqFullVersion GetReqFullVersion(byte[] arr)
    {
        // Only the first sizeof(ReqFullVersion) bytes are read; any bytes after them are ignored.
        if (arr.Length < sizeof(ReqFullVersion))
        {
            throw new ArgumentException();
        }
        ReqFullVersion t = new ReqFullVersion();
        fixed (byte* ptr = arr)
        {
            t = *(ReqFullVersion*)ptr;
        }
        return t;
    }
}
