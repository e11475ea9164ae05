/// <summary>
/// Starts at 1, so Destroy is 5 and Count is 6, one past the last state, not the number of states.
/// </summary>
public enum MonsterStatus :int
{
    /// <summary>
    /// 创建
    /// </summary>
    Init = 1,

    /// <summary>
    /// 加载
    /// </summary>
    Respawn,

    /// <summary>
    /// 从坑里出来
    /// </summary>
    ComeOut,
 
    /// <summary>
    /// 逃跑,
    /// </summary>
    Escape,

    /// <summary>
    /// 销毁
    /// </summary>
    Destroy,

    Count
}
