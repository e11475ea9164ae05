/*
 * Loads the hall's AssetBundles and, on request, one game's AssetBundles into static dictionaries,
 * and extracts bundled text assets to disk as Lua scripts and tag files before handing control to
 * UnityToLua. Outside code drives it through static flags that Update polls: ReLoadAssets starts
 * the hall load, and m_bLoadGameAB starts a game load for m_nGameID, or an unload when that ID is
 * 0. A game load runs as two coroutines started by name, a loader and a 15-second timeout, so that
 * each can stop the other with StopCoroutine. AppConst.mLluaPath is shared state: SetLuaPath
 * points it at the application folder or a numbered subfolder while files are extracted or Lua is
 * initialised, then restores the root.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class AssetsBundleControl : MonoBehaviour
{
    /// <summary>
    /// One-shot request flag: Update clears it on the first frame it sees it set, then starts
    /// either a game load or, when m_nGameID is 0, an unload.
    /// </summary>
    public static bool m_bLoadGameAB = false;       //加载游戏AssetBundle的开关。Lua控制，由C#监控变化。
    /// <summary>
    /// A value of 0 means no game: Update treats a load request with 0 as a request to unload the
    /// game bundles, and the timeout coroutine resets it to 0.
    /// </summary>
    public static int m_nGameID = 0;                //具体加载的游戏ID 由lua设置传递给C#
    /// <summary>
    /// Lua path of the game's entry script; UnPackGameFiles overwrites it when an extracted file's
    /// output path contains unitytolua.lua.
    /// </summary>
    public static string m_strGameLuaEntry = "by/unitytolua.lua";

    public bool m_bLoadGameAssetsHadDone;

    public static readonly string strBasicUISName = "basic_uis";

    /// <summary>
    /// Records the game IDs whose scripts have already been extracted; because it is static, it
    /// keeps UnPackGameFiles from extracting the same game twice for the rest of the process.
    /// </summary>
    private static Dictionary<int, bool> m_dicHasUnpackedGame = new Dictionary<int, bool>();

    public UnityToLua UTL;
    /// <summary>
    /// Set elsewhere to request a hall reload; Update only acts on it while finish is true.
    /// </summary>
    public static bool ReLoadAssets = false;

    public string AssetsPath;
    public string GameAssetsPath;
    public string CenterAssetsPath;

    public static Dictionary<string, AssetBundle> AssetsDic = new Dictionary<string, AssetBundle>();          // 大厅AB包
    public static Dictionary<string, AssetBundle> GameAssetsDic = new Dictionary<string, AssetBundle>();      // 游戏AB包
    /// <summary>
    /// Game manifest bundles keyed by manifest file path; if the path is already present,
    /// LoadGameAssetBundle returns at once without reloading.
    /// </summary>
    public Dictionary<string, AssetBundle> GameABManiFest = new Dictionary<string, AssetBundle>();

    public AssetBundleCreateRequest bundleHallLoadRequest;

    /// <summary>
    /// False while LoadAssets runs, so at most one hall load is in progress at a time.
    /// </summary>
    private bool finish = true;

    private List<string> luaFiles = new List<string>();

    /// 获取游戏包路径
    public string GetGameAssetPath(int nGameId)
    {
        // Built from the current mLluaPath, so the result depends on the last SetLuaPath call;
        // with the root set, game 5 gives the application folder plus /5/.
        return AppConst.mLluaPath + nGameId.ToString() + "/";
    }

    #region 编辑器的判定都是在Windows平台下
    private bool IsInWindowsEditor()
    {
        if (MethodLibrary.GetPlaform() == RuntimePlatform.WindowsEditor)
            return true;

        return false;
    }
    #endregion

    // 释放游戏资源AB包资源

    #region 释放游戏资源AB包资源 12/5
    /// <summary>
    /// 释放游戏资源AB包资源
    /// </summary>
    private void UnLoadGameAssetsBundle()
    {
        /// 释放AB包资源
        foreach (KeyValuePair<string, AssetBundle> GD in GameAssetsDic)
        {
            // Unload(false) frees the bundle data but leaves assets already loaded from it alive.
            if (null != GD.Value)
                GD.Value.Unload(false);
        }

        foreach (KeyValuePair<string, AssetBundle> GD in GameABManiFest)
        {
            if (null != GD.Value)
                GD.Value.Unload(false);
        }

        // Both dictionaries are emptied only after every bundle in them has been unloaded, so the
        // next game load starts with none.
        GameABManiFest.Clear();
        GameAssetsDic.Clear();

        // 不是编辑器模式 解析中心资源
        if (IsInWindowsEditor())
        {

        }
        else
        {
            // Re-extracts the hall's tag files over any that a game wrote to the application
            // folder; this is skipped in the Windows editor, where nothing is extracted.
            ReUnPackGameCenterFile();
        }

        UTL.BackToGameCenter();
    }
    #endregion

    // 协程加载游戏资源超超时协程
    #region 检测加载超时(游戏资源)协程方法 12/5
    /// <summary>
    /// 检测加载超时(游戏资源)协程方法
    /// </summary>
    /// <returns></returns>
    private IEnumerator CheckLoadGameAssetsTimeOut()
    {
        // Runs alongside LoadGameAssetBundle. The loader stops this coroutine by name when it
        // finishes, so reaching the next line means loading took more than 15 seconds or never
        // completed.
        yield return new WaitForSeconds(15);

        UnityToLua.HideMessageBlackPanel();

        // Stopping by name only works because Update started the loader with the string overload
        // of StartCoroutine.
        StopCoroutine("LoadGameAssetBundle");

        UnityToLua.CallLua("LoadGameAssetsFail");

        // Resets the game ID, so a later request must set it again.
        m_nGameID = 0;

        /// 释放AB包资源
        foreach (KeyValuePair<string, AssetBundle> GD in GameAssetsDic)
        {
            if (null != GD.Value)
                GD.Value.Unload(false);
        }

        foreach (KeyValuePair<string, AssetBundle> GD in GameABManiFest)
        {
            if (null != GD.Value)
                GD.Value.Unload(false);
        }

        GameABManiFest.Clear();
        GameAssetsDic.Clear();
    }
    #endregion

    // 加载游戏资源（进入游戏时动态加载游戏资源）
    #region 加载游戏资源（进入游戏时动态加载游戏资源） 12/5
    /// <summary>
    /// 加载游戏资源
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadGameAssetBundle(string url)
    {
        // A manifest already loaded from this path means the game's bundles are in place, so only
        // the panel and the timeout are cleared.
        if (GameABManiFest.ContainsKey(url))
        {
            UnityToLua.HideMessageBlackPanel();
            StopCoroutine("CheckLoadGameAssetsTimeOut");
            yield break;
        }

        // 取到manifest文件

        AssetBundle ab_StreamingAsset = AssetBundle.LoadFromFile(url);

        LogSystem.Log("ab_StreamingAsset");

        if (ab_StreamingAsset)
        {
            LogSystem.Log("ab_StreamingAssetend");

            // The manifest lists every bundle of the game, and each listed bundle is then loaded
            // from GameAssetsPath.
            AssetBundleManifest mainfest = (AssetBundleManifest)ab_StreamingAsset.LoadAsset("AssetBundleManifest");

            GameABManiFest.Add(url, ab_StreamingAsset);

            string[] strs = mainfest.GetAllAssetBundles();

            LogSystem.Log(MethodLibrary.ArrayToString(strs));

            for (int i = 0; i < strs.Length; i++)
			{
			    // Bundles load one after another, each awaited before the next starts; a bundle
			    // that fails to load is skipped without a log entry.
			    AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(GameAssetsPath + strs[i]);

                yield return bundleLoadRequest;

                AssetBundle ab_Cur = bundleLoadRequest.assetBundle;

                if (ab_Cur)
                {
                    // Keys drop the .u3d extension, so a bundle file messagetag.u3d is stored as
                    // messagetag, the key used below.
                    string keyname = strs[i].Replace(".u3d", string.Empty);

                    if (GameAssetsDic.ContainsKey(keyname))
                    {
                        GameAssetsDic[keyname] = ab_Cur;
                    }
                    else
		            {
                        GameAssetsDic.Add(keyname, ab_Cur);
		            }     
                }
            }

            // 电脑编辑器模式
            if (IsInWindowsEditor())
            {
                // In the Windows editor no files are extracted; Lua starts directly after the
                // bundles load.
                Debug.Log("编辑器模式！！！！");

                UnityToLua.HideMessageBlackPanel();

                LogSystem.Log("m_bLoadGameAssetsHadDone = true");

                StopCoroutine("CheckLoadGameAssetsTimeOut");

                UTL.InitGameLua();

                yield break;
            }

            // 解压游戏文件【游戏资源、游戏脚本】
            string messagetag = PlayerPrefs.GetString("messagetag");

            // The manifest must list both a messagetag and a luascripts bundle, since the
            // dictionary indexer throws on a missing key.
            UnPackTag(GameAssetsDic["messagetag"]);

            // After the tag files are written, the current hash of the messagetag bundle is stored
            // in PlayerPrefs.
            PlayerPrefs.SetString("messagetag", mainfest.GetAssetBundleHash("messagetag").ToString());

            // Extracts the game's Lua scripts unless this game ID was already extracted in this
            // process.
            UnPackGameFiles(GameAssetsDic["luascripts"]);

            UnityToLua.HideMessageBlackPanel();

            LogSystem.Log("m_bLoadGameAssetsHadDone = true");

            // The timeout is stopped before InitGameLua so that it cannot unload the bundles just
            // loaded.
            StopCoroutine("CheckLoadGameAssetsTimeOut");

            UTL.InitGameLua();
        }
    }
    #endregion

    private void Awake()
    {
        // 默认是原始设置
        SetLuaPath(0);

        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the streaming assets sit inside the APK, and AssetBundle.LoadFromFile
            // reaches them through this dataPath-based form.
            AssetsPath = Application.dataPath + "!assets/";
        }
        else
        {
            AssetsPath = Application.streamingAssetsPath + "/";
        }
    }

    public void ReUnPackGameCenterFile()
    {
        // Requires a _messagetag bundle already loaded into AssetsDic by LoadAssets.
        UnPackTag(AssetsDic["_messagetag"]);
    }

    public IEnumerator LoadBasicAssets(string BasicAssetsPath)
    {
        // Loads synchronously, and the coroutine finishes without yielding a frame; if loading
        // fails, any earlier entry under basic_uis is kept.
        AssetBundle ab_Cur = AssetBundle.LoadFromFile(BasicAssetsPath + strBasicUISName);
        if (ab_Cur)
        {
            if (AssetsDic.ContainsKey(strBasicUISName))
            {
                AssetsDic[strBasicUISName] = ab_Cur;
            }
            else
            {
                AssetsDic.Add(strBasicUISName, ab_Cur);
            }
        }
        else
        {
            LogSystem.Log("LoadBasicAssets failed! " + BasicAssetsPath + strBasicUISName);
        }

        yield break;
    }

    private IEnumerator LoadAssets()
    {
        string[] strs_LoadAssets = null;

        // Bundle list priority: names from the server version table, else names from the local
        // version table, else the built-in hall manifest list.
        if (GameCentreUpdate.Instance.m_ServerResFileVersion.Count > 0) // 服务器版本资源
        {
            List<string> tempList = new List<string>(GameCentreUpdate.Instance.m_ServerResFileVersion.Keys);
            strs_LoadAssets = tempList.ToArray();
        }
        else if (GameCentreUpdate.Instance.m_LocalResVersion.Count > 0)  // 本地资源包版本 用户更新后，原资源与大厅混编
        {
            List<string> tempList = new List<string>(GameCentreUpdate.Instance.m_LocalResVersion.Keys);
            strs_LoadAssets = tempList.ToArray();
        }
        else                                                             // 原始资源包版本
        {
            strs_LoadAssets = GameCentreInit.s_strsHallStreamingAssetsManif;
        }

        // 更新了且成功了，但是m_LocalResVersion.Count, m_ServerResFileVersion.Count均为0
        if (strs_LoadAssets != null)
        {
            Debug.Log("LoadAssets:" + MethodLibrary.ArrayToString(strs_LoadAssets));

            // 此参数也是在第二次热更新后被赋值，是在第二次热更新后被使用
            CenterAssetsPath = AppConst.mLluaPath + 1 + "/";

            // 文件路径
            string bundlePath = CenterAssetsPath;

            // The first pass registers each existing bundle's file size with the progress display
            // before any loading starts. basic_uis is skipped in both passes because
            // LoadBasicAssets loads it.
            for (int i = 0; i < strs_LoadAssets.Length; i++)
            {
                if (string.Compare(strs_LoadAssets[i], strBasicUISName) == 0)
                {
                    continue;
                }

                FileInfo fi = new FileInfo(bundlePath + strs_LoadAssets[i]);
                if (fi.Exists)
                {
                    HallLoadingProgress.Instance.AddBundleInfo(strs_LoadAssets[i], fi.Length);
                }
                else
                {
                    LogSystem.Log("LoadAssets error bundle not exist: " + bundlePath + strs_LoadAssets[i]);
                }
            }

            HallLoadingProgress.Instance.StartLoading();

            for (int i = 0; i < strs_LoadAssets.Length; i++)
            {
                if (string.Compare(strs_LoadAssets[i], strBasicUISName) == 0)
                {
                    continue;
                }

                // The second pass loads each bundle asynchronously in list order. A missing or
                // failed bundle is not stored, but FinishLoadABundle is still reported for it, so
                // the progress display can complete.
                bundleHallLoadRequest = AssetBundle.LoadFromFileAsync(bundlePath + strs_LoadAssets[i]);
                HallLoadingProgress.Instance.StartLoadABundle(strs_LoadAssets[i]);

                yield return bundleHallLoadRequest;

                AssetBundle ab_Cur = bundleHallLoadRequest.assetBundle;
                if (ab_Cur)
                {
                    if (AssetsDic.ContainsKey(strs_LoadAssets[i]))
                    {
                        AssetsDic[strs_LoadAssets[i]] = ab_Cur;
                    }
                    else
                    {
                        AssetsDic.Add(strs_LoadAssets[i], ab_Cur);
                    }
                }

                HallLoadingProgress.Instance.FinishLoadABundle(strs_LoadAssets[i]);
            }

            yield return new WaitForSeconds(0.05f);

            // 电脑编辑器模式
            if (IsInWindowsEditor())
            {
                // In the Windows editor scripts are not extracted, and InitLua runs with whatever
                // Lua path is current.
                Debug.Log("编辑器模式！！！！");
                finish = true;
                UTL.InitLua();
                yield break;
            }

            // 解析tag文件
            string messagetag = PlayerPrefs.GetString("_messagetag");

            // The loaded list must include _messagetag and _luascripts, since the dictionary
            // indexer throws on a missing key.
            UnPackTag(AssetsDic["_messagetag"]);

            // UnPack writes the hall scripts under the /1/ subfolder and sets the path back to the
            // root when it is done.
            UnPack(AssetsDic["_luascripts"]);

            // Setting finish re-enables the reload check in Update. InitLua then runs with
            // mLluaPath pointing at the /1/ subfolder where UnPack wrote the hall scripts, and the
            // root is restored afterwards.
            finish = true;

            // 下次为大厅的AB包了
            SetLuaPath(1);

            // 资源首次记载后 每次重进游戏都会进入此处
            UTL.InitLua();

            // 默认是原始设置
            SetLuaPath(0);
        }
        else
        {
            // No bundle list was available, so an error box is shown and the hall is not loaded.
            LogSystem.Log("LoadAssets Error strs_LoadAssets == null");
            GameCentreUpdate.ShowErrByMessageBox("加载资源文件列表异常!", true);
        }
    }

    void Update()
    {
        // finish is cleared before the coroutine starts, so a second request made during loading
        // has to wait.
        if (ReLoadAssets && finish)
        {
            finish = false;
            ReLoadAssets = false;
            StartCoroutine(LoadAssets());
        }

        //加载游戏AB包......
        if (m_bLoadGameAB)
        {
            m_bLoadGameAB = false;
            // Game ID 0 turns a load request into an unload followed by a return to the game
            // center.
            if (m_nGameID == 0)
            {
                UnLoadGameAssetsBundle();
                return;
            }

            string strPathPre = string.Empty;
            if (Application.platform == RuntimePlatform.Android)
            {
                strPathPre = AppConst.mLluaPath;
            }
            else
            {
                strPathPre = AppConst.mLluaPath;
            }

            // Game bundles live in a subfolder named after the ID: game 12 gives mLluaPath plus
            // 12/, and its manifest bundle is the file StreamingAssets inside that folder.
            GameAssetsPath = strPathPre + m_nGameID.ToString() + "/";
            LogSystem.Log(GameAssetsPath);

            m_bLoadGameAssetsHadDone = false;

            // 超时检测
            StartCoroutine("CheckLoadGameAssetsTimeOut");

            UnityToLua.ShowMessageBlackPanel(FrameTips.m_strLoadingGameFile, 60);

            // Both coroutines are started by name so each can be stopped by name; the timeout is
            // started first.
            StartCoroutine("LoadGameAssetBundle", GameAssetsPath+"StreamingAssets");
        }
    }

    /// <summary>
    /// 解压lua文件，生成.lua文件
    /// </summary>
    /// <param name="AB"></param>
    private void UnPack(AssetBundle AB)
    {
        // Points mLluaPath at the /1/ subfolder so the extracted hall scripts land there; the
        // SetLuaPath() call at the end restores the root.
        SetLuaPath(1);

        string[] names = AB.GetAllAssetNames();

        for (int i = 0; i < names.Length; i++)
        {
            // The destination folder is the asset path with its first segment, the slash after it
            // and the next 9 characters removed. For aa/bbbbbbbb/cc/d.txt, sindex is 11 and eindex
            // is 14, so the folder is cc/ and realname is d.txt.
            int sindex = names[i].IndexOf("/") + 9;
            int eindex = names[i].LastIndexOf("/");
            string realname = names[i].Substring(eindex + 1, names[i].Length - eindex - 1);
            string path = AppConst.mLluaPath + names[i].Substring(sindex + 1, eindex - sindex);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Any older .lua file with the same base name is deleted first so the rename below
            // does not collide. The base name ends at the first dot, so d.txt becomes d.lua.
            if (File.Exists(path + realname.Remove(realname.IndexOf(".")) + ".lua"))
            {
                File.Delete(path + realname.Remove(realname.IndexOf(".")) + ".lua");
            }

            // Each asset loads as a TextAsset; its raw bytes are written under the asset's own
            // name and then renamed to .lua.
            TextAsset tx = AB.LoadAsset(realname, typeof(TextAsset)) as TextAsset;

            string tempPath = path + realname;
            File.WriteAllBytes(tempPath, tx.bytes);
            File.Move(tempPath, path + realname.Remove(realname.IndexOf(".")) + ".lua");
        }
        
        SetLuaPath();
    }

    /// <summary>
    /// 解压lua文件，生成.lua文件
    /// </summary>
    /// <param name="AB"></param>
    private void UnPackGameFiles(AssetBundle AB)
    {
        // Each game is extracted at most once per process, and its flag is set only after every
        // file has been written.
        if (m_dicHasUnpackedGame.ContainsKey(m_nGameID)&&m_dicHasUnpackedGame[m_nGameID])
        {
            return;
        }

        // Points mLluaPath at the game's own subfolder while its scripts are extracted.
        SetLuaPath(m_nGameID);

        string[] names = AB.GetAllAssetNames();

        for (int i = 0; i < names.Length; i++)
        {
            int sindex = names[i].IndexOf("/") + 9;
            int eindex = names[i].LastIndexOf("/");
            string realname = names[i].Substring(eindex + 1, names[i].Length - eindex - 1);
            string path = AppConst.mLluaPath + names[i].Substring(sindex + 1, eindex - sindex);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            if (File.Exists(path + realname.Remove(realname.IndexOf(".")) + ".lua"))
            {
                File.Delete(path + realname.Remove(realname.IndexOf(".")) + ".lua");
            }

            // The file whose output path contains unitytolua.lua becomes the game entry: its asset
            // name from sindex+6 onward, with everything from the first dot replaced by .lua.
            if ((path + realname.Remove(realname.IndexOf(".")) + ".lua").IndexOf("unitytolua.lua") != -1)
            {
                m_strGameLuaEntry = names[i].Substring(sindex + 6);

                m_strGameLuaEntry = m_strGameLuaEntry.Remove(m_strGameLuaEntry.IndexOf(".")) + ".lua";
            }

            TextAsset tx = AB.LoadAsset(realname, typeof(TextAsset)) as TextAsset;

            string tempPath = path + realname;
            File.WriteAllBytes(tempPath, tx.bytes);
            File.Move(tempPath, path + realname.Remove(realname.IndexOf(".")) + ".lua");
        }

        // Unload(true) also destroys the TextAssets loaded from the bundle, which are not needed
        // once their bytes are on disk.
        AB.Unload(true);

        m_dicHasUnpackedGame[m_nGameID] = true;

        SetLuaPath();
    }

    /// <summary>
    /// 解析tag文件 
    /// </summary>
    /// <param name="AB"></param>
    /// <returns></returns>
    private bool UnPackTag(AssetBundle AB)
    {
        // Unlike UnPack, tag files are written flat into the application folder under their
        // original names, overwriting any earlier copy, and the method always returns true.
        string[] names = AB.GetAllAssetNames();

        for (int i = 0; i < names.Length; i++)
        {
            int eindex = names[i].LastIndexOf("/");
            string realname = names[i].Substring(eindex + 1, names[i].Length - eindex - 1);

            string tempPath = MethodLibrary.ApplicationPath() + "/";
            TextAsset tx = AB.LoadAsset(realname, typeof(TextAsset)) as TextAsset;
            File.WriteAllBytes(tempPath + realname, tx.bytes);
        }

        return true;
    }

    /// <summary>
    /// An nGameID above 0 selects the numbered subfolder; 0 or less selects the application folder
    /// itself. Game 3 gives the application folder plus /3/.
    /// </summary>
    public static void SetLuaPath(int nGameID = 0)
    {
        if (nGameID > 0)
        {
        	AppConst.mLluaPath = MethodLibrary.ApplicationPath() + "/" + nGameID.ToString() + "/";
		}else
		{
			AppConst.mLluaPath = MethodLibrary.ApplicationPath() + "/";
		}
    }
}
