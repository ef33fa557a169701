namespace MelsaVia
{
    /// <summary>
    ///     获取数据的途径
    /// </summary>
    public enum DataMode
    {
        /// <summary>
        ///     本地文件
        /// </summary>
        LocalFile,

        /// <summary>
        ///     远程服务端
        /// </summary>
        RemoteService
    }
}
