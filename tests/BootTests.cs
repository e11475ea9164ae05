/*
 * Checks the app's start-up as run in the shared scene fixture. It covers the hot update that
 * fetches only the changed Lua bundle, the hall-then-game folder copy and its progress bar, and
 * the named object pool. It also covers the update-server connection's timeouts and its handling
 * of a closed link, and a player run whose silent version server forces the fallback path. Most
 * tests read the fixture's log and the files left in its persistent folder, while the socket test
 * drives ConnectUpdate directly and restores time scale and connections afterwards.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// The Scene collection gives these tests and ComponentTests one SceneFixture, and xUnit runs a
/// collection's tests one at a time, so they all see one booted scene.
/// </summary>
[Collection("Scene")]
public class BootTests
{
    readonly SceneFixture scene;

    public BootTests(SceneFixture scene)
    {
        this.scene = scene;
    }

    [Fact]
    public void BootHotUpdatesOnlyTheChangedFileAndRunsItsScript()
    {
        string log = scene.Log;
        string served = Path.Combine(scene.Root, "UpdateServer", "1", "Android");
        // The version server answered big version 1 and assets version 2, and the APK version
        // matched, so only the asset lists were compared and one file differed.
        Assert.Contains("版本服务器返回 BigVersion= 1  AssetsVersion= 2", log);
        Assert.Contains("APKVersion 版本一致无需更新", log);
        Assert.Contains("CompareVersion m_listFileCount: 1", log);
        Assert.Contains("DownLoadRes: _luascripts_2", log);
        Assert.Equal(File.ReadAllBytes(Path.Combine(served, "_luascripts_2")), File.ReadAllBytes(Path.Combine(scene.Persistent, "1", "_luascripts")));
        Assert.Equal(File.ReadAllText(Path.Combine(served, "AssetsList_2.ini")), File.ReadAllText(Path.Combine(scene.Persistent, "1", "AssetsList.ini")));
        // Assets are loaded before the Lua entry starts, and the started Lua names hot update 2.
        Assert.True(log.IndexOf("LoadAssets:") < log.IndexOf("GcMain Start (hot update 2)"));
        Assert.True(File.Exists(Path.Combine(scene.Persistent, "1", "lua", "gc", "gcmain.lua")));
        // adv.jpg may still be on its way, so the test waits for it if it is not there yet.
        Assert.True(File.Exists(Path.Combine(scene.Persistent, "adv.jpg")) || scene.RunUntil(() => File.Exists(Path.Combine(scene.Persistent, "adv.jpg"))));
        // The Loading panel is gone once Lua has started.
        Assert.Null(GameObject.Find("UIS/Canvas/Panel/panel_center/Loading"));
    }

    [Fact]
    public void FoldersAreCopiedHallFirstWithHalfTheBarEach()
    {
        string log = scene.Log;
        // The manifest of the hall's folder 1 is read before that of game 119.
        Assert.True(log.IndexOf("1===GetManifestFileInAsset") < log.IndexOf("119===GetManifestFileInAsset"));
        Assert.True(File.Exists(Path.Combine(scene.Persistent, "119", "luascripts.u3d")));
        Assert.False(File.Exists(Path.Combine(scene.Persistent, "1", "basic_uis")));
        // The copy phase: the hall's three files fill the first half, the game's the second.
        float[] copying = scene.BootProgress.TakeWhile(p => p < 1).Where(p => p > 0.01f).Distinct().ToArray();
        // One of the hall's three files is 0.5 / 3 ≈ 0.1667 of the bar, and the hall's part ends
        // at 0.5.
        Assert.Contains(copying, p => p > 0.16f && p < 0.17f);
        Assert.Contains(0.5f, copying);
        // The sorted values equal the recorded order, so the bar never moves back.
        Assert.Equal(copying.OrderBy(p => p), copying);
    }

    [Fact]
    public void PoolHandsOutAnIdleCopyByNameAndClonesTheTemplateOtherwise()
    {
        GameObject template = new GameObject("pool_item", typeof(RectTransform));
        // Registers the template under its name, and Getobj hands out a clone rather than the
        // template while no idle copy exists.
        PackageManager.InitObj(template);
        RectTransform first = PackageManager.Getobj("pool_item");
        Assert.NotSame(template.transform, first);
        Assert.Equal("pool_item", first.name);
        // An active copy is not handed out again, so a second clone is made.
        RectTransform second = PackageManager.Getobj("pool_item");
        Assert.NotSame(first, second);
        first.gameObject.SetActive(false);
        // Deactivating a copy makes it the one returned for that name.
        Assert.Same(first, PackageManager.Getobj("pool_item"));
        Assert.Null(PackageManager.Getobj("no_such_item"));
    }

    [Fact]
    public void ASilentLinkAfterAnAnsweredCheckAndAHangingConnectEachEndInMinusOne()
    {
        // The boot's checks had answers. One listener takes the link and never answers; the other's
        // one-place queue is taken, so a connect to it hangs. Each timeout frees the next check.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        // Nothing ever accepts from silent, so the OS completes the link and no answer comes.
        silent.Start();
        TcpListener closer = new TcpListener(IPAddress.Loopback, 0);
        closer.Start();
        Socket full = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        full.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        full.Listen(0);
        TcpClient queued = new TcpClient();
        queued.Connect((IPEndPoint)full.LocalEndPoint);
        // mark limits the log checks to lines written from here on.
        int mark = scene.Log.Length;
        try
        {
            // Scaled time runs ten times faster during these checks.
            Time.timeScale = 10;
            GameResUpdate.m_nDownLoadingGameID = 5;
            ConnectUpdate.Instance._bGameResUpdate = true;
            ConnectUpdate.Instance.ConnectUpdateServer("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port, 1005, GameCentreUpdate.m_myPlatformID);
            Assert.True(scene.RunUntil(() => scene.Log.IndexOf("HeadTimeOut", mark) > 0, 3));
            ConnectUpdate.Instance.ConnectUpdateServer("127.0.0.1", ((IPEndPoint)full.LocalEndPoint).Port, 1005, GameCentreUpdate.m_myPlatformID);
            Assert.True(scene.RunUntil(() => scene.Log.IndexOf("CheckConnect", mark) > 0, 3));
            // Split gives one more piece than there are matches, so 2 means both failed checks
            // logged versions -1 and -1.
            Assert.Equal(2, scene.Log.Substring(mark).Split("BigVersion= -1  AssetsVersion= -1").Length - 1);

            // A server that reads the request and closes the link ends it; it is not read on forever.
            scene.RunUntil(() => false, 0.1f);
            mark = scene.Log.Length;
            ConnectUpdate.Instance.ConnectUpdateServer("127.0.0.1", ((IPEndPoint)closer.LocalEndpoint).Port, 1005, GameCentreUpdate.m_myPlatformID);
            // The listener's side accepts, reads up to 256 bytes of the request and closes the
            // socket when the using block ends.
            using (Socket accepted = closer.AcceptSocket())
            {
                accepted.Receive(new byte[256]);
            }
            // The client has to notice the close and log By ConnectedUpdate within a second.
            Assert.True(scene.RunUntil(() => scene.Log.IndexOf("By ConnectedUpdate", mark) > 0, 1));
        }
        finally
        {
            Time.timeScale = 1;
            ConnectUpdate.Instance.DisConnect();
            queued.Close();
            full.Close();
            silent.Stop();
            closer.Stop();
            // A last half second of running follows the disconnect and the socket closes, before
            // the scene is used again.
            scene.RunUntil(() => false, 0.5f);
        }
    }

    [Fact]
    public void WithoutTheVersionServerTheBootFallsBackAndStillStartsLua()
    {
        // A fresh copy of the repo's Assets gives this player run its own root.
        string root = Path.Combine(scene.Root, "fallback");
        SceneFixture.CopyFolder(Path.Combine(SceneFixture.RepoRoot, "Assets"), Path.Combine(root, "Assets"));
        // A version server that takes the link but never answers: the 3 s header timeout falls back.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        // RunPlayer starts a separate player with the silent listener as version server and the
        // fixture's resource URL, and its output is checked.
        string output = SceneFixture.RunPlayer(root, "127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port, scene.ResourceUrl, 15);
        silent.Stop();
        Assert.Contains("HeadTimeOut", output);
        // The fetch of server version info is reported as failed, yet the hall's Lua still starts.
        Assert.Contains("获取服务器版本信息失败", output);
        Assert.Contains("GcMain Start: hall", output);
    }
}
