namespace FENVEVEX
{
    /// <summary>
    /// 分配类型
    /// </summary>
    public enum DistributeType
    {
        /// <summary>
        /// 例子1  nameTag:名字   
        /// </summary>
        exampe1,

        /// <summary>
        /// 例子2 nameTag:100,110
        /// </summary>
        exampe2,

        /// <summary>
        /// 例子3  nameTag:10.0,true,绿色
        /// </summary>
        exampe3,
    }
}
