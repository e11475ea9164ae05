/*
 * Drives the hall client's startup: a logo, then a loading panel, a version query to the update
 * server, an optional APK check, and a hot update of asset bundles before the hall bundle loads.
 * Update reads the static phase every frame and moves on when the shared
 * m_fHallDownloadResProgress reaches 1, so other code signals that a step is done by setting that
 * value through CheckVersion or SetHallProgress. The hot update is a chain. GetLocalVersionFile
 * parses the local asset list, CompareVersionFile and CompareVersion build the queue of changed
 * files, and DownLoadRes fetches one file at a time, checks its MD5 and saves it before starting
 * the next. A System.Timers timer watches for stalled progress and sets a flag that
 * CountHotUpdateProgress turns into an error box.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;

using System.Timers;

public class GameCentreUpdate : MonoBehaviour
{
    /// <summary>
    /// Raw text of the local asset list. It stays empty if the file can't be read, so any non-empty
    /// server list counts as different.
    /// </summary>
    string m_strLocalGameVersion = string.Empty;
    /// <summary>
    /// Bundle base URL, taken from the server list's Option section and suffixed with "1" and the
    /// platform folder in CompareVersionFile.
    /// </summary>
    string m_assetsUrl = string.Empty;
    public List<string> m_listFileList = new List<string>();
    public Dictionary<string, HotUpdateFileInfo> m_LocalResVersion = new Dictionary<string,HotUpdateFileInfo>();
    /// <summary>
    /// Keys are local file names, the part of a list key before its last underscore. The sizes are
    /// added into m_hotUpdateFileSizeSum.
    /// </summary>
    private Dictionary<string, int> fileInfo2Update = new Dictionary<string, int>(); //待更新的資源[path, size]
    private Dictionary<string, string> AssetResVersion = new Dictionary<string, string>();
    public Dictionary<string, HotUpdateFileInfo> m_ServerResFileVersion = new Dictionary<string, HotUpdateFileInfo>();
    private string m_pathLocalVersionFile = string.Empty;
    private int m_listFileCount;        //Hall已存在的文件數
    /// <summary>
    /// Denominator of the hot-update fraction in CountHotUpdateProgress.
    /// </summary>
    private int m_hotUpdateFileSizeSum; //总雨更新的文件大小总和
    private int m_hotUpdateFileSizeCurrent;//当前更新的文件大小总和
    /// <summary>
    /// Download queue. DownLoadRes always takes index 0 and the completion callback removes it, so
    /// files load in the dictionary's key order.
    /// </summary>
    private List<string> fileInfo2UpdateKeyList;//待更新的資源key列表

    private string m_curDownloadingfile;
    public static AssetsBundleControl ABC;
    public static string[] urlArray = { 
        "http://203.0.113.20:10080/MobileTest/_HallTest_/", 
        "http://203.0.113.2/downloads/hall/",
        "http://downloads.hall.example/MobileHall/"
    };
    public static string[] urlUpdateSvrArray = { 
        "203.0.113.8:8688", 
        "203.0.113.2:8688", 
        "update.hall.example:8688"
    };
    /// <summary>
    /// Indexes both urlArray and urlUpdateSvrArray, so the two arrays must list environments in the
    /// same order.
    /// </summary>
    public static int s_nURLEnviroment = 2;//0:内网测试服1:远程内网2:远程外网

    public static bool s_bPreset2rdGame = false;
    public static bool s_bSkipAPKUpdate=false;
    public static bool s_bSkipHotUpdate = false;
    public static bool s_bPingCheck = false;
    private UnityEngine.GameObject m_uiPanelLOGO;//启动画面


    private static Slider checkSlider;
    private static Text checkText;
    private static Text ProgressText;
    private static Image handleImg;

    public static GameCentreUpdate Instance = null;
    private static bool m_bDownLoading = false;
    public static string m_strGameAssetPath = string.Empty;
    public static string m_strDownLoadAddress = string.Empty;
    public static string m_strServerGameVersion = string.Empty;
    public static int m_myPlatformID = 1;
    public static List<int> m_nGameList = new List<int>();
    public static List<int> m_listGameNewVersion = new List<int>();
    private static bool m_bNeedToHotUpdate = false;
    /// <summary>
    /// Only SetGamePhase writes this; Update branches on it every frame.
    /// </summary>
    private static GamePhase m_enGamePhase = GamePhase.GamePhase_None;
    private static GameObject m_uiPanelLoading = null;

    /// <summary>
    /// Shared 0..1 progress. Besides feeding the slider, reaching 1 is what Update waits for to
    /// leave HallInit, ConnectUpdateServer and HallUpdate.
    /// </summary>
    public static float m_fHallDownloadResProgress = 0;

    private WWW wwwLocalVersionFile;
    private WWW m_wwwHotDown = null;
    System.Timers.Timer aTimer;
    /// <summary>
    /// Set on the timer's thread in OnTimedEvent and read each frame on the main thread.
    /// </summary>
    bool m_bTimeout = false;
    /// <summary>
    /// Last whole percent seen by the timer. Stall time grows from frame time and is reset only
    /// when this percent rises.
    /// </summary>
    private static int m_LastCheckProgress = 0;
    private static float m_noProgressElapsedTime = 0;
    private static readonly object m_noProgressLock = new object();
    ///////////////////////////////////////////////////////////////////////////////////////////////////
    private static Dictionary<int, string> GUIMsgLines = new Dictionary<int, string>();
    private static Dictionary<int, string> GUILOGLines = new Dictionary<int, string>();

    /// <summary>
    /// -1 means no version reply yet; IsGotSeverVersion tests for &gt;= 0.
    /// </summary>
    public static int s_BigVersion = -1;
    public static int s_AssetsVersion = -1;
    //////////////////////////////////////////////////////////platform public interface///////////////////////////>

    private bool m_LogoAniTick = true;
    public delegate void HandleFinishDownload(WWW www);

    /// <summary>
    /// Keeps the logo phase for three seconds; Update calls StartLoading only after this clears
    /// m_LogoAniTick.
    /// </summary>
    IEnumerator yieldWaiting()
    {
        m_LogoAniTick = true;
        yield return new WaitForSeconds(3f);
        m_LogoAniTick = false;
    }

    /// <summary>
    /// Non-iPhone platforms other than Android also get platform id 2. Basic assets load from
    /// AssetsPath plus "1/" before the "basic_uis/" panels are created. If the logo panel can't be
    /// created, the phase stays None, and Update has no branch for None.
    /// </summary>
    void Start()
    {
        if (Instance == null)
        {
            Instance = this.gameObject.GetComponent<GameCentreUpdate>();
        }

        ABC = GetComponent<AssetsBundleControl>();

        if(UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            m_myPlatformID = 2;
        }else if(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer){
            m_myPlatformID = 3;
        }else{
            m_myPlatformID = 2;
        }

        PackageManager.Init();
        StartCoroutine(ABC.LoadBasicAssets(ABC.AssetsPath + 1 + "/"));
        m_uiPanelLOGO = UnityToLua.CreatResouce("basic_uis/StartLogo", "UIS/Canvas/Panel/panel_center", new Vector3(0, 0, 0), new Vector3(1, 1, 1), new Vector3(0, 0, 0));
        if (null != m_uiPanelLOGO)
        {
            SetGamePhase(GamePhase.GamePhase_ShowLOGO);
            StartCoroutine("yieldWaiting");
        }
        else
        {
            LogSystem.Log("NULL OBJ m_uiPanelLOGO = UnityToLua.CreatResouce basic_uis/StartLogo");
        }
        GameObject gameCenterPanelBG = UnityToLua.CreatResouce("basic_uis/GameCenterPanelBG", "UIS/Canvas/Panel/panel_down", new Vector3(0, 0, 0), new Vector3(1, 1, 1), new Vector3(0, 0, 0));
        if (null == gameCenterPanelBG)
        {
            LogSystem.Log("NULL OBJ gameCenterPanelBG = UnityToLua.CreatResouce basic_uis/GameCenterPanelBG");
        }
    }

    private void OnGUI()
    {
        foreach (KeyValuePair<int, string> msgLine in GUIMsgLines)
        {
           GUI.skin.label.fontSize = 25;
            int nLine = msgLine.Key;
            string strLog = msgLine.Value;
            if (nLine >= 0 && strLog != string.Empty)
            {
                GUI.Label(new Rect( 10, 5 * (nLine + 1), Screen.width * 0.8f, 90 ), strLog);
            }
        }
    }

    /// <summary>
    /// Overwrites any text already stored for that line.
    /// </summary>
    public static void GUIMsg( int nLine, string strLog )
    {
        GUIMsgLines[nLine] = strLog;
    }

    public static void CleartGUIMsg()
    {
        GUIMsgLines.Clear();
    }

    public static void GUILOG(int nLine, string strLog)
    {
    }

    public static void CleartGUILOG()
    {
        GUILOGLines.Clear();
    }

    /// <summary>
    /// Returns at once without stopping the caller. The OK callback closes the box and quits the
    /// app unless bQuitApp is false.
    /// </summary>
    public static void ShowErrByMessageBox(string errMsgText, bool bQuitApp = true)
    {
        ShowMessageBox err = new ShowMessageBox(errMsgText,true);
        err.SetCallBackOK(()=>{
            err.OnClickCancel(null);                        
            if (bQuitApp) {
                UnityEngine.Application.Quit();
            }
        });
    }

    public void ShowMessageBlackPanel(string errMsgText, int nWaitingSec = 1)
    {
        MessageBlackPanel.GetInstance().ShowMessageBlackPanel(errMsgText, nWaitingSec);
    }

    void Update()
    {
        if (m_enGamePhase == GamePhase.GamePhase_ShowLOGO)
        {
            if (m_LogoAniTick)
                return;
            StartLoading();
        }
        else if(m_enGamePhase == GamePhase.GamePhase_HallInit)
        {
            if (m_fHallDownloadResProgress >= 1)
            {
                SetGamePhase(GamePhase.GamePhase_ConnectUpdateServer);
                // Each entry must be "host:port" with a numeric port; a missing colon or a
                // non-numeric port throws here.
                string[] hostNamePort = urlUpdateSvrArray[s_nURLEnviroment].Split(':');
                ConnectUpdate.Instance.ConnectUpdateServer(
                    hostNamePort[0],
                    System.Int32.Parse(hostNamePort[1]),
                    1,
                    m_myPlatformID); 
            }
            ShowProgress();
        }
        else if(m_enGamePhase == GamePhase.GamePhase_ConnectUpdateServer)
        {
            ShowProgress();
            // SetGamePhase reset progress to 0 on entry, so this waits for CheckVersion to set it
            // back to 1. A negative version then means no usable reply, and the update step is
            // entered anyway.
            if (m_fHallDownloadResProgress >= 1)
            {
                if (!IsGotSeverVersion())
                {
                    LogSystem.Log("获取服务器版本信息失败！跳过版本更新！");
                    Instance.ShowMessageBlackPanel("获取版本信息失败！");
                    SetGamePhase(GamePhase.GamePhase_HallUpdate);
                    return;
                }
                // Update never leaves HallAPKUpdate by itself; another caller of SetGamePhase must
                // move the phase on.
                if (s_bSkipAPKUpdate)
                {
                    SetGamePhase(GamePhase.GamePhase_HallUpdate);
                }
                else
                {
					//1.检查线上APK版本。
                    APKUpdate.Init(this.gameObject);
                    APKUpdate.Instance.GetAPKVersionFiles();
                    SetGamePhase(GamePhase.GamePhase_HallAPKUpdate);
                }
            }
        }
        else if (m_enGamePhase == GamePhase.GamePhase_HallAPKUpdate)
        {
            ShowProgress();
        }
        else if(m_enGamePhase == GamePhase.GamePhase_HallUpdate)
        {
            // Static, and nothing here clears it, so StartDownLoad runs once per process.
            if (!m_bDownLoading)
            {
                StartDownLoad();
            }
            // StartLoadHallBunlde changes the phase, so this branch runs only once.
            if (m_fHallDownloadResProgress >= 1)
            {
                StartLoadHallBunlde();
            }
            else
            {
                CountHotUpdateProgress();
            }
            ShowProgress();
        }
        else if(m_enGamePhase == GamePhase.GamePhase_LoadHallBundle)
        {
            ShowProgress();
        }
        else if(m_enGamePhase == GamePhase.GamePhase_InHall)
        {
            ShowProgress();
        }
    }

    public static void SetHallProgress(float fHallProgress)
    {
        m_fHallDownloadResProgress = fHallProgress;
        ShowProgress();
    }

    /// <summary>
    /// Phases that wait on fresh progress reset it to 0 on entry. Entering InHall clears the
    /// on-screen text and deletes .apk files from the asset folder.
    /// </summary>
    public static void SetGamePhase(GamePhase gamePhase)
    {
        m_enGamePhase = gamePhase;       

        if (gamePhase == GamePhase.GamePhase_ConnectUpdateServer)
        {
            SetLoadingText("获取最新版本信息……");
            SetHallProgress(0);
        }
        else if (gamePhase == GamePhase.GamePhase_HallUpdate)
        {
            SetLoadingText("大厅检测更新中……");
            SetHallProgress(0);
        }
        else if (gamePhase == GamePhase.GamePhase_LoadHallBundle)
        {
            AssetsBundleControl.ReLoadAssets = true;
            SetLoadingText("正在进入大厅……");
            SetHallProgress(0);            
        }
        else if (gamePhase == GamePhase.GamePhase_InHall)
        {
            CleartGUILOG();
            CleartGUIMsg();
            DeleteLastAPK();
        }
    }

    /// <summary>
    /// Ignores empty text, and calls made before StartLoading has found the text component.
    /// </summary>
    public static void SetLoadingText(string loadingText)
    {
        if (checkText != null && loadingText != string.Empty)
        {
            checkText.text = loadingText;
        }
    }

    /// <summary>
    /// Does nothing until StartLoading has built the panel. The percent is truncated, so 0.567
    /// shows "56%", and the slider handle is hidden at 100%.
    /// </summary>
    public static void ShowProgress()
    {
        if (null != m_uiPanelLoading)
        {
            checkSlider.value = m_fHallDownloadResProgress;
            string str_progress = (int)(checkSlider.value * 100) + "%";
            ProgressText.text = str_progress;
            if (checkSlider.value >= 1)
            {
                handleImg.gameObject.SetActive(false);
            }
            else if (!handleImg.gameObject.activeSelf)
            {
                handleImg.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// After this, ShowProgress does nothing because the panel reference is null.
    /// </summary>
    public static void DestroyPanelLoading()
    {
        UnityToLua.DestroyGameObject(m_uiPanelLoading);
        m_uiPanelLoading = null;
        UnityToLua.UnloadAssets();
    }

    /// <summary>
    /// If the loading panel can't be created, the phase stays ShowLOGO with the logo tick already
    /// cleared, so Update calls this again next frame.
    /// </summary>
    private void StartLoading()
    {
        UnityToLua.DestroyGameObject(m_uiPanelLOGO);
        UnityToLua.UnloadAssets();
        m_uiPanelLoading = UnityToLua.CreatResouce("basic_uis/Loading", "UIS/Canvas/Panel/panel_center", new Vector3(0, 0, 0), new Vector3(1, 1, 1), new Vector3(0, 0, 0));
        if (null == m_uiPanelLoading)
        {
            Debug.LogError("NULL OBJ UnityToLua.CreatResouce basic_uis/Loading");
            return;
        }
        // These child paths must match the Loading prefab; a missing child throws here.
        checkSlider = m_uiPanelLoading.transform.FindChild("Slider").transform.GetComponent<Slider>();
        checkText = m_uiPanelLoading.transform.FindChild("checkTxt").transform.GetComponent<Text>();
        ProgressText = m_uiPanelLoading.transform.FindChild("progress").transform.GetComponent<Text>();
        handleImg = m_uiPanelLoading.transform.FindChild("Slider/Handle Slide Area/Handle").transform.GetComponent<Image>();

        checkSlider.value = 0;
        checkText.text = "运行环境初始化……";
        ProgressText.text = "0%";

        Transform advImg = m_uiPanelLoading.transform.FindChild("advertImg");
        UnityToLua.SetAdvertImage(advImg.gameObject);
        string adverUrl = urlArray[s_nURLEnviroment] + "Res/login_ad.jpg";
        string localPath = AppConst.mLluaPath + UnityToLua.DEFAULT_AD_PIC_FILE;
        UnityToLua.GetFromURL(adverUrl, null, advImg.gameObject, localPath);
        
        // On Android this yields the environment base URL followed by "1/Android/".
        m_strDownLoadAddress = urlArray[s_nURLEnviroment] + 1 + GetPlatformStr();
        LogSystem.Log("=====m_strDownLoadAddress : " + m_strDownLoadAddress);
        SetGamePhase(GamePhase.GamePhase_HallInit);

        GameCentreInit.Init(this.gameObject);
        // A small non-zero value moves the bar and stays below 1, so HallInit keeps waiting.
        // SetGamePhase(HallInit) doesn't reset progress.
        m_fHallDownloadResProgress = 0.01f;
    }

    /// <summary>
    /// Version reply from the update server. Setting progress to 1 lets Update leave
    /// ConnectUpdateServer.
    /// </summary>
    public static void CheckVersion(int BVersion, int AVersion)
    {
        LogSystem.Log("版本服务器返回 BigVersion= " + BVersion + "  AssetsVersion= " + AVersion);
        s_BigVersion = BVersion;
        s_AssetsVersion = AVersion;
        m_fHallDownloadResProgress = 1;
    }

    public static bool IsGotSeverVersion()
    {
        return s_BigVersion >= 0;
    }

    public void StartLoadHallBunlde()
    {
        SetGamePhase(GamePhase.GamePhase_LoadHallBundle);
        HallLoadingProgress.Init(this.gameObject);
    }

    /// <summary>
    /// A failure to create the folder is only logged, and loading the local list goes ahead.
    /// </summary>
    private void StartDownLoad()
    {
        m_bDownLoading = true;
        m_pathLocalVersionFile = m_strGameAssetPath + GameCentreInit.UPDATE_ASSETS_LIST;
        if (!Directory.Exists(m_strGameAssetPath))
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(m_strGameAssetPath);
                dir.Create();
            }
            catch (Exception e)
            {
                LogSystem.Log(" StartDownLoad Create DirectoryInfo failed: " + e.Message);
            }
        }

        StartCoroutine(GetLocalVersionFile());
    }

    /// <summary>
    /// If the read fails, m_LocalResVersion stays empty and every server entry counts as missing.
    /// When hot update is skipped, or CompareVersionFile returns early, m_bNeedToHotUpdate stays
    /// false and progress jumps to 1.
    /// </summary>
    IEnumerator GetLocalVersionFile()
    {
        wwwLocalVersionFile = new WWW(GetFilePrefixStr() + m_strGameAssetPath + GameCentreInit.UPDATE_ASSETS_LIST);
        yield return wwwLocalVersionFile;
        if (wwwLocalVersionFile.isDone)
        {
            if (string.IsNullOrEmpty(wwwLocalVersionFile.error))
            {
                m_strLocalGameVersion = wwwLocalVersionFile.text;
                ParseVersionFileInfo(m_strLocalGameVersion, m_LocalResVersion);
            }
            if (!s_bSkipHotUpdate)
            {
                CompareVersionFile();
            }
            if (!m_bNeedToHotUpdate)
            {
                //没有更新需要，Hall资源已经存在
                SetHallProgress(1);
            }
            else
            {
                DownLoadRes();
            }
        }
        wwwLocalVersionFile.Dispose();
    }

    public static string GetFilePrefixStr()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            return "file://";
        }
        return "File://";
    }

    public static string GetPlatformStr()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            return "/Android/";
        }
        if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "/iOS/";
        }
		
		return "/Windows/";
    }

    /// <summary>
    /// The whole list texts are compared first, so identical text means nothing is downloaded.
    /// Otherwise on iOS the asset URL becomes the Option/AssetsUrl value plus "1/iOS/".
    /// </summary>
    public void CompareVersionFile()
    {
        if (string.IsNullOrEmpty(m_strServerGameVersion))
        {
            LogSystem.Log("==Error CompareVersionFile m_strServerGameVersion IsNullOrEmpty.");
            return;
        }
        if (m_strServerGameVersion.CompareTo(m_strLocalGameVersion) == 0)
        {
            LogSystem.Log("====CompareVersionFile 版本一致无需更新.");
            return;
        }
        MyIniFile.GetSectionsValue(m_strServerGameVersion, "Option", "AssetsUrl", ref m_assetsUrl);
        m_assetsUrl = m_assetsUrl + 1 + GetPlatformStr();
        ParseVersionFileInfo(m_strServerGameVersion, m_ServerResFileVersion);
        CompareVersion();
    }

    /// <summary>
    /// Reads the Assets section, where each value is "md5,size". A key "hall_ab" with value
    /// "&lt;md5&gt;,2048" becomes dict["hall"] with size 2048 and downloadName "hall_ab". Keys with
    /// no underscore, or one only at position 0, are skipped, and so are empty or non-positive
    /// sizes. A non-numeric size throws in int.Parse, and two keys with the same name before the
    /// underscore throw in Add.
    /// </summary>
    private void ParseVersionFileInfo(string content, Dictionary<string, HotUpdateFileInfo> dict)
    {
        if (string.IsNullOrEmpty(content))
        {
            return;
        }
        Dictionary<string, string> fileDesc = new Dictionary<string, string>();
        MyIniFile.GetAllSectionsItems(content, "Assets", ref fileDesc);
        foreach (KeyValuePair<string, string> kvp in fileDesc)
        {
            int keyIndex = kvp.Key.LastIndexOf('_');
            if (keyIndex <= 0)
            {
                LogSystem.Log("ParseVersionFileInfo localFileName err:" + kvp.Key);
                continue;
            }
            string localFileName = kvp.Key.Substring(0, keyIndex);
            string[] descArray = kvp.Value.Split(',');
            if (descArray != null && descArray.Length >= 2)
            {
                HotUpdateFileInfo fileInfo = new HotUpdateFileInfo();
                fileInfo.md5 = descArray[0];
                if (!string.IsNullOrEmpty(descArray[1]))
                {
                    fileInfo.fileSize = int.Parse(descArray[1]);
                }
                if (fileInfo.fileSize <= 0)// bundle file size can not be 0
                {
                    Debug.Log("ParseVersionFileInfo fileSize <= 0 :" + descArray[0]);
                    continue;
                }
                fileInfo.downloadName = kvp.Key;
                dict.Add(localFileName, fileInfo);
            }
        }
    }

    /// <summary>
    /// A file is queued if it is missing locally or its MD5 differs, ignoring case. Local files
    /// absent from the server list are left alone. For server {a:"AB",100; b:"CD",50} and local
    /// {a:"ab"}, only b is queued and the sum is 50. The need flag is set even for an empty queue;
    /// DownLoadRes then finishes at once.
    /// </summary>
    private void CompareVersion()
    {
        fileInfo2Update.Clear();
        foreach (KeyValuePair<string, HotUpdateFileInfo> kvpFile in m_ServerResFileVersion)
        {
            string serverFile = kvpFile.Key;
            string serverMd5 = kvpFile.Value.md5;
            int serverFileSize = kvpFile.Value.fileSize;

            if (!m_LocalResVersion.ContainsKey(serverFile))
            {//客户端没有这个文件,需要更新
                fileInfo2Update.Add(kvpFile.Key, serverFileSize);
                m_hotUpdateFileSizeSum += serverFileSize;
            }
            else
            {
                string clientMd5 = m_LocalResVersion[serverFile].md5;
                if (!serverMd5.Equals(clientMd5, StringComparison.OrdinalIgnoreCase))
                {//md5校验码不相同,需要更新
                    fileInfo2Update.Add(kvpFile.Key, serverFileSize);
                    m_hotUpdateFileSizeSum += serverFileSize;
                }
            }
        }
        m_listFileCount = fileInfo2Update.Count;
        LogSystem.Log("====CompareVersion m_listFileCount: " + m_listFileCount + " FileSizeSum: " + m_hotUpdateFileSizeSum);
        foreach (KeyValuePair<string, int> kvpFile in fileInfo2Update)
        {
            LogSystem.Log("2 update: " + kvpFile.Key + " size: " + kvpFile.Value + " downloadName: " + m_ServerResFileVersion[kvpFile.Key].downloadName);
        }

        // Because the parser skips sizes <= 0, a non-empty queue always gives a positive sum,
        // which CountHotUpdateProgress divides by.
        fileInfo2UpdateKeyList = new List<string>(fileInfo2Update.Keys);
        m_bNeedToHotUpdate = true;
        StartTimeoutCheck();
    }

    /// <summary>
    /// Each completion callback calls this again, so files download one after another. Once the
    /// queue is empty, the server list text is saved as the local list, so the next launch compares
    /// equal. It is written only after every file has passed its check.
    /// </summary>
    void DownLoadRes()
    {        
        if (fileInfo2UpdateKeyList.Count == 0)
        {
            SetHallProgress(1);
            StopTimeoutCheck();
            UpdateLocalVersionFile( m_pathLocalVersionFile,  m_strServerGameVersion);
            return;
        }
        // m_curDownloadingfile is shared with the callback and with CountHotUpdateProgress. Files
        // are fetched by downloadName but saved under the local name.
        m_curDownloadingfile = fileInfo2UpdateKeyList[0];
        Debug.Log("DownLoadRes: " + m_ServerResFileVersion[m_curDownloadingfile].downloadName + " : " + fileInfo2Update[m_curDownloadingfile]);
        StartCoroutine(DownLoad(m_assetsUrl + m_ServerResFileVersion[m_curDownloadingfile].downloadName, (w) =>{
            fileInfo2UpdateKeyList.RemoveAt(0);
            m_hotUpdateFileSizeCurrent += fileInfo2Update[m_curDownloadingfile];
            // A file unlike the list's MD5, or one that cannot be saved, stops the update before the
            // local list is written, so it is fetched again.
            if (!IsServerMd5(m_curDownloadingfile, w.bytes, m_ServerResFileVersion[m_curDownloadingfile].md5) || !ReplaceLocalRes(m_curDownloadingfile /*localFileName*/, w.bytes))
            {
                ShowErrByMessageBox("更新资源失败!");
                return;
            }
            DownLoadRes();
        }));                            
    }

    /// <summary>
    /// GamePhase_HallUpdate
    /// </summary>
    public void CountHotUpdateProgress()
    {
        // Fraction = (bytes finished + current file size × WWW progress) / total. With a total of
        // 1000, 400 finished and a 200-byte file at 0.5, that is (400 + 100) / 1000 = 0.5.
        if (m_bNeedToHotUpdate && fileInfo2UpdateKeyList.Count > 0 && m_wwwHotDown != null)
        {
            float curPercent = (m_hotUpdateFileSizeCurrent + fileInfo2Update[m_curDownloadingfile] * m_wwwHotDown.progress) / m_hotUpdateFileSizeSum;
            GUILOG(1, "HotDown: " + m_wwwHotDown.url + "\n CurrentFileSize:" + m_hotUpdateFileSizeCurrent + " %:" + curPercent);            
            m_fHallDownloadResProgress = curPercent;

            // Locked because OnTimedEvent resets this value from the timer thread.
            lock (m_noProgressLock) { m_noProgressElapsedTime += Time.deltaTime; }
            // Clearing the need flag stops this block, so the timeout box appears once rather than
            // every frame.
            if (m_bTimeout)
            {
                LogSystem.Log("下载资源已超时!\n资源名:" + m_wwwHotDown.url);
                ShowErrByMessageBox("下载资源已超时!请重试!");
                m_bNeedToHotUpdate = false;        
            }
        }
    }

    /// <summary>
    /// Overwrites the file with UTF-8 text; errors are only logged.
    /// </summary>
    public static void UpdateLocalVersionFile(string fileSavePath, string savingContent)
    {
        try
        {
            FileStream fs = File.Create(fileSavePath);
            byte[] data = System.Text.Encoding.UTF8.GetBytes(savingContent);
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
        }
        catch (Exception e)
        {
            LogSystem.Log(e.ToString());
        }
    }

    /// <summary>
    /// Returns false if the resolved path leaves the asset folder or the write throws, and the
    /// caller then stops the update.
    /// </summary>
    public static bool ReplaceLocalRes(string fileName, byte[] data)
    {
        try
        {
            string saveFilePath = m_strGameAssetPath + fileName;
            if (!IsInsideAssetPath(saveFilePath))
            {
                LogSystem.Log("ReplaceLocalRes path outside asset folder: " + fileName);
                return false;
            }
            FileStream fs = File.Create(saveFilePath);
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
            return true;
        }
        catch (Exception e)
        {
            LogSystem.Log(e.ToString());
            return false;
        }
    }

    public static void DeleteLocalRes(string fileName)
    {
        try
        {
            string saveFilePath = m_strGameAssetPath + fileName;
            if (!IsInsideAssetPath(saveFilePath))
            {
                LogSystem.Log("DeleteLocalRes path outside asset folder: " + fileName);
                return;
            }
            if (File.Exists(saveFilePath))
            {
                File.Delete(saveFilePath);
            }
        }
        catch (Exception e)
        {
            LogSystem.Log(e.ToString());
        }
    }

    /// <summary>
    /// Ordinal prefix test on full paths. With asset folder "/data/a/" and name "../b", the full
    /// path "/data/b" doesn't start with "/data/a/", so it is rejected. An empty asset path uses
    /// the current directory plus a separator as the base.
    /// </summary>
    private static bool IsInsideAssetPath(string filePath)
    {
        string basePath = string.IsNullOrEmpty(m_strGameAssetPath)
            ? Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar
            : Path.GetFullPath(m_strGameAssetPath);
        return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.Ordinal);
    }

    public static bool IsServerMd5(string fileName, byte[] data, string serverMd5)
    {
        // BitConverter gives upper-case hex with dashes; after the dashes are removed, the
        // case-insensitive compare accepts the list's MD5 in either case.
        string md5 = BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(data)).Replace("-", string.Empty);
        if (md5.Equals(serverMd5, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        LogSystem.Log("更新资源MD5不符:" + fileName);
        return false;
    }

    /// <summary>
    /// Lower-case hex MD5 of a file on disk.
    /// </summary>
    public static string GetFileMd5(string file)
    {
        FileStream get_file = new FileStream(file, FileMode.Open);
        MD5 get_md5 = new MD5CryptoServiceProvider();
        byte[] hash_byte = get_md5.ComputeHash(get_file);
        get_file.Close();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < hash_byte.Length; i++)
        {
            sb.Append(hash_byte[i].ToString("x2"));
        }
        return sb.ToString();
    }

    public static void DeleteLastAPK()
    {
        DirectoryInfo dir = new DirectoryInfo(m_strGameAssetPath);
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo f in files)
        {
            // Case-sensitive, so only the exact extension ".apk" in the top folder is deleted.
            if (string.Compare(".apk", f.Extension) == 0)
            {
                f.Delete();
            }
        }
    }

    /// <summary>
    /// m_wwwHotDown is published so CountHotUpdateProgress can read per-file progress. On an error
    /// the callback isn't called, so the chain stops after the error box. The WWW is disposed only
    /// after the callback returns, so the callback must use the bytes straight away.
    /// </summary>
    IEnumerator DownLoad(string url, HandleFinishDownload finishFun)
    {
        WWW www = new WWW(url);
        m_wwwHotDown = www;
        yield return www;
        if (www.isDone)
        {
            if (www.error != null)
            {
                LogSystem.Log("更新资源失败 www error:" + www.error + "\n" + url);
                ShowErrByMessageBox("更新资源失败!");
            }
            else if (finishFun != null)
            {
                finishFun(www);
            }
        }
        www.Dispose();
    }
    ///////////////////////////

    public void StartTimeoutCheck() 
    {
        // Elapsed runs on a thread-pool thread every 3 seconds, not on Unity's main thread.
        aTimer = new System.Timers.Timer();
        aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
        // Set the Interval to 3 seconds.
        aTimer.Interval = 3000;
        aTimer.Enabled = true;
        aTimer.Start();
    }

    public void StopTimeoutCheck()
    {
        if (aTimer != null) {
            aTimer.Stop();
            aTimer.Dispose();
            aTimer = null;
        }
    }

    /// <summary>
    /// Progress is compared in whole percents. If it rose since the last tick, the stall time is
    /// reset; otherwise a stall time of 20 s or more sets the timeout. Stall time grows only from
    /// frames in CountHotUpdateProgress.
    /// </summary>
    private void OnTimedEvent(System.Object source, ElapsedEventArgs e)
    {
        int nCurrentProgress = (int)(m_fHallDownloadResProgress *100);
        if (nCurrentProgress > m_LastCheckProgress)
        {
            m_LastCheckProgress = nCurrentProgress;
            lock (m_noProgressLock) { m_noProgressElapsedTime = 0; }
        }
        else if (m_noProgressElapsedTime >= 20f)
        {
            m_bTimeout = true;
            StopTimeoutCheck();
        }      
    }
    //////////////////////////////////////////////////////
    // for some android 
    public static string Hostname2ip(string hostname)
    {
        try
        {
            IPAddress ipAddress;
            // first test if it is an ipstring
            if (IPAddress.TryParse(hostname,out ipAddress))
            {
                return ipAddress.ToString();
            }
            else
            {
                return Dns.GetHostEntry(hostname).AddressList[0].ToString();
            }
        }
        catch (Exception)
        {
            throw new Exception("IP Address Error");
        }
    }

    private static string ipServer = string.Empty;

    /// <summary>
    /// Only when s_bPingCheck is set. It pings every 3 seconds, starting after 0.1 s.
    /// </summary>
    public static void CheckPing(string hostname, int port)
    {
        if (s_bPingCheck)
        {
            ipServer = Hostname2ip(hostname);
            Instance.InvokeRepeating("PingServer", 0.1f, 3.0f);
        }
    }
    public void PingServer()
    {
        Instance.StartCoroutine("pingIP");
    }
    public IEnumerator pingIP()
    {
        Ping pingServer = new Ping(ipServer);
        while (!pingServer.isDone)
        {
            yield return null;
        }
        GUIMsg(0, string.Empty + pingServer.time + "ms");
        pingServer.DestroyPing();
    }

    /// <summary>
    /// Does the same steps as the callback in DownLoadRes and matches the HandleFinishDownload
    /// signature.
    /// </summary>
    private void OnResDownloaded(WWW w)
    {
        fileInfo2UpdateKeyList.RemoveAt(0);
        m_hotUpdateFileSizeCurrent += fileInfo2Update[m_curDownloadingfile];
        if (!IsServerMd5(m_curDownloadingfile, w.bytes, m_ServerResFileVersion[m_curDownloadingfile].md5) || !ReplaceLocalRes(m_curDownloadingfile /*localFileName*/, w.bytes))
        {
            ShowErrByMessageBox("更新资源失败!");
            return;
        }
        DownLoadRes();
    }

}
