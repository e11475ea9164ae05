/************************************
* 客户端控制面板
************************************/

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Loads UI panels from Resources when FENVEVEX.UIManager raises button events, and on Start makes
/// sure an object with ClientObject and UnityToLua exists and that the debug panel is loaded.
/// </summary>
public class UIPanelControl : MonoBehaviour
{
    /// <summary>
    /// These are parent slots for instantiated panels; the code here places panels only under
    /// panel_center and panel_centerfront.
    /// </summary>
    public Transform panel_center;
    public Transform panel_left;
    public Transform panel_right;
    public Transform panel_up;
    public Transform panel_down;
    public Transform panel_centerfront;
    /// <summary>
    /// 测试下载图片的地址
    /// </summary>
    public string picUrl = "http://h.hiphotos.baidu.com/lbc/w%3D448%3Bq%3D90/sign=5f0ed676f9f2b211e42e844af2bb1405/d31b0ef41bd5ad6e92f2d4ef83cb39dbb6fd3caf.jpg";

    /// <summary>
    /// Holds the panel most recently created by LoadPanel; each call overwrites it, and earlier
    /// panels are not removed.
    /// </summary>
    private GameObject clone;
    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means the handler receives button events
        // only while this component is enabled.
        FENVEVEX.UIManager.HashListener += GetbuttonAction;
    }

    void OnDisable()
    {
        FENVEVEX.UIManager.HashListener -= GetbuttonAction; 
    }

    // Use this for initialization   
    void Start()
    {
        //如果没创建  unity加载客户端
        if (FindObjectOfType<ClientObject>() == null)
        {
            // This runs only when no ClientObject is found in the scene, so a second controller
            // does not create a duplicate.
            GameObject unityToLua = new GameObject();
            unityToLua.AddComponent<ClientObject>();
            unityToLua.AddComponent<UnityToLua>();
            unityToLua.isStatic = true;
        }      
        //进游戏时自动加载的面板
        //加载调试面板

        UIDeBug deBug=null;
        // Any exception from the lookup is swallowed and leaves deBug null, which then causes the
        // debug panel to be loaded.
        try
        {
            deBug = FindObjectOfType<UIDeBug>();
        }
        catch { }
        if (deBug == null)
            LoadPanel("Panel_DeBug", panel_centerfront);
        // TickCount is in milliseconds and the division is integer, so 3,725,400 ms gives 3725
        // before it is passed to ConTime.
        UIDeBug.Log(MethodLibrary.ConTime(System.Environment.TickCount / 1000) + string.Empty);
    }

    /// <summary>
    /// 当按钮点击传回来的信息
    /// </summary>
    /// <param name="bt">按钮类别</param>
    /// <param name="hash">参数队列</param>
    void GetbuttonAction(FENVEVEX.UIButtonType bt, params object[] hash)
    {
        // Several button types share one prefab, for example bt_UpdateAsset and bt_ChangeAccount
        // both open UIS/buyu_Login. Each match creates a new panel instance, and types not listed
        // fall to default and do nothing.
        switch (bt)
        {
            case FENVEVEX.UIButtonType.bt_UpdateAsset:
            case FENVEVEX.UIButtonType.bt_ChangeAccount:
                LoadPanel("UIS/buyu_Login", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_menu:
                LoadPanel("UIS/buyu_Main", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_Register:
            case FENVEVEX.UIButtonType.bt_ChangePassword:
                LoadPanel("UIS/buyu_Password", panel_center); break;
            case FENVEVEX.UIButtonType.bt_userInfo:
                LoadPanel("UIS/buyu_UserInfo", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_AccountProtection:
                LoadPanel("UIS/buyu_AccountProtactionAsk", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_PhoneAsk:
                LoadPanel("UIS/buyu_PhoneAsk", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_EmailAsk:
                LoadPanel("UIS/buyu_EmailAsk", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_room:
                LoadPanel("UIS/buyu_Room", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_option:
                LoadPanel("UIS/buyu_Option", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_help:
                LoadPanel("UIS/buyu_Help", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_moreGame:
                LoadPanel("UIS/buyu_MoreGame", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_Emails:
                LoadPanel("UIS/buyu_Email", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_Task:
                LoadPanel("UIS/buyu_Task", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_store:
                LoadPanel("UIS/buyu_Store", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_activity:
                LoadPanel("UIS/buyu_Activity", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_payType:
                LoadPanel("UIS/buyu_PayType", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_needPay:
                LoadPanel("UIS/buyu_NeedPay", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_gundong:
                LoadPanel("Panel_gundong", panel_center); break;
            case FENVEVEX.UIButtonType.bt_list:
                LoadPanel("Panel_show", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_message:
                LoadPanel("Panel_message", panel_center);
                break;
            case FENVEVEX.UIButtonType.bt_download:
                StartCoroutine(GetPNG());
                break;
            //"时间流动控制"
            case FENVEVEX.UIButtonType.bt_timescale:
                // This tests for exactly 1, so any other value, such as 0 or 0.5, is set back to 1
                // rather than paused.
                if (Time.timeScale == 1)
                {
                    Time.timeScale = 0f;
                }
                else
                {
                    Time.timeScale = 1;
                }
                break;
            default: break;
        }
    }




    /// <summary>
    /// 测试下载图片
    /// </summary>
    /// <returns></returns>
    IEnumerator GetPNG()
    {
        // Starts as the streaming assets folder; the file name is appended once the format is
        // known.
        string filePath = Application.streamingAssetsPath;
        WWW www = new WWW(picUrl);
        // Waits for the download to finish. A failed request and errors from reading the texture
        // are logged in the catch below, and nothing is saved.
        yield return www;
        try
        {
            if (www.error != null)
                throw new System.Exception(www.error);
            Texture2D ntex = www.texture;
            byte[] buf=null;
            // Enum names containing A, such as RGBA32 or ARGB32, are encoded as PNG to keep alpha,
            // while RGB24 is encoded as JPG.
            if (ntex.format.ToString().Contains("A"))
            {
                buf = ntex.EncodeToPNG();
                filePath = filePath + "/mypic_png.png";
            }
            else
            {
                
                buf = ntex.EncodeToJPG();
                filePath = filePath + "/mypic_jpg.jpg";
            }                        
            // A fixed file name is used, so each download of the same format overwrites the
            // previous file.
            System.IO.File.WriteAllBytes(filePath, buf);
            string bsize="0B";
            // For example, 2,621,440 bytes gives "2.50MB" and 1536 bytes gives "1.50KB". Exactly
            // 1024 bytes is not greater than 1 KB, so it is shown as "1024B".
            if ((buf.Length / 1048576f) > 1)
            {
                float s = (buf.Length / 1048576f);
                bsize = s.ToString("f2") + "MB";
            }
            else if ((buf.Length / 1024f) > 1)
            {
                float s = (buf.Length / 1024f);
                bsize = s.ToString("f2") + "KB";
            }
            else
            {
                bsize = buf.Length.ToString()+"B";
            }
            UIDeBug.Log(filePath + " 【下载成功！】 格式:" + ntex.format + "， 大小:" + bsize + "， 高:" + ntex.height + "，宽:" + ntex.width);
        }
        catch (System.Exception e)
        {
            UIDeBug.Log("DownLoadError::"+e);
        }
        // This is reached after either the try or the catch completes, so the request is released
        // whether or not saving worked.
        www.Dispose();
    }
/// <summary>
    /// 创建面板
/// </summary>
/// <param name="panelName">预制体的名称</param>
/// <param name="parents">生成在那个位置</param>
    void LoadPanel(string panelName, Transform parents)
    {
        UIDeBug.Log("Creat:::" + panelName);
        // If no asset exists at panelName under a Resources folder, Load returns null and
        // Instantiate throws.
        clone = (GameObject)Instantiate(Resources.Load(panelName));
        // Naming the instance after its path drops the "(Clone)" suffix, for example giving
        // "UIS/buyu_Main".
        clone.name = panelName;
        // Setting parent keeps the world transform, so the next two lines reset scale and position
        // to sit at the parent's origin.
        clone.transform.parent = parents;
        clone.transform.localScale = new Vector3(1, 1, 1);
        clone.transform.localPosition = Vector3.zero;
    }
}
