/*
 * Opens a native web view on Android and iOS, with its margins taken from rect; on other platforms
 * it only logs.
 */
using UnityEngine;

/// <summary>
/// 网页的加载
/// </summary>
public class WebLoad : MonoBehaviour
{

    [TextArea(5, 5)]
    public string URL = "http://www.webgame.example";

    public Vector4 rect;
    private WebViewCallback m_callback;

    public void Load(string url)
    {
        Debug.Log("转转乐地址：" + url);
        if (MethodLibrary.GetPlaform() != RuntimePlatform.Android && MethodLibrary.GetPlaform() != RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("请发布到真机预览");
            return;
        }


        // A new callback is made on each load and kept in the field.
        m_callback = new WebViewCallback();
        WebViewBehavior webView = GetComponent<WebViewBehavior>();
        // Without a WebViewBehavior on this object, nothing loads.
        if (webView != null)
        {
            webView.LoadURL(url);
            // Example: a rect.x of 0.1 on a screen 1080 pixels wide gives a first margin of 108.
            Vector2 screenSize = ScreenWide.GetScreenWide();
            // The margins are fractions of the screen size in pixels.
            webView.SetMargins((int)(rect.x * screenSize.x), (int)(rect.y * screenSize.y), (int)(rect.z * screenSize.x), (int)(rect.w * screenSize.y));
            webView.SetVisibility(true);
            webView.setCallback(m_callback);

        }
    }

}
