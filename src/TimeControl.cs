/*
 * In-game clock held in the singleton TC, which Init creates. UpdateTime counts unscaled seconds
 * into NowTimeUnSacle. Unless TimePase is set, it also advances NowTime by one day per second and
 * rebuilds NowTimeString. SaveTime and Init store and restore both counters through PlayerPrefs.
 * UpdateTick runs the one-shot timers added with AddTick.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 时间系统
/// </summary>
public class TimeControl {

    public static TimeControl TC = null;
    public ulong NowTime = 737300;
    public ulong NowTimeUnSacle = 0;
    public string NowTimeString = string.Empty;
    public bool TimePase = false;

    private List<Tick> TickList = new List<Tick>();
    private float next = 0;//1秒记录

    private ulong yushu = 0;
    private ulong year = 0;
    private ulong month = 0;
    private ulong day = 0;

    /// <summary>
    /// 时间控制的初始化
    /// </summary>
    public static void Init()
    {
        TC = new TimeControl();
        // A missing or non-numeric saved value makes ulong.Parse throw. Both counters then return
        // to their defaults, even if only one value failed.
        try
        {
            TC.NowTimeUnSacle = ulong.Parse(PlayerPrefs.GetString("NowTimeUnSacle"));
            TC.NowTime = ulong.Parse(PlayerPrefs.GetString("NowTime"));
        }
        catch
        {
            TC.NowTimeUnSacle = 0;
            TC.NowTime = 737300;

            Debug.Log("时间初始化。");
        }
    }

    void DataTime()
    {
        // NowTime counts days in 365-day years with 30-day months. For example, 800 gives year 2
        // and remainder 70, hence month 3 and day 11. Remainders from 360 to 364 give month 13.
        year = NowTime / 365;
        yushu = NowTime % 365;

        month = yushu / 30 + 1;
        day = yushu % 30 + 1;

        NowTimeString = year.ToString("d4") + "-" + month.ToString("d2") + "-" + day.ToString("d2");
    }

    /// <summary>
    /// 保存时间
    /// </summary>
    public void SaveTime()
    {
        PlayerPrefs.SetString("NowTimeUnSacle", NowTimeUnSacle.ToString());
        PlayerPrefs.SetString("NowTime", NowTime.ToString());
    }

    /// <summary>
    /// 每秒 计时 x2
    /// </summary>
    public void UpdateTime()
    {
        // next starts at 0, so the first call already ticks; after that, one tick passes per
        // unscaled second. NowTimeString is empty until the first unpaused tick.
        if (next <= 0)
        {
            next = 1;
            NowTimeUnSacle ++;
            if (!TimePase)
            {
                NowTime++;
                DataTime();
            }
        }
        next -= Time.unscaledDeltaTime;
    }

    /// <summary>
    /// 时间轴。
    /// </summary>
    public void UpdateTick()
    {
        if (TickList.Count < 1)
        {
            return;
        }

        // Active timers count down with scaled deltaTime. A timer fires on the call after its time
        // reaches 0 or less: 0.05 with a step of 0.1 becomes -0.05 and fires on the next call.
        // Timers cancelled by RemoveTick are dropped without firing. The i-- after each removal
        // stops the loop from skipping the next entry. Timers added by a callback are reached in
        // the same pass.
        for (int i = 0; i < TickList.Count; i++)
        {
            if (TickList[i].active && TickList[i].time > 0)
            {
                TickList[i].time -= Time.deltaTime;
            }
            else
            {
                if (TickList[i].active)
                {
                    TickList[i].CallBack();
                }
                TickList.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// 添加时间计时
    /// </summary>
    /// <param name="callback">Callback.</param>
    /// <param name="time">Time.</param>
    public void AddTick(CallbackEvent callback, float time)
    {
        // callfunc exists only for RemoveTick to match against; the callback actually runs through
        // Listioner. Adding the same callback twice creates two separate timers.
        Tick t = new Tick();
        t.callfunc = callback;
        t.time = time;
        t.Listioner += callback;
        TickList.Add(t);
    }

    /// <summary>
    /// 删除计时
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void RemoveTick(CallbackEvent callback)
    {
        // Cancels only the first timer with this callback. That timer is removed on the next
        // UpdateTick.
        for (int i = 0; i < TickList.Count; i++)
        {
            if (TickList[i].callfunc == callback)
            {
                TickList[i].active = false;
                break;
            }
        }
    }
   
}


///时间轴
public class Tick
{
    /// <summary>
    /// 时间
    /// </summary>
    public float time;

    /// <summary>
    /// 回调函数
    /// </summary>
    public CallbackEvent callfunc;

    /// <summary>
    /// 是否激活
    /// </summary>
    public bool active = true;

    /// <summary>
    /// 事件注册
    /// </summary>
    public event CallbackEvent Listioner;

    /// <summary>
    /// 回调。
    /// </summary>
    public void CallBack()
    {
        if (Listioner != null)
        {
            Listioner();
        }
    }
}
