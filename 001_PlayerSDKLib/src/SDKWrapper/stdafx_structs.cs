using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// 回调函数，UDP发送方返回的数据
    /// </summary>
    internal delegate void RECVDATA_NOTIFY(UInt32 _ulID, string _strData,
            int _iLen);

    /// <summary>
    /// 域设备集信息
    /// </summary>
    internal delegate void NVSList_NOTIFY(int _iCount, IntPtr _pNvs);

    /// <summary>
    /// 域所带DNS
    /// </summary>
    internal delegate void DNSList_NOTIFY(int _iCount, IntPtr _pDns);

    /// <summary>
    /// Field order left, top, right, bottom matches the Win32 RECT layout.
    /// </summary>
    internal struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    internal struct POINT
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// 连接状态
    /// </summary>
    internal struct CONNECT_STATE
    {
        /// <summary>
        /// Sequential layout without Pack uses default alignment, unlike the Pack = 1 structs.
        /// </summary>
        public int m_iLogonID;
        public int m_iChannelNO;
        public int m_iStreamNO;
        public uint m_uiConID;
    }

    /// <summary>
    /// 控制参数
    /// </summary>
    internal struct CONTROL_PARAM
    {
        public int m_iAddress;
        public int m_iPreset;
        [MarshalAs(UnmanagedType.Struct)]
        public POINT m_ptMove;
        /// <summary>
        /// Inline buffer of 256 bytes; the array assigned must be exactly this length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Byte[] m_btBuf;
        public int m_iCount;
    }

    /// <summary>
    /// Id of a device, domain or group of the platform: a zero-terminated UTF-8 string of up to 128
    /// bytes in a 129-byte field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct IDs
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129, ArraySubType = UnmanagedType.I1)]
        public byte[] szID;
    }

    /// <summary>
    /// A media source of a device (element of DeviceInfo.aDevSrcChn). Nothing here reads its
    /// members, so none are declared; nothing here marshals DeviceInfo either, whose fields after
    /// aDevSrcChn would need VIDSRC's native size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct VIDSRC
    {
    }

    /// <summary>
    /// Pack = 1 with 257-byte name fields and 128 inline VIDSRC entries makes this struct large and
    /// exact to the byte; any field change breaks the native match.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct DeviceInfo
    { //from defstruct.h
        public int nSn;										///<请求序号
        public IDs deviceID;						///<本设备Id
        public IDs domainID;						///<所属域Id号
        public UInt16 nDevSrcNum;							///<设备媒体源数量
        public UInt16 nEncoderChnNum;						///<本设备提供的编码器通道数量
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 257)]
        public Byte[] szDevSrcAlias;						///<本设备的符号名 **此变量为回显
        public UInt16 nDevType;                           ///<设备类型
        public UInt16 nDevCap;							///<设备能力
        public UInt16 nCallType;							///<设备呼叫方式，bit1表示双向呼叫，bit表示单向呼叫
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public VIDSRC[] aDevSrcChn;//设备媒体源集
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 257)]
        public Byte[] szManufacturer;					///<设备厂商信息
        public int bDvcIsOnline;							///<设备是否在线的标志,配合在线函数回调获得
        public IDs parentGroupID;						///<此设备的父级组id
    }

    /// <summary>
    /// Size 17 matches DeviceStatus2, so either struct can read the same buffer; bytes after offset
    /// 8 are unused here.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 17)]
    public struct DeviceStatus1
    {
        /// <summary>
        /// 设备状态类型
        /// </summary>
        [FieldOffset(0)]
        public eStatusType m_emStatusType;
        /// <summary>
        /// 设备在线状态 非0在线 0离线
        /// </summary>
        [FieldOffset(4)]
        public uint m_bOnline;
    }

    /// <summary>
    /// The 1-byte status at offset 8 leaves the uint fields at 9 and 13 unaligned, which only Pack
    /// = 1 with explicit offsets allows; 13 + 4 gives the size of 17.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 17)]
    public struct DeviceStatus2
    {
        /// <summary>
        /// 设备状态类型
        /// </summary>
        [FieldOffset(0)]
        public eStatusType m_emStatusType;
        /// <summary>
        /// 报警类型  0外部媒体流报警 1端口前端视频丢失报警 2端口前端视频遮挡报警  5端口移动侦测报警 6端口回放模式开始 7端口回访模式结束
        /// </summary>
        [FieldOffset(4)]
        public uint m_dwAlarmType;
        /// <summary>
        /// 设备状态值:0离线1在线报警2在线非报警 -1 表示 未定义
        /// </summary>
        [FieldOffset(8)]
        private Byte m_byAlarmStatus;
        /// <summary>
        /// 获得报警时的时间 GMT time
        /// </summary>
        [FieldOffset(9)]
        public uint m_dwTime;
        /// <summary>
        /// 设备在线状态1在线 0离线
        /// </summary>
        [FieldOffset(13)]
        public uint m_bOnline;
    }

    /// <summary>
    /// The strings use the default interop marshalling, so the native side must expect that string
    /// form.
    /// </summary>
    internal struct NVS_IPAndID
    {
        /// <summary>
        /// IP地址
        /// </summary>
        public string m_pIP;
        /// <summary>
        /// 设备标识
        /// </summary>
        public string m_pID;
        public uint m_puiLogonID;
    }

    internal struct NVS_SCHEDTIME
    {
        public UInt16 m_ustStartHour;/// <定时录像开始时间-小时
        public UInt16 m_usStartMin;/// <定时录像开始时间-分钟
        public UInt16 m_ustStopHour;/// <定时录像停止时间-小时
        public UInt16 m_ustStopMin;/// <定时录像停止时间-分钟
        public UInt16 m_ustRecordMode;/// <视频编码模式
    }

    internal struct STR_VideoParam
    {
        public UInt16 m_ustBrightness;/// <视频亮度
        public UInt16 m_usHue;/// <视频色度
        public UInt16 m_ustContrast;/// <视频对比度
        public UInt16 m_ustSaturation;/// <视频饱和度
        [MarshalAs(UnmanagedType.Struct)]
        public NVS_SCHEDTIME m_strctTempletTime;/// <录像模版时间信息
    }
}
