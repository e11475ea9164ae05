// Stand-in for the native web-view plug-in's WebViewBehavior: there is no web view to draw, so it
// fetches the page and reports the load to the callback as the plug-in does.
using System.Collections;
using UnityEngine;
using Kogarasi.WebView;

public class WebViewBehavior : MonoBehaviour
{
    public bool visibility;
    public int[] margins = new int[4];
    private IWebViewCallback callback;

    public void LoadURL(string url)
    {
        StartCoroutine(Load(url));
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        margins = new int[] { left, top, right, bottom };
    }

    public void SetVisibility(bool state)
    {
        visibility = state;
    }

    public void setCallback(IWebViewCallback cb)
    {
        callback = cb;
    }

    IEnumerator Load(string url)
    {
        WWW www = new WWW(url);
        yield return null;
        if (callback != null)
        {
            callback.onLoadStart(url);
        }
        yield return www;
        if (callback != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                callback.onLoadFinish(url);
            }
            else
            {
                callback.onLoadFail(url);
            }
        }
        www.Dispose();
    }
}
