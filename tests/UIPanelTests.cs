/*
 * Drives the debug panel's buttons and the panels they load into panel_center: menu navigation,
 * login against a local GameServer, the timescale toggle and a picture download logged to the
 * debug text. Tests share one scene, so Dispose restores Time.timeScale and destroys every panel
 * left under panel_center after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FENVEVEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The panels UIPanelControl loads under panel_center, driven by clicks on their prefabs' buttons.
[Collection("Scene")]
public class UIPanelTests : IDisposable
{
    /// <summary>
    /// Shared across the "Scene" collection; gives RunUntil polling, the captured Log and the Root
    /// folder of served files.
    /// </summary>
    readonly SceneFixture scene;

    public UIPanelTests(SceneFixture scene)
    {
        this.scene = scene;
    }

    /// <summary>
    /// Looked up on every access, since panels are created and destroyed between uses.
    /// </summary>
    static Transform Center { get { return GameObject.Find("UIS/Canvas/Panel/panel_center").transform; } }

    static string Shown()
    {
        // Joins every child's name with commas, so "UIS/buyu_Main" means exactly one panel is
        // shown; a leftover panel would add a second entry and fail the comparison.
        return string.Join(",", Enumerable.Range(0, Center.childCount).Select(i => Center.GetChild(i).name));
    }

    // Clicks a button of the panel shown and lets the frame end, so destroyed panels are gone.
    static void Click(string button)
    {
        // Uses only child 0, so it assumes a single panel is shown. Transform.Find takes nested
        // paths such as "askchangepassword/cancel".
        StandIn.Click(Center.GetChild(0).Find(button).gameObject);
        StandIn.Step();
    }

    static GameObject DebugButton(string name)
    {
        return UnityEngine.Object.FindObjectOfType<UIDeBug>().transform.Find(name).gameObject;
    }

    public void Dispose()
    {
        // Resetting timeScale keeps a paused test from freezing later ones. Destroy takes effect
        // at frame end, hence the Step.
        Time.timeScale = 1;
        for (int i = 0; i < Center.childCount; i++)
        {
            UnityEngine.Object.Destroy(Center.GetChild(i).gameObject);
        }
        StandIn.Step();
    }

    [Fact]
    public void MenuRoundTripThroughUserInfoAndChangePassword()
    {
        StandIn.Click(DebugButton("menu"));
        StandIn.Step();
        Assert.Equal("UIS/buyu_Main", Shown());
        Click("userInfo");
        Assert.Equal("UIS/buyu_UserInfo", Shown());
        // The change-password prompt is a hidden child of the user-info panel. Cancel only hides
        // it again, while sure replaces the whole panel.
        GameObject ask = Center.GetChild(0).Find("askchangepassword").gameObject;
        Assert.False(ask.activeSelf);
        Click("changePassword");
        Assert.True(ask.activeSelf);
        Click("askchangepassword/cancel");
        Assert.False(ask.activeSelf);
        Click("changePassword");
        Assert.True(ask.activeSelf);
        Click("askchangepassword/sure");
        Assert.Equal("UIS/buyu_Password", Shown());
        Click("save");
        Assert.Equal("UIS/buyu_Main", Shown());
    }

    [Fact]
    public void LoginConnectsWaitsAndSendsNothingWithAnEmptyField()
    {
        // The login panel's Port is set from server.Port after Start, so the test never depends on
        // a fixed port.
        GameServer server = new GameServer(0);
        server.Start();
        // Sets _G[''] to a handler that logs the call name and the first two arguments; the
        // asserts below look for those lines in scene.Log.
        UnityToLua.luaMgr.DoString("_G[''] = function(name, a) Unity_Log('Lua got ' .. name .. ' ' .. a[0] .. '/' .. a[1]) end");
        try
        {
            StandIn.Click(DebugButton("updateAsset"));
            BYLogin login = Center.GetComponentInChildren<BYLogin>();
            Assert.Equal("127.0.0.1", login.IP);
            login.Port = server.Port;
            GameObject wait = login.transform.Find("wait").gameObject;
            // The wait overlay stays up while connecting. It is only hidden by the bt_Connect
            // reply sent by hand just below.
            Assert.True(scene.RunUntil(() => ClientConnect.Instance.clientSocket != null && ClientConnect.Instance.clientSocket.Connected));
            Assert.True(wait.activeSelf);
            UIManager.MessageHashDistribute(UIButtonType.bt_Connect, 1);
            Assert.False(wait.activeSelf);

            // With the password still blank, clicking login neither shows the wait overlay nor
            // reaches the Lua handler.
            login.userName.text = "player";
            Click("login");
            Assert.False(wait.activeSelf);
            Assert.DoesNotContain("Lua got Login", scene.Log);
            login.userPassword.text = "secret";
            Click("login");
            Assert.True(wait.activeSelf);
            Assert.Contains("Lua got Login player/secret", scene.Log);
            // A login reply of -1 hides the overlay again.
            UIManager.MessageHashDistribute(UIButtonType.bt_Login, -1);
            Assert.False(wait.activeSelf);

            Click("disConnect");
            Assert.False(ClientConnect.Instance.clientSocket.Connected);

            // The login screen hands the user name and password to the script.
            UIClient client = new GameObject("client", typeof(UIClient)).GetComponent<UIClient>();
            // The password field sits on its own object, so both objects are destroyed after the
            // dispatch.
            client.userName = client.gameObject.AddComponent<InputField>();
            client.userPassword = new GameObject("password", typeof(InputField)).GetComponent<InputField>();
            client.userName.text = "ann";
            client.userPassword.text = "pw";
            UIManager.MessageHashDistribute(UIButtonType.bt_Login, null);
            UnityEngine.Object.Destroy(client.gameObject);
            UnityEngine.Object.Destroy(client.userPassword.gameObject);
            Assert.Contains("Lua got Login ann/pw", scene.Log);
        }
        finally
        {
            // Runs even when an assert fails, so the Lua global and the server never outlive the
            // test.
            UnityToLua.luaMgr.DoString("_G[''] = nil");
            server.Stop();
        }
    }

    [Fact]
    public void TimescaleButtonPausesAndRestores()
    {
        GameObject button = DebugButton("timescale");
        // Only a scale of exactly 1 pauses. From 0 or 0.5 the button restores 1, as the third
        // click shows.
        StandIn.Click(button);
        Assert.Equal(0f, Time.timeScale);
        StandIn.Click(button);
        Assert.Equal(1f, Time.timeScale);
        Time.timeScale = 0.5f;
        StandIn.Click(button);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void DownloadSavesTheScenePictureAndReportsItInTheDebugPanel()
    {
        string saved = Path.Combine(Application.streamingAssetsPath, "mypic_jpg.jpg");
        Text shown = UnityEngine.Object.FindObjectOfType<UIDeBug>().showText;
        StandIn.Click(DebugButton("download"));
        // Polls frames until the success text appears, since the download is not finished when the
        // click returns.
        Assert.True(scene.RunUntil(() => shown.text.Contains("下载成功")));
        // The saved file must match the served login_ad.jpg byte for byte.
        Assert.Equal(File.ReadAllBytes(Path.Combine(scene.Root, "UpdateServer", "Res", "login_ad.jpg")), File.ReadAllBytes(saved));
        // Newest first, with the caller's file and line.
        Assert.Matches("^[^\\n]*" + Regex.Escape(saved) + " 【下载成功！】 格式:RGB24， 大小:160B， 高:8，宽:8\\n[^\\n]*UIPanelControl.cs:\\d+</color>", shown.text);
        StandIn.Click(DebugButton("clean"));
        StandIn.Step();
        // Clean empties the debug text by the end of the next frame.
        Assert.Equal("", shown.text);
    }
}
