/*
 * On-screen debug console with an FPS readout. Log and LogError are static and build one shared
 * string of colour-tagged entries, newest first, while a UIDeBug is enabled. They set a flag that
 * tells the next Update to copy the string into showText. Update also averages the frame rate over
 * fpstimeshow seconds into fpsText.
 */
using FENVEVEX;
using Kernel;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// 显示隐藏日志
/// </summary>
public class UIDeBug : MonoBehaviour
{
    /// <summary>
    /// 文本
    /// </summary>
    public Text showText;
    /// <summary>
    /// fps
    /// </summary>
    public Text fpsText;
    public float fpstimeshow = 1f;

    static string logStr = string.Empty;
    static string suffix = string.Empty;

    static bool show = false;

    static bool canGetMes = false;
    static int logCount = 0;
    float timeleft = 0;
    float accum = 0;
    float frames = 0;

    /// <summary>
    /// 启用
    /// </summary>
    void OnEnable()
    {
        // Sizes the panel to 640 high with the screen's aspect ratio, so a 1920 by 1080 screen
        // gives about 1138 by 640.
        transform.GetComponent<RectTransform>().sizeDelta = new Vector2(640 * Screen.width / (Screen.height * 1f),640f);
        canGetMes = true;
    }

    /// <summary>
    /// 失活
    /// </summary>
    void OnDisable()
    {
        canGetMes = false;
    }

    /// <summary>
    /// 收集信息
    /// </summary>
    /// <param name="str">str</param>

    public static void Log(string str)
    {
        if (!canGetMes)
        {
            return;
        }

        // Skipping one frame makes frame 0 the caller of Log, so each entry ends with the caller's
        // file name and line number.
        System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace(1, true);
        suffix = "\n" + t.GetFrame(0).GetFileName() + ":" + t.GetFrame(0).GetFileLineNumber();

        logCount++;
        // Entries alternate between yellow and cyan. The counter resets after passing 1000.
        if (logCount % 2 == 0)
        {
            logStr = System.DateTime.Now.ToString("HH:mm:ss.fff") + "=><color=#ffff00>" + str + suffix + "</color>\n" + logStr;
            if (logCount > 1000)
            {
                logCount = 0;
            }
        }
        else
        {
            logStr = System.DateTime.Now.ToString("HH:mm:ss.fff") + "=><color=#00ffff>" + str + suffix + "</color>\n" + logStr;
        }

        // The newest entry is in front, so cutting at the last "=>" removes the oldest entry, one
        // entry per call.
        if (logStr.Length > 4000)
        {
            logStr = logStr.Remove(logStr.LastIndexOf("=>"));
        }

        show = true;
    }

    /// <summary>
    /// 收集信息错误
    /// </summary>
    /// <param name="str">str</param>
    public static void LogError(string  str)
    {
        // Always forwarded to Unity's console, even while the on-screen log is off.
        Debug.LogError(str);

        if (!canGetMes)
        {
            return;
        }

        System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace(1, true);
        suffix = "\n" + t.GetFrame(0).GetFileName() + ":" + t.GetFrame(0).GetFileLineNumber();
        logStr = System.DateTime.Now.ToString("HH:mm:ss.fff") + "=><color=#ff0000>" + str + suffix + "</color>\n" + logStr;
        if (logStr.Length > 4000)
        {
            logStr = logStr.Remove(logStr.LastIndexOf("=>"));
        }
        show = true;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds timeScale/deltaTime each frame and shows the mean over the window, so at timeScale
        // 0.5 and 60 frames per second it displays 30.
        accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0;
        ++frames;

        if (timeleft < 0)
        {
            timeleft = fpstimeshow;

            fpsText.text = (accum / frames).ToString("f2");
            accum = 0;
            frames = 0;
        }

        if (show && showText != null)
        {
            showText.text  = logStr;
            show = false;
        }
    }

    /// <summary>
    /// 清空日志
    /// </summary>
    public void CleanStr()
    {
        logStr = string.Empty;
        show = true;
    }

}
