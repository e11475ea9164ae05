using UnityEngine;
using System.Collections;

public class DownLoadLanguage : MonoBehaviour
{
    public static string downAsset = string.Empty;
    private bool isLoading;
    void Update()
    {
        if (downAsset != string.Empty && isLoading==false)
        {
            isLoading = true;
            string path = "File://" + Application.streamingAssetsPath + "/";
            StartCoroutine(LoadAssets(path + downAsset));
            // Cleared right after the load starts, so a request made during the load is taken once
            // isLoading is reset.
            downAsset = string.Empty;
        }
    }





    private IEnumerator LoadAssets(string url)
    {
        WWW Asset = new WWW(url);
        yield return Asset;
        // A missing or unreadable bundle loads as null and is skipped.
        if (Asset.isDone && Asset.assetBundle != null)
        {
            Language.La.SetLanguage(Asset.assetBundle);
            Asset.assetBundle.Unload(false);
        }

        Asset.Dispose();
        isLoading = false;
    }

}
