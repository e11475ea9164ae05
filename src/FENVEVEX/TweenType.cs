namespace FENVEVEX
{
    /// <summary>
    /// Values are implicit from 0: once is 0, loop is 1, pingPang is 2.
    /// </summary>
    public enum TweenType
    {
        /// <summary>
        /// 一次
        /// </summary>
        once,

        /// <summary>
        /// 无限循环
        /// </summary>
        loop,

        /// <summary>
        /// 来回类型
        /// </summary>
        pingPang,
    }
}
