/*
 * Shows hall loading progress while a known set of asset bundles loads. Callers register each
 * bundle's size with AddBundleInfo, mark the current bundle with StartLoadABundle and report
 * completion with FinishLoadABundle. A coroutine refreshes the displayed progress every 0.05 s
 * from finished sizes plus the current load request's progress. Once the last bundle finishes, it
 * sets progress to 1, stops the coroutine and switches the game phase to the hall.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void CallBackFuncDownLoadProgress(List<int> gameIdList);


/// <summary>
/// 用来显示游戏大厅的loading界面进度,调用在线资源加载界面
/// </summary>
public class HallLoadingProgress : MonoBehaviour
{
	public static HallLoadingProgress Instance;
	private static GameObject m_gameObject = null;

	//key 资源包名, value 文件大小
	public static Dictionary<string,long> fileInfo2Update = new Dictionary<string,long>();
	public string m_curDownloadingfile;
	public long m_hotUpdateBundleSizeSum;
	private long m_hotUpdateFileSizeCurrent = 0;
	private float  m_fHallLoadProgress = 0.0f;
	private Coroutine m_loadingTimer = null;


	//不需要挂载到缩略图上
	public static void Init(GameObject gameObject)
	{
		// The component is added only once; later calls reuse Instance but still clear the pending
		// bundle map.
		m_gameObject = gameObject;

		if (Instance == null)
		{
			Instance = m_gameObject.AddComponent<HallLoadingProgress>();
		}

		fileInfo2Update.Clear();
	}

	public void StartLoading()
	{
		m_loadingTimer = StartCoroutine(OnLoadingHallAssetsTimer());
	}

	public void AddBundleInfo(string bundleName, long fileSize)
	{
		// Bundle names must be unique, since Add throws on a duplicate key.
		fileInfo2Update.Add(bundleName,fileSize);
		m_hotUpdateBundleSizeSum += fileSize;
	}

	public void StartLoadABundle(string bundleName)
	{
		m_curDownloadingfile = bundleName;
	}

	public void FinishLoadABundle(string bundleName)
	{
		// Names passed here must be registered and not yet finished, or the lookup throws.
		m_hotUpdateFileSizeCurrent += fileInfo2Update[bundleName];
		fileInfo2Update.Remove(bundleName);
		
		if (fileInfo2Update.Count == 0 )
		{
			GameCentreUpdate.SetHallProgress(1f);
			//更新进度
			ClearLoadingShow();
			//打开游戏大厅
			GameCentreUpdate.SetGamePhase(GamePhase.GamePhase_InHall);
		}
	}

	IEnumerator OnLoadingHallAssetsTimer()
	{
		while(true)
		{
			SetLoadingHallText();
			yield return new WaitForSeconds(0.05f);
		}
	}

	
	void SetLoadingHallText()
	{
		if(fileInfo2Update.Count > 0 && GameCentreUpdate.ABC.bundleHallLoadRequest != null)
		{
			// Example: 400 done, current 200 at request progress 0.5, total 1000 gives 0.5; the
			// displayed value is 0.51 because of the 0.01 offset.
			m_fHallLoadProgress = (m_hotUpdateFileSizeCurrent+fileInfo2Update[m_curDownloadingfile]*GameCentreUpdate.ABC.bundleHallLoadRequest.progress) /  m_hotUpdateBundleSizeSum;
			GameCentreUpdate.GUILOG(0,"LoadingHall: " + m_hotUpdateFileSizeCurrent + " CurrentFile:"+m_curDownloadingfile +" %:" +m_fHallLoadProgress);
			GameCentreUpdate.SetHallProgress(m_fHallLoadProgress+0.01f);	
		}
	}


	public void ClearLoadingShow()
	{
		if (m_loadingTimer != null)
		{
			StopCoroutine(m_loadingTimer);
			m_loadingTimer = null;
		}
	}
}
