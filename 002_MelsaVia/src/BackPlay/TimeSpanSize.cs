namespace MelsaVia.BackPlay
{
    /// <summary>
    ///     时间刻度控件的事件参数
    /// </summary>
    public class TimeSpanSize
    {
        /// <summary>
        ///     时间刻度宽度
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        ///     所在的时间刻度控件列索引
        /// </summary>
        public int Cellindex { get; set; }

        /// <summary>
        ///     每个时间刻度所代表的时间（秒）
        /// </summary>
        public double TimeSecond { get; set; }

        /// <summary>
        ///     时间刻度格式
        /// </summary>
        public string TimeFormat { get; set; }
    }
}
