/*
 * Exercises the update flow: a whole player run against a served folder that lacks a listed file,
 * hot-update downloads that fail on a bad MD5 or an unsaveable path, the app-version check, and
 * the big-version APK prompt, download and install. GameCentreUpdate and APKUpdate keep static and
 * singleton state that later tests read. Each test saves what it changes and restores it in a
 * finally block, then clears the quit flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Scene")]
public class UpdateTests
{
    readonly SceneFixture scene;

    public UpdateTests(SceneFixture scene)
    {
        this.scene = scene;
    }

    /// <summary>
    /// Null until a message box opens; looked up afresh each time.
    /// </summary>
    static GameObject AskPanel { get { return GameObject.Find("UIS/Canvas/Panel/panel_center/AskPanel"); } }

    [Fact]
    public void AListedFileMissingOnTheServerEndsInTheErrorBoxWhoseOkQuits()
    {
        // Works in its own copy of Assets and the served files, so deleting _luascripts_2 leaves
        // the shared server tree intact.
        string root = Path.Combine(scene.Root, "missing");
        SceneFixture.CopyFolder(Path.Combine(SceneFixture.RepoRoot, "Assets"), Path.Combine(root, "Assets"));
        SceneFixture.CopyServed(Path.Combine(root, "UpdateServer"));
        File.Delete(Path.Combine(root, "UpdateServer", "1", "Android", "_luascripts_2"));
        string output = SceneFixture.RunPlayer(root, "127.0.0.1:" + scene.Versions.Port, "file://" + root + "/UpdateServer/", 8);
        Assert.Contains("更新资源失败 www error", output);
        // The player's screen dump must list AskPanel under panel_center, which shows the error
        // box opened.
        Assert.Matches(@"\[screen\] panel_center:.* AskPanel", output);

        // The box's ok is checked in-process: it requests quit. The flag is reset and a frame
        // passed so the box is gone before the next test.
        GameCentreUpdate.ShowErrByMessageBox("更新资源失败!");
        Assert.Equal("更新资源失败!", AskPanel.transform.Find("Message").GetComponent<Text>().text);
        StandIn.Click(AskPanel.transform.Find("ok").gameObject);
        Assert.True(StandIn.QuitRequested);
        StandIn.QuitRequested = false;
        StandIn.Step();
    }

    [Fact]
    public void AFileUnlikeItsMd5OrOneThatCannotBeSavedStopsTheUpdateBeforeTheListIsWritten()
    {
        // One listed file changed on the way; one lies in a folder the client lacks.
        string folder = Path.Combine(scene.Root, "hot") + "/";
        string served = Path.Combine(scene.Root, "hotserved", "1", "Android");
        Directory.CreateDirectory(folder);
        Directory.CreateDirectory(Path.Combine(served, "sub"));
        // a_2 is listed with the MD5 of "sent" and size 4, but the server sends "changed", so the
        // hashes differ. sub/b_2 matches "new" and its 3 bytes, yet the client folder has no sub
        // directory to save it in.
        File.WriteAllText(Path.Combine(served, "a_2"), "changed");
        File.WriteAllText(Path.Combine(served, "sub", "b_2"), "new");
        // The asset list text is kept so the finally block can restore it even if the update
        // rewrites it.
        string list = Path.Combine(scene.Persistent, "1", "AssetsList.ini");
        string listText = File.ReadAllText(list);
        string assetPath = GameCentreUpdate.m_strGameAssetPath;
        string serverText = GameCentreUpdate.m_strServerGameVersion;
        GameCentreUpdate update = GameCentreUpdate.Instance;
        // The live dictionaries are copied, because each pass clears them.
        var serverFiles = new Dictionary<string, HotUpdateFileInfo>(update.m_ServerResFileVersion);
        var localFiles = new Dictionary<string, HotUpdateFileInfo>(update.m_LocalResVersion);
        // Uppercase hex without dashes; the listed hashes must use the same form.
        Func<string, string> md5 = text => BitConverter.ToString(MD5.HashData(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        try
        {
            GameCentreUpdate.m_strGameAssetPath = folder;
            // Each entry runs alone, so each failure must raise its own error box.
            foreach (string entry in new[] { "a_2=" + md5("sent") + ",4", "sub/b_2=" + md5("new") + ",3" })
            {
                update.m_ServerResFileVersion.Clear();
                update.m_LocalResVersion.Clear();
                // Builds an INI-style server version text whose AssetsUrl points at hotserved and
                // whose Assets section lists one entry.
                GameCentreUpdate.m_strServerGameVersion = "[Option]\r\nAssetsUrl=file://" + scene.Root + "/hotserved/\r\n[Assets]\r\n" + entry + "\r\n";
                update.CompareVersionFile();
                // DownLoadRes is a private instance method, hence the reflection call.
                typeof(GameCentreUpdate).GetMethod("DownLoadRes", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(update, null);
                Assert.True(scene.RunUntil(() => AskPanel != null, 3));
                // Stops the pending timeout check so it cannot fire during a later pass or test.
                update.StopTimeoutCheck();
                StandIn.Click(AskPanel.transform.Find("ok").gameObject);
                StandIn.QuitRequested = false;
                StandIn.Step();
            }
            Assert.False(File.Exists(folder + "a"));
            // Neither failure may leave a saved file named a or a rewritten asset list.
            Assert.Equal(listText, File.ReadAllText(list));
        }
        finally
        {
            update.StopTimeoutCheck();
            StandIn.QuitRequested = false;
            File.WriteAllText(list, listText);
            GameCentreUpdate.m_strGameAssetPath = assetPath;
            GameCentreUpdate.m_strServerGameVersion = serverText;
            update.m_ServerResFileVersion.Clear();
            update.m_LocalResVersion.Clear();
            // Copies the saved entries back into the same dictionary objects that were cleared.
            foreach (var kv in serverFiles) update.m_ServerResFileVersion.Add(kv.Key, kv.Value);
            foreach (var kv in localFiles) update.m_LocalResVersion.Add(kv.Key, kv.Value);
        }
    }

    [Fact]
    public void AThreePartAppVersionIsComparedByItsFirstPart()
    {
        string version = StandIn.Version;
        // Only log text written after this mark is searched, so an earlier identical line cannot
        // pass the test.
        int mark = scene.Log.Length;
        try
        {
            // With "1.2.3" only the leading 1 is compared, which the log reports as Server:1
            // Local:1.
            StandIn.Version = "1.2.3";
            APKUpdate.Instance.GetAPKVersionFiles();
            Assert.True(scene.RunUntil(() => scene.Log.IndexOf("版本一致无需更新.Server:1 Local:1", mark) > 0));
        }
        finally
        {
            StandIn.Version = version;
            // Restores the version and returns to the hall phase.
            GameCentreUpdate.SetGamePhase(GamePhase.GamePhase_InHall);
        }
    }

    [Fact]
    public void ANewBigVersionAsksThenDownloadsAndInstallsTheApk()
    {
        string apk = Path.Combine(scene.Persistent, "1", "hall.apk");
        try
        {
            // Raising s_BigVersion to 2 makes the check offer a new version, as the asserted
            // prompt shows.
            GameCentreUpdate.s_BigVersion = 2;
            APKUpdate.Instance.GetAPKVersionFiles();
            Assert.True(scene.RunUntil(() => AskPanel != null));
            Assert.Equal("检测到新版本，是否下载安装？", AskPanel.transform.Find("Message").GetComponent<Text>().text);
            StandIn.Click(AskPanel.transform.Find("ok").gameObject);
            // Waits until the install is requested for the downloaded path. The file must then
            // equal the served hall.apk.
            Assert.True(scene.RunUntil(() => StandInActivity.LastInstallRequest == apk));
            Assert.Equal(File.ReadAllBytes(Path.Combine(scene.Root, "UpdateServer", "1", "Android", "hall.apk")), File.ReadAllBytes(apk));
            Assert.True(APKUpdate.m_bQuitAPP);
            // With m_bQuitAPP set, a pause followed by a resume requests quit.
            StandIn.Pause(true);
            StandIn.Pause(false);
            Assert.True(StandIn.QuitRequested);

            // Already downloaded: OK installs what is there.
            StandIn.QuitRequested = false;
            StandInActivity.LastInstallRequest = null;
            // The existing file is overwritten with "kept". The second prompt then offers install
            // only, and the unchanged content shows nothing was downloaded again.
            File.WriteAllText(apk, "kept");
            APKUpdate.Instance.GetAPKVersionFiles();
            Assert.True(scene.RunUntil(() => AskPanel != null));
            Assert.Equal("检测到新版本已下载，是否安装？", AskPanel.transform.Find("Message").GetComponent<Text>().text);
            StandIn.Click(AskPanel.transform.Find("ok").gameObject);
            Assert.Equal(apk, StandInActivity.LastInstallRequest);
            Assert.Equal("kept", File.ReadAllText(apk));

            // Cancel quits at once.
            StandIn.Step();
            APKUpdate.Instance.GetAPKVersionFiles();
            // Also waits for activeSelf, since a box from the previous pass may still be found.
            Assert.True(scene.RunUntil(() => AskPanel != null && AskPanel.activeSelf));
            StandIn.Click(AskPanel.transform.Find("no").gameObject);
            Assert.True(StandIn.QuitRequested);
            StandIn.QuitRequested = false;

            // Entering the hall deletes old packages.
            GameCentreUpdate.SetGamePhase(GamePhase.GamePhase_InHall);
            Assert.False(File.Exists(apk));
        }
        finally
        {
            // The closed boxes go at the end of the frame.
            StandIn.Step();
            GameCentreUpdate.s_BigVersion = 1;
            APKUpdate.m_bQuitAPP = false;
            StandIn.QuitRequested = false;
        }
    }
}
