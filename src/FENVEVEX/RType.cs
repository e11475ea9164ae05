namespace FENVEVEX
{
    /// <summary>
    /// 循环类型
    /// </summary>
    public enum RType
    {
        /// <summary>
        /// X方向上循环
        /// </summary>
        only_x,

        /// <summary>
        /// Y方向上循环
        /// </summary>
        only_y,

        /// <summary>
        /// X方向、Y方向上都循环
        /// </summary>
        both_xy,
    }
}
