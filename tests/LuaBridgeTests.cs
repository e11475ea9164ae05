/*
 * Exercises the C# and Lua bridge from both sides on the static UnityToLua.luaMgr. Lua text run
 * here calls registered Unity_* functions, while C# calls, input, pause and component events must
 * reach named Lua globals. Tests check effects in the scene, on disk, in the fixture's log, or in
 * globals the Lua records into. Where the work is spread over frames, they step the scene with
 * RunUntil. Globals set by one test stay for the next in the Scene collection, so each test resets
 * its own recording tables.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Lua bridge: Lua written here calls the registered Unity_* functions; C# calls the Lua globals.
[Collection("Scene")]
public class LuaBridgeTests
{
    readonly SceneFixture scene;

    public LuaBridgeTests(SceneFixture scene)
    {
        this.scene = scene;
        // Not the device's folder.
        LogSystem.SetSavePath(scene.Persistent + "/logs/bridge.log");
    }

    /// <summary>
    /// DoString may give null; the first result or null is returned.
    /// </summary>
    static object Lua(string code) => UnityToLua.luaMgr.DoString(code)?.FirstOrDefault();

    /// <summary>
    /// Convert.ToString turns null into an empty string, so a nil Lua result reads as "", which
    /// several waits rely on.
    /// </summary>
    static string Str(string code) => Convert.ToString(Lua(code));

    /// <summary>
    /// Imports GameObject.Find as the Lua global Find before running code, so Lua can pass scene
    /// objects to the bridge.
    /// </summary>
    static object LuaWithFind(string code) => Lua("luanet.load_assembly('UnityEngine') Find = luanet.import_type('UnityEngine.GameObject').Find " + code);

    // A test-only bundle.
    AssetBundle Bundle(string name)
    {
        string file = Path.Combine(scene.Root, name);
        // Three assets under assets/<name>/: Item has a RectTransform and an Animator with int n,
        // bool die and trigger hit, which the animator calls below set; Shell has only a
        // RectTransform; icon.png has none.
        File.WriteAllText(file, "=== assets/" + name + "/item.prefab\nItem: RectTransform Animator(parameterNames=n:Int,die:Bool,hit:Trigger)\n"
            + "=== assets/" + name + "/shell.prefab\nShell: RectTransform\n=== assets/" + name + "/icon.png\n");
        return AssetBundle.LoadFromFile(file);
    }

    [Fact]
    public void ObjectsComeFromTheHallAndAGameBundleThroughThePool()
    {
        AssetsBundleControl.AssetsDic["bhall"] = Bundle("bhall");
        Lua(@"luanet.load_assembly('UnityEngine') V = luanet.import_type('UnityEngine.Vector3') L = 'UIS/Canvas/Panel/panel_left'
            a = Unity_CreatResouce('bhall/Item', L, V(1,2,3), V(2,2,2), V(0,0,90))
            b = Unity_CreatResouce('bhall/Item', L, V(0,0,0), V(1,1,1), V(0,0,0))
            a:SetActive(false)
            c = Unity_CreatResouce('Item', L, V(5,5,5), V(1,1,1), V(0,0,90))
            t = b.transform
            Unity_SetRectPosition(t, '7,8,9') Unity_SetLocalScale(t, '3,3,3') Unity_SetRotation(t, c.transform)
            Unity_SetAnimInter(t, 'n', 4) Unity_SetAnimBool(t, 'die', true) Unity_SetAnimTrigger(t, 'hit')
            d = Unity_CreatGameObject(b, '1,1,1')
            e = Unity_CreatGameObject(b, '1,1,1')
            Unity_SetLocalPosition(e.transform, '0,0,0') Unity_TransformLookAt(e.transform, '5,0,0')
            Unity_DestroyGameObject(d)");
        GameObject a = (GameObject)Lua("return a"), b = (GameObject)Lua("return b");
        // a was deactivated, so creating Item without the bundle prefix hands back the same pooled
        // object, now placed at 5,5,5.
        Assert.Same(a, Lua("return c"));
        Assert.Equal(new Vector3(5, 5, 5), a.GetComponent<RectTransform>().anchoredPosition3D);
        Assert.Equal("panel_left", b.transform.parent.name);
        Assert.IsType<Sprite>(Lua("return Unity_LoadResouce('bhall/icon')"));
        Assert.Equal(new Vector3(7, 8, 9), b.GetComponent<RectTransform>().anchoredPosition3D);
        Assert.Equal(new Vector3(3, 3, 3), b.transform.localScale);
        // Unity_SetRotation copied c's rotation, whose z is 90.
        Assert.Equal(90f, b.transform.localEulerAngles.z, 3);
        Transform e = ((GameObject)Lua("return e")).transform;
        Assert.Equal(Vector3.zero, e.position);
        // Looking from the origin at 5,0,0 turns forward onto +x.
        Assert.True(Vector3.Distance(new Vector3(1, 0, 0), e.rotation * Vector3.forward) < 0.001f);
        // Destroy waits for the end of the frame, so d is still readable here; after the short
        // run, Unity's overloaded == makes it equal null.
        Assert.Equal(new Vector3(1, 1, 1), ((GameObject)Lua("return d")).transform.position);
        Animator anim = b.GetComponent<Animator>();
        Assert.True(anim.GetInteger("n") == 4 && anim.GetBool("die") && anim.GetBool("hit"));
        scene.RunUntil(() => false, 0.05f);
        Assert.True(Lua("return d") as GameObject == null);
        Lua("Unity_ClearResource()");
        // After Unity_ClearResource the pool no longer hands back a.
        Assert.NotSame(a, Lua("return Unity_CreatResouce('bhall/Item', L, V(0,0,0), V(1,1,1), V(0,0,0))"));
        // A parent under panel_center, used here, goes with the game switch; the game makes it anew.
        Transform center = GameObject.Find("UIS/Canvas/Panel/panel_center").transform;
        new GameObject("cachedParent").transform.SetParent(center);
        Lua("Unity_CreatResouce('bhall/Item', 'UIS/Canvas/Panel/panel_center/cachedParent', V(0,0,0), V(1,1,1), V(0,0,0))");

        // A game (117 takes "x,y,z" strings) entered as InitGameLua does, on its own Lua.
        Lua("function RecordAccountData() Unity_Log('RecordAccountData hall') end");
        Directory.CreateDirectory(scene.Persistent + "/117/lua/by");
        // Gives game 117 its script at 117/lua/by/unitytolua.lua, copied from the hall's
        // gcmain.lua.
        File.Copy(scene.Persistent + "/1/lua/gc/gcmain.lua", scene.Persistent + "/117/lua/by/unitytolua.lua", true);
        AssetsBundleControl.GameAssetsDic["bgame"] = Bundle("bgame");
        // Set before InitGameLua, which enters the game with this id.
        AssetsBundleControl.m_nGameID = 117;
        UnityToLua.Instance.InitGameLua();
        Assert.Contains("RecordAccountData hall", scene.Log);
        Lua("Unity_AddToPackge('bgame', 'Item') Unity_AddToPackge('bgame', 'Shell') Unity_AddToPackgeFromGameEnd()");
        // Queued packages are not loaded at once: the check is false right after the call and
        // turns true only as frames run.
        Assert.False((bool)Lua("return Unity_HasInittedGamePackage()"));
        Assert.True(scene.RunUntil(() => (bool)Lua("return Unity_HasInittedGamePackage()"), 2));
        Assert.NotNull(GameObject.Find("UIS/Canvas/Panel/PACKAGE/Shell"));
        GameObject item = (GameObject)Lua("return Unity_CreatResouce('Item', 'UIS/Canvas/Panel/panel_right', '1,2,3', '2,2,2', '0,0,0')");
        Assert.Equal(new Vector3(1, 2, 3), item.GetComponent<RectTransform>().anchoredPosition3D);
        GameObject cachedParent = new GameObject("cachedParent");
        cachedParent.transform.SetParent(center);
        // The fresh cachedParent, not the one made before the switch, becomes Shell's parent.
        Assert.Same(cachedParent.transform, ((GameObject)Lua("return Unity_CreatResouce('Shell', 'UIS/Canvas/Panel/panel_center/cachedParent', '0,0,0', '1,1,1', '0,0,0')")).transform.parent);
        Assert.NotNull(Lua("return Unity_LoadResouce('bgame/icon')"));
        Assert.IsType<Sprite>(Lua("return Unity_LoadResouceBySprite('bgame/icon')"));
        Assert.True((bool)Lua("return Unity_IsInGame()"));

        Lua("Unity_SetGameID(0)");
        Assert.True(scene.RunUntil(() => !UnityToLua.m_gInGame, 5));
        // Leaving the game, seen through m_gInGame, also empties the game bundle table.
        Assert.Empty(AssetsBundleControl.GameAssetsDic);
    }

    [Fact]
    public void RepeatingTickCallsTickNotifyUntilUnregistered()
    {
        // Id 62 fires every 0.1 seconds; with false it keeps repeating.
        Lua("ticks = {} function TickNotify(id) ticks[id] = (ticks[id] or 0) + 1 end Unity_RegsiterTick(62, 0.1, false)");
        Assert.True(scene.RunUntil(() => Convert.ToInt32(Lua("return ticks[62] or 0")) >= 3, 2));
        Assert.True((bool)Lua("return Unity_UnRegsiterTick(62)"));
        object count = Lua("return ticks[62]");
        scene.RunUntil(() => false, 0.3f);
        // No calls arrive in the 0.3 seconds after unregistering.
        Assert.Equal(count, Lua("return ticks[62]"));
        // A second unregister finds nothing and answers false.
        Assert.False((bool)Lua("return Unity_UnRegsiterTick(62)"));
    }

    [Fact]
    public void TickRegisteredOnceFiresOnceAfterItsTime()
    {
        float start = Time.time;
        // With true the tick fires once, and TickNotify's second argument arrives as true.
        Lua("once = {} function TickNotify(id, o) table.insert(once, tostring(o)) end Unity_RegsiterTick(61, 0.1, true)");
        // once[1] is nil until the tick fires, which Str reads as an empty string.
        Assert.True(scene.RunUntil(() => Str("return once[1]") != "", 2));
        Assert.True(Time.time - start >= 0.1f);
        scene.RunUntil(() => false, 0.5f);
        Assert.Equal("true", Str("return table.concat(once, ',')"));
    }

    [Fact]
    public void GetFromURLSavesSetsTheTextureAndCallsBackAndStopUrlCancels()
    {
        GameObject img = new GameObject("bridge_img", typeof(RawImage));
        string saved = scene.Persistent + "/bridge.jpg";
        Lua("webs = {} function OnUrlReponse(back, www) table.insert(webs, back .. ':' .. tostring(www.error)) end");
        LuaWithFind("Unity_GetFromURL('" + scene.ResourceUrl + "Res/login_ad.jpg', 'ad', Find('bridge_img'), '" + saved + "')");
        // A successful fetch calls OnUrlReponse with its back tag and a nil error.
        Assert.True(scene.RunUntil(() => Str("return webs[1]") == "ad:nil", 3));
        Assert.Equal(File.ReadAllBytes(scene.Root + "/UpdateServer/Res/login_ad.jpg"), File.ReadAllBytes(saved));
        Assert.NotNull(img.GetComponent<RawImage>().texture);

        // A download that stalls at 100 of 1000 bytes.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(() =>
        {
            using Socket s = listener.AcceptSocket();
            s.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 1000\r\n\r\n" + new string('x', 100)));
            Thread.Sleep(5000);
        });
        string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/big";
        Lua("url = '" + url + "' Unity_GetFromURL(url, 'big', nil, '')");
        Func<double> progress = () => Convert.ToDouble(Lua("return Unity_GetUrlProgress(url)"));
        // At 100 of 1000 bytes progress should read about 0.1, so it must settle between 0.05 and
        // 0.5.
        Assert.True(scene.RunUntil(() => progress() < 0.5, 3));
        Assert.True(scene.RunUntil(() => progress() > 0.05, 3));
        Assert.True((bool)Lua("return Unity_StopUrl(url)"));
        // A stopped URL reports progress 1.0.
        Assert.Equal(1.0, progress());
        scene.RunUntil(() => false, 0.2f);
        // webs[2] stays nil, read as empty, so stopping calls no OnUrlReponse.
        Assert.Equal("", Str("return webs[2]"));
        listener.Stop();
    }

    [Fact]
    public void DataFunctionsHashStoreLogAndShowTheWaitingPanel()
    {
        string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLower();
        // Unity_GetMD5 lowercases the input, hashes it to lower hex, Base64-encodes that text and
        // hashes again: User1 becomes user1, then md5, Base64, md5.
        Assert.Equal(Md5(Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5("user1")))), Str("return Unity_GetMD5('User1')"));
        // Unity_GetMD5String hashes the text as given, keeping its case.
        Assert.Equal(Md5("User1"), Str("return Unity_GetMD5String('User1')"));
        Lua("Unity_SetUserInfo('bridge_user', 'u1') Unity_AddAccountData('acc', 'a1')");
        // An unknown account key answers an empty string, not nil, as the concatenation needs.
        Assert.Equal("u1|a1|", Str("return Unity_GetUserInfo('bridge_user') .. '|' .. Unity_GetAccountData('acc') .. '|' .. Unity_GetAccountData('none')"));
        // The user info reaches PlayerPrefs.json without any save call here.
        Assert.Contains("\"bridge_user\":\"u1\"", File.ReadAllText(scene.Persistent + "/PlayerPrefs.json"));

        string tea = scene.Persistent + "/bridge.dat";
        Lua("Unity_SaveFileByXXTea('" + tea + "', 'plain secret')");
        Assert.DoesNotContain("plain secret", File.ReadAllText(tea));
        Assert.Equal("plain secret", Str("return Unity_LoadFileByXXTea('" + tea + "')"));

        string log = scene.Persistent + "/logs/bridge.log";
        Lua("Unity_SetLogSavePath('" + log + "') Unity_Log('bridge flushed')");
        StandIn.Pause(true);
        // Pausing flushes the log to the file.
        Assert.Contains("bridge flushed", File.ReadAllText(log));
        StandIn.Pause(false);
        Lua("Unity_Log('bridge quit')");
        Application.Quit();
        // The step lets the quit request be handled, after which the log holds the last line;
        // clearing QuitRequested lets the scene keep running.
        StandIn.Step();
        StandIn.QuitRequested = false;
        Assert.Contains("bridge quit", File.ReadAllText(log));

        // Base and app-data path are both the fixture's Persistent folder; platform and connect
        // type are expected as 11 and 2.
        Assert.Equal(scene.Persistent + "|" + scene.Persistent + "|11|2", Str(
            "return Unity_GetBasePath() .. '|' .. Unity_GetAppDataPath() .. '|' .. Unity_GetPlatform() .. '|' .. Unity_GetConnectType()"));

        Lua("Unity_ShowMessageBlackPanel('a second', 1)");
        GameObject waiting = GameObject.Find("UIS/Canvas/Panel/panel_centerfront/Waiting");
        Assert.Equal("a second", waiting.transform.Find("message").GetComponent<Text>().text);
        // With 1 as its second argument the panel hides itself; the wait allows up to three
        // seconds.
        Assert.True(scene.RunUntil(() => !waiting.activeSelf, 3));
        Lua("Unity_ShowMessageBlackPanel('wait', 0) Unity_HideMessageBlackPanel()");
        Assert.False(waiting.activeSelf);

        SoundControl.AddClip(AudioClip.Create("bridge_click", 1, 1, 44100, false));
        Lua("Unity_PlaySound('bridge_click', true) Unity_PlaySound('main', false) Unity_PlayMainMusic()");
        // The clip registered with AddClip plays through PlayClipAtPoint, while main goes to
        // ClientObject's AudioSource.
        Assert.Contains("PlayClipAtPoint bridge_click", scene.Log);
        Assert.Contains("AudioSource ClientObject plays main", scene.Log);

        GameObject advert = new GameObject("bridge_adv", typeof(RawImage));
        // adv.jpg is fetched into Persistent without any call from this test, and the test waits
        // for it before setting the advert image.
        Assert.True(scene.RunUntil(() => File.Exists(scene.Persistent + "/adv.jpg")));
        LuaWithFind("Unity_SetAdvertImage(Find('bridge_adv'))");
        Assert.NotNull(advert.GetComponent<RawImage>().texture);
        Lua("Unity_UniWebShowAlertInWebview(1.5, true) Unity_Test('t1', 't2', 't3', 't4') Unity_Test2('x', 1, 2, 3)");
        Assert.Contains("UniWebShowAlertInWebview:", scene.Log);
        Assert.Contains("t4", scene.Log);
    }

    [Fact]
    public void DeviceFunctionsReachTheActivity()
    {
        Assert.Equal(7L, Lua("return Unity_JavaTest1(3, 7)"));
        string apk = scene.Persistent + "/bridge.apk";
        Lua("Unity_JavaTest2() Unity_LauchApp('a.b', 'a.b.Main') Unity_InstallAPK('" + apk + "') Unity_PhoneCall('123')");
        Assert.Equal(apk, StandInActivity.LastInstallRequest);
        Assert.Contains("Activity.ClickShake", scene.Log);
        Assert.Contains("cannot launch a.b/a.b.Main", scene.Log);
        Assert.Contains("cannot call 123", scene.Log);
        Assert.Equal(0L, Lua("return Unity_CheckHasInstallAPK('a.b')"));
        Assert.Contains("1920x1080", Str("return Unity_GetDeviceInfo()"));
    }

    [Fact]
    public void PayRequestsAnswerUnpaidToOnPayResponseWithTheirPayType()
    {
        Lua(@"pays = {} function OnPayResponse(kind, msg) table.insert(pays, kind .. '=' .. msg) end
            Unity_SetAliPayInfo('p', 's', 'k') Unity_RequestAlixPay('o1', 'sub', 'body', 6.5, 'n')
            Unity_RequestUnionPay('o2', 'tn', 'item', 6.5) Unity_RequestWeixinPay('o3', 'item', 6.5, '650', 'm', 'n', 'b', 'k')");
        // Each request answers OnPayResponse with its own pay type and unpaid, in request order.
        Assert.True(scene.RunUntil(() => Str("return table.concat(pays, ',')") == "AliPay=unpaid,UnionPay=unpaid,WeiXinPay=unpaid", 2));
    }

    [Fact]
    public void CSharpCallsReachTheirLuaGlobals()
    {
        // Wraps SimpleInterface and UniInterface so each call records which entry C# used, then
        // forwards to the saved originals.
        Lua(@"calls = {} local si, ui = SimpleInterface, UniInterface
            function SimpleInterface(n, ...) table.insert(calls, 'S' .. n) return si(n, ...) end
            function UniInterface(n, a) table.insert(calls, 'U' .. n) return ui(n, a) end
            function Got(...) table.insert(calls, table.concat({...}, '/')) end
            OnMenuBack = Got OnPauseGame = Got CallUIEvent = Got FixedUpdate = function() fixed = (fixed or 0) + 1 end");
        UnityToLua.CallLua("Got");
        UnityToLua.CallLua("Got", 1, "b");
        UnityToLua.CallLua("Got", "a", "b", "c");
        UnityToLua.CallLua("Got", new object[] { "x", 2, 3 });
        // Each entry is S or U plus the name, then what Got received joined by slashes: the call
        // with no arguments gives an empty entry, and only the explicit object[] goes through
        // UniInterface, still arriving as three arguments.
        Assert.Equal("SGot,,SGot,1/b,SGot,a/b/c,UGot,x/2/3", Str("return table.concat(calls, ',')"));

        Lua("calls = {} BuYuLuaProtol.LuaSendData = '\\0\\1\\255a'");
        // A Lua string assigned to LuaSendData keeps every byte, zero and 255 included.
        Assert.Equal(new byte[] { 0, 1, 255, 97 }, BuYuLuaProtol.LuaSendData.buffer);
        BuYuLuaProtol.LuaGetData = new LuaStringBuffer(new byte[] { 200, 0, 7 });
        // LuaGetData set from C# reads in Lua as a string of the same bytes.
        Assert.Equal("200,0,7|0,1,255,97", Str("return table.concat({BuYuLuaProtol.LuaGetData:byte(1, -1)}, ',') .. '|' .. table.concat({BuYuLuaProtol.LuaSendData:byte(1, -1)}, ',')"));

        // Pressing and releasing Escape over two steps gives one OnMenuBack; pausing and resuming
        // give one OnPauseGame, both with no arguments.
        StandIn.SetKey(KeyCode.Escape, true);
        StandIn.Step();
        StandIn.SetKey(KeyCode.Escape, false);
        StandIn.Step();
        StandIn.Pause(true);
        StandIn.Pause(false);
        // A click on UnityButtonToLua sends Down, Up and Click with the panel and control names,
        // and a drag sends Drag; UnityClickButtonToLua sends only Click.
        UnityButtonToLua button = new GameObject("b").AddComponent<UnityButtonToLua>();
        button.m_panelName = "P";
        button.m_CtrlName = "B";
        StandIn.Click(button.gameObject);
        StandIn.Drag(button.gameObject, new Vector2(1, 0));
        UnityClickButtonToLua click = new GameObject("c").AddComponent<UnityClickButtonToLua>();
        click.m_panelName = "P";
        click.m_CtrlName = "C";
        StandIn.Click(click.gameObject);
        Assert.Equal("SOnMenuBack,,SOnPauseGame,,SCallUIEvent,Down/P/B,SCallUIEvent,Up/P/B,SCallUIEvent,Click/P/B,SCallUIEvent,Drag/P/B,SCallUIEvent,Click/P/C", Str("return table.concat(calls, ',')"));

        BYUpdateAssets update = new GameObject("bar").AddComponent<BYUpdateAssets>();
        update.progress = new GameObject("s").AddComponent<Slider>();
        update.progressNum = new GameObject("t").AddComponent<Text>();
        Lua("calls = {}");
        // calls[1] is the SCallUIEvent entry from the wrapper, so calls[2] is what CallUIEvent
        // received when the update finishes.
        Assert.True(scene.RunUntil(() => Str("return calls[2]") == "Click/LoadingPanel/OnFinishUpdata", 3));
        Assert.Equal(1f, update.progress.value);
        Assert.Equal("100%", update.progressNum.text);
        UnityEngine.Object.Destroy(update.gameObject);
        // FixedUpdate was called while frames ran.
        Assert.True(Convert.ToInt32(Lua("return fixed")) > 0);
        // Later tests share this Lua state, so the counting FixedUpdate is removed.
        Lua("FixedUpdate = nil");
    }

    [Fact]
    public void MissingLuaGlobalGivesNullAndThrowsNothing()
    {
        // CallLuaFunction on an undefined global gives null, and CallLua with or without arguments
        // returns without throwing.
        Assert.Null(UnityToLua.luaMgr.CallLuaFunction("NoSuchGlobal", 1));
        UnityToLua.CallLua("NoSuchGlobal");
        UnityToLua.CallLua("NoSuchGlobal", new object[] { 1 });
    }
}
