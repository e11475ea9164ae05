/*
 * Each test drives the shared scene through StandIn, which steps frames, clicks, drags and sets
 * keys, axes and platform, then checks statics, PlayerPrefs, files or log lines written after a
 * mark. Global state a test changes, such as PlayerPrefs keys, static volumes, Language.La,
 * InputManager.InputM, TimeControl.TC, the log path, Lua globals and the platform, is put back in
 * finally, usually followed by one Step so deferred Destroy calls finish before the next test. The
 * Lua helper runs code through the scene's Lua manager and returns its first result or null.
 */
using System;
using System.IO;
using System.Linq;
using FENVEVEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Sound and options, language, the joystick map, the game clock, the log file, the web view and the Lua demos.
[Collection("Scene")]
public class SettingsTests
{
    readonly SceneFixture scene;

    public SettingsTests(SceneFixture scene)
    {
        this.scene = scene;
    }

    static object Lua(string code) => UnityToLua.luaMgr.DoString(code)?.FirstOrDefault();

    string Since(int from) => scene.Log.Substring(from);

    // Saves the keys' strings; the action puts them back (deleting those that were absent).
    static Action KeepPrefs(params string[] keys)
    {
        // Absent keys are kept as null so the restore deletes them rather than writing an empty
        // string.
        string[] old = keys.Select(k => PlayerPrefs.HasKey(k) ? PlayerPrefs.GetString(k) : null).ToArray();
        return () =>
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (old[i] == null) PlayerPrefs.DeleteKey(keys[i]); else PlayerPrefs.SetString(keys[i], old[i]);
            }
        };
    }

    // A second SoundControl on the scene's object with the scene's key names starts as the scene's did.
    static void StartSound(SoundControl sceneSound, string sound, string music, string voice)
    {
        // The prefs are written before AddComponent, so the new component starts from these
        // values.
        PlayerPrefs.SetString(sceneSound.soundSaveName, sound);
        PlayerPrefs.SetString(sceneSound.musicSaveName, music);
        PlayerPrefs.SetString(sceneSound.VoiceStateName, voice);
        SoundControl s = sceneSound.gameObject.AddComponent<SoundControl>();
        s.aaaaa = new AudioClip[] { AudioClip.Create("tap", 1, 1, 44100, false) };
        s.soundSaveName = sceneSound.soundSaveName;
        s.musicSaveName = sceneSound.musicSaveName;
        s.VoiceStateName = sceneSound.VoiceStateName;
        // One frame lets the new component start and set the static volumes; it is then destroyed
        // so only the scene's own component stays.
        StandIn.Step();
        UnityEngine.Object.Destroy(s);
    }

    [Fact]
    public void SavedVolumesAreClampedMutePlaysNothingAndTheVoiceToggleRestoresTheSavedVolumes()
    {
        SoundControl sceneSound = GameObject.Find("ClientObject").GetComponent<SoundControl>();
        Action restore = KeepPrefs(sceneSound.soundSaveName, sceneSound.musicSaveName, sceneSound.VoiceStateName, "MusicVolumnKey", "EffectVolumnKey");
        float sound = SoundControl.soundVolume, music = SoundControl.musicVolume, voice = SoundControl.voiceState;
        GameObject go = new GameObject("options"), option = null;
        try
        {
            // 1.7 is clamped to 1 while 0.5 passes, and an empty voice state does not mute.
            StartSound(sceneSound, "0.5", "1.7", "");
            Assert.Equal(new[] { 0.5f, 1f }, new[] { SoundControl.soundVolume, SoundControl.musicVolume });
            AudioSource synced = go.AddComponent<SoundVolumeSync>().GetComponent<AudioSource>();
            // The synced source picks up the new sound volume on the next frame.
            SoundControl.SetSoundVolume(0.25f);
            StandIn.Step();
            Assert.Equal(0.25f, synced.volume);
            int from = scene.Log.Length;
            SoundControl.PlaySound("tap");
            Assert.Contains("PlayClipAtPoint tap at " + Vector3.zero + " volume 0.25", Since(from));

            // The options screen as the menu opens it: a drag on the music slider reaches the music's
            // AudioSource; voice off zeroes both and keeps sliders out; on restores the volumes saved under the option keys.
            UIManager.MessageHashDistribute(UIButtonType.bt_menu);
            Transform center = GameObject.Find("UIS/Canvas/Panel/panel_center").transform;
            StandIn.Click(center.GetChild(0).Find("option").gameObject);
            StandIn.Step();
            option = center.GetChild(0).gameObject;
            GameObject musicSlider = option.transform.Find("music").gameObject, voiceToggle = option.transform.Find("voice").gameObject;
            AudioSource musicSource = sceneSound.GetComponent<AudioSource>();
            // From a music volume of 1, a drag of -30 leaves 0.7 on the music's AudioSource.
            StandIn.Drag(musicSlider, new Vector2(-30, 0));
            StandIn.Step();
            Assert.Equal(0.7f, musicSource.volume, 3);
            StandIn.Click(voiceToggle);
            // While voice is off, a drag does not lift the music above 0.
            StandIn.Drag(musicSlider, new Vector2(10, 0));
            StandIn.Step();
            Assert.Equal(0f, musicSource.volume);
            from = scene.Log.Length;
            SoundControl.PlaySound("tap");
            Assert.DoesNotContain("PlayClipAtPoint", Since(from));
            Assert.Equal(new[] { 0f, 0f }, new[] { SoundControl.soundVolume, SoundControl.musicVolume });
            // Voice on reads these option keys: 2 is clamped to 1 for sound, and 0.3 is taken for
            // music.
            PlayerPrefs.SetString("MusicVolumnKey", "0.3");
            PlayerPrefs.SetString("EffectVolumnKey", "2");
            StandIn.Click(voiceToggle);
            Assert.Equal(new[] { 1f, 0.3f }, new[] { SoundControl.soundVolume, SoundControl.musicVolume });
            StandIn.Drag(musicSlider, new Vector2(-20, 0));
            Assert.Equal(0.6f, SoundControl.musicVolume, 3);

            // Saved mute: the saved volumes are not read.
            StartSound(sceneSound, "0.5", "0.5", "0");
            from = scene.Log.Length;
            SoundControl.PlaySound("tap");
            Assert.DoesNotContain("PlayClipAtPoint", Since(from));
            Assert.Equal(new[] { 0f, 0f }, new[] { SoundControl.soundVolume, SoundControl.musicVolume });
        }
        finally
        {
            restore();
            SoundControl.soundVolume = sound;
            SoundControl.musicVolume = music;
            SoundControl.voiceState = voice;
            UnityEngine.Object.Destroy(go);
            UnityEngine.Object.Destroy(option);
            // Destroy takes effect at the end of a frame, so one Step clears the objects before
            // other tests run.
            StandIn.Step();
        }
    }

    [Fact]
    public void LanguageItemsTakeTheChineseBundleAndRefreshOnChange()
    {
        // La is saved and cleared so the test watches a fresh load, and it is put back in finally.
        Language before = Language.La;
        Language.La = null;
        GameObject label = new GameObject("lang_text", typeof(Text), typeof(LanguageItem));
        GameObject icon = new GameObject("lang_icon", typeof(Image), typeof(LanguageItem));
        label.GetComponent<LanguageItem>().key = icon.GetComponent<LanguageItem>().key = "ok";
        Text text = label.GetComponent<Text>();
        GameObject late = null;
        try
        {
            // Within three seconds of frames the label takes the Chinese bundle's text for key ok
            // and its font, and the icon gets a sprite.
            Assert.True(scene.RunUntil(() => text.text == "确定", 3));
            Assert.NotNull(icon.GetComponent<Image>().sprite);
            Assert.Same(Language.La.fonts, text.font);
            Font font = text.font;

            // A missing bundle loads nothing and the next one still loads. A bundle with no font, no
            // sprite and a blank and a comma-less line: the text changes, the font stays, the sprite goes.
            File.WriteAllText(scene.Root + "/Assets/StreamingAssets/english", "=== assets/language/language.txt\nkey,value\n\nnote\nok,OK\n");
            // A missing bundle is asked for first, to show that its failure does not block the
            // next change.
            Language.La.ChangeLanguage("none");
            StandIn.Step();
            Language.La.ChangeLanguage("english");
            Assert.True(scene.RunUntil(() => text.text == "OK", 3));
            Assert.Same(font, text.font);
            Assert.Null(icon.GetComponent<Image>().sprite);
            // An item made after the load shows its text at once.
            late = new GameObject("lang_late", typeof(Text), typeof(LanguageItem));
            late.GetComponent<LanguageItem>().key = "ok";
            StandIn.Step();
            Assert.Equal("OK", late.GetComponent<Text>().text);
        }
        finally
        {
            UnityEngine.Object.Destroy(label);
            UnityEngine.Object.Destroy(icon);
            UnityEngine.Object.Destroy(late);
            StandIn.Step();
            Language.La = before;
        }
    }

    [Fact]
    public void ARebindKeptAfterSaveSurvivesANewInitAndAxesTakeTheInvertSign()
    {
        // Save writes here; the file must not exist yet, so Init starts from the default map.
        string saved = scene.Persistent + "/InputData/InputData";
        Assert.False(File.Exists(saved));
        try
        {
            InputManager.Init();
            InputManager input = InputManager.InputM;
            StandIn.SetKey(KeyCode.Joystick1Button0, true);
            StandIn.Step();
            // The press counts as down and held on its first frame only, and the release as up on
            // the next.
            Assert.True(input.GetButtonDown("A") && input.GetButton("A"));
            StandIn.Step();
            Assert.False(input.GetButtonDown("A"));
            StandIn.SetKey(KeyCode.Joystick1Button0, false);
            StandIn.Step();
            Assert.True(input.GetButtonUp("A") && !input.GetButton("A"));

            StandIn.SetAxis(JoyStickAxis.H_L, 0.5f);
            // An invert of 0 keeps the sign, while a negative one, here -0.1, flips 0.5 to -0.5.
            input.SetHLInvert(0);
            Assert.Equal(0.5f, input.GetHorizontalL());
            input.SetHLInvert(-0.1f);
            Assert.Equal(-0.5f, input.GetHorizontalL());
            input.SetButtonKeycode("A", "Joystick1Button5");
            // Z is not in the map, and the later check shows this rebinding adds nothing.
            input.SetButtonKeycode("Z", "Joystick1Button5");
            input.Save();

            // A second Init reads the saved file: the invert and A's new button survive, and
            // SELECT keeps its default button.
            InputManager.Init();
            input = InputManager.InputM;
            Assert.Equal(-0.5f, input.GetHorizontalL());
            Assert.False(input.JSA.AxisDic.ContainsKey("Z"));
            Assert.Equal("Joystick1Button9", input.JSA.AxisDic["SELECT"]);
            StandIn.SetKey(KeyCode.Joystick1Button5, true);
            StandIn.Step();
            Assert.True(input.GetButtonDown("A"));
        }
        finally
        {
            StandIn.SetKey(KeyCode.Joystick1Button5, false);
            StandIn.SetAxis(JoyStickAxis.H_L, 0);
            StandIn.Step();
            // Deleting the file and clearing InputM leave later tests with the default map.
            File.Delete(saved);
            InputManager.InputM = null;
        }
    }

    [Fact]
    public void ClockCountsRealSecondsStopsGameDaysWhilePausedAndSaveTimeKeepsBoth()
    {
        TimeControl sceneClock = TimeControl.TC;
        Action restore = KeepPrefs("NowTime", "NowTimeUnSacle");
        // With no saved NowTime, Init starts the game clock at the value asserted below.
        PlayerPrefs.DeleteKey("NowTime");
        try
        {
            TimeControl.Init();
            TimeControl clock = TimeControl.TC;
            Assert.Equal(737300UL, clock.NowTime);
            // Paused with a zero time scale, the unscaled count still rises with real time,
            // reaching 2 only after about a second, while NowTime holds.
            clock.TimePase = true;
            Time.timeScale = 0;
            float start = Time.realtimeSinceStartup;
            Assert.True(scene.RunUntil(() => { clock.UpdateTime(); return clock.NowTimeUnSacle == 2; }, 3));
            Assert.True(Time.realtimeSinceStartup - start >= 0.95f);
            Assert.Equal(737300UL, clock.NowTime);
            clock.TimePase = false;
            // Unpaused, the game clock moves on by one, and NowTimeString formats the new value.
            Assert.True(scene.RunUntil(() => { clock.UpdateTime(); return clock.NowTime == 737301; }, 3));
            Assert.Equal("2020-01-02", clock.NowTimeString);
            // SaveTime stores both counts and the next Init reads them back; the unscaled count
            // has reached 3 by then.
            clock.SaveTime();

            TimeControl.Init();
            Assert.Equal(new[] { 737301UL, 3UL }, new[] { TimeControl.TC.NowTime, TimeControl.TC.NowTimeUnSacle });
        }
        finally
        {
            Time.timeScale = 1;
            TimeControl.TC = sceneClock;
            restore();
        }
    }

    [Fact]
    public void LogIsWrittenOnlyPastTwoKilobytesAndPaidAnswersReachOnPayResponseWithTheirType()
    {
        string file = scene.Persistent + "/logs/big.log";
        // Flush writes what is pending to the scene log before the path moves.
        LogSystem.Flush();
        LogSystem.SetSavePath(file);
        try
        {
            // A line under the 2 KB threshold stays buffered; the 2048-character line pushes both
            // out to the file.
            LogSystem.Log("short line");
            Assert.False(File.Exists(file));
            LogSystem.Log(new string('x', 2048));
            Assert.Contains("short line", File.ReadAllText(file));

            // OnPayResponse is replaced by a handler that records kind=msg pairs, and oldPay keeps
            // the original for finally.
            Lua("oldPay = OnPayResponse pays = {} function OnPayResponse(kind, msg) table.insert(pays, kind .. '=' .. msg) end");
            StandInActivity.AnswerPaid = true;
            Lua("Unity_RequestUnionPay('o2', 'tn', 'item', 6.5)");
            // The direct message to JavaInterface is recorded as Unknow, and the union pay
            // request, answered by StandInActivity because AnswerPaid is set, as UnionPay, in that
            // order.
            GameObject.Find("JavaInterface").SendMessage("OnPayResponse", "paid");
            Assert.True(scene.RunUntil(() => (string)Lua("return table.concat(pays, ',')") == "Unknow=paid,UnionPay=paid", 2));
        }
        finally
        {
            StandInActivity.AnswerPaid = false;
            Lua("OnPayResponse = oldPay");
            LogSystem.SetSavePath(Path.Combine(scene.Root, "DebugLog.log"));
        }
    }

    [Fact]
    public void WebViewReportsStartThenFinishOrFailWithScreenMarginsAndElsewhereOnlyLogs()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_activity);
        BYActivity activity = UnityEngine.Object.FindObjectOfType<BYActivity>();
        WebViewBehavior view = activity.GetComponent<WebViewBehavior>();
        GameObject page = new GameObject("web", typeof(WebViewBehavior), typeof(WebLoad));
        WebLoad web = page.GetComponent<WebLoad>();
        try
        {
            string url = scene.ResourceUrl + "Res/login_ad.jpg", missing = scene.ResourceUrl + "none.html";
            int from = scene.Log.Length;
            // Margins scale the rect by 1920 for x and 1080 for y: 0.25 gives 480, 0.5 gives 540,
            // 0.125 gives 240 and the last 0.25 gives 270.
            activity.rect = web.rect = new Vector4(0.25f, 0.5f, 0.125f, 0.25f);
            activity.Load(url);
            web.Load(missing);
            Assert.True(view.visibility);
            Assert.Equal(new[] { 480, 540, 240, 270 }, view.margins);
            Assert.Equal(new[] { 480, 540, 240, 270 }, page.GetComponent<WebViewBehavior>().margins);
            // The good URL must log start and then finish, and the missing page start and then
            // fail.
            Assert.True(scene.RunUntil(() => Since(from).Contains("call onLoadFinish : " + url) && Since(from).Contains("call onLoadFail : " + missing), 3));
            Assert.True(Since(from).IndexOf("call onLoadStart : " + url) < Since(from).IndexOf("call onLoadFinish : " + url));
            Assert.Contains("call onLoadStart : " + missing, Since(from));
            StandIn.Click(activity.transform.Find("close").gameObject);
            Assert.False(view.visibility);

            // On another platform, loads and closes only log the Chinese notice and no callbacks
            // run; RunUntil with false just lets 0.2 seconds of frames pass.
            StandIn.Platform = RuntimePlatform.WindowsEditor;
            from = scene.Log.Length;
            activity.Load(url);
            activity.Close();
            web.Load(url);
            scene.RunUntil(() => false, 0.2f);
            Assert.Contains("请发布到真机预览 Load", Since(from));
            Assert.Contains("请发布到真机预览 Close", Since(from));
            // WebLoad's notice ends its line with nothing after it.
            Assert.Contains("请发布到真机预览" + Environment.NewLine, Since(from));
            Assert.DoesNotContain("call onLoad", Since(from));
        }
        finally
        {
            StandIn.Platform = RuntimePlatform.Android;
            UnityEngine.Object.Destroy(activity.gameObject);
            UnityEngine.Object.Destroy(page);
            StandIn.Step();
        }
    }

    [Fact]
    public void LuaDemosRunTheirScriptsAndTheProtobufOneStopsAtTheMissingMessagePb()
    {
        int from = scene.Log.Length;
        GameObject demos = new GameObject("lua_demos", typeof(ULuaTest));
        LuaStringBuffer got = BuYuLuaProtol.LuaGetData;
        try
        {
            // One frame runs the demo scripts, which log their text and instantiate Panel_Loading.
            StandIn.Step();
            Assert.Contains("和第四个附件", Since(from));
            Assert.NotNull(GameObject.Find("Panel_Loading(Clone)"));

            demos.AddComponent<LuaProtobufTest>();
            float start = Time.time;
            // The protobuf demo takes at least two seconds before it stops at the missing
            // message_pb.lua, leaving decoder unset.
            Assert.True(scene.RunUntil(() => Since(from).Contains("by/message_pb.lua"), 4));
            Assert.True(Time.time - start >= 2);
            Assert.Null(Lua("return decoder"));

            // Decode hands LuaGetData's bytes to Lua's decoder (here the test's own).
            Lua("function decoder(s) decoded = s end");
            // The zero byte in the middle must come through, showing that the whole buffer reaches
            // Lua as one string.
            BuYuLuaProtol.LuaGetData = new LuaStringBuffer(new byte[] { 1, 0, 2 });
            LuaProtobufTest.Decode();
            Assert.Equal("1,0,2", Lua("return table.concat({decoded:byte(1, -1)}, ',')"));
        }
        finally
        {
            // Lua globals, the static buffer and the created objects are all put back.
            Lua("decoder = nil decoded = nil");
            BuYuLuaProtol.LuaGetData = got;
            UnityEngine.Object.Destroy(demos);
            UnityEngine.Object.Destroy(GameObject.Find("Panel_Loading(Clone)"));
            StandIn.Step();
        }
    }
}
