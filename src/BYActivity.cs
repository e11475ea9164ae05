/*
 * Shows a web page in a native web view on iPhone and Android. Load stores the address, opens it
 * in the WebViewBehavior on the same GameObject, sets margins scaled from rect and attaches a
 * logging WebViewCallback, while Close only hides that view. On any other platform both methods
 * just log.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Kogarasi.WebView;

public class BYActivity : MonoBehaviour {

    [TextArea(5, 5)]
    public string URL = "http://www.portal.example";
    /// <summary>
    /// Margin factors: x and z are multiplied by the screen-size x value and y and w by its y
    /// value, in the order they are passed to SetMargins.
    /// </summary>
    public Vector4 rect;
    private WebViewCallback m_callback;

    public void Load(string url)
    {
        URL = url;
        Debug.Log("转转乐地址：" + url);
        if (MethodLibrary.GetPlaform() == RuntimePlatform.IPhonePlayer || MethodLibrary.GetPlaform() == RuntimePlatform.Android)
        {
            m_callback = new WebViewCallback();
            WebViewBehavior webView = this.GetComponent<WebViewBehavior>();
            if ( webView != null )
            {
                webView.LoadURL(url);
                // For example, rect (0.1, 0.2, 0.1, 0.2) with a ScreenWide value of (1080, 1920)
                // gives margins 108, 384, 108, 384, each truncated by the int cast.
                webView.SetMargins((int)(rect.x * ScreenWide.GetScreenWide().x), (int)(rect.y * ScreenWide.GetScreenWide().y), (int)(rect.z * ScreenWide.GetScreenWide().x), (int)(rect.w * ScreenWide.GetScreenWide().y));
                webView.SetVisibility(true);
                webView.setCallback(m_callback);
            }
        }
        else {
            Debug.Log("请发布到真机预览 Load");
        }
        
    }

    public void Close()
    {
        if (MethodLibrary.GetPlaform() == RuntimePlatform.IPhonePlayer || MethodLibrary.GetPlaform() == RuntimePlatform.Android)
        {
            WebViewBehavior webView = this.GetComponent<WebViewBehavior>();
            if ( webView != null )
            {
                webView.SetVisibility(false);
            }
        }
        else {
            Debug.Log("请发布到真机预览 Close");
        }
    }
    
}

/// <summary>
/// Receives the web view's load events and only writes them to the log.
/// </summary>
class WebViewCallback : IWebViewCallback
{
    // ページ読み込み開始
    public void onLoadStart(string url)
    {
        Debug.Log("call onLoadStart : " + url);
    }
    
    // ページの読み込み完了
    public void onLoadFinish(string url)
    {
        Debug.Log("call onLoadFinish : " + url);
    }
    
    public void onLoadFail(string url)
    {
        Debug.Log("call onLoadFail : " + url);
    }
}
