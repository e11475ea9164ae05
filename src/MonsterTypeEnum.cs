/// <summary>
/// 怪物类型，从 1 开始
/// </summary>
public enum MonsterTypeEnum
{
    SPIDER_M = 1,
    ANT_M,
    COCKROACH_M,
}
