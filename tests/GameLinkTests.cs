/*
 * Drives the game-server link end to end through the shared Lua state. Each test runs Unity_*
 * calls as Lua text, lets the scene fixture step frames, and reads back what the Lua handlers
 * recorded in the global table got. Some tests use the GameServer started for each test instance.
 * Others open a raw TcpListener so they can read the exact bytes a send writes, or write short and
 * malformed frames. Handlers fire only while the scene runs, so checks poll with Until instead of
 * reading once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The game-server link as Lua drives it: Unity_* calls out, the handlers GcMain dispatches to back in.
[Collection("Scene")]
public class GameLinkTests : IDisposable
{
    readonly SceneFixture scene;
    readonly GameServer server = new GameServer(0);

    // Handlers that note what arrived; data is kept as hex so that its bytes compare exactly.
    const string Handlers = @"
got = {}
local function hex(s) return (string.gsub(s, '.', function(c) return string.format('%02x', string.byte(c)) end)) end
function OnConnected() got.connected = true end
function ConnectTimeOut() got.timeout = true end
function OnDisconnect() got.disconnect = (got.disconnect or 0) + 1 end
function ServerPack(cmd, data) got.pack = cmd .. ':' .. hex(data) end
function OnGameMessage(tag, data) got.game = tag .. ':' .. hex(data) end
function Send(body, f, ...) BuYuLuaProtol.LuaSendData = body f(...) end
";

    public GameLinkTests(SceneFixture scene)
    {
        this.scene = scene;
        server.Start();
        // xUnit builds a new instance per test, so rerunning the handlers resets got and each test
        // starts with nothing recorded.
        UnityToLua.luaMgr.DoString(Handlers);
    }

    public void Dispose()
    {
        server.Stop();
    }

    static object Lua(string expression)
    {
        // Prepends return and takes the first result; Lua nil comes back as null and Lua integers
        // as long, which is why the asserts compare with 1L and 0L.
        return UnityToLua.luaMgr.DoString("return " + expression)[0];
    }

    static void Do(string code)
    {
        UnityToLua.luaMgr.DoString(code);
    }

    bool Until(string expression)
    {
        // True as soon as the expression is non-nil while the scene runs, false after five
        // seconds.
        return scene.RunUntil(() => Lua(expression) != null, 5);
    }

    static string LuaString(byte[] bytes)
    {
        // Writes every byte as a decimal escape, so 0 becomes \0 and 255 becomes \255; each escape
        // is followed by another backslash or the closing quote, so none can swallow a following
        // digit.
        return "'" + string.Concat(bytes.Select(b => "\\" + b)) + "'";
    }

    static string Hex(byte[] bytes)
    {
        return string.Concat(bytes.Select(b => b.ToString("x2")));
    }

    void Connect(int port)
    {
        Do("Unity_ConnectServer('127.0.0.1', " + port + ")");
    }

    [Fact]
    public void EachMessageKindComesBackByteForByteOnTheMainThread()
    {
        Connect(server.Port);
        Assert.True(Until("got.connected"));
        // Send stores the body in BuYuLuaProtol.LuaSendData before calling the send function, so
        // the body is in place when it is read; the first argument, 2001, comes back as the
        // command.
        Do("Send('\\0\\1\\255\\128ab', Unity_SendMessage, 2001, 4, 7)");
        Thread.Sleep(300);
        Assert.Null(Lua("got.pack"));   // echoed by now, but handed to Lua only by ClientObject.Update
        Assert.True(Until("got.pack"));
        Assert.Equal("2001:0001ff806162", Lua("got.pack"));

        Do("Send('\\255\\0z', Unity_SendGameMessage, 33, 5)");
        Assert.True(Until("got.game"));
        Assert.Equal("33:ff007a", Lua("got.game"));

        // Each byte is i*7 cut to a byte, so i=37 gives 259, stored as 3; ten thousand bytes check
        // a body far longer than the others.
        byte[] large = Enumerable.Range(0, 10000).Select(i => (byte)(i * 7)).ToArray();
        Do("got.pack = nil Send(" + LuaString(large) + ", Unity_SendMessage, 9, 1, 1)");
        Assert.True(Until("got.pack"));
        Assert.Equal("9:" + Hex(large), Lua("got.pack"));
        Do("Unity_DisConnect()");
    }

    [Fact]
    public void ConnectedAnswersOneZeroOnceWhenForcedAndZeroWhenClosedOrRefused()
    {
        Connect(server.Port);
        Assert.True(Until("got.connected"));
        Assert.Equal(1L, Lua("Unity_GetConnected()"));
        Do("Unity_SetForceDisconnected()");
        // A forced disconnect is reported by the next query only; the one after it answers 1
        // again.
        Assert.Equal(0L, Lua("Unity_GetConnected()"));
        Assert.Equal(1L, Lua("Unity_GetConnected()"));
        Do("Unity_DisConnect()");
        Assert.Equal(1L, Lua("got.disconnect"));
        Assert.Equal(0L, Lua("Unity_GetConnected()"));

        // With the server stopped the connect is refused, which must end in ConnectTimeOut and
        // never in OnConnected.
        server.Stop();
        Do("got.connected = nil");
        Connect(server.Port);
        Assert.True(Until("got.timeout"));
        Assert.Null(Lua("got.connected"));
        Do("Unity_DisConnect()");
        // Still one, so disconnecting a link that never connected adds no OnDisconnect.
        Assert.Equal(1L, Lua("got.disconnect"));
    }

    [Fact]
    public void FrameIsLengthHeadAndBodyAndANegativeLengthClosesTheLink()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Connect(((IPEndPoint)listener.LocalEndpoint).Port);
        using (TcpClient client = listener.AcceptTcpClient())
        {
            Assert.True(Until("got.connected"));
            Do("Send('xy', Unity_SendMessage, 0x1234, 3, 0x0506)");
            byte[] frame = new byte[17];
            client.GetStream().ReadExactly(frame, 0, frame.Length);
            // The 17 bytes are a little-endian length of 13, counting what follows it, then 3,
            // 0x0506 and 0x1234 written low byte first among zero fields, and last the body xy.
            Assert.Equal("0d000000" + "03" + "0605" + "0000" + "00000000" + "3412" + "7879", Hex(frame));
            // Four 0xff bytes, a length of -1.
            client.GetStream().Write(BitConverter.GetBytes(-1), 0, 4);
            Assert.True(Until("got.disconnect"));
            Assert.Equal(0L, Lua("Unity_GetConnected()"));
        }
        listener.Stop();
    }

    [Fact]
    public void PacketsShorterThanTheirHeaderAreDroppedAndTheNextOneArrives()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Connect(((IPEndPoint)listener.LocalEndpoint).Port);
        using (TcpClient client = listener.AcceptTcpClient())
        {
            Assert.True(Until("got.connected"));
            // 5 bytes; a game-data packet (1039) of a bare HEAD_BASE; then a whole packet, command 7.
            byte[] frames = Convert.FromHexString("05000000" + "0000000000"
                + "0b000000" + "0000000000000000000f04"
                + "0d000000" + "0000000000000000000700" + "6f6b");
            client.GetStream().Write(frames, 0, frames.Length);
            Assert.True(Until("got.pack"));
            Assert.Equal("7:6f6b", Lua("got.pack"));
            Assert.Null(Lua("got.game"));
            Do("Unity_DisConnect()");
        }
        listener.Stop();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AServerThatClosesTheLinkEndsItOnceMidBodyOrBetweenFrames(bool midBody)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Connect(((IPEndPoint)listener.LocalEndpoint).Port);
        using (TcpClient client = listener.AcceptTcpClient())
        {
            Assert.True(Until("got.connected"));
            if (midBody)
            {
                // Announces a 100-byte body but sends only 10 before the using block closes the
                // socket.
                client.GetStream().Write(BitConverter.GetBytes(100), 0, 4);
                client.GetStream().Write(new byte[10], 0, 10);
            }
        }
        listener.Stop();
        Assert.True(scene.RunUntil(() => Lua("Unity_GetConnected()").Equals(0L), 5));
        // Must stay false for a whole second: the disconnect count must read exactly 1 throughout,
        // so the close fired OnDisconnect once and not again.
        Assert.False(scene.RunUntil(() => !Equals(Lua("got.disconnect"), 1L), 1));
    }

    [Fact]
    public void PingShowsTheRoundTripEveryThreeSeconds()
    {
        Dictionary<int, string> lines = (Dictionary<int, string>)typeof(GameCentreUpdate)
            .GetField("GUIMsgLines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        GameCentreUpdate.s_bPingCheck = true;
        GameCentreUpdate.CheckPing("127.0.0.1", server.Port);
        GameCentreUpdate.s_bPingCheck = false;
        Assert.True(scene.RunUntil(() => lines.ContainsKey(0), 5));
        Assert.Matches("^[0-9]+ms$", lines[0]);
        GameCentreUpdate.CleartGUIMsg();
        Assert.False(scene.RunUntil(() => lines.ContainsKey(0), 2));
        Assert.True(scene.RunUntil(() => lines.ContainsKey(0), 2));
    }
}
