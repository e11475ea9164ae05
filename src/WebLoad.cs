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
        // Outside Android and iOS the page is not loaded; only a log line is written.
        if (MethodLibrary.GetPlaform() != RuntimePlatform.Android && MethodLibrary.GetPlaform() != RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("请发布到真机预览");
            return;
        }


        m_callback = new WebViewCallback();
        WebViewBehavior map = GetComponent<WebViewBehavior>();
        if (map != null)
        {
            map.LoadURL(url);
            Vector2 scaleWight = ScreenWide.GetScreenWide();
            // The margins are multiplied by the screen scale factor.
            map.SetMargins((int)(rect.x * scaleWight.x), (int)(rect.y * scaleWight.y), (int)(rect.z * scaleWight.x), (int)(rect.w * scaleWight.y));
            map.SetVisibility(true);
            map.setCallback(m_callback);

        }
    }

}
