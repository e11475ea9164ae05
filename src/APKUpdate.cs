/*
 * Checks whether the installed app's major version is lower than GameCentreUpdate.s_BigVersion. If
 * it is, the user is asked to install a package that is already stored or to download it. Init
 * adds the single component. GetAPKVersionFiles parses the local major version and starts a
 * coroutine that fetches a version-numbered list file, keeps its text in
 * GameCentreUpdate.m_strServerGameVersion and calls CompareBigVersion. That method reads the
 * install URL from the text and shows a prompt whose buttons lead to install, download or quit.
 * During a download, Update copies the WWW progress to the hall progress bar.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class APKUpdate : MonoBehaviour
{
    /// <summary>
    /// Callback type for DownLoad; the WWW it receives is disposed as soon as the callback returns.
    /// </summary>
    public delegate void HandleFinishDownload(WWW www);
    public readonly static string HALL_APK_VERSION_FILE = "hall_install_version.txt";
    /// <summary>
    /// Last segment of the install URL, set by CheckUsingLocalAPKorDownload; while it is empty,
    /// DownLoadAPK does nothing.
    /// </summary>
    public static string m_strInstallAPKFileName = string.Empty;
    /// <summary>
    /// Static so the static ExecInstallAPK can read it; holds m_strGameAssetPath plus the package
    /// file name.
    /// </summary>
    static string m_strLocalInstallFilePath = string.Empty;
    /// <summary>
    /// When true, the local major version is taken as 2 instead of being parsed.
    /// </summary>
    static bool m_BigVersionTest = false;

    //下载进度条相关
    public static APKUpdate Instance = null;
    static GameObject m_gameObject = null;
    private WWW m_wwwDownAPK = null;
    /// <summary>
    /// Set just before the download coroutine starts and cleared on finish or error, so Update
    /// reads progress only while m_wwwDownAPK is in use.
    /// </summary>
    private bool m_bDownloadAPKProgress = false;


    //下载状态相关
    private Dictionary<string, string> LocalResVersion = new Dictionary<string, string>();
    private Dictionary<string, string> ServerResVersion = new Dictionary<string, string>();
    /// <summary>
    /// VersionUrl value from the Option section of the server text; empty means the flow goes
    /// straight on to the hall update.
    /// </summary>
    private string m_strInstallURL = string.Empty;

    static public bool m_bQuitAPP = false;
    private int m_nLocalGameBigVersion;

    /// <summary>
    /// Repeated calls store the new GameObject but keep the first Instance, so the component is
    /// added only once.
    /// </summary>
    public static void Init(GameObject gameObject)
    {
        m_gameObject = gameObject;
        if (Instance == null)
        {
            Instance = m_gameObject.AddComponent<APKUpdate>();
        }
    }
    public void Update()
    {
        if (m_bDownloadAPKProgress == false)
        {
            return;
        }
        RefreshDownloadProgress();
    }
    private void RefreshDownloadProgress()
    {
        float progress = m_wwwDownAPK.progress;
        Debug.Log("APK RefreshDownloadProgress: " + progress);
        GameCentreUpdate.SetHallProgress(progress);
    }
    /// <summary>
    /// Must run before CompareBigVersion, which reads m_nLocalGameBigVersion. The version is the
    /// first dot-separated field, so "3.2.1" gives 3; int.Parse throws if that field is not an
    /// integer.
    /// </summary>
    public void GetAPKVersionFiles()
    {
        if (m_BigVersionTest)
        {
            m_nLocalGameBigVersion = 2;
        }
        else
        {
            m_nLocalGameBigVersion = int.Parse(UnityEngine.Application.version.Split('.')[0]);
        }

        LogSystem.Log("------Application.version: " + m_nLocalGameBigVersion);
        //先获取更新文本文件
        StartCoroutine(DownLoadAPKVersionFile());
    }

    WWW versionFile;
    IEnumerator DownLoadAPKVersionFile()
    {
        //---package verison
        GameCentreUpdate.SetLoadingText("获取游戏版本信息...");
        // A list name such as "assets.txt" with version 7 requests "assets_7.txt" from the
        // download address.
        string curVerFileName = GetFileNameWithVerNumber(GameCentreInit.UPDATE_ASSETS_LIST, GameCentreUpdate.s_AssetsVersion);
        versionFile = new WWW(GameCentreUpdate.m_strDownLoadAddress + curVerFileName);
        yield return versionFile;
        if (versionFile.isDone)
        {
            GameCentreUpdate.SetLoadingText("检查游戏版本信息...");
            // On failure the user sees a message and the flow skips the package check.
            if (versionFile.error != null)
            {
                LogSystem.Log("DownLoad UPDATE_ASSETS_LIST  error:" + GameCentreUpdate.m_strDownLoadAddress + curVerFileName + "\n" + versionFile.error);
                GameCentreUpdate.Instance.ShowMessageBlackPanel("未能获取到版本信息！", 1);
                GameCentreUpdate.SetGamePhase(GamePhase.GamePhase_HallUpdate);
            }
            else
            {
                // The whole response is kept so CompareBigVersion can read VersionUrl from it as
                // INI text.
                GameCentreUpdate.m_strServerGameVersion = versionFile.text;
                GameCentreUpdate.GUILOG(1, "DownLoadAPKVersionFile: " + GameCentreUpdate.m_strServerGameVersion);
                CompareBigVersion();
            }
        }
        versionFile.Dispose();
    }

    /// <summary>
    /// Only a strictly lower local version starts the package flow. Local 2 against server 3
    /// prompts the user; local 3 or 4 against server 3 moves on to the hall update.
    /// </summary>
    public void CompareBigVersion()
    {
        if (m_nLocalGameBigVersion < GameCentreUpdate.s_BigVersion)
        {
            GameCentreUpdate.GUILOG(1, "====APKVersion 版本不一致."
                    + "Server:" + GameCentreUpdate.s_BigVersion + " Local:" + m_nLocalGameBigVersion);
            LogSystem.Log("====APKVersion 版本不一致."
                    + "Server:" + GameCentreUpdate.s_BigVersion + " Local:" + m_nLocalGameBigVersion);
            //检查是不是已经下载更新安装
            MyIniFile.GetSectionsValue(GameCentreUpdate.m_strServerGameVersion, "Option", "VersionUrl", ref m_strInstallURL);
            LogSystem.Log("BigVersion Url:" + m_strInstallURL);
            GameCentreUpdate.SetHallProgress(1.0f);
            
                //需要下载安装包
                CheckUsingLocalAPKorDownload();

        }
        else
        {
            GameCentreUpdate.GUILOG(1, "====APKVersion 版本一致无需更新."
                   + "Server:" + GameCentreUpdate.s_BigVersion + " Local:" + m_nLocalGameBigVersion);
            LogSystem.Log("====APKVersion 版本一致无需更新."
                    + "Server:" + GameCentreUpdate.s_BigVersion + " Local:" + m_nLocalGameBigVersion);
            GameCentreUpdate.SetGamePhase(GamePhase.GamePhase_HallUpdate);
        }
    }

    private void CheckUsingLocalAPKorDownload()
    {
        if (m_strInstallURL == string.Empty)
        {
            GameCentreUpdate.SetGamePhase(GamePhase.GamePhase_HallUpdate);
            return;
        }
        Debug.Log("CheckUsingLocalAPKorDownload m_strInstallURL:" + m_strInstallURL);
        //准备下载安装包
        string[] strArrayInstallURL = m_strInstallURL.Split('/');
        if (strArrayInstallURL != null && strArrayInstallURL.Length >= 1)
        {
            m_strInstallAPKFileName = strArrayInstallURL[strArrayInstallURL.Length - 1];
        }
        else
        {
            LogSystem.Log("Error CheckUsingLocalAPKorDownload m_strInstallURL:" + m_strInstallURL);
            return;
        }

        m_strLocalInstallFilePath = GameCentreUpdate.m_strGameAssetPath + m_strInstallAPKFileName;
        Debug.Log("DownLoadAPK m_strLocalInstallFilePath:  " + m_strLocalInstallFilePath);
        // A file with that name already under the asset path is offered for install without a new
        // download. In both prompts, the cancel button quits the app.
        if (File.Exists(m_strLocalInstallFilePath) == true)
        {
            ShowMessageBox msgBox = new ShowMessageBox("检测到新版本已下载，是否安装？", false);
            msgBox.SetCallBackOK(() =>
            {
                OnClickOKInstallLocalAPK(msgBox);
            });
            msgBox.SetCallBackCancel(() =>
            {
                OnClickCancel(msgBox);
            });
        }
        else
        {
            ShowMessageBox msgBox = new ShowMessageBox("检测到新版本，是否下载安装？", false);
            msgBox.SetCallBackOK(() =>
            {
                OnClickOKDown(msgBox);
            });
            msgBox.SetCallBackCancel(() =>
            {
                OnClickCancel(msgBox);
            });
        }
    }

    /// <summary>
    /// Declining the update ends the application, so the game cannot continue on the older major
    /// version.
    /// </summary>
    private void OnClickCancel(ShowMessageBox msgBox)
    {
        //退出程序
        UnityEngine.Application.Quit();
    }
    /// <summary>
    /// Static, so it runs without the instance; calls the box's own OnClickCancel with null before
    /// installing.
    /// </summary>
    public static void OnClickOKInstallLocalAPK(ShowMessageBox msgBox)
    {
        msgBox.OnClickCancel(null);
        ExecInstallAPK();
    }
    private static void ExecInstallAPK()
    {
        Debug.Log("ExecInstallAPK: " + m_strLocalInstallFilePath);
        m_bQuitAPP = true;
        UnityToLua.InstallAPK(m_strLocalInstallFilePath);
    }

    private void OnClickOKDown(ShowMessageBox msgBox)
    {
        msgBox.OnClickCancel(null);
        DownLoadAPK();
    }

    /// <summary>
    /// The finish callback clears the progress flag, passes the bytes to ReplaceLocalRes under the
    /// package file name, then installs from m_strLocalInstallFilePath.
    /// </summary>
    private void DownLoadAPK()
    {
        if (m_strInstallAPKFileName == string.Empty)
        {
            return;
        }
        Debug.Log("DownLoadAPK m_strInstallURL:" + m_strInstallURL)    ;
        m_bDownloadAPKProgress = true;
        GameCentreUpdate.SetHallProgress(0.0f);
        GameCentreUpdate.SetLoadingText("下载新版本安装包...");
        StartCoroutine(DownLoad(m_strInstallURL, (www) =>
        {
            m_bDownloadAPKProgress = false;
            //更新成功
            GameCentreUpdate.ReplaceLocalRes(m_strInstallAPKFileName, www.bytes);
            ExecInstallAPK();
        }));
    }
    IEnumerator DownLoad(string url, HandleFinishDownload finishFun)
    {
        m_wwwDownAPK = new WWW(url);
        yield return m_wwwDownAPK;
        if (m_wwwDownAPK.isDone)
        {
            if (m_wwwDownAPK.error != null)
            {
                LogSystem.Log("m_wwwDownAPK error:" + url + "\n" + m_wwwDownAPK.error);
                // On error the flag is cleared so polling stops; nothing is installed.
                GameCentreUpdate.ShowErrByMessageBox("下载安装包失败!请重试", true);
                m_bDownloadAPKProgress = false;
            }
            else
            {
                if (finishFun != null)
                {
                    finishFun(m_wwwDownAPK);
                }
            }
        }
        m_wwwDownAPK.Dispose();
    }
    /// <summary>
    /// Inserts "_" and the number before the last dot: "cfg/list.txt" with 12 gives
    /// "cfg/list_12.txt". A null name returns an empty string. With no dot, LastIndexOf returns -1
    /// and Insert throws.
    /// </summary>
    public static string GetFileNameWithVerNumber(string fileName, int nVerNumber)
    {
        if (fileName == null)
        {
            return string.Empty;
        }
        string file = fileName;
        int Lastdot = file.LastIndexOf('.');
        string txt = string.Format("_{0}", nVerNumber);
        file = file.Insert(Lastdot, txt);
        return file;
    }
}
