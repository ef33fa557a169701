using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// 订阅信息枚举
    /// </summary>
    public enum ESubscriptInfo
    {
        /// <summary>
        /// 订阅设备在线状态
        /// </summary>
        emOnline = 1,
        /// <summary>
        /// 订阅设备报警状态
        /// </summary>
        emAlarm = 2,
        /// <summary>
        /// 订阅设备视频通道状态
        /// </summary>
        emVidChn = 4,
        /// <summary>
        /// 订阅设备自检状态
        /// </summary>
        emDevState = emOnline + emAlarm + emVidChn,
        /// <summary>
        /// 订阅设备GPS信息
        /// </summary>
        emGPSInfo = 8,
        /// <summary>
        /// 对一设备订阅所有信息
        /// </summary>
        emAllSub = emDevState + emGPSInfo
    }

    /// <summary>
    /// Pack = 1 with inline arrays of 257 bytes means no padding, so the native struct must use the
    /// same 1-byte packing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SPARAM
    {
        /// <summary>
        /// Fixed at 257 bytes; the array must be exactly this length when the struct is marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 257)]
        public Byte[] m_szServerIp;///<服务器IP
        public UInt16 m_wServerPort;//服务器端口
        public UInt16 m_wScreenWidth;//码流源视频宽度
        public UInt16 m_wScreenHeight;//码流源视频高度
        /// <summary>
        /// On 64-bit processes this pointer is 8 bytes, which shifts the offsets of every later
        /// field compared with a 32-bit build.
        /// </summary>
        public IntPtr m_pDrawWnd;//画面回显窗口句柄
        //以下字段仅在监控播放时有用
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 257)]
        public Byte[] m_szManufactor;///<厂商信息监控请求"2056"
        public UInt32 m_wHighDefinition; //是否高清 0：标清 1：高清
        public UInt32 m_emVideoType; ///<码流类型
        //以下字段仅在录像点播时有用
        public UInt32 m_startTime;///<录像回放起始时间，MAKET_TIME
        public UInt32 m_endTime;///<录像回放截止时间，MAKE_TIME
        public UInt32 m_playTime;///<录像回放播放时间, MAKE_TIME
        public uint m_byRecordType; //0手动 1定时 2报警 3收藏 4自动 5移动侦测

        public UInt32 m_dwDownloadStartTime;
        public UInt32 m_dwDownloadEndTime;
        public UInt32 m_dwDownloadFirstPlayTime;
    }

    /// <summary>
    /// 录像播放控制枚举
    /// </summary>
    public enum RecordPlayCtrlType
    {
        /// <summary>
        /// 无效控制
        /// </summary>
        CTRL_Invailed = -1,
        /// <summary>
        /// 播放
        /// </summary>
        CTRL_PLAY = 0, // Normal speed
        /// <summary>
        /// 暂停
        /// </summary>
        CTRL_PAUSE = 1,
        /// <summary>
        /// 漂移
        /// </summary>
        CTRL_SEEK = 2,
        /// <summary>
        /// 速度
        /// </summary>
        CTRL_SCALE = 3
    }

    /// <summary>
    /// 播放流类型
    /// </summary>
    public enum EStreamMod
    {
        /// <summary>
        /// 无效
        /// </summary>
        emStreamModUnable,
        /// <summary>
        /// Platform1.0
        /// </summary>
        emPlat1,
        /// <summary>
        /// Platform2.0
        /// </summary>
        emPlat2,
        /// <summary>
        /// G900
        /// </summary>
        emG900
    }

    /// <summary>
    /// 录像类型枚举
    /// </summary>
    public enum ELocalRecType
    {
        /// <summary>
        /// mp4
        /// </summary>
        emMp4,
        /// <summary>
        /// 3gp
        /// </summary>
        em3gp,
        /// <summary>
        /// asf
        /// </summary>
        emAsf
    }

    /// <summary>
    /// 抓拍图片类型
    /// </summary>
    public enum EPictureType
    {
        /// <summary>
        /// bmp格式
        /// </summary>
        emBmp32,
        /// <summary>
        /// jpg格式
        /// </summary>
        emJpeg_100,
        /// <summary>
        /// jpg格式
        /// </summary>
        emJpeg_70,
        /// <summary>
        /// jpg格式
        /// </summary>
        emJpeg_50,
        /// <summary>
        /// jpg格式
        /// </summary>
        emJpeg_30,
        /// <summary>
        /// jpg格式
        /// </summary>
        emJpeg_10,
        /// <summary>
        /// 有拍格式
        /// </summary>
        emBmp24
    }

    /// <summary>
    /// 音频类型枚举
    /// </summary>
    public enum EAudioEncType
    {
        /// <summary>
        /// 无效
        /// </summary>
        emInvailed,
        /// <summary>
        /// G711语音类型
        /// </summary>
        emg711,
        /// <summary>
        /// Aacle语音类型
        /// </summary>
        enaaclc,
        /// <summary>
        /// Adpcm语音类型
        /// </summary>
        emadpcm
    }

    /// <summary>
    /// 播放数据流类型
    /// </summary>
    public enum EStreamFlowPattern
    {
        /// <summary>
        /// TCP模式
        /// </summary>
        emStreamPatenTCP,
        /// <summary>
        /// UDP模式
        /// </summary>
        emStreamPatenUDP,
        /// <summary>
        /// PIC模式
        /// </summary>
        emStreamPatenPIC
    }

    /// <summary>
    /// 解码方式
    /// </summary>
    public enum EDecoderMod
    {
        /// <summary>
        /// 不支持解码
        /// </summary>
        emDecoderModUnable,
        /// <summary>
        /// CPU解码
        /// </summary>
        emBaseDec
    }

    /// <summary>
    /// 业务类型
    /// </summary>
    public enum EBussinessMod
    {
        /// <summary>
        /// 不支持的业务类型
        /// </summary>
        emBussinessModUnable,
        /// <summary>
        /// Platform1.0业务
        /// </summary>
        emPlat1BS,
        /// <summary>
        /// Platform2.0业务
        /// </summary>
        emPlat2BS
    }

    /// <summary>
    /// A channel of a device: the device's id, its domain's id and the channel and source numbers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct DEVCHN
    {
        public IDs deviceID;
        public IDs domainID;
        public UInt16 nChn;
        public UInt16 nSrc;
    }

    /// <summary>
    /// A time span, both ends in the form of KedaComSDK.DateTimeConvetToMktime.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct TPeriod
    {
        public UInt32 m_dwStartTime;
        public UInt32 m_dwEndTime;
    }

    /// <summary>
    /// Media data callbacks of a play; only the user data is given here (the picture goes to the
    /// window of SPARAM.m_pDrawWnd).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CB_SDKMEDIA
    {
        public UInt32 m_dwSDKUserData;
    }

    /// <summary>
    /// Control of a record play: m_byCtrlType is a RecordPlayCtrlType; m_dwRange is the time to go to
    /// for CTRL_SEEK and the speed step for CTRL_SCALE (0 normal, +n faster, -n slower).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TREPCTLINFO
    {
        public byte m_byCtrlType;
        public UInt32 m_dwPlayId;
        public int m_dwRange;
    }

    /// <summary>
    /// An I420 video frame (argument of StreamYuv_Callback). Nothing here reads its members, so none
    /// are declared.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct PFRAMEYUV
    {
    }

    /// <summary>
    /// The stream addresses offered to SelectStreamUrl_Callback. Nothing here reads its members, so
    /// none are declared.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct URLLIST
    {
    }

    /// <summary>
    /// 录像信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct TRecordInfo
    {
        /// <summary>
        /// 录像索引所属的时间
        /// </summary>
        public TPeriod m_tRecPeriod;
        /// <summary>
        /// 录像ID
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 257)]
        public Byte[] m_dwRecID;
        /// <summary>
        /// 录像设备的当前域号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 257)]
        public Byte[] m_recordDomainName;
        /// <summary>
        /// 录像数据引用的媒体流所属DevChn，当录像索引类型为“PFC”时，有效
        /// </summary>
        public DEVCHN m_tDevChn;
        /// <summary>
        /// 录像类型
        /// </summary>
        public UInt32 m_eRecType;
    }


    /// <summary>
    /// Size = 32 fixes the native size. The LPStr pointer adds 4 or 8 bytes, so the fields only fit
    /// within 32 bytes in a 32-bit process.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32, Pack = 1, CharSet = CharSet.Unicode)]
    public struct PFRAMEHDR1
    {
        /// <summary>
        /// 数据类型(视频,音频,文本)
        /// </summary>
        public byte m_byMediaType;
        /// <summary>
        /// 附加数据信息(字幕信息)
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string m_pData;
        /// <summary>
        /// 缓冲区内预留的空间长度
        /// </summary>
        public UInt32 m_dwPreBufSize;
        /// <summary>
        /// 数据长度
        /// </summary>
        public UInt32 m_dwDataSize;
        public byte m_byFrameRate;///<视频帧率
        public UInt32 m_dwFrameID;///<帧序列号
        public UInt32 m_dwTimeStamp;///<时间戳
        public UInt32 m_dwSSRC;///<

        /// <summary>
        /// 音频模式4Bit(Adpcm 16Bit 双声道,...)
        /// </summary>
        public byte m_byAudioMode;
    }//生成的大小是32

    /// <summary>
    /// Explicit offsets: width at 8 and height right after it at 10.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Unicode)]
    public struct PFRAMEHDR2
    {
        /// <summary>
        /// 视频编码器支持的画面尺寸的序号
        /// </summary>
        [FieldOffset(0)]
        public byte m_byAudioMode;
        /// <summary>
        /// 是否是关键帧
        /// </summary>
        [FieldOffset(4)]
        public UInt32 m_bKeyFrame;
        /// <summary>
        /// 视频宽度
        /// </summary>
        [FieldOffset(8)]
        public UInt16 m_wVideoWidth;
        /// <summary>
        /// 视频高度
        /// </summary>
        [FieldOffset(10)]
        public UInt16 m_wVideoHeight;
    }


    /// <summary>
    /// 回调函数，获取视频帧
    /// </summary>
    public delegate void Stream_Callback(UInt32 dwPlayID, PFRAMEHDR1 pFrmHdr, UInt32 dwContext);

    /// <summary>
    /// 回调函数，获取I420格式的视频帧
    /// </summary>
    public delegate void StreamYuv_Callback(UInt32 dwPlayID, PFRAMEYUV pFrmYuv, UInt32 dwContext);

    /// <summary>
    /// 回调函数获取选择的流地址
    /// </summary>
    public delegate void SelectStreamUrl_Callback(ref URLLIST pUrlList, UInt32 lUserData);
}
