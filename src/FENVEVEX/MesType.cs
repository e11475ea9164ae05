namespace FENVEVEX
{
    /// <summary>
    /// 传递消息类型
    /// </summary>
    public enum MesType
    {
        /// <summary>
        /// 默认传 intTag
        /// </summary>
        default_,

        /// <summary>
        /// 传递 intTag
        /// </summary>
        int_,

        /// <summary>
        /// 传递 stringTag
        /// </summary>
        string_,

        /// <summary>
        /// 传递 objTag
        /// </summary>
        object_,
    }
}
