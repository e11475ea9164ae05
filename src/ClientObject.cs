/*
 * Keeps one object alive across scene loads. It creates the network and timing singletons, passes
 * received packets to Lua on the main thread about every 0.2 seconds, ticks the shared timer each
 * frame and disconnects on quit.
 */
using UnityEngine;

using Message;

/// <summary>
/// 全局唯一对象 加载 更新 连接
/// </summary>
public class ClientObject : MonoBehaviour
{
    float receiveTimer = 0.2f;

    void Awake()
    {
        // 后台永远运行
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        DontDestroyOnLoad(gameObject);
        // The connection singletons are created only if absent, while TimeControl and
        // AccountManager are replaced on every Awake.
        if (ClientConnect.Instance == null)
        {
            ClientConnect.Instance = new ClientConnect();
        }
        if (ConnectUpdate.Instance == null)
        {
            ConnectUpdate.Instance = new ConnectUpdate();
        }
        TimeControl.TC = new TimeControl();
        AccountManager.AManager = new AccountManager();
    }    

    void Update()
    {
        // 调用服务器连接的接受数据方法
        if (receiveTimer < 0)
        {
            receiveTimer = 0.2f;
            SocketReceive.UpdateDo();
        }
        receiveTimer -= Time.deltaTime;
        TimeControl.TC.UpdateTick();
    }

    // 退出游戏
    void OnApplicationQuit()
    {
        Debug.Log("游戏断开连接！");
        LogSystem.Flush();
        ClientConnect.Instance.DisConnect();
    }
}
