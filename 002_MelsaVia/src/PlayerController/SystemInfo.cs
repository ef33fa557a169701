namespace MelsaVia.PlayerController
{
    /// <summary>
    /// Nullable flags and mode let an unset value be told apart from false or zero when loaded from
    /// stored JSON.
    /// </summary>
    public class SystemInfo
    {
        /// <summary>
        /// 实时电脑录像是否开启
        /// </summary>
        public bool? PCRecordIsOpen { get; set; }
        /// <summary>
        /// 实时视频，电脑录像路径
        /// </summary>
        public string PCRecordPatch { get; set; }

        /// <summary>
        /// SD卡录像是否开启
        /// </summary>
        public bool? SDRecrodIsOpen { get; set; }

        /// <summary>
        /// 回放图片截取路径（手動）
        /// </summary>
        public string CatchPicPatch_BackPlay { get; set; }

        /// <summary>
        /// 实时视频 图片截取路径（手動）
        /// </summary>
        public string CatchPicPatch_RealPlay { get; set; }

        /// <summary>
        /// 回放SD卡还是电脑1SD，2电脑
        /// </summary>
        public int? BackPlayPcOrSd { get; set; }

        /// <summary>
        /// Connection details stored with the other settings.
        /// </summary>
        public string IPaddress { get; set; }
        public string UserName { get; set; }
        public string Pwd { get; set; }
    }
}
