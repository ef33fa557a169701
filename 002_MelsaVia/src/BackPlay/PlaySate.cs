namespace MelsaVia.BackPlay
{
    /// <summary>
    ///     播放器状态
    /// </summary>
    public enum PlaySate
    {
        /// <summary>
        ///     正常播放中
        /// </summary>
        播放中,

        /// <summary>
        ///     暂停播放
        /// </summary>
        暂停中,

        /// <summary>
        ///     快进中
        /// </summary>
        快进中,

        /// <summary>
        ///     回放中
        /// </summary>
        回放中,

        /// <summary>
        ///     切换中
        /// </summary>
        切换中,

        /// <summary>
        ///     循环播放中
        /// </summary>
        循环播放,

        /// <summary>
        ///     顺续播放
        /// </summary>
        顺序播放,

        /// <summary>
        ///     上一个
        /// </summary>
        上一个,


        /// <summary>
        ///     下一个
        /// </summary>
        下一个,

        /// <summary>
        ///     上一帧
        /// </summary>
        上一帧,

        /// <summary>
        ///     下一帧
        /// </summary>
        下一帧
    }
}
