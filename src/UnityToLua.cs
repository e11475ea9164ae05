/*
 * Bridges Lua scripts to the Unity host: it owns the one LuaScriptMgr, registers static C# methods
 * as Lua globals named Unity_..., and calls back into Lua through CallLuaFunction with the
 * SimpleInterface or UniInterface name. InitLua and BackToGameCenter start the game-centre mode
 * and InitGameLua starts the in-game mode. Each of them discards the Lua state, builds a new one,
 * re-registers the functions and runs its own entry script. m_gInGame and
 * AssetsBundleControl.m_nGameID pick which bundle dictionary and which pooled-name list the
 * resource calls use. Timers and downloads queued from Lua wait in static collections until
 * FixedUpdate turns them into coroutines.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnityToLua : MonoBehaviour
{
    // 交互 使用类 对象
    public static AndroidJavaObject m_JavaActivity;
    public bool 真机 = true;

    /// <summary>
    /// Set in Start; StartAddToPackge runs its coroutines on this instance, so package preloading
    /// needs Start to have run.
    /// </summary>
    public static UnityToLua Instance = null;
    /// <summary>
    /// Mode switch read by every resource call: true after InitGameLua, false after
    /// BackToGameCenter.
    /// </summary>
    public static bool m_gInGame = false;       //是否在游戏中
    /// <summary>
    /// Replaced by a new instance on each mode change; the CallLua overloads need it set, so
    /// InitLua must run before anything calls into Lua, while Update, FixedUpdate and the resume
    /// handler check it for null.
    /// </summary>
    public static LuaScriptMgr luaMgr = null;
    /// <summary>
    /// Timers registered from Lua, keyed by id; an id can be present only once at a time because
    /// RegsiterTick uses Add.
    /// </summary>
    private static Dictionary<int, stTickInfo> m_dictTicks = new Dictionary<int, stTickInfo>();
    /// <summary>
    /// Download requests waiting for the next FixedUpdate, which starts one AskUrl coroutine per
    /// entry and then empties the list.
    /// </summary>
    private static List<stURLInfo> m_listURLS = new List<stURLInfo>();
    /// <summary>
    /// Canvas reference resolution per game id, recorded by SetGameID on the first call for that id
    /// and applied by PlayGame.
    /// </summary>
    public static Dictionary<int, Vector2> m_gameScale = new Dictionary<int, Vector2>();   //游戏canvasScaler
    /// <summary>
    /// Appended to AppConst.mLluaPath by SetAdvertImage to form the image file path.
    /// </summary>
    public static readonly string DEFAULT_AD_PIC_FILE = "/adv.jpg";
    /// <summary>
    /// Set through SetForceDisconnected and consumed by the next GetConnected call.
    /// </summary>
    public static bool m_bForceDisconnected = false;    // 是否已经断线
    /// <summary>
    /// Set by SetGameID whenever it turns the download screen on for a game.
    /// </summary>
    public static int m_iLastClickedGameId = 0;         //上一次显示下载界面的游戏id

    private int fish_i = 0;

    private static Transform Tpack = null;

    private static string Packname = null;

    /// <summary>
    /// Scratch array from the latest path split, shared by all resource methods; each method splits
    /// again before reading it, so no value carries over between calls.
    /// </summary>
    private static string[] namestrs = null;

    /// <summary>
    /// Per game id, the asset names already instantiated into the pool through AddToPackge; key 1
    /// holds the game-centre list added in Awake, and InitGameLua adds the current game's entry
    /// before its Lua runs.
    /// </summary>
    private static Dictionary<int, List<string>> packageDic = new Dictionary<int, List<string>>();
    /// <summary>
    /// Parent transforms cached by scene path so GameObject.Find runs once per path; an entry whose
    /// object was destroyed compares equal to null and is looked up again.
    /// </summary>
    private static Dictionary<string, Transform> parentsDic = new Dictionary<string, Transform>();
    /// <summary>
    /// Asset name to bundle map key, filled by AddToPackgeFromGame while in a game and cleared on
    /// each InitGameLua; in game mode, one-segment paths get their map key from here.
    /// </summary>
    private static Dictionary<string, string> gamePackageNameDic = new Dictionary<string, string>();
    /// <summary>
    /// Queue of names still to preload; StartAddToPackge reads the head and CoroutineAddToPackge
    /// removes it after pooling.
    /// </summary>
    private static List<string> package2InitKeyList = new List<string>();

    /// <summary>
    /// Per game id, whether preloading has finished; InitGameLua seeds false and StartAddToPackge
    /// sets true. The entry stays for the rest of the process, so a later entry into the same game
    /// does not queue the preload again.
    /// </summary>
    private static Dictionary<int, bool> m_dicHasInittedGamePackage = new Dictionary<int, bool>();

    public void InitLua()
    {
        Debug.Log(Time.time + "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
        // Builds the game-centre Lua state. The protocol wrappers and the Unity_ functions are
        // registered before GcMain.Lua runs, so the script can call them as soon as it loads, and
        // its Start is called only after the file has run.
        luaMgr = new LuaScriptMgr();
        luaMgr.Start();
        LuaProtolWrap.Register(luaMgr.GetL());

        AddFunction();

        luaMgr.DoFile("GC/GcMain.Lua");
        LogSystem.Log(Util.LuaPath("GC/GcMain.Lua"));
        CallLua("Start");

        Debug.Log(Time.time + "bbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbb");

        // The loading panel is removed only after Lua's Start has returned.
        GameCentreUpdate.DestroyPanelLoading();
    }

    public void InitGameLua()
    {
        SoundControl.StopMainMusic();

        // The mode flag is set before the new Lua state exists, so any resource call made while
        // the game's script loads reads GameAssetsDic and the game's package list.
        m_gInGame = true;
        // 游戏中停止服务器列表更新
        AccountManager.AManager.Record();
        GameResUpdate.ForceStopUpdate();
        // Name maps from any earlier game are dropped; they are refilled only through
        // AddToPackgeFromGame.
        gamePackageNameDic.Clear();
        package2InitKeyList.Clear();

        // Seeds the preload flag only on the first entry into this game id, so
        // AddToPackgeFromGameEnd starts preloading at most once per id.
        if (!m_dicHasInittedGamePackage.ContainsKey(AssetsBundleControl.m_nGameID))
        {
            m_dicHasInittedGamePackage[AssetsBundleControl.m_nGameID] = false;
        }
        
        // 对象池 自动注销 + 创建
        PackageManager.SetGameID(AssetsBundleControl.m_nGameID);
        // CreatResouce and AddToPackge index packageDic by the current game id directly, so the
        // entry has to exist before the game's Lua runs.
        if (!packageDic.ContainsKey(AssetsBundleControl.m_nGameID))
        {
            packageDic.Add(AssetsBundleControl.m_nGameID, new List<string>());
        }

        // 删除游戏中心界面
        DestoryAllChildren(GameObject.Find("UIS/Canvas/Panel/panel_center").transform);

        // 设置游戏lua 路径
        AssetsBundleControl.SetLuaPath(AssetsBundleControl.m_nGameID);

        // The old state is discarded, and the new one gets the same registrations as in InitLua.
        // AddFunction runs after m_nGameID is set, so the game id decides which Unity_CreatResouce
        // and Unity_LoadResouce variants are bound.
        luaMgr.Destroy();
        // 重启lua
        luaMgr = new LuaScriptMgr();
        luaMgr.Start();
        LuaProtolWrap.Register(luaMgr.GetL());

        AddFunction();

        // The game's entry script runs while the Lua path is still set to the game's id; the path
        // goes back to 0 only after StartGame.
        luaMgr.DoFile(AssetsBundleControl.m_strGameLuaEntry);

        // 通知lua 进入游戏 播放音乐 在游戏中的处理
        CallLua("StartGame");

        // 回到游戏中心
        AssetsBundleControl.SetLuaPath(0);
    }

    // Use this for initialization
    void Awake()
    {
        // Key 1 is the game-centre list, used whenever m_gInGame is false.
        packageDic.Add(1, new List<string>());//初始化 - 游戏中心的UI预设体
    }

    void Start()
    {
        // Gives the AssetsBundleControl on the same GameObject a reference back to this component,
        // and publishes the instance for the static methods.
        AssetsBundleControl bundleControl = GetComponent<AssetsBundleControl> ();
        bundleControl.UTL = this;
        Instance = this;

        // Fetches the current Android activity through UnityPlayer; all later Java-side calls use
        // this object.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        m_JavaActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    void OnApplicationFocus(bool bFocus)
    {
    }

    void OnApplicationPause(bool bPause)
    {
        Debug.Log("--------OnApplicationPause---" + bPause);
        // Pausing only flushes the log. Resuming calls Application.Quit when APKUpdate.m_bQuitAPP
        // is set, then tells Lua through OnPauseGame if a Lua state exists.
        if (bPause)
        {
            LogSystem.Flush();
            Debug.Log("游戏暂停 一切停止");
        }
        else
        {
            Debug.Log("游戏开始  万物生机");
            if (APKUpdate.m_bQuitAPP)
            {
                Application.Quit();
            }
            // 回到游戏
            if (null != luaMgr)
            {
                CallLua("OnPauseGame");
            }
        }     
    }

    void Update()
    {
        if (null != luaMgr)
        {
            // In Unity, Escape also reports the Android back button, so both reach Lua as
            // OnMenuBack.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                CallLua("OnMenuBack");
            }
        }
    }

    void LateUpdate()
    {
    }

    void FixedUpdate()
    {
        if (null != luaMgr)
        {
            luaMgr.FixedUpdate();
        }

        // A tick whose coroutine is still waiting has bExcuted true and is skipped, so a waiting
        // tick does not get a second coroutine. A repeating tick is rescheduled on the first
        // FixedUpdate after its Lua call, which makes its period fTime plus up to one fixed step.
        if (m_dictTicks.Count > 0)
        {
            foreach(int key in m_dictTicks.Keys)
            {
                if (!m_dictTicks[key].bExcuted)
                {
                    // TickNotify marks the entry before its first yield, so the flag is already
                    // true when this loop moves on.
                    StartCoroutine(TickNotify(key));
                }
            }
        }

        if (m_listURLS.Count > 0)
        {
            for(int i = 0; i < m_listURLS.Count; i++)
            {
                // Each coroutine gets its entry as an argument, so the list can be emptied right
                // after they start.
                StartCoroutine(AskUrl(m_listURLS[i]));        
            }
            m_listURLS.Clear();
        }
    }

    /// <summary>
    /// The three fixed-arity overloads go to the SimpleInterface entry and the params overload goes
    /// to UniInterface. Overload resolution picks the form: CallLua("TickNotify", id, once) binds
    /// to the (string, object, object) form, while CallLua("OnUrlReponse", objs) with an object[]
    /// binds to the params form, with objs as its arguments.
    /// </summary>
    public static void CallLua(string sFuncName)
    {
        luaMgr.CallLuaFunction("SimpleInterface", sFuncName);
    }
    public static void CallLua(string sFuncName, object para1, object para2)
    {
        luaMgr.CallLuaFunction("SimpleInterface", sFuncName, para1, para2);
    }
    public static void CallLua(string sFuncName, string para1, string para2, string para3)
    {
        luaMgr.CallLuaFunction("SimpleInterface", sFuncName, para1, para2, para3);
    }
    /// <summary>
    /// An object[] passed here is used as the argument array itself, not wrapped as one argument.
    /// </summary>
    public static void CallLua(string sFuncName, params object[] args)
    {
        luaMgr.CallLuaFunction("UniInterface", sFuncName, args);
    }

    // 设置发送的protocol信息 协议头
    public static void SendFrameMessage(int nMsg, int nSeverType, int nServerID)
    {
        SocketSend.SendFrameMessage(nMsg, nSeverType, nServerID);
    }

    public static void SendGameMessage(int nMsg, int nRoomId)
    {
        SocketSend.SendGameMessage(nMsg, nRoomId);
    }

    //===================新框架=================
    public static GameObject CreatResouceNewLuaFrame(string path, string parentpath, string point, string scale, string rotaion, bool worldPositionStays = true)
    {
        // Uses the same lookup as CreatResouce, but position, scale and rotation arrive as strings
        // converted by MethodLibrary.StrToVec3. AddFunction binds it as Unity_CreatResouce only
        // for game ids 117, 118 and 119.
        RectTransform instance = null;
        namestrs = path.Split('/');
        string strMapKey = string.Empty;
        string strAssetsKey = string.Empty;

        if (m_gInGame)
        {
            if (namestrs.Length == 2)//test
            {
                strMapKey = namestrs[0];
                strAssetsKey = namestrs[1];
                if (!packageDic[AssetsBundleControl.m_nGameID].Contains(strAssetsKey))
                {
                    AddToPackge(strMapKey, strAssetsKey);
                }
            }
            else
            {
                strAssetsKey = namestrs[0];
                gamePackageNameDic.TryGetValue(strAssetsKey, out strMapKey);
                if (!packageDic[AssetsBundleControl.m_nGameID].Contains(strAssetsKey))
                {
                    AddToPackge(gamePackageNameDic[strAssetsKey], strAssetsKey);//试验阶段
                }
            }
            instance = PackageManager.Getobj(strAssetsKey);
            if (null == instance)
            {
                GameObject asset = Instantiate(AssetsBundleControl.GameAssetsDic[strMapKey].LoadAsset(strAssetsKey)) as GameObject;
                instance = asset.GetComponent<RectTransform>();   
            }
        }
        else
        {
            if (namestrs.Length == 2)//test
            {
                strMapKey = namestrs[0];
                strAssetsKey = namestrs[1];
                if (!packageDic[1].Contains(strAssetsKey))
                {
                    AddToPackge(strMapKey, strAssetsKey);
                }
            }
            else
            {
                strAssetsKey = namestrs[0];
            }
            instance = PackageManager.Getobj(strAssetsKey);

            if (null == instance)
            {
                GameObject asset = Instantiate(AssetsBundleControl.AssetsDic[strMapKey].LoadAsset(strAssetsKey)) as GameObject;
                instance = asset.GetComponent<RectTransform>();        
            }
        }

        parentpath = parentpath.Replace("(Clone)", string.Empty);
        if (!parentsDic.ContainsKey(parentpath) || parentsDic[parentpath] == null)
        {
            parentsDic[parentpath] = GameObject.Find(parentpath).transform;
        }
        instance.transform.SetParent(parentsDic[parentpath], worldPositionStays);
        instance.anchoredPosition3D = MethodLibrary.StrToVec3(point);//显示出创建的图片
        instance.transform.localScale = MethodLibrary.StrToVec3(scale);//新创建的anchorposition将进行缩放
        instance.transform.localEulerAngles = MethodLibrary.StrToVec3(rotaion);//新创建的anchorposition将进行旋转
        instance.gameObject.SetActive(true);
        return instance.gameObject;
    }

    /// <summary>
    /// Gets a RectTransform for an asset from the pool or the bundles, parents it and places it. A
    /// path "map/asset" gives the bundle map key and the asset name. Any other segment count uses
    /// only the first segment as the asset name, and in game mode takes its map key from
    /// gamePackageNameDic. For example, "ui/btn_ok" in the game centre pools btn_ok from
    /// AssetsDic["ui"] once, then asks PackageManager for it.
    /// </summary>
    public static GameObject CreatResouce(string path, string parentpath, Vector3 point, Vector3 scale, Vector3 rotaion, bool worldPositionStays = true)
    {
        RectTransform instance = null;
        namestrs = path.Split('/');
        string strMapKey = string.Empty;
        string strAssetsKey = string.Empty;

        if (m_gInGame)
        {
            if (namestrs.Length == 2)//test
            {
                strMapKey = namestrs[0];
                strAssetsKey = namestrs[1];
                // The name is pooled at most once per game id; AddToPackge checks the same list
                // again.
                if (!packageDic[AssetsBundleControl.m_nGameID].Contains(strAssetsKey))
                {
                    AddToPackge(strMapKey, strAssetsKey);
                }
            }
            else
            {
                strAssetsKey = namestrs[0];
                gamePackageNameDic.TryGetValue(strAssetsKey, out strMapKey);
                if (!packageDic[AssetsBundleControl.m_nGameID].Contains(strAssetsKey))
                {
                    AddToPackge(gamePackageNameDic[strAssetsKey], strAssetsKey);//试验阶段
                }
            }
            // If the pool returns nothing, a fresh copy is instantiated straight from the bundle
            // and is not recorded in packageDic.
            instance = PackageManager.Getobj(strAssetsKey);
            if (null == instance)
            {
                GameObject asset = Instantiate(AssetsBundleControl.GameAssetsDic[strMapKey].LoadAsset(strAssetsKey)) as GameObject;
                instance = asset.GetComponent<RectTransform>();
            }
        }
        else
        {
            if (namestrs.Length == 2)//test
            {
                strMapKey = namestrs[0];
                strAssetsKey = namestrs[1];
                if (!packageDic[1].Contains(strAssetsKey))
                {
                    AddToPackge(strMapKey, strAssetsKey);
                }
            }
            else
            {
                strAssetsKey = namestrs[0];
            }
            instance = PackageManager.Getobj(strAssetsKey);

            if (null == instance)
            {
                GameObject asset = Instantiate(AssetsBundleControl.AssetsDic[strMapKey].LoadAsset(strAssetsKey)) as GameObject;
                instance = asset.GetComponent<RectTransform>();
            }
        }
        
        // Strips "(Clone)" so that paths built from instantiated names still match the scene; for
        // example, "UIS/Canvas/Panel(Clone)/list" becomes "UIS/Canvas/Panel/list". The Transform
        // found is then cached.
        parentpath = parentpath.Replace("(Clone)", string.Empty);
        if (!parentsDic.ContainsKey(parentpath) || parentsDic[parentpath] == null)
        {
            parentsDic[parentpath] = GameObject.Find(parentpath).transform;
        }
        // The anchored position, scale and rotation are overwritten after reparenting, and the
        // object is then activated whatever its state was when it came from the pool.
        instance.transform.SetParent(parentsDic[parentpath], worldPositionStays);
        instance.anchoredPosition3D = point;
        instance.transform.localScale = scale;//新创建的anchorposition将进行缩放
        instance.transform.localEulerAngles = rotaion;//新创建的anchorposition将进行旋转
        instance.gameObject.SetActive(true);
        
        return instance.gameObject;
    }

    public static void ClearResource()
    {
        PackageManager.ClearObjs();
    }

    /// <summary>
    /// The first time a name is seen for the current mode and game id, instantiates one copy of the
    /// asset into the pool. The copy is renamed to the bare asset name, dropping Unity's "(Clone)"
    /// suffix, and handed to PackageManager.InitObj. A name already listed is a no-op, so the map
    /// key matters only on that first call.
    /// </summary>
    public static void AddToPackge(string Ppath, string Pname)
    {
        GameObject obj = null;
        if (m_gInGame)
        {
            if (!packageDic[AssetsBundleControl.m_nGameID].Contains(Pname))
            {
                obj = Instantiate(AssetsBundleControl.GameAssetsDic[Ppath].LoadAsset(Pname)) as GameObject;
                packageDic[AssetsBundleControl.m_nGameID].Add(Pname);
            }
        }
        else
        {
            if (!packageDic[1].Contains(Pname))
            {
                obj = Instantiate(AssetsBundleControl.AssetsDic[Ppath].LoadAsset(Pname)) as GameObject;
                packageDic[1].Add(Pname);
            }
        }
        if (null != obj)
        {
            obj.name = Pname;
            PackageManager.InitObj(obj);
        }
    }
    

    /// <summary>
    /// While in a game, only records the bundle map key for an asset name, overwriting any earlier
    /// key for it; nothing is loaded until preloading or a creation call uses it.
    /// </summary>
    public static void AddToPackgeFromGame(string Ppath, string Pname)
    {
        if (m_gInGame)
        {
            gamePackageNameDic[Pname] = Ppath;
        }
    }

    
    // lua 读完所有要加载的 资源后再调用
    public static void AddToPackgeFromGameEnd()
    {
        // Starts preloading only when InitGameLua seeded the current game id and preloading has
        // not finished before. The keys are copied, so the queue does not change with later
        // AddToPackgeFromGame calls.
        if (m_dicHasInittedGamePackage.ContainsKey(AssetsBundleControl.m_nGameID) && !m_dicHasInittedGamePackage[AssetsBundleControl.m_nGameID])
        {
            package2InitKeyList = new List<string>(gamePackageNameDic.Keys);
            StartAddToPackge();
        }
    }

    /// <summary>
    /// Lets Lua poll for the end of preloading; an id that InitGameLua never seeded reads as false.
    /// </summary>
    public static bool HasInittedGamePackage()
    {
        if (m_dicHasInittedGamePackage.ContainsKey(AssetsBundleControl.m_nGameID))
        {
            return m_dicHasInittedGamePackage[AssetsBundleControl.m_nGameID];
        }

        return false;
    }

    /// <summary>
    /// Pools one queued name per coroutine, each after a 0.01-second wait, and chains to itself
    /// until the queue is empty, when the game id is marked done. With three names, that is three
    /// waits and three AddToPackge calls before HasInittedGamePackage turns true; an empty queue
    /// marks the id done at once.
    /// </summary>
    private static void StartAddToPackge()
    {
        if (package2InitKeyList.Count == 0)
        {
            m_dicHasInittedGamePackage[AssetsBundleControl.m_nGameID] = true;
            Debug.Log(AssetsBundleControl.m_nGameID + "  ------ hasInittedGamePackage ! ");
            return;
        }
            
        string strAssetsKey = package2InitKeyList[0];

        Instance.StartCoroutine(Instance.CoroutineAddToPackge(gamePackageNameDic[strAssetsKey], strAssetsKey));
    }

    IEnumerator CoroutineAddToPackge(string Ppath, string Pname)
    {
        yield return new WaitForSeconds(0.01f);

        AddToPackge(Ppath, Pname);
        // The head is removed only after it is pooled, so the next call picks the following name.
        package2InitKeyList.RemoveAt(0);
        StartAddToPackge();
    }
    //============================
    //我改的使用LOADRESOUCE读取图片方法
    //由于ASSETSDIC做缓存了，所以不能直接读LOADSPRITE用assetsdic模式
    public static object LoadResouceNewLuaFrame(string path)
    {
        // The path must be "map/asset", because a single segment makes namestrs[1] throw. Returns
        // the untyped asset, and is bound as Unity_LoadResouce only for game ids 117 and 119.
        namestrs = path.Split('/');
        if (!m_gInGame)
        {
            return (AssetsBundleControl.AssetsDic[namestrs[0]].LoadAsset(namestrs[1]));
        }
        return (AssetsBundleControl.GameAssetsDic[namestrs[0]].LoadAsset(namestrs[1]));
    }

    /// <summary>
    /// Loads the asset as a Sprite from the bundles of the current mode; the as-cast yields null
    /// instead of throwing when the result is not a Sprite.
    /// </summary>
    public static Sprite LoadResouce(string path)
    {
        namestrs = path.Split('/');
        if (!m_gInGame)
        {
            return (AssetsBundleControl.AssetsDic[namestrs[0]].LoadAsset(namestrs[1], typeof(Sprite))) as Sprite;
        }
        return (AssetsBundleControl.GameAssetsDic[namestrs[0]].LoadAsset(namestrs[1], typeof(Sprite))) as Sprite;
    }

    /// <summary>
    /// Reads the game bundles whatever the mode, so a game's bundles must already be loaded.
    /// </summary>
    public static Sprite LoadResouceBySprite(string path)
    {
        namestrs = path.Split('/');
        return (AssetsBundleControl.GameAssetsDic[namestrs[0]].LoadAsset(namestrs[1], typeof(Sprite))) as Sprite;
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the object is still usable for the rest of
    /// this one.
    /// </summary>
    public static void DestroyGameObject(GameObject obj)
    {
        Destroy(obj);
    }

    /// <summary>
    /// Adds a timer that FixedUpdate will start; t is the delay in seconds before each TickNotify
    /// call into Lua, and once removes the timer after its first call. Registering an id that is
    /// still present throws ArgumentException from Dictionary.Add.
    /// </summary>
    public static void RegsiterTick(int id, float t, bool once)
    {
        stTickInfo stTick = new stTickInfo();
        stTick.fTime = t;
        stTick.bOnce = once;
        stTick.nId = id;

        m_dictTicks.Add(id, stTick);
    }

    /// <summary>
    /// Returns whether the id was present. A coroutine already waiting for this tick still wakes;
    /// its lookup then throws, which the catch block logs and ends.
    /// </summary>
    public static bool UnRegsiterTick(int id)
    {
        if (m_dictTicks.ContainsKey(id))
        {
            m_dictTicks.Remove(id);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Marks the tick busy, waits fTime seconds, then reports id and once to Lua. A repeating tick
    /// clears bExcuted so the next FixedUpdate starts another wait; for example, fTime 2 with once
    /// false gives calls at about 2, 4 and 6 seconds, each delayed by up to one fixed step.
    /// </summary>
    IEnumerator TickNotify(int key)
    {
        if (m_dictTicks.ContainsKey(key))
        {
            m_dictTicks[key].bExcuted = true;
            yield return new WaitForSeconds(m_dictTicks[key].fTime);
            try
            {
                CallLua("TickNotify", m_dictTicks[key].nId, m_dictTicks[key].bOnce);
                if (m_dictTicks[key].bOnce)
                {
                    m_dictTicks.Remove(key);
                }
                else
                {
                    m_dictTicks[key].bExcuted = false;
                }               
            }
            catch (Exception e)
            {
                // A tick whose Lua call failed fires again unless it was once or is gone.
                LogSystem.Log(e.ToString());
                if (m_dictTicks.ContainsKey(key) && !m_dictTicks[key].bOnce)
                    m_dictTicks[key].bExcuted = false;
                else
                    m_dictTicks.Remove(key);
            }  
        }      
    }

    // 连接地址
    public static void ConnectServer(string ip, int port)
    {
        // Stores the target on the shared ClientConnect before connecting, then starts a ping
        // check to the same address.
        ClientConnect.Instance.IP = ip;
        ClientConnect.Instance.Port = port;
        ClientConnect.Instance.ConnectServer();
        GameCentreUpdate.CheckPing(ip, port);
    }

    public static void DisConnect()
    {
        ClientConnect.Instance.DisConnect();
    }

    /// <summary>
    /// Gives -1 with no network, and 0 once right after SetForceDisconnected even if the socket is
    /// still up; after that it gives 1 or 0 from the socket state. For example, after a forced flag
    /// with a live socket, the first call gives 0 and the second gives 1.
    /// </summary>
    public static int GetConnected()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return -1;
        if (m_bForceDisconnected)
        {
            m_bForceDisconnected = false;
            return 0;
        }
        if (ClientConnect.Instance.clientSocket != null && ClientConnect.Instance.clientSocket.Connected )
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Unity's NetworkReachability as an int: 0 not reachable, 1 carrier data, 2 local area
    /// network.
    /// </summary>
    public static int GetConnectType()
    {
        return (int)Application.internetReachability;
    }

    // 获得登录验证码
    public static string GetMD5(string str)
    {
        // Lowercases the input, hashes it with SocketSend.Md5Encrypt, Base64-encodes the UTF-8
        // bytes of that hash text and hashes the result again. The value therefore differs from
        // GetMD5String for the same input.
        string strFirst = SocketSend.Md5Encrypt(str.ToLower());
        string strSecond = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strFirst));
        string strResult = SocketSend.Md5Encrypt(strSecond);
        
        return strResult;
    }

    public static string GetMD5String(string str)
    {
        return SocketSend.Md5Encrypt(str);
    }

    public static string GetBasePath()
    {
        return MethodLibrary.ApplicationPath();
    }

    public static int GetPlatform()
    {
        return (int)MethodLibrary.GetPlaform();
    }

    /// <summary>
    /// Stored in PlayerPrefs under the given key, so the values persist between runs.
    /// </summary>
    public static void SetUserInfo(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static string GetUserInfo(string key)
    {
        return PlayerPrefs.GetString(key);
    }
    //交互！！！！！！！！！
    public static int JavaTest1(int a, int b)
    {
        // Calls the activity's Java method Max with both values and returns its int result.
        Debug.Log("JavaTest1 a:" + a);
        Debug.Log("JavaTest1 b:" + b);

        int m = 0;
        m = m_JavaActivity.Call<int>("Max", a, b);//调用有返回值的
        

        return m;
    }

    public static void JavaTest2()
    {
        Debug.Log("JavaTest2~!!!!!");
        m_JavaActivity.Call("ClickShake");
    }

    /// <summary>
    /// The payment methods pass their arguments unchanged to Java methods of the same names on the
    /// activity, and return nothing to Lua.
    /// </summary>
    public static void SetAliPayInfo(string sPartner,string sSeller, string sPrivate)
    {
        m_JavaActivity.Call("SetAliPayInfo", sPartner, sSeller, sPrivate);
    }

    public static void RequestAlixPay(string id,string subject, string body, float price, string notify_url)
    {
        Debug.Log("RequestAlixPay~!!!!!");
        m_JavaActivity.Call("RequestAlixPay", id, subject, body, price, notify_url);
    }

    public static void RequestUnionPay(string orderid, string TN, string ItemName, float price)
    {
        Debug.Log("RequestUnionPay~!!!!!");
        m_JavaActivity.Call("RequestUnionPay", orderid, TN, ItemName, price);
    }

    public static void RequestWeixinPay(string orderid, string name, float cost, string orderAmount,
        string mark, string notify_url, string sBusinessID, string sBusinessKey)
    {
        Debug.Log("RequestWeixinPay~!!!!!");
        m_JavaActivity.Call("RequestWeixinPay", orderid, name, cost, orderAmount, mark, notify_url, sBusinessID, sBusinessKey);
    }

    /// <summary>
    /// Off Android it returns 0 without touching Java; on Android it returns the activity's int
    /// result as it is.
    /// </summary>
    public static int CheckHasInstallAPK(string strPackageName)
    {
        int nRetCode = 0;

        if (MethodLibrary.GetPlaform() == RuntimePlatform.Android)
        {
            nRetCode = m_JavaActivity.Call<int>("CheckHasInstallAPK", strPackageName);
        }

        return nRetCode;
    }

    public static void LauchApp(string packageName, string className)
    {
        m_JavaActivity.Call("LauchApp", packageName, className);
    }

    public static void InstallAPK(string filename)
    {
        m_JavaActivity.Call("InstallAPK", filename);
    }

    public static string GetDeviceInfo()
    {
        string strDeviceInfo = string.Empty;

        strDeviceInfo = m_JavaActivity.Call<string>("GetDeviceInfo");
        return strDeviceInfo;
    }

    /// <summary>
    /// Queues a background update for a game that needs one, unless it is the game being downloaded
    /// now or is already in GameResUpdate.m_nGameList. False is passed here where SetGameID passes
    /// true.
    /// </summary>
    public static void AutoUpdateGame(int nGameId)
    {
        if (GameResUpdate.GameNeedUpdate(nGameId))
        {
            if (GameResUpdate.m_nDownLoadingGameID != nGameId && !GameResUpdate.m_nGameList.ContainsKey(nGameId))
            {
                GameResUpdate.PushGameId(nGameId, false);
            }
        }
    }

    public static bool IsInGame()
    {
        return m_gInGame;
    }

    /// <summary>
    /// True only when nGameId is the game being downloaded and m_bDownLoadingUI is set.
    /// </summary>
    public static bool IsDownLoadingGame(int nGameId)
    {
        bool bResult = (GameResUpdate.m_nDownLoadingGameID != nGameId) ? false : GameResUpdate.m_bDownLoadingUI;
        LogSystem.Log("IsDownLoadingGame:" + bResult);
        return bResult;
    }

    /// <summary>
    /// Any positive m_nGameID counts as a game being loaded.
    /// </summary>
    public static bool IsLoadingGame()
    {
        return (AssetsBundleControl.m_nGameID > 0);
    }

    /// <summary>
    /// Records the game's canvas size on first sight, then either starts loading the game or shows
    /// its download screen and queues it. A positive id that needs no update loads only when no
    /// positive id is already set. An id that needs an update and is already downloading just turns
    /// the download screen on. Ids of 0 or below are set unconditionally. For example, SetGameID(5,
    /// 1280, 720) with nothing loading and no update sets m_nGameID to 5 and keeps (1280, 720) for
    /// PlayGame, even if later calls pass other sizes.
    /// </summary>
    public static void SetGameID(int nGameId, int nCanvasX = 1920, int nCanvasY = 1080)
    {
        if (nGameId > 0)
        {
            // 修正UI
            if (!m_gameScale.ContainsKey(nGameId))
            {
                m_gameScale.Add(nGameId, new Vector2(nCanvasX, nCanvasY));
            }

            if (!GameResUpdate.GameNeedUpdate(nGameId))
            {
                if (AssetsBundleControl.m_nGameID > 0)
                {
                    return;
                }
                AssetsBundleControl.m_nGameID = nGameId;
                AssetsBundleControl.m_bLoadGameAB = true;
            }
            else
            {
                if (GameResUpdate.m_nDownLoadingGameID == nGameId)
                {
                    GameResUpdate.m_bDownLoadingUI = true;
                    m_iLastClickedGameId = nGameId;
                    return;
                }
                if (AssetsBundleControl.m_nGameID > 0)
                {
                    return;
                }
                GameResUpdate.PushGameId(nGameId, true);
                GameResUpdate.m_bDownLoadingUI = true;
                m_iLastClickedGameId = nGameId;
            }
        }
        else
        {
            AssetsBundleControl.m_nGameID = nGameId;
            AssetsBundleControl.m_bLoadGameAB = true;
        }
    }

    /// <summary>
    /// Answers true for every id.
    /// </summary>
    public static bool IsGameExist(int nGameId)
    {
        return true;
    }

    /// <summary>
    /// Applies the current game's stored canvas size to the CanvasScaler and to the front image,
    /// then empties panel_center and hides panel_down; a game without a recorded size keeps the
    /// current resolution.
    /// </summary>
    public static void PlayGame()
    {
        CanvasScaler cs = GameObject.Find("UIS/Canvas/").GetComponent<CanvasScaler>();
        if (cs != null)
        {
            if (m_gameScale.ContainsKey(AssetsBundleControl.m_nGameID))
            {
                cs.referenceResolution = m_gameScale[AssetsBundleControl.m_nGameID];
            }
        }

        RectTransform rectFront = GameObject.Find("UIS/Canvas/Panel/panel_centerfront/images").GetComponent<RectTransform>();
        if (rectFront != null)
        {
            if (m_gameScale.ContainsKey(AssetsBundleControl.m_nGameID))
            {
                rectFront.sizeDelta = new Vector2(m_gameScale[AssetsBundleControl.m_nGameID].x, m_gameScale[AssetsBundleControl.m_nGameID].y);
            }
        }

        // Unity defers Destroy to the end of the frame, so DestoryAllChildren can walk the
        // children by index without the count shrinking.
        DestoryAllChildren(GameObject.Find("UIS/Canvas/Panel/panel_center").transform);
        GameObject.Find("UIS/Canvas/Panel/panel_down").SetActive(false);
    }

    public static void OnEnterRoom()
    {
        CallLua("OnEnterRoom");
    }

    public static void SetAdvertImage(GameObject gObject)
    {
        string strAdPicPath = AppConst.mLluaPath + DEFAULT_AD_PIC_FILE;
        if (!File.Exists(strAdPicPath))
        {
            return;
        }

        // When the file exists, LoadImage replaces the 1920x1080 placeholder with the decoded
        // image at its own size, and the RawImage shows it.
        Texture2D tx2D = new Texture2D(1920, 1080);
        tx2D.LoadImage(File.ReadAllBytes(strAdPicPath));
        gObject.GetComponent<RawImage>().texture = tx2D;
    }

    // 给指定号码打电话
    public static void PhoneCall(string strNumber)
    {
        Debug.Log("JavaTest:" + strNumber);
        m_JavaActivity.Call("PhoneCall", strNumber);
    }

    // 销毁传入 转换类 的所有子物体
    public static void DestoryAllChildren( Transform tf )
    {
        // 遍历tranform对象
        for (int i = 0; i < tf.childCount; i++)
        {
            // 获取子物体
            GameObject go = tf.GetChild(i).gameObject;
            // 删除子物体
            Destroy(go);
        }
    }

    /// <summary>
    /// Mirrors InitGameLua. It leaves game mode, points the pool back at id 1, restarts the music
    /// and rebuilds the Lua state around GcMain.Lua, calling ResumeGameCenter instead of Start.
    /// AddFunction here reads whatever m_nGameID still holds, and that value decides the two bound
    /// variants.
    /// </summary>
    public void BackToGameCenter()
    {
        AssetsBundleControl.SetLuaPath(1);
        m_gInGame = false;
        AccountManager.AManager.Record();

        // 对象池 自动注销 + 创建
        PackageManager.SetGameID(1);
        PlayMainMusic();

        luaMgr.Destroy();
        // 重启lua
        luaMgr = new LuaScriptMgr();
        luaMgr.Start();
        LuaProtolWrap.Register(luaMgr.GetL());
        AddFunction();

        luaMgr.DoFile("GC/GcMain.Lua");
        CallLua("ResumeGameCenter");

        // 回到游戏中心资源加载
        AssetsBundleControl.SetLuaPath(0);

        DestoryAllChildren(GameObject.Find("UIS/Canvas/Panel/panel_center").transform);

        // Logs the resolution the game left behind, then restores 1920x1080 on the scaler and the
        // front image, undoing PlayGame.
        CanvasScaler cs = GameObject.Find("UIS/Canvas/").GetComponent<CanvasScaler>();
        if (cs != null)
        {
            float width = cs.referenceResolution.x;
            float height = cs.referenceResolution.y;

            Debug.Log("InitLua() width:" + width + "height:" + height);
            cs.referenceResolution = new Vector2(1920, 1080);
        }
        RectTransform rectFront = GameObject.Find("UIS/Canvas/Panel/panel_centerfront/images").GetComponent<RectTransform>();
        if (rectFront != null)
        {
            rectFront.sizeDelta = new Vector2(1920, 1080);
        }
    }

    public static void PlayMainMusic()
    {
        SoundControl.PlayMainMusic();
    }

    public static void ConnectToUpdate(string ip, int port, int gameid, int lversion)
    {
        ConnectUpdate.Instance.ConnectUpdateServer(ip, port, gameid, lversion);
    }

    public static void UnloadAssets()
    {
        Util.ClearMemory();
    }

    public static void PlaySound(string name, bool isSound)
    {
        if (isSound)
        {
            SoundControl.PlaySound(name);
        }
        else
        {
            SoundControl.PlayBackMusicName(name);
        }
    }

    /// <summary>
    /// Only queues the request; FixedUpdate starts it, so GetUrlProgress returns 1 for this URL
    /// until then.
    /// </summary>
    public static void GetFromURL(string _url, string _backFunc, GameObject _textureObj, string _downloadPath)
    {
        stURLInfo stInfo = new stURLInfo();
        stInfo.URL = _url;
        stInfo.backFuncName = _backFunc;
        stInfo.TextureObj = _textureObj;
        stInfo.DownloadPath = _downloadPath;

        m_listURLS.Add(stInfo);
    }

    IEnumerator AskUrl(stURLInfo st)
    {
        WWW www = new WWW(st.URL);
        // Registered before the wait so that GetUrlProgress and StopUrl can find the request by
        // URL.
        UrlProgress.Add(www);

        yield return www;
        // StopUrl disposes and removes a request, so a missing entry means it was stopped: no
        // texture, file or Lua callback follows.
        if (!UrlProgress.Contains(www))
        {
            yield break;
        }
        UrlProgress.Remove(www);

        // On success, the texture goes to the RawImage on TextureObj and the raw bytes go to
        // DownloadPath, each only when given.
        if (string.IsNullOrEmpty(www.error))
        {
            if (st.TextureObj != null)
            {
                Texture2D texture = www.texture;
                Debug.Log("获得图片：" + st.URL + " width: " + texture.width);
                st.TextureObj.GetComponent<RawImage>().texture = texture;       
            }

            if (!string.IsNullOrEmpty(st.DownloadPath))
            {
                File.WriteAllBytes(st.DownloadPath, www.bytes);
            }
        }
        else
        {
            LogSystem.Log("GetFromURL error:" + www.error + "\n" + st.URL);
        }

        // Lua is told on success and on failure alike, with the callback name and the WWW object;
        // the WWW is disposed as soon as that call returns.
        if (!string.IsNullOrEmpty(st.backFuncName))
        {
            object[] objs = { st.backFuncName, www };
            CallLua("OnUrlReponse", objs);
        }

        www.Dispose();
    }

    /// <summary>
    /// In-flight downloads, added by AskUrl before it waits and removed when they finish or are
    /// stopped.
    /// </summary>
    static List<WWW> UrlProgress = new List<WWW>();

    // 获得指定 url 的下载进度 返回值 0-1
    public static float GetUrlProgress( string sUrl )
    {
        // Returns the progress of the first in-flight request whose url equals sUrl exactly, and 1
        // for any URL not in flight, whether finished, stopped or not yet started.
        if (UrlProgress.Count > 0)
        {
            for (int i = 0; i < UrlProgress.Count; i++)
            {
                if (sUrl.Equals(UrlProgress[i].url))
                {
                    return UrlProgress[i].progress;
                }
            }
        }
        return 1;
    }
    /// <summary>
    /// Disposes and drops only the first matching request and returns whether one was found; its
    /// AskUrl then ends without calling Lua.
    /// </summary>
    public static bool StopUrl( string sUrl )
    {
        if (UrlProgress.Count > 0)
        {
            int nIndex = -1;
            for (int i = 0; i < UrlProgress.Count; i++)
            {
                if (sUrl.Equals(UrlProgress[i].url))
                {
                    UrlProgress[i].Dispose();
                    nIndex = i;
                    break;
                }
            }
            if (nIndex >= 0)
            {
                UrlProgress.RemoveAt(nIndex);
                return true;
            }
        }
        return false;
    }

    public static string GetAppDataPath()
    {
        return MethodLibrary.ApplicationPath();
    }

    public static string LoadFileByXXTea( string strFile )
    {
        return XXTeaFile.LoadFileByXXTea(strFile);
    }

    public static void SaveFileByXXTea( string strFile, string strBody )
    {
        XXTeaFile.SaveFileByXXTea(strFile, strBody);
    }

    public static void SetLogSavePath(string strPath)
    {
        LogSystem.SetSavePath(strPath);
    }

    public static void Log(string strMess)
    {
        LogSystem.Log(strMess);
    }

    /// <summary>
    /// Defaults to true; GetConnected resets it after reporting one disconnect.
    /// </summary>
    public static void SetForceDisconnected(bool bValue = true)
    {
        m_bForceDisconnected = bValue;
    }

    public static void AddAccountData(string key, string value)
    {
        AccountManager.AManager.AddAccountData(key, value);
    }
	
	public static string GetAccountData(string key)
	{
        return AccountManager.AManager.GetAccountData(key);
	}

    /// <summary>
    /// Logs the first four arguments; fewer than four throws IndexOutOfRangeException.
    /// </summary>
    public static void Test(params object[] datas)
    {
        Debug.Log(datas[0]);
        Debug.Log(datas[1]);
        Debug.Log(datas[2]);
        Debug.Log(datas[3]);
    }

    public static void Test2(string strTest, int a, int b, int c)
    {
        
    }

    public static void UniWebShowAlertInWebview(float time, bool first)
    {
        Debug.Log("UniWebShowAlertInWebview:");
        Log("UniWebShowAlertInWebview:");
    }

    public static void ShowMessageBlackPanel(string errMsgText,int nWaitingSec)
    {
        MessageBlackPanel.GetInstance().ShowMessageBlackPanel(errMsgText,nWaitingSec);
    }

    public static void HideMessageBlackPanel()
    {
        MessageBlackPanel.GetInstance().HideMessageBlackPanel();
    }

    /// <summary>
    /// Any exception is swallowed: a failed Instantiate returns null, and a failure while setting
    /// the position returns the copy unmoved.
    /// </summary>
    public static GameObject CreatGameObject(GameObject obj, string poit)
    {
        GameObject Tmobj = null;

        try
        {
            Tmobj = GameObject.Instantiate(obj);
            Tmobj.transform.position = MethodLibrary.StrToVec3(poit);
        }
        catch
        {

        }

        return Tmobj;
    }

    public static void SetRectPosition(Transform tager, string vec)
    {
        tager.GetComponent<RectTransform>().anchoredPosition3D = MethodLibrary.StrToVec3(vec);
    }

    public static void SetLocalScale(Transform tager, string vec)
    {
        tager.localScale = MethodLibrary.StrToVec3(vec);
    }

    public static void SetLocalPosition(Transform tager, string vec)
    {
        tager.localPosition = MethodLibrary.StrToVec3(vec);
    }

    public static void SetRotation(Transform tager, Transform from)
    {
        tager.rotation = from.rotation;
    }

    public static void TransformLookAt(Transform tager, string vec)
    {
        tager.LookAt(MethodLibrary.StrToVec3(vec));
    }

    /// <summary>
    /// These three animator setters need an Animator on the target's GameObject.
    /// </summary>
    public static void SetAnimInter(Transform tager, string _name, int value)
    {
        tager.GetComponent<Animator>().SetInteger(_name, value);
    }

    public static void SetAnimBool(Transform tager, string _name, bool value)
    {
        tager.GetComponent<Animator>().SetBool(_name, value);
    }

    public static void SetAnimTrigger(Transform tager, string _name)
    {
        tager.GetComponent<Animator>().SetTrigger(_name);
    }


    /// <summary>
    /// Registers static methods as Lua globals with no target object, found by name through
    /// GetMethod, so renaming a C# method breaks its binding. It must run after every new
    /// LuaScriptMgr, since a fresh state has none of them. Game ids 117, 118 and 119 get
    /// CreatResouceNewLuaFrame as Unity_CreatResouce, and ids 117 and 119 get
    /// LoadResouceNewLuaFrame as Unity_LoadResouce; every other id gets CreatResouce and
    /// LoadResouce.
    /// </summary>
    public void AddFunction()
    {
        luaMgr.lua.RegisterFunction("Unity_SendMessage", null, typeof(UnityToLua).GetMethod("SendFrameMessage"));
        luaMgr.lua.RegisterFunction("Unity_SendGameMessage", null, typeof(UnityToLua).GetMethod("SendGameMessage"));
        if (AssetsBundleControl.m_nGameID == 119 || AssetsBundleControl.m_nGameID == 118 
            || AssetsBundleControl.m_nGameID == 117)
        {
            luaMgr.lua.RegisterFunction("Unity_CreatResouce", null, typeof(UnityToLua).GetMethod("CreatResouceNewLuaFrame"));
        }
        else
        {
            luaMgr.lua.RegisterFunction("Unity_CreatResouce", null, typeof(UnityToLua).GetMethod("CreatResouce"));
        }

        if (AssetsBundleControl.m_nGameID == 119 || AssetsBundleControl.m_nGameID == 117)
        {
            luaMgr.lua.RegisterFunction("Unity_LoadResouce", null, typeof(UnityToLua).GetMethod("LoadResouceNewLuaFrame"));
        }
        else
        {
            luaMgr.lua.RegisterFunction("Unity_LoadResouce", null, typeof(UnityToLua).GetMethod("LoadResouce"));
        }
        luaMgr.lua.RegisterFunction("Unity_ClearResource", null, typeof(UnityToLua).GetMethod("ClearResource"));
        luaMgr.lua.RegisterFunction("Unity_LoadResouceBySprite", null, typeof(UnityToLua).GetMethod("LoadResouceBySprite"));
        // Lua's Unity_AddToPackge only records names; the pooling itself starts from
        // Unity_AddToPackgeFromGameEnd.
        luaMgr.lua.RegisterFunction("Unity_AddToPackge", null, typeof(UnityToLua).GetMethod("AddToPackgeFromGame"));
        luaMgr.lua.RegisterFunction("Unity_AddToPackgeFromGameEnd", null, typeof(UnityToLua).GetMethod("AddToPackgeFromGameEnd"));
        luaMgr.lua.RegisterFunction("Unity_HasInittedGamePackage", null, typeof(UnityToLua).GetMethod("HasInittedGamePackage")); 
        luaMgr.lua.RegisterFunction("Unity_DestroyGameObject", null, typeof(UnityToLua).GetMethod("DestroyGameObject"));
        luaMgr.lua.RegisterFunction("Unity_ConnectServer", null, typeof(UnityToLua).GetMethod("ConnectServer"));
        luaMgr.lua.RegisterFunction("Unity_DisConnect", null, typeof(UnityToLua).GetMethod("DisConnect"));
        luaMgr.lua.RegisterFunction("Unity_GetConnected", null, typeof(UnityToLua).GetMethod("GetConnected"));
        luaMgr.lua.RegisterFunction("Unity_GetConnectType", null, typeof(UnityToLua).GetMethod("GetConnectType"));
        luaMgr.lua.RegisterFunction("Unity_GetMD5", null, typeof(UnityToLua).GetMethod("GetMD5"));
        luaMgr.lua.RegisterFunction("Unity_GetMD5String", null, typeof(UnityToLua).GetMethod("GetMD5String"));
        luaMgr.lua.RegisterFunction("Unity_RegsiterTick", null, typeof(UnityToLua).GetMethod("RegsiterTick"));
        luaMgr.lua.RegisterFunction("Unity_UnRegsiterTick", null, typeof(UnityToLua).GetMethod("UnRegsiterTick"));

        luaMgr.lua.RegisterFunction("Unity_GetBasePath", null, typeof(UnityToLua).GetMethod("GetBasePath"));
        luaMgr.lua.RegisterFunction("Unity_GetPlatform", null, typeof(UnityToLua).GetMethod("GetPlatform"));
        luaMgr.lua.RegisterFunction("Unity_SetUserInfo", null, typeof(UnityToLua).GetMethod("SetUserInfo"));
        luaMgr.lua.RegisterFunction("Unity_GetUserInfo", null, typeof(UnityToLua).GetMethod("GetUserInfo"));
        luaMgr.lua.RegisterFunction("Unity_GetFromURL", null, typeof(UnityToLua).GetMethod("GetFromURL"));
        luaMgr.lua.RegisterFunction("Unity_UnloadAssets", null, typeof(UnityToLua).GetMethod("UnloadAssets"));

        //和交互有关！！！！
        luaMgr.lua.RegisterFunction("Unity_JavaTest1", null, typeof(UnityToLua).GetMethod("JavaTest1"));
        luaMgr.lua.RegisterFunction("Unity_JavaTest2", null, typeof(UnityToLua).GetMethod("JavaTest2"));
        luaMgr.lua.RegisterFunction("Unity_SetAliPayInfo", null, typeof(UnityToLua).GetMethod("SetAliPayInfo"));
        luaMgr.lua.RegisterFunction("Unity_RequestAlixPay", null, typeof(UnityToLua).GetMethod("RequestAlixPay"));
        luaMgr.lua.RegisterFunction("Unity_RequestUnionPay", null, typeof(UnityToLua).GetMethod("RequestUnionPay"));
        luaMgr.lua.RegisterFunction("Unity_RequestWeixinPay", null, typeof(UnityToLua).GetMethod("RequestWeixinPay"));
        luaMgr.lua.RegisterFunction("Unity_CheckHasInstallAPK", null, typeof(UnityToLua).GetMethod("CheckHasInstallAPK"));
        luaMgr.lua.RegisterFunction("Unity_LauchApp", null, typeof(UnityToLua).GetMethod("LauchApp"));
        luaMgr.lua.RegisterFunction("Unity_InstallAPK", null, typeof(UnityToLua).GetMethod("InstallAPK"));
        luaMgr.lua.RegisterFunction("Unity_PlaySound", null, typeof(UnityToLua).GetMethod("PlaySound"));
        luaMgr.lua.RegisterFunction("Unity_GetAppDataPath", null, typeof(UnityToLua).GetMethod("GetAppDataPath"));
        luaMgr.lua.RegisterFunction("Unity_GetUrlProgress", null, typeof(UnityToLua).GetMethod("GetUrlProgress"));
        luaMgr.lua.RegisterFunction("Unity_StopUrl", null, typeof(UnityToLua).GetMethod("StopUrl"));
        luaMgr.lua.RegisterFunction("Unity_ConnectToUpdate", null, typeof(UnityToLua).GetMethod("ConnectToUpdate"));
        luaMgr.lua.RegisterFunction("Unity_PlayMainMusic", null, typeof(UnityToLua).GetMethod("PlayMainMusic"));

        luaMgr.lua.RegisterFunction("Unity_LoadFileByXXTea", null, typeof(UnityToLua).GetMethod("LoadFileByXXTea"));
        luaMgr.lua.RegisterFunction("Unity_SaveFileByXXTea", null, typeof(UnityToLua).GetMethod("SaveFileByXXTea"));

        luaMgr.lua.RegisterFunction("Unity_SetLogSavePath", null, typeof(UnityToLua).GetMethod("SetLogSavePath"));
        luaMgr.lua.RegisterFunction("Unity_Log", null, typeof(UnityToLua).GetMethod("Log"));

        luaMgr.lua.RegisterFunction("Unity_SetForceDisconnected", null, typeof(UnityToLua).GetMethod("SetForceDisconnected"));

        luaMgr.lua.RegisterFunction("Unity_AddAccountData", null, typeof(UnityToLua).GetMethod("AddAccountData"));
        luaMgr.lua.RegisterFunction("Unity_GetAccountData", null, typeof(UnityToLua).GetMethod("GetAccountData"));

        luaMgr.lua.RegisterFunction("Unity_Test", null, typeof(UnityToLua).GetMethod("Test"));
        luaMgr.lua.RegisterFunction("Unity_Test2", null, typeof(UnityToLua).GetMethod("Test2"));

        luaMgr.lua.RegisterFunction("Unity_GetDeviceInfo", null, typeof(UnityToLua).GetMethod("GetDeviceInfo"));

        // 游戏
        luaMgr.lua.RegisterFunction("Unity_SetGameID", null, typeof(UnityToLua).GetMethod("SetGameID"));
        luaMgr.lua.RegisterFunction("Unity_IsInGame", null, typeof(UnityToLua).GetMethod("IsInGame"));
        luaMgr.lua.RegisterFunction("Unity_IsDownLoadingGame", null, typeof(UnityToLua).GetMethod("IsDownLoadingGame"));
        luaMgr.lua.RegisterFunction("Unity_IsLoadingGame", null, typeof(UnityToLua).GetMethod("IsLoadingGame"));
        luaMgr.lua.RegisterFunction("Unity_AutoUpdateGame", null, typeof(UnityToLua).GetMethod("AutoUpdateGame"));
        luaMgr.lua.RegisterFunction("Unity_IsGameExist", null, typeof(UnityToLua).GetMethod("IsGameExist"));
        luaMgr.lua.RegisterFunction("Unity_PlayGame", null, typeof(UnityToLua).GetMethod("PlayGame"));
        luaMgr.lua.RegisterFunction("Unity_OnEnterRoom", null, typeof(UnityToLua).GetMethod("OnEnterRoom"));
        
        //UI 
        luaMgr.lua.RegisterFunction("Unity_SetAdvertImage", null, typeof(UnityToLua).GetMethod("SetAdvertImage"));

        // 打电话
        luaMgr.lua.RegisterFunction("Unity_PhoneCall", null, typeof(UnityToLua).GetMethod("PhoneCall"));
        luaMgr.lua.RegisterFunction("Unity_UniWebShowAlertInWebview", null, typeof(UnityToLua).GetMethod("UniWebShowAlertInWebview"));
        // 弹出黑框 影藏连接设置 提示信息，在获得数据 或者 连接成功时关闭
        luaMgr.lua.RegisterFunction("Unity_ShowMessageBlackPanel", null, typeof(UnityToLua).GetMethod("ShowMessageBlackPanel"));
        luaMgr.lua.RegisterFunction("Unity_HideMessageBlackPanel", null, typeof(UnityToLua).GetMethod("HideMessageBlackPanel"));


        luaMgr.lua.RegisterFunction("Unity_CreatGameObject", null, typeof(UnityToLua).GetMethod("CreatGameObject"));
        luaMgr.lua.RegisterFunction("Unity_SetRectPosition", null, typeof(UnityToLua).GetMethod("SetRectPosition"));
        luaMgr.lua.RegisterFunction("Unity_SetLocalScale", null, typeof(UnityToLua).GetMethod("SetLocalScale"));
        luaMgr.lua.RegisterFunction("Unity_SetLocalPosition", null, typeof(UnityToLua).GetMethod("SetLocalPosition"));
        luaMgr.lua.RegisterFunction("Unity_SetRotation", null, typeof(UnityToLua).GetMethod("SetRotation"));
        luaMgr.lua.RegisterFunction("Unity_TransformLookAt", null, typeof(UnityToLua).GetMethod("TransformLookAt"));
        luaMgr.lua.RegisterFunction("Unity_SetAnimInter", null, typeof(UnityToLua).GetMethod("SetAnimInter"));
        luaMgr.lua.RegisterFunction("Unity_SetAnimBool", null, typeof(UnityToLua).GetMethod("SetAnimBool"));
        luaMgr.lua.RegisterFunction("Unity_SetAnimTrigger", null, typeof(UnityToLua).GetMethod("SetAnimTrigger"));


    }
}
