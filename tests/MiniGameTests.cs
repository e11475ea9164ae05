/*
 * Drives the shared scene through game updates and launches, then checks the captured console log,
 * the persistent folder and static fields of the updater and loader. Tests note the log's length
 * before acting and search only past that mark, so lines from the boot or earlier tests can't
 * satisfy them. Serve writes a one-file update list into the served tree, and Update queues a
 * background update and waits for its closing -1 progress line. URLs, time scale, queues and
 * loader state are put back in finally blocks, because every class in the Scene collection shares
 * these statics.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Scene")]
public class MiniGameTests
{
    readonly SceneFixture scene;

    public MiniGameTests(SceneFixture scene)
    {
        this.scene = scene;
    }

    /// <summary>
    /// Read fresh on each call, so it reflects whatever a game launch or return last set on the
    /// canvas scaler.
    /// </summary>
    static Vector2 Canvas { get { return GameObject.Find("UIS/Canvas").GetComponent<CanvasScaler>().referenceResolution; } }

    [Fact]
    public void HallStartDownloadsLaunchesAndLeavesGame119()
    {
        // The hall's Start asked for game 119: its changed file came down, its Lua ran, and it went back.
        string log = scene.Log;
        string served = Path.Combine(scene.Root, "UpdateServer", "119", "Android");
        Assert.Contains("GameID=1119", log);
        // Only files whose entries changed are fetched, so messagetag must not appear.
        Assert.Contains("2 update: luascripts.u3d", log);
        Assert.DoesNotContain("2 update: messagetag.u3d", log);
        // Served names carry a _1 suffix that the saved copies drop, e.g. luascripts_1.u3d is
        // stored as 119/luascripts.u3d beside the copied list.
        Assert.Equal(File.ReadAllText(Path.Combine(served, "AssetsList_1.ini")), File.ReadAllText(Path.Combine(scene.Persistent, "119", "AssetsList.ini")));
        Assert.Equal(File.ReadAllBytes(Path.Combine(served, "luascripts_1.u3d")), File.ReadAllBytes(Path.Combine(scene.Persistent, "119", "luascripts.u3d")));
        // The download must end before the game starts, and the game must start before the hall
        // resumes.
        Assert.True(log.IndexOf("DownLoadResEnd:119") < log.IndexOf("StartGame 119"));
        Assert.True(log.IndexOf("StartGame 119") < log.IndexOf("ResumeGameCenter"));
        // Lua was set up at 1280 by 720 for the game, yet after the return the canvas is back at
        // 1920 by 1080 and the hall's bottom panel shows again.
        Assert.Contains("InitLua() width:1280height:720", log);
        Assert.Equal(new Vector2(1920, 1080), Canvas);
        Assert.True(GameObject.Find("UIS/Canvas/Panel/panel_down").activeSelf);
        // Leaving clears the loader: no game bundles remain and the current game ID is 0.
        Assert.False(UnityToLua.IsInGame());
        Assert.Empty(AssetsBundleControl.GameAssetsDic);
        Assert.Equal(0, AssetsBundleControl.m_nGameID);
        // No progress after the -1 that ends the download.
        int end = log.IndexOf("OnDownLoadProgress 119 -1");
        Assert.True(end > 0);
        // LastIndexOf with a start index searches backward from the resume line, so it finds the
        // last progress report before it; equality with the -1 report means none came after.
        Assert.Equal(end, log.LastIndexOf("OnDownLoadProgress 119", log.IndexOf("ResumeGameCenter")));
    }

    [Fact]
    public void WithTheVersionServerDownCompleteLocalFilesStillLaunch()
    {
        // Saved so the finally block can restore the version server for the tests that follow.
        string versions = GameCentreUpdate.urlUpdateSvrArray[GameCentreUpdate.s_nURLEnviroment];
        int mark = scene.Log.Length;
        try
        {
            // Port 1 on loopback is where the test expects no server, so the version request
            // fails.
            GameCentreUpdate.urlUpdateSvrArray[GameCentreUpdate.s_nURLEnviroment] = "127.0.0.1:1";
            GameResUpdate.m_listGameNewVersion.Remove(119);
            UnityToLua.luaMgr.DoString("Unity_SetGameID(119, 1280, 720)");
            Assert.True(scene.RunUntil(() => scene.Log.IndexOf("ResumeGameCenter", mark) > 0, 20));
            string log = scene.Log.Substring(mark);
            // With no answer, both version numbers are logged as -1, and the game still starts
            // before the hall resumes.
            Assert.Contains("BigVersion= -1  AssetsVersion= -1", log);
            Assert.True(log.IndexOf("StartGame 119") < log.IndexOf("ResumeGameCenter"));
        }
        finally
        {
            GameCentreUpdate.urlUpdateSvrArray[GameCentreUpdate.s_nURLEnviroment] = versions;
        }
    }

    [Fact]
    public void AGameTheVersionServerLacksShowsTheConnectErrorForTwoSeconds()
    {
        // ConnectToUpdate's two steps, with the version socket's answer handled before its message goes up.
        int mark = scene.Log.Length;
        // Set as if a download of game 5 were running, so the connection is handled as a game
        // resource update.
        GameResUpdate.m_nDownLoadingGameID = 5;
        ConnectUpdate.Instance._bGameResUpdate = true;
        ConnectUpdate.Instance.ConnectUpdateServer("127.0.0.1", scene.Versions.Port, 1005, GameCentreUpdate.m_myPlatformID);
        // SpinWait waits in real time without stepping frames, so the answer is handled while no
        // frame has run since the connect.
        Assert.True(SpinWait.SpinUntil(() => scene.Log.IndexOf("By ConnectedUpdate", mark) > 0, 5000));
        // The download message goes up afterwards with 60 seconds, yet one frame later the panel
        // must show the connect error instead.
        UnityToLua.ShowMessageBlackPanel(FrameTips.m_strDownLoadApkVersionFile, 60);
        StandIn.Step();
        GameObject waiting = GameObject.Find("UIS/Canvas/Panel/panel_centerfront/Waiting");
        Assert.Equal(FrameTips.m_strConnectToUpdateServerError, waiting.transform.Find("message").GetComponent<Text>().text);
        // The error panel hides itself within three seconds of frames.
        Assert.True(scene.RunUntil(() => !waiting.activeSelf, 3));
    }

    [Fact]
    public void ALoadPastItsTimeoutStopsAndOneAlreadyLoadedIsNotFailedLater()
    {
        // Fifteen seconds of game time pass in one frame, before the loader's next step.
        string manifest = AppConst.mLluaPath + "119/StreamingAssets";
        int mark = scene.Log.Length;
        try
        {
            Time.timeScale = 1000;
            AssetsBundleControl.m_nGameID = 119;
            AssetsBundleControl.m_bLoadGameAB = true;
            StandIn.Step();
            StandIn.Step();
            StandIn.Step();
            // The timed-out load resets the game ID to 0, keeps no bundles and never logs
            // StartGame.
            Assert.Equal(0, AssetsBundleControl.m_nGameID);
            Assert.Empty(AssetsBundleControl.GameAssetsDic);
            Assert.DoesNotContain("StartGame", scene.Log.Substring(mark));

            // A null entry under the manifest key stands for a manifest already loaded; two more
            // fast frames must not fail it, so the ID stays 119 and the entry survives.
            GameCentreUpdate.ABC.GameABManiFest[manifest] = null;
            AssetsBundleControl.m_nGameID = 119;
            AssetsBundleControl.m_bLoadGameAB = true;
            StandIn.Step();
            StandIn.Step();
            Assert.Equal(119, AssetsBundleControl.m_nGameID);
            Assert.True(GameCentreUpdate.ABC.GameABManiFest.ContainsKey(manifest));
        }
        finally
        {
            Time.timeScale = 1;
            GameCentreUpdate.ABC.GameABManiFest.Remove(manifest);
            AssetsBundleControl.m_nGameID = 0;
        }
    }

    [Fact]
    public void AUiRequestClearsTheQueueAndARepeatedBackgroundOneBecomesAUiOne()
    {
        try
        {
            GameResUpdate.PushGameId(5, false);
            GameResUpdate.PushGameId(6, false);
            GameResUpdate.PushGameId(5, false);
            // Pushing 5 again while it waits in the background turns its flag true, while 6 stays
            // false.
            Assert.True(GameResUpdate.m_nGameList[5]);
            Assert.False(GameResUpdate.m_nGameList[6]);
            // A UI request empties the queue before adding itself, so only 7 remains.
            GameResUpdate.PushGameId(7, true);
            Assert.Equal(new[] { 7 }, GameResUpdate.m_nGameList.Keys);
        }
        finally
        {
            // The shared queue is emptied, then one frame lets the updater run against it before
            // other tests.
            GameResUpdate.m_nGameList.Clear();
            StandIn.Step();
        }
    }

    // Serves game g's update list naming one file of two bytes, "ok"; gives back the list.
    string Serve(int g, string assetsUrl, string file)
    {
        // The list goes to UpdateServer/g/Android/AssetsList_1.ini in the temp root, the layout
        // game 119 is served from.
        string dir = Path.Combine(scene.Root, "UpdateServer", g.ToString(), "Android");
        Directory.CreateDirectory(dir);
        string list = "[Option]\r\nAssetsUrl=" + assetsUrl + "\r\nVersionUrl=\r\n[Assets]\r\n" + file + "=444bcb3a3fcf8389296c49467f27e1d6,2\r\n";
        File.WriteAllText(Path.Combine(dir, "AssetsList_1.ini"), list);
        return list;
    }

    // Queues game g in the background and runs until its download ends with -1.
    bool Update(int g, float seconds)
    {
        // Marking first means a -1 line left by an earlier update of the same game can't end the
        // wait at once.
        int mark = scene.Log.Length;
        GameResUpdate.PushGameId(g, false);
        return scene.RunUntil(() => scene.Log.IndexOf("OnDownLoadProgress " + g + " -1", mark) > 0, seconds);
    }

    [Fact]
    public void FailedDownloadsAndWritesLeaveTheGameNotCurrentAndTheQueueMoving()
    {
        string served = "file://" + scene.Root + "/UpdateServer/";
        string game = Path.Combine(scene.Persistent, "43");
        Serve(43, served + "43", "x_1.u3d");
        string urls = GameCentreUpdate.urlArray[GameCentreUpdate.s_nURLEnviroment];
        int mark = scene.Log.Length;
        try
        {
            // A base with no lists under it makes the version-list download fail; finally restores
            // the real base even if the wait times out.
            GameCentreUpdate.urlArray[GameCentreUpdate.s_nURLEnviroment] = served + "none/";
            GameResUpdate.PushGameId(43, false);
            Assert.True(scene.RunUntil(() => scene.Log.IndexOf("DownLoad UPDATE_ASSETS_LIST  error", mark) > 0, 5));
        }
        finally
        {
            GameCentreUpdate.urlArray[GameCentreUpdate.s_nURLEnviroment] = urls;
        }
        // The failed version list does not hold up the next update, whose file is not served.
        Assert.True(Update(43, 5));
        // x_1.u3d is not written yet, so the update ends with -1 but saves neither the file nor
        // the list.
        Assert.False(File.Exists(Path.Combine(game, "x.u3d")));
        Assert.False(File.Exists(Path.Combine(game, "AssetsList.ini")));
        // Served, but unlike its MD5: nothing is saved.
        File.WriteAllText(Path.Combine(scene.Root, "UpdateServer", "43", "Android", "x_1.u3d"), "ko");
        Assert.True(Update(43, 5));
        // The wrong content is dropped after the check, so x.u3d still does not exist.
        Assert.False(File.Exists(Path.Combine(game, "x.u3d")));
        // Served as listed, but a folder stands where it is to be written.
        File.WriteAllText(Path.Combine(scene.Root, "UpdateServer", "43", "Android", "x_1.u3d"), "ok");
        // A directory at the target path makes the file write fail.
        Directory.CreateDirectory(Path.Combine(game, "x.u3d"));
        Assert.True(Update(43, 5));
        // The list is not saved when a file write fails, so the game still needs an update.
        Assert.False(File.Exists(Path.Combine(game, "AssetsList.ini")));
        Assert.True(GameResUpdate.GameNeedUpdate(43));
    }

    [Fact]
    public void AStalledDownloadTimesOutAndTheNextGameGetsNoneOfItsFiles()
    {
        // The first request stalls; later ones get two bytes.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        List<TcpClient> held = new List<TcpClient>();
        Task.Run(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    // held is shared with the finally block, so both use the same lock; continue
                    // leaves the lock before the next accept.
                    lock (held) { held.Add(client); if (held.Count == 1) continue; }
                    NetworkStream stream = client.GetStream();
                    new StreamReader(stream).ReadLine();
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok"));
                }
            }
            catch (SocketException) { }
            catch (System.ObjectDisposedException) { }
        });
        try
        {
            Serve(41, "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/41", "x_1.u3d");
            string list = Serve(42, "file://" + scene.Root + "/UpdateServer/42", "y_1.u3d");
            // Game 42's local list is a copy of the served one, so its update has nothing to
            // fetch.
            Directory.CreateDirectory(Path.Combine(scene.Persistent, "42"));
            File.WriteAllText(Path.Combine(scene.Persistent, "42", "AssetsList.ini"), list);
            // Twenty seconds leaves room for game 41's stalled request to reach the downloader's
            // timeout and end with -1.
            Assert.True(Update(41, 20));
            // Game 42 is current: nothing of game 41's list comes down into its folder.
            Assert.True(Update(42, 5));
            Assert.False(File.Exists(Path.Combine(scene.Persistent, "42", "x.u3d")));
        }
        finally
        {
            listener.Stop();
            // Closing the held clients drops the stalled connection.
            lock (held) { held.ForEach(c => c.Close()); }
        }
    }
}
