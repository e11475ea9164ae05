/*
 * Makes one temp copy of the repository's Assets and served update tree, points the Player's
 * StandIn paths and URL tables at it, starts the version server and boots until the hall returns
 * from its first game. Console output is teed into LogCapture so tests search the whole run's text
 * through Log, and RunUntil steps frames against a deadline. Dispose stops the server and deletes
 * the temp root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The one scene the tests share, built by the Player's own builder over a copy of the repository's
// content in a temp folder, with the version server running in-process on 127.0.0.1.
public class SceneFixture : IDisposable
{
    public readonly string Root;
    public readonly string Persistent;
    public readonly VersionServer Versions;
    public readonly List<float> BootProgress = new List<float>();
    readonly LogCapture capture;

    public SceneFixture()
    {
        // A GUID in the folder name keeps separate runs apart.
        Root = Path.Combine(Path.GetTempPath(), "scene-" + Guid.NewGuid().ToString("N"));
        CopyFolder(Path.Combine(RepoRoot, "Assets"), Path.Combine(Root, "Assets"));
        CopyServed(Path.Combine(Root, "UpdateServer"));
        Persistent = Path.Combine(Root, "persistent");
        LogSystem.SetSavePath(Path.Combine(Root, "DebugLog.log"));
        // Capture starts before the server and the build, so every boot line lands in Log.
        capture = new LogCapture(Console.Out);
        Console.SetOut(capture);

        Versions = new VersionServer(0, Path.Combine(Root, "UpdateServer"), 1);
        Versions.Start();
        StandIn.DataRoot = Root;
        StandIn.PersistentDataPath = Persistent;
        // Both URL tables are set before SceneBuilder.Build, so the boot asks this server and
        // reads this copy.
        GameCentreUpdate.urlUpdateSvrArray[GameCentreUpdate.s_nURLEnviroment] = "127.0.0.1:" + Versions.Port;
        GameCentreUpdate.urlArray[GameCentreUpdate.s_nURLEnviroment] = ResourceUrl;
        SceneBuilder.Build();
        // Each frame records the hall download progress, and stepping stops once the hall has
        // resumed, within 30 seconds.
        Assert.True(StandIn.Run(30, () =>
        {
            BootProgress.Add(GameCentreUpdate.m_fHallDownloadResProgress);
            return Log.Contains("ResumeGameCenter");
        }), "the boot did not reach Lua's Start and come back from the game it asks for");
    }

    public static string RepoRoot
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the test binaries to the first folder holding Assets/StreamingAssets.
            while (!Directory.Exists(Path.Combine(dir, "Assets", "StreamingAssets")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }

    public string ResourceUrl { get { return "file://" + Root + "/UpdateServer/"; } }

    public string Log { get { return capture.Text; } }

    // Steps frames until the condition holds; false when the time runs out first.
    public bool RunUntil(Func<bool> condition, float seconds = 10)
    {
        return StandIn.Run(seconds, condition);
    }

    // Runs the Player in its own process on content under root, and gives back what it printed.
    public static string RunPlayer(string root, string versionServer, string resourceUrl, float seconds)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--root", root,
            "--persistent", Path.Combine(root, "persistent"), "--version-server", versionServer,
            "--resource-url", resourceUrl, "--time-limit", seconds.ToString() })
        {
            start.ArgumentList.Add(arg);
        }
        using (Process process = Process.Start(start))
        {
            // Reading to the end before WaitForExit keeps the child from blocking on a full output
            // pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }

    // The served update lists name the resource server; here it is the copy, reached by file://.
    public static void CopyServed(string to)
    {
        CopyFolder(Path.Combine(RepoRoot, "UpdateServer"), to);
        foreach (string ini in Directory.GetFiles(to, "*.ini", SearchOption.AllDirectories))
        {
            File.WriteAllText(ini, File.ReadAllText(ini).Replace("http://127.0.0.1:8000/", "file://" + Path.GetDirectoryName(to) + "/UpdateServer/"));
        }
    }

    public static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
        {
            // Existing files are overwritten; subfolders are copied by recursion.
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
        }
        foreach (string dir in Directory.GetDirectories(from))
        {
            CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }

    public void Dispose()
    {
        Versions.Stop();
        Directory.Delete(Root, true);
    }

    /// <summary>
    /// Tees every write to the real console and keeps a copy; TextWriter's other Write overloads
    /// fall back on these two in the base class.
    /// </summary>
    class LogCapture : TextWriter
    {
        readonly TextWriter inner;
        readonly StringBuilder text = new StringBuilder();

        public LogCapture(TextWriter inner)
        {
            this.inner = inner;
        }

        public override Encoding Encoding { get { return Encoding.UTF8; } }

        /// <summary>
        /// Text and the writes share the lock on text, so a read never sees an append in progress.
        /// </summary>
        public string Text { get { lock (text) { return text.ToString(); } } }

        public override void Write(char value)
        {
            lock (text) { text.Append(value); }
            inner.Write(value);
        }

        public override void Write(string value)
        {
            lock (text) { text.Append(value); }
            inner.Write(value);
        }
    }
}

/// <summary>
/// xUnit builds one SceneFixture for all classes tagged Scene and does not run those classes in
/// parallel.
/// </summary>
[CollectionDefinition("Scene")]
public class SceneCollection : ICollectionFixture<SceneFixture>
{
}
