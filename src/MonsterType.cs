/// <summary>
/// Starts at 1, so FlyGoblin is 9 and Count is 10.
/// </summary>
public enum MonsterType :int
{
    /// <summary>
    /// 波斯
    /// </summary>
    MoleBoSi = 1,

    /// <summary>
    /// 袋鼠
    /// </summary>
    MoleDaiMeng,

    /// <summary>
    /// 飞行
    /// </summary>
    MoleFeiXing,

    /// <summary>
    /// 星怡
    /// </summary>
    MoleXingYi,

    /// <summary>
    /// 矿工
    /// </summary>
    MoleKuangGong,

    /// <summary>
    /// 地鼠王
    /// </summary>
    MoleKing,

    /// <summary>
    /// 蜘蛛
    /// </summary>
    Spider,

    /// <summary>
    /// 蒲公英
    /// </summary>
    Fly,

    /// <summary>
    /// 鬼脸
    /// </summary>
    FlyGoblin,

    /// <summary>
    /// Loops bounded by Count need to start at 1, because 0 is no monster type.
    /// </summary>
    Count
}
