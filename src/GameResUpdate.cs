/*
 * Downloads and refreshes one game's asset files at a time from a resource server, driven from
 * Unity's main-thread Update loop. Games are queued by PushGameId; Update takes one,
 * ConnectToUpdate contacts the update server, and CheckVersion is expected to set static flags
 * that Update turns into a download of the server asset list. The server list is compared with the
 * local list by MD5 to pick files to fetch. DownLoadRes then fetches them one after another,
 * writes each to disk, and finally saves the server list as the new local list. A background timer
 * and several static flags signal stalls, failures and forced stops, which Update handles by
 * tearing the download down.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using System.Text;
using System.Timers;
using UnityEngine.UI;

public class GameResUpdate : MonoBehaviour 
{
	//游戏资源更新类
	private string m_assetsUrl = string.Empty;		//服务器资源路径

	/// <summary>
	/// Local folder of the game being updated, set in StartDownLoad; the local asset list and every
	/// downloaded file are written under it.
	/// </summary>
	public string m_strGameAssetPath = string.Empty;

	private string m_pathLocalVersionFile = string.Empty;

	/// <summary>
	/// Raw text of the local asset list, compared as a whole with the server text to skip updating
	/// when they match.
	/// </summary>
	private string m_strLocalGameVersion = string.Empty;

	/// <summary>
	/// Both maps are keyed by the local file name, with the version suffix removed by
	/// ParseVersionFileInfo, so server and local entries line up.
	/// </summary>
	public Dictionary<string, HotUpdateFileInfo> m_ServerResFileVersion = new Dictionary<string, HotUpdateFileInfo>();
	public Dictionary<string, HotUpdateFileInfo> m_LocalResVersion = new Dictionary<string, HotUpdateFileInfo>();

	public static float m_fDownloadResProgress = 0f;//下载进度
	/// <summary>
	/// Last seen progress as a whole percent (0–100) and the seconds it has stayed unchanged; the
	/// timer uses both to detect a stalled download.
	/// </summary>
	private static int m_LastCheckProgress = 0;
	private static float m_noProgressElapsedTime = 0f;
	public static int m_nDownLoadingGameID = 0;//正在更新的游戏id
	public static bool m_bDownLoadingUI = false;//更新过程中是否要显示UI

	/// <summary>
	/// While true, Update starts no other queued game; it is cleared on completion, on failure or
	/// by the abort path in Update.
	/// </summary>
	private static bool m_bDownLoading = false;//
	/// <summary>
	/// These flags are set by static callers or the timer thread and consumed by Update, so the
	/// real work runs on the main thread.
	/// </summary>
	private static bool m_bDownLoadApkVersionFile = false;//表示正在下载配置
	private static bool m_bCheckVersionFail = false;//版本检查失败
	private static bool m_bForceSopCurrent = false;//停止当前更新

	public static string m_strServerGameVersion = string.Empty;//游戏版本文件
	private Dictionary<string,string> LocalResVersion = new Dictionary<string, string>();

	public static List<int> m_listGameNewVersion = new List<int>();//是否已经是最新版本

	public static Dictionary<int, bool> m_nGameList = new Dictionary<int, bool>();//更新列表
	
	/// <summary>
	/// Files chosen for download mapped to their sizes; the sizes add up to m_hotUpdateFileSizeSum
	/// and weight the progress.
	/// </summary>
	private Dictionary<string,int> fileInfo2Update = new Dictionary<string,int>();
	private int m_listFileCount = 0;
	private int m_hotUpdateFileSizeSum = 0;
	/// <summary>
	/// Combined size of the files already written, used as the completed part of the progress
	/// fraction.
	/// </summary>
	private int m_hotUpdateFileSizeCurrent = 0;
	private string m_curDownloadingfile = string.Empty;
	public static int s_BigVersion = -1;
	public static int s_AssetsVersion = -1;
	private AssetsBundleControl ABC;
	
	/// <summary>
	/// Request currently in flight, read by Update for its progress and disposed there on abort.
	/// </summary>
	private WWW m_wwwHotDown = null;
	private Coroutine m_coDownLoad = null;
	/// <summary>
	/// Download queue; its first entry is always the file being fetched, and it is removed only
	/// after a successful download.
	/// </summary>
	private List<string> fileInfo2UpdateKeyList;
	Text LoadingText;
	GameObject uiPanelLoading;
	
	private bool m_bTimeout = false;	
	
	private System.Timers.Timer aTimer;
	
	/// <summary>
	/// Runs every 3 seconds on a timer thread and only sets m_bTimeout, which Update acts on.
	/// Progress is compared in whole percent, so gains under 1% count as no progress. Five stalled
	/// ticks (15 s) trigger the timeout.
	/// </summary>
	void OnTimedEvent(System.Object source, ElapsedEventArgs e) {
		
		//1.检查下载进度有没有增加
		int nPre = (int)(m_fDownloadResProgress * 100);
		if( nPre > m_LastCheckProgress)
		{
			m_LastCheckProgress = nPre;
			m_noProgressElapsedTime = 0;
		}
		else
		{
			m_noProgressElapsedTime += 3;//每3秒检查一次
			if( m_noProgressElapsedTime >= 15)
			{
				m_bTimeout = true;
				StopTimeoutCheck();
			}
		}
	}
	
	/// <summary>
	/// Resets the progress tracking before creating the timer, so an earlier download's percent
	/// cannot hide a stall in the new one.
	/// </summary>
	public void StartTimeoutCheck()
	{
		m_fDownloadResProgress = 0f;
		m_LastCheckProgress = 0;
		m_noProgressElapsedTime = 0f;
		aTimer = new System.Timers.Timer();
		aTimer.Elapsed+=new ElapsedEventHandler(OnTimedEvent);	
		aTimer.Interval=3000;
		aTimer.Enabled=true;
		aTimer.Start();
	}
	
	public void StopTimeoutCheck()
	{
		if (aTimer != null)
		{
			aTimer.Stop();
			aTimer.Dispose();
			aTimer = null;
		}
	}
	
	//游戏资源服务器的游戏id
	private int GetUpdateServerResGameId()
	{
		// The resource server uses its own ids, e.g. game 5 is requested as 1005.
		return 1000 + m_nDownLoadingGameID;
	}
	
	
	/// <summary>
	/// A game counts as up to date only after this session added it to m_listGameNewVersion; any
	/// other id needs a check.
	/// </summary>
	public static bool GameNeedUpdate(int nGameId)//判断是否需要更新一下
	{
		if( m_listGameNewVersion.Contains(nGameId) == true)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Only raises a flag; Update does the actual teardown of the running download on its next
	/// frame.
	/// </summary>
	public static void ForceStopUpdate()
	{
		//清空队列
		GameResUpdate.m_nGameList.Clear();
		m_bForceSopCurrent = true;
	}
	
	/// <summary>
	/// A request that shows UI cancels everything queued and running, then queues just this game. A
	/// background request is added only if it is not queued yet.
	/// </summary>
	public static void PushGameId(int nGameId,bool bUI)//
	{
		if( bUI == true)
		{
			ForceStopUpdate();
			//需要更新游戏UI
			m_nGameList.Add(nGameId, bUI);
		}
		else
		{
			//不需要游戏UI的 比如牛牛游戏
			if( GameResUpdate.m_nGameList.ContainsKey(nGameId) == false)
			{
				GameResUpdate.m_nGameList.Add(nGameId, bUI);
				if( bUI == true)
				{
					UnityToLua.CallLua("OnDownLoadProgress", nGameId, 0);//返回进度
				}
			}
			else
			{
				// Pushing a queued background game again marks it as one that shows UI and reports
				// progress 0 to Lua.
				if( m_nGameList[nGameId] == false)
				{
					m_nGameList[nGameId] = true;
					UnityToLua.CallLua("OnDownLoadProgress", nGameId, 0);//返回进度
				}
                else if (bUI == true)
                {
                    m_nGameList.Remove(nGameId);
                    UnityToLua.CallLua("OnDownLoadProgress", nGameId, -1);//返回进度
                }       
			}
		}
	}


	void Start()
	{
		ABC = this.GetComponent<AssetsBundleControl>();
	}

	/// <summary>
	/// Steps run in a fixed order each frame: the abort check (which returns early), the asset-list
	/// download trigger, version-failure handling, starting the next queued game, then the progress
	/// report.
	/// </summary>
	void Update()
	{
		//更新过程中出现了需要马上打开的情况，检查是否为当前正在下载游戏
		//如果是当前下载游戏，取消下载，开始打开游戏
		//如果非当前下载游戏，呼叫中心会修改客户端游戏ID，重新进行版本检查
		if(m_bForceSopCurrent || m_bTimeout )
		{
			// Disposing the request and stopping the coroutine keeps a late completion callback
			// from writing files after the abort.
			if (m_wwwHotDown != null)
				m_wwwHotDown.Dispose();
			if (m_coDownLoad != null)
				StopCoroutine(m_coDownLoad);
			StopTimeoutCheck();
			//游戏下载失败
			UnityToLua.CallLua("OnDownLoadProgress", m_nDownLoadingGameID,  -1);//返回进度

			if( m_bTimeout)
			{
				UnityToLua.ShowMessageBlackPanel(FrameTips.m_strDownLoadGameResTimeOut, 1);
			}

			// Clearing the flags here makes the abort run only once and frees Update to start the
			// next queued game.
			m_bTimeout = false;
			m_bForceSopCurrent = false;
			m_bDownLoading = false;
			m_hotUpdateFileSizeSum = 0;
			m_nDownLoadingGameID = 0;//清零
			
			return;
		}
		
		if( m_bDownLoadApkVersionFile == true)
		{
			m_bDownLoadApkVersionFile = false;
			GetAPKVersionFiles();
			if (GameResUpdate.m_bDownLoadingUI)
				UnityToLua.ShowMessageBlackPanel(FrameTips.m_strDownLoadApkVersionFile, 60);
		}

		// Without version numbers from the server, the game is still opened when a complete local
		// copy already exists; otherwise a connection error is shown.
		if( m_bCheckVersionFail == true)
		{
			m_bCheckVersionFail = false;
            UnityToLua.HideMessageBlackPanel();
            //游戏版本中不存在当前游戏，版本检查失败
            if (CheckGameResWhenTimeOut() == true) 
            {//有游戏包版本有游戏资源
                GameResUpdate.m_bDownLoading = false;
                GameResUpdate.m_listGameNewVersion.Add(GameResUpdate.m_nDownLoadingGameID);
                AssetsBundleControl.m_nGameID = GameResUpdate.m_nDownLoadingGameID;
                AssetsBundleControl.m_bLoadGameAB = true;
                GameResUpdate.m_nDownLoadingGameID = 0;
            }
            else
            {//版本中未包含游戏包，提示联网失败
                GameResUpdate.m_bDownLoading = false;
                GameResUpdate.m_nDownLoadingGameID = 0;											//已经处理，清空游戏ID
                GameResUpdate.m_bDownLoadingUI = false;
                UnityToLua.ShowMessageBlackPanel(FrameTips.m_strConnectToUpdateServerError, 2);
            }
		}

		// Takes the first entry the dictionary enumeration yields and removes it, so each queued
		// game is processed once.
		if( m_nGameList.Count > 0 && m_bDownLoading == false)
		{
			//拉取其中一个没有更新过的游戏进行更新
			foreach (var item in GameResUpdate.m_nGameList) 
			{
				GameResUpdate.m_nDownLoadingGameID = item.Key;
				GameResUpdate.m_bDownLoadingUI = item.Value;
				break;
			}

			//从列表中删除
			GameResUpdate.m_nGameList.Remove(GameResUpdate.m_nDownLoadingGameID);

			ConnectToUpdate();
		}

		// 需要收到热更新回复之后才会改变
		if( m_hotUpdateFileSizeSum > 0 && m_wwwHotDown != null)
		{
			// Worked example: 300 bytes done, current file 200 bytes at www progress 0.5, total
			// 1000 gives (300 + 100) / 1000 = 0.4.
			float fTot = m_hotUpdateFileSizeCurrent + fileInfo2Update[m_curDownloadingfile] * m_wwwHotDown.progress;
			float fP = fTot / m_hotUpdateFileSizeSum;
			//更新进度
			GameResUpdate.m_fDownloadResProgress = fP;
			if( GameResUpdate.m_bDownLoadingUI == true)
				UnityToLua.CallLua("OnDownLoadProgress", GameResUpdate.m_nDownLoadingGameID, fP);//返回进度
		}
	}

	//返回主线程执行文件更新查询
	public static void CheckVersion(int BVersion, int AVersion)//检查收到的版本
	{
		LogSystem.Log("版本服务器返回 BigVersion= "+BVersion+"  AssetsVersion= "+AVersion);
		// A pair of -1 values marks a failed version check; otherwise both values are stored and
		// the asset list download starts on the next Update.
		if (BVersion == -1 && AVersion == -1) 
		{
            GameResUpdate.m_bCheckVersionFail = true;//返回主线程处理
			return;
		}
		s_BigVersion = BVersion;
		s_AssetsVersion = AVersion;
		GameResUpdate.m_bDownLoadApkVersionFile = true;
	}
	
	/// <summary>
	/// Returns true only if the game's folder holds the "StreamingAssets" manifest bundle and every
	/// bundle it lists; the manifest bundle is unloaded on each path after it loads.
	/// </summary>
	public static bool CheckGameResWhenTimeOut()
	{
		string path = AppConst.mLluaPath ;
		string fullPath = path + GameResUpdate.m_nDownLoadingGameID.ToString() + "/";
		string fullFileName = fullPath + "StreamingAssets";
		
		if (!File.Exists(fullFileName))
			return false;
		
		AssetBundle mainAB = AssetBundle.LoadFromFile(fullFileName);
		if (null == mainAB)
			return false;
		
		AssetBundleManifest mainManifest = (AssetBundleManifest)mainAB.LoadAsset("AssetBundleManifest");
		string[] abs = mainManifest.GetAllAssetBundles();
		
		for (int i = 0; i < abs.Length; i++) {
			if (!File.Exists(fullPath + abs [i])) {
				mainAB.Unload (true);
				return false;
			}
		}
		
		mainAB.Unload (true);
		return true;
	}
	
	//连接更新服务器
	private void ConnectToUpdate()
	{
		//设置状态
		ConnectUpdate.Instance._bGameResUpdate = true;
		GameResUpdate.m_bDownLoading = true;
        // The configured entry is "host:port"; the part after the colon is parsed as the port.
        string[] strArray = GameCentreUpdate.urlUpdateSvrArray[GameCentreUpdate.s_nURLEnviroment].Split( ':' );
        ConnectUpdate.Instance.ConnectUpdateServer(   strArray[0],
                                                        int.Parse( strArray[1]),
                                                        GetUpdateServerResGameId(),
                                                        GameCentreUpdate.m_myPlatformID);
		if( GameResUpdate.m_bDownLoadingUI == true)
		{
			UnityToLua.ShowMessageBlackPanel(FrameTips.m_strDownLoadApkVersionFile,60);
		}
	}
	
	
	public void GetAPKVersionFiles()//下载配置文件
	{
		StartCoroutine(DownLoadAPKVersionFile());
	}

     /// <summary>
     /// Inserts "_N" before the last dot, e.g. "list.txt" with version 3 becomes "list_3.txt".
     /// </summary>
     public static string GetFileNameWithVerNumber(string fileName, int nVerNumber)
     {
         if (fileName == null)
         {
             return string.Empty;
         }

         string tmpString = fileName;
         //在扩展名前插入版本号
         int idx = tmpString.LastIndexOf('.');
         string verString = String.Format("_{0}", nVerNumber);
         tmpString = tmpString.Insert(idx, verString);
         return tmpString;
     }
	
	private IEnumerator DownLoadAPKVersionFile()
	{
        //可能服务器上有新的文件时，客户端还没有更新到该文件编号，
        //为了解决不需要强制更新客户端的问题
        //在UPDATE_ASSETS_LIST增加当前的版本号，这样客户端请求资源文件时，可以忽略服务器的新文件				
        string curVerFileName = GetFileNameWithVerNumber(GameCentreInit.UPDATE_ASSETS_LIST, s_AssetsVersion);
		// The URL is the environment's base URL followed by the game id, the platform string and
		// the versioned list name.
		versionFile = new WWW(GameCentreUpdate.urlArray[GameCentreUpdate.s_nURLEnviroment] + GameResUpdate.m_nDownLoadingGameID + GameCentreUpdate.GetPlatformStr() + curVerFileName);
		yield return versionFile;
		
		if (versionFile.isDone)
		{
			if (versionFile.error != null)
			{
				LogSystem.Log("DownLoad UPDATE_ASSETS_LIST  error:"+versionFile.url + "\n" + versionFile.error);
				//提示错误，停止更新
				GameResUpdate.m_bDownLoading = false;
				GameResUpdate.m_nDownLoadingGameID = 0;
				GameResUpdate.m_bDownLoadingUI = false;
                UnityToLua.ShowMessageBlackPanel(FrameTips.m_strDownLoadApkVersionFileError, 2);
			}
			else
			{
				// The server list text is kept in a static field; CompareVersionFile reads it and
				// DownLoadRes saves it as the local list.
				GameResUpdate.m_strServerGameVersion = versionFile.text;
				GameCentreUpdate.GUILOG(1, "DownLoadAPKVersionFile: "+GameResUpdate.m_strServerGameVersion);
				StartDownLoad();
			}
		}
		
		versionFile.Dispose();
	}
	
	private void StartDownLoad()
	{
		//读取配置文件信息
		GameResUpdate.m_bDownLoading = true;
		this.m_strGameAssetPath = this.ABC.GetGameAssetPath(GameResUpdate.m_nDownLoadingGameID);
		this.m_pathLocalVersionFile = this.m_strGameAssetPath + GameCentreInit.UPDATE_ASSETS_LIST;
		
		// A failure to create the folder is only logged; later file writes into it then fail and
		// are handled as timeouts.
		if (!Directory.Exists(this.m_strGameAssetPath))
		{
			try
			{
				DirectoryInfo df = new DirectoryInfo(this.m_strGameAssetPath);
				df.Create();
			}
			catch (Exception e)
			{
	       		LogSystem.Log(" StartDownLoad Create DirectoryInfo failed: " + e.Message);
			}
		}

        UnityToLua.HideMessageBlackPanel();

		StartCoroutine(GetLocalVersionFile());//下载并比较配置文件
	}

	private IEnumerator GetLocalVersionFile()//比较配置文件
	{
		// Cleared first so entries from a previously updated game cannot survive into this
		// comparison.
		m_LocalResVersion.Clear ();

        // 修改后读本地文件使用ab路径
        wwwLocalVersionFile = new WWW(GetFilePrefixStr() + m_pathLocalVersionFile);//获取本地资源配置文件
		
		yield return wwwLocalVersionFile;
		
		if (wwwLocalVersionFile.isDone)
		{
			// If the local list cannot be read, the top-level files in the game folder are hashed
			// instead. These entries carry an MD5 but no size or download name.
			if( string.IsNullOrEmpty(wwwLocalVersionFile.error))
			{
				m_strLocalGameVersion = wwwLocalVersionFile.text;
				
				this.ParseVersionFileInfo(m_strLocalGameVersion, m_LocalResVersion);
			}
			else
			{
				//设备中不存在文件，则遍历文件夹下的文件，计算MD5码并记录这些信息

				DirectoryInfo theFolder = new DirectoryInfo(m_strGameAssetPath);
				
				FileInfo[] fileInfo = theFolder.GetFiles();

				foreach(FileInfo nextFile in fileInfo)
				{
					string md5 = GameCentreUpdate.GetFileMd5(nextFile.FullName);
					HotUpdateFileInfo st = default(HotUpdateFileInfo);
					st.md5 = md5;
					
					m_LocalResVersion.Add(nextFile.Name,st);
				}
			}

			// Resets the completed-bytes counter after the comparison and before the first
			// download, so progress starts at zero.
			CompareVersionFile();
			m_hotUpdateFileSizeCurrent = 0;
			DownLoadRes();
		}
		
		wwwLocalVersionFile.Dispose();
	}

	//比较本地文件与服务端文件配置信息
	public void CompareVersionFile()
	{
		// Clearing the key list first means an early return below leaves no files to fetch, and
		// DownLoadRes then finishes at once.
		this.fileInfo2UpdateKeyList = null;//清空上一次的更新列表
		if (string.IsNullOrEmpty(m_strServerGameVersion))
		{
			LogSystem.Log("==Error CompareVersionFile m_strServerGameVersion IsNullOrEmpty.");
			return;
		}
		
		if( m_strServerGameVersion.CompareTo(m_strLocalGameVersion) == 0)
		{
			LogSystem.Log("====CompareVersionFile 版本一致无需更新.");
			return;
		}
		
		// The base URL for file downloads comes from the Option/AssetsUrl entry of the server
		// list, with the platform string appended.
		MyIniFile.GetSectionsValue(m_strServerGameVersion, "Option", "AssetsUrl", ref m_assetsUrl);
		m_assetsUrl = m_assetsUrl+GameCentreUpdate.GetPlatformStr();
				
		this.ParseVersionFileInfo(m_strServerGameVersion, m_ServerResFileVersion);
		
		CompareVersion ();
	}
	
	private string GetFilePrefixStr()
	{
		if( Application.platform == RuntimePlatform.Android)
		{
			return "file://";
		}
		return "File://";
	}
	
	//解析版本配置文件信息
	private void ParseVersionFileInfo(string content, Dictionary<string, HotUpdateFileInfo> dict)
	{
		// Each "Assets" entry maps a versioned file name to "md5,size". Entries with no usable
		// underscore, fewer than two fields or a size of zero or less are skipped.
		dict.Clear ();

		if (string.IsNullOrEmpty (content))
			return;

		Dictionary<string,string> resDict = new Dictionary<string, string> ();
		MyIniFile.GetAllSectionsItems(content, "Assets", ref resDict);

		foreach(KeyValuePair<string,string> kv in resDict)
		{
			// 客户端加载的时候用原始文件名
			int idx = kv.Key.LastIndexOf('_');
            if (idx <= 0)
            {
                LogSystem.Log("ParseVersionFileInfo localFileName err:" + kv.Key);
                continue;
            }
			string extension = Path.GetExtension(kv.Key);
			// Example: key "bg_12.png" gives underscore index 2 and extension ".png", so it is
			// stored as "bg.png".
			string localFileName = kv.Key.Substring(0,idx)+extension;
			string[] itemSplit = kv.Value.Split(',');
			
			if(itemSplit != null && itemSplit.Length >= 2)
			{
				HotUpdateFileInfo st = new HotUpdateFileInfo();
				st.md5 = itemSplit[0];
				if (!string.IsNullOrEmpty(itemSplit[1]))
				{
					st.fileSize = int.Parse(itemSplit[1]);
				}
				if (st.fileSize <= 0)
				{
					Debug.Log("ParseVersionFileInfo fileSize <= 0 :"+itemSplit[0]);
					continue;
				}
            
				st.downloadName = kv.Key;
				// Two keys that reduce to the same local name make Add throw for the second one.
				dict.Add(localFileName, st);
			}
		}	
	}


	
	private void CompareVersion()
	{
		fileInfo2Update.Clear();
		m_hotUpdateFileSizeSum = 0;
		foreach( KeyValuePair<string,HotUpdateFileInfo> kv in m_ServerResFileVersion)
		{
			string keyStr = kv.Key;
			string serverMd5 = kv.Value.md5;
			int fileSize = kv.Value.fileSize;
			
			// A server file is fetched when it is missing locally or when its MD5 differs,
			// compared without regard to case.
			if( m_LocalResVersion.ContainsKey(keyStr) == false)//本地没有文件
			{
				//本地没有这个文件
				fileInfo2Update.Add(keyStr, fileSize);
				m_hotUpdateFileSizeSum += fileSize;
			}
			else//本地有文件
			{
				string localMd5 = m_LocalResVersion[keyStr].md5;
				if(!serverMd5.Equals(localMd5, StringComparison.CurrentCultureIgnoreCase))
				{
					//MD5效验m_ServerResFileVersion与m_LocalResVersion不一样
					fileInfo2Update.Add(keyStr, kv.Value.fileSize);
					m_hotUpdateFileSizeSum += fileSize;
				}
			}		
		}

		m_listFileCount = fileInfo2Update.Count;
		
		foreach( var item in fileInfo2Update)
		{
			LogSystem.Log ("2 update: " + item.Key + " size: "+item.Value + " downloadName: "+m_ServerResFileVersion[item.Key].downloadName);
		}

		this.fileInfo2UpdateKeyList = new List<string> (fileInfo2Update.Keys);
		// The stall timer starts even when nothing needs fetching; DownLoadRes stops it straight
		// away in that case.
		StartTimeoutCheck();
	}
	
	//更新本地缓存版本更新资源
	public static void UpdateLocalVersionFile(string fileSavePath,string savingContent)
	{
		try
		{
			FileStream sWrite = null;
			if (!File.Exists(fileSavePath))
			{
				//创建一个新的
				sWrite = new FileStream(fileSavePath, FileMode.OpenOrCreate);
			}
			else
			{
				// An existing file is truncated before writing, so no bytes from longer old
				// content remain; errors are only logged.
				sWrite = new FileStream(fileSavePath, FileMode.Truncate);
			}
			
			byte[] data = Encoding.UTF8.GetBytes(savingContent);
			
			using (sWrite)
			{
				sWrite.Write(data, 0, data.Length);
				sWrite.Flush();
			}
		}
		catch(Exception ex)
		{
			LogSystem.Log(ex.ToString());
		} 
	}

	
	
	//更新资源
	private void DownLoadRes()
	{
        Debug.LogWarning("DownLoadRes 1");
        // An empty or null queue means the update finished. The game is marked current, Lua gets
        // -1, and the server list becomes the local list.
        if (fileInfo2UpdateKeyList == null || fileInfo2UpdateKeyList.Count == 0)
        {
            StopTimeoutCheck();
            GameResUpdate.m_bDownLoading = false;
            m_hotUpdateFileSizeSum = 0;//进度到此结束
            GameResUpdate.m_listGameNewVersion.Add(GameResUpdate.m_nDownLoadingGameID);
            UnityToLua.CallLua("OnDownLoadProgress", GameResUpdate.m_nDownLoadingGameID, -1);//返回进度
            //更新版本文件
            UpdateLocalVersionFile(m_pathLocalVersionFile, m_strServerGameVersion);

            // Only the game the user clicked last is handed to AssetsBundleControl to load.
            if (GameResUpdate.m_nDownLoadingGameID == UnityToLua.m_iLastClickedGameId)//只允许最后的点击进入游戏
            {
                LogSystem.Log("DownLoadResEnd:" + GameResUpdate.m_nDownLoadingGameID.ToString());
                AssetsBundleControl.m_nGameID = GameResUpdate.m_nDownLoadingGameID;
                AssetsBundleControl.m_bLoadGameAB = true;
            }
            
            return;
        }

        Debug.LogWarning("DownLoadRes 2");

        m_curDownloadingfile = fileInfo2UpdateKeyList[0];
        m_coDownLoad = StartCoroutine(DownLoad(m_assetsUrl + m_ServerResFileVersion[m_curDownloadingfile].downloadName, (WWW w) =>
        {
                // A callback that arrives after a return or forced stop does nothing, so it cannot
                // undo the reset done in Update.
                if( GameResUpdate.m_nDownLoadingGameID == 0 || m_bForceSopCurrent == true)//如果点击返回了
                {
                    return;
                }
                // A failed request or an MD5 mismatch is treated like a stall and aborts the whole
                // update through Update.
                if (w.error != null || !GameCentreUpdate.IsServerMd5(m_curDownloadingfile, w.bytes, m_ServerResFileVersion[m_curDownloadingfile].md5))//下载失败或MD5不符，同超时处理
                {
                    LogSystem.Log("DownLoadRes error:" + w.url + "\n" + w.error);
                    m_bTimeout = true;
                    return;
                }
                    // The head entry is removed and its size added before the write, so the next
                    // call moves on to the next file.
                    fileInfo2UpdateKeyList.RemoveAt(0);
                    m_hotUpdateFileSizeCurrent += fileInfo2Update[m_curDownloadingfile];

                    ReplaceLocalRes(m_curDownloadingfile, w.bytes);
                    // ReplaceLocalRes sets m_bTimeout when a write fails; checking it here stops
                    // the chain instead of starting another download.
                    if (m_bTimeout == false)//写入失败时不再继续
                        DownLoadRes();
            })
        );
	}

	private void ReplaceLocalRes(string fileName, byte[] data)
	{
		//完成下载的文件
		try
		{
			string localFileNameSaving = m_strGameAssetPath + fileName;
			// Refuses names that resolve outside the game folder, e.g. "../x" resolving above it.
			if (!IsUnderGameAssetPath(localFileNameSaving))
			{
				LogSystem.Log("ReplaceLocalRes invalid file name: " + fileName);
				return;
			}
			
			FileStream sWrite = null;
			if (File.Exists(m_strGameAssetPath+fileName) == false)
			{
				//创建一个新的
				sWrite = new FileStream(m_strGameAssetPath+fileName, FileMode.OpenOrCreate);
			}
			else
			{
				sWrite = new FileStream(m_strGameAssetPath+fileName, FileMode.Truncate);
			}
			using (sWrite)
			{
				sWrite.Write (data,0,data.Length);
				sWrite.Flush();
			}
		}
		catch(Exception ex)
		{
			LogSystem.Log(ex.ToString());
			m_bTimeout = true;//写入失败，同超时处理
		} 
	}
	

	private bool IsUnderGameAssetPath(string filePath)
	{
		string basePath = string.IsNullOrEmpty(m_strGameAssetPath)
			? Path.GetFullPath(".") + Path.DirectorySeparatorChar
			: Path.GetFullPath(m_strGameAssetPath);
		string fullPath = Path.GetFullPath(filePath);
		// The resolved path must be strictly longer than the base and begin with it, so the base
		// folder itself does not count.
		return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
	}

    public delegate void HandleFinishDownload(WWW www);
	WWW wwwLocalVersionFile;
	WWW versionFile;
	int nIdx = 0;
	bool bDisPose;
	/// <summary>
	/// Points m_wwwHotDown at the current request for Update's progress and abort, and clears it
	/// afterwards only if no newer request has replaced it.
	/// </summary>
	private IEnumerator DownLoad(string url, HandleFinishDownload finishFun)
	{
		bDisPose = false;
        WWW www = new WWW(url);
		m_wwwHotDown = www;
		yield return www;
		if (finishFun != null)
			finishFun(www);
		
		bDisPose = true;
		www.Dispose();
		if (m_wwwHotDown == www)
			m_wwwHotDown = null;
	}

    /// <summary>
    /// Does the same work as the callback written inline in DownLoadRes.
    /// </summary>
    private void OnResFileDownloaded(WWW w)
    {
        if (GameResUpdate.m_nDownLoadingGameID == 0 || m_bForceSopCurrent == true) return;
        if (w.error != null || !GameCentreUpdate.IsServerMd5(m_curDownloadingfile, w.bytes, m_ServerResFileVersion[m_curDownloadingfile].md5))//下载失败或MD5不符，同超时处理
        {
            LogSystem.Log("DownLoadRes error:" + w.url + "\n" + w.error);
            m_bTimeout = true;
            return;
        }
        fileInfo2UpdateKeyList.RemoveAt(0);
        m_hotUpdateFileSizeCurrent += fileInfo2Update[m_curDownloadingfile];
        ReplaceLocalRes(m_curDownloadingfile, w.bytes);
        if (m_bTimeout == false) DownLoadRes();
    }
}
