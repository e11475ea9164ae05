/*
 * Copies the asset bundles packed in the app's streaming assets into writable per-group folders,
 * one group at a time: Hall, then Game, then Game2 only when GameCentreUpdate.s_bPreset2rdGame is
 * set. Update drives the work each frame until the done flag is set. A group starts only while
 * m_bInProcess is false, and that flag is cleared only when the group is skipped or all its files
 * are copied. For each group the bundle manifest is read, and the listed files are fetched and
 * written one after another through chained coroutines while the shared progress bar in
 * GameCentreUpdate advances. A group whose folder already holds AssetsList.ini is skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

/// <summary>
/// Per-file record for hot-update bookkeeping; during this copy only md5 is filled in, and only for
/// Hall files.
/// </summary>
public struct HotUpdateFileInfo
{
    public string md5 { get; set; }
    public int fileSize { get; set; }
    public string downloadName { get; set; }
}

public class GameCentreInit : MonoBehaviour
{
    /// <summary>
    /// Name of the manifest bundle in each group folder; it is also copied as a file of its own,
    /// last in each group.
    /// </summary>
    public static readonly string STREAMING_ASSETS_NAME = "StreamingAssets";

    //每个资源的版本
    Dictionary<string, string> AssetResVersion = new Dictionary<string, string>();
    public static readonly string UPDATE_ASSETS_LIST = "AssetsList.ini";//热更资源列表

    public static GameCentreInit Instance;
    private static GameObject m_gameObject;
    private static bool m_bHasFinishedAssetInit;

    private static AssetInitID m_enAssetInitID = AssetInitID.AssetInitID_Hall;
    private bool m_bInProcess = false;
    private string m_pathLocalVersionFile = string.Empty;

    private int m_assetFile2CopyCount = 0;
    /// <summary>
    /// Share of the progress bar each group takes: 0.5 for two groups, or 0.33 after Init when a
    /// third group is preset.
    /// </summary>
    private static float m_ProgressPerGame = 0.5f;
    /// <summary>
    /// Progress already earned by finished groups; per-file progress is added on top of it.
    /// </summary>
    private float m_CurAssetIDProgress = 0.0f;

    private static string m_assetPath = string.Empty;
    public List<string> m_assetFileList2Copy = new List<string>();
    private WWW m_wwwAssetCopy;
    public static string[] s_strsHallStreamingAssetsManif;
    private WWW wwwStreamingAssets;

    /// <summary>
    /// Must run before Update can do anything, since Instance stays null until this adds the
    /// component; it also sets the group share and the streaming assets root with a trailing slash.
    /// </summary>
    public static void Init(GameObject gameObject)
    {
        m_gameObject = gameObject;
        if (null == Instance)
        {
            Instance = m_gameObject.AddComponent<GameCentreInit>();
        }
        if (GameCentreUpdate.s_bPreset2rdGame)
        {
            m_ProgressPerGame = 0.33f;
        }
        m_assetPath = Application.streamingAssetsPath + "/";
    }

    public void Update()
    {
        if (null != Instance && !m_bHasFinishedAssetInit && m_enAssetInitID != AssetInitID.AssetInitID_End)
        {
            CopySubfoldersInTurn();
        }
    }

    void CopySubfoldersInTurn()
    {
        if (!m_bInProcess)
        {
            StartCopyOneAssetID();
        }
    }

    /// <summary>
    /// Moves to the next group after one is done or skipped, and clears m_bInProcess so the next
    /// Update starts it; without the preset flag Game is the last group.
    /// </summary>
    void SetNextAssetInitID()
    {
        Debug.Log(" SetNextAssetInitID  m_enAssetInitID: " + (int)m_enAssetInitID);
        m_bInProcess = false;
        if (m_enAssetInitID == AssetInitID.AssetInitID_None)
        {
            m_enAssetInitID = AssetInitID.AssetInitID_Hall;
        }
        else if (m_enAssetInitID == AssetInitID.AssetInitID_Hall)
        {
            m_enAssetInitID = AssetInitID.AssetInitID_Game;
            m_CurAssetIDProgress += m_ProgressPerGame;
            GameCentreUpdate.SetHallProgress(m_CurAssetIDProgress);
        }
        else if (m_enAssetInitID == AssetInitID.AssetInitID_Game)
        {
            if (!GameCentreUpdate.s_bPreset2rdGame)
            {
                FinishAssetInit();
                return;
            }
            m_enAssetInitID = AssetInitID.AssetInitID_Game2;
            m_CurAssetIDProgress += m_ProgressPerGame;
            GameCentreUpdate.SetHallProgress(m_CurAssetIDProgress);
        }
        else if (m_enAssetInitID == AssetInitID.AssetInitID_Game2)
        {
            FinishAssetInit();
        }
    }
    void FinishAssetInit()
    {
        m_enAssetInitID = AssetInitID.AssetInitID_End;
        // Forces the bar to full; with three groups at 0.33 the per-file progress of the last
        // group would top out at 0.99.
        m_CurAssetIDProgress = 1.0f;
        GameCentreUpdate.SetHallProgress(m_CurAssetIDProgress);
        // Leaves the shared asset path pointing at the Hall folder once all groups are done.
        GameCentreUpdate.m_strGameAssetPath = GameCentreUpdate.ABC.GetGameAssetPath((int)AssetInitID.AssetInitID_Hall);
        m_bHasFinishedAssetInit = true;
    }

    // 开始特定资源文件
    void StartCopyOneAssetID()
    {
        // Set first so Update does not start the same group again while the copy coroutines run.
        m_bInProcess = true;
        GameCentreUpdate.m_strGameAssetPath = GameCentreUpdate.ABC.GetGameAssetPath((int)m_enAssetInitID);

        // A failure to create the folder is only logged, and the copy still proceeds.
        if (!Directory.Exists(GameCentreUpdate.m_strGameAssetPath))
        {
            try
            {
                DirectoryInfo dirInf = new DirectoryInfo(GameCentreUpdate.m_strGameAssetPath);
                dirInf.Create();
            }
            catch (Exception except)
            {
                LogSystem.Log("StartCopyOneAssetID Create GameCentreUpdate.m_strGameAssetPath Error: " + except.Message);
            }
        }

        m_pathLocalVersionFile = GameCentreUpdate.m_strGameAssetPath + UPDATE_ASSETS_LIST;

        // An existing list file marks the group as already copied, so the package is not read at
        // all.
        if (System.IO.File.Exists(m_pathLocalVersionFile))
        {
            SetNextAssetInitID();
            return;
        }

        StartCoroutine(GetManifestFileInAsset());

    }

    IEnumerator GetManifestFileInAsset()
    {
        // The manifest bundle is read from <streaming assets>/<numeric group id>/StreamingAssets.
        string filePath = m_assetPath + (int)m_enAssetInitID + "/" + STREAMING_ASSETS_NAME;
        wwwStreamingAssets = new WWW(filePath);
        yield return wwwStreamingAssets;
        if (wwwStreamingAssets.isDone)
        {
            // On a load error the chain ends here: m_bInProcess stays true, so Update never
            // restarts this group.
            if (wwwStreamingAssets.error != null)
            {
                LogSystem.Log((int)m_enAssetInitID + "  GetManifestFileInAsset error:" + STREAMING_ASSETS_NAME + "\n" + wwwStreamingAssets.error);
                GameCentreUpdate.ShowErrByMessageBox("获取安装包预置文件信息失败!", true);
                wwwStreamingAssets.Dispose();
            }
            else
            {
                //获取资源中的assetbundle的manifest文件
                AssetBundleManifest mainfest = (AssetBundleManifest)wwwStreamingAssets.assetBundle.LoadAsset("AssetBundleManifest");

                string[] strsStreamingAssetsManif = mainfest.GetAllAssetBundles();
                Debug.Log((int)m_enAssetInitID + "===GetManifestFileInAsset: " + MethodLibrary.ArrayToString(strsStreamingAssetsManif));

                m_assetFileList2Copy.Clear();
                foreach (string file in strsStreamingAssetsManif)
                {
                    // Entries equal to AssetsBundleControl.strBasicUISName are left out of the
                    // copy list.
                    if (String.Compare(file, AssetsBundleControl.strBasicUISName) == 0)
                    {
                        continue;
                    }
                    m_assetFileList2Copy.Add(file);
                }
                // The manifest bundle itself goes last, after every bundle it lists.
                m_assetFileList2Copy.Add(STREAMING_ASSETS_NAME);
                // Total kept for progress, since the list shrinks as files are copied.
                m_assetFile2CopyCount = m_assetFileList2Copy.Count;

                if (m_enAssetInitID == AssetInitID.AssetInitID_Hall)
                {
                    // Only the Hall manifest's full list is kept, including any skipped entry.
                    s_strsHallStreamingAssetsManif = strsStreamingAssetsManif;
                }
                // Unload(false) frees the bundle but keeps the manifest object already loaded from
                // it.
                wwwStreamingAssets.assetBundle.Unload(false);
                wwwStreamingAssets.Dispose();
                wwwStreamingAssets = null;

                CopyOneAssetFile();
            }

        }
    }

    void CopyOneAssetFile()
    {

        // An empty list ends the group; this is also where the recursion below stops after the
        // last file.
        if (m_assetFileList2Copy.Count == 0)
        {
            SetNextAssetInitID();
            return;
        }

        string file = m_assetFileList2Copy[0];
        string fileUrl = m_assetPath + (int)m_enAssetInitID + "/" + file;

        StartCoroutine(DownLoad(fileUrl, delegate (WWW w)
        {
            // A file that cannot be saved stops the copy as a failed read does.
            if (!GameCentreUpdate.ReplaceLocalRes(file, w.bytes))
            {
                GameCentreUpdate.ShowErrByMessageBox("初始化拷贝运行文件失败!", true);
                return;
            }
            if (m_enAssetInitID == AssetInitID.AssetInitID_Hall)
            {
                HotUpdateFileInfo info = new HotUpdateFileInfo();

                // For Hall files the MD5 of the written copy is recorded in GameCentreUpdate's
                // local version table.
                info.md5 = GameCentreUpdate.GetFileMd5(GameCentreUpdate.m_strGameAssetPath + file);
                GameCentreUpdate.Instance.m_LocalResVersion.Add(file, info);
            }

            // Removed only after a successful write, so index 0 is always the file in flight.
            m_assetFileList2Copy.RemoveAt(0);
            // Example: base 0.5, share 0.5 and 4 files; after the first copy this gives 0.5 + 0.5
            // * (4 - 3) / 4 = 0.625.
            GameCentreUpdate.SetHallProgress(m_CurAssetIDProgress + m_ProgressPerGame * ((float)(m_assetFile2CopyCount - m_assetFileList2Copy.Count) / m_assetFile2CopyCount));

            // Starting the next copy from inside the callback keeps the copies strictly one at a
            // time.
            CopyOneAssetFile();

        }));
    }

    /// <summary>
    /// Calls finishFun only on success; on an error it shows a message box and never calls back,
    /// which stops the chain.
    /// </summary>
    IEnumerator DownLoad(string url, HandleFinishDownload finishFun)
    {
        WWW www = new WWW(url);
        // Holds the latest request; the error log below reads it.
        m_wwwAssetCopy = www;
        yield return www;

        if (www.isDone)
        {
            if (www.error != null)
            {
                LogSystem.Log("m_wwwAssetCopy error:" + url + "\n" + m_wwwAssetCopy.error);
                GameCentreUpdate.ShowErrByMessageBox("初始化拷贝运行文件失败!", true);
            }
            else
            {
                if (finishFun != null)
                {
                    finishFun(www);
                }
            }

        }
        www.Dispose();
    }

    public delegate void HandleFinishDownload(WWW www);
}
