/*
 * Declares the native calls, struct layouts and callback signature for a network DVR SDK, loaded
 * by platform invoke from a DLL at a relative path. The structs are passed by ref into the login
 * and live-view functions, so their field order and fixed array sizes set the byte layout the
 * native side reads. The native calls return plain int handles, which the caller passes back as
 * the lUserID or lRealHandle argument of later calls. Live video arrives through
 * PREALDATACALLBACKFUN, given either directly or inside ANTS_NET_DVR_STREAMREQ.
 */
using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// Holds only constants, nested types and static extern methods, so it is used without creating
    /// an instance.
    /// </summary>
    class HengShiSDK
    {
        /// <summary>
        /// The path is relative, so whether the DLL loads depends on the process's DLL search and
        /// working folder rather than on this class.
        /// </summary>
        private const string HSSDKDLL = "SDK\\HengShi\\AntsNetSDK.dll";
        #region 常量
        public const int ANTS_MAX_NAMELEN = 16;
        public const int ANTS_MAX_RIGHT = 32;
        public const int ANTS_NAME_LEN = 32;
        public const int ANTS_PASSWD_LEN = 16;
        /// <summary>
        /// Sets SizeConst for both serial-number arrays, so changing it changes the size of both
        /// marshaled structs and must match the native definition.
        /// </summary>
        public const int ANTS_SERIALNO_LEN = 48;
        public const int ANTS_MACADDR_LEN = 6;
        public const int ANTS_MAX_ETHERNET = 2;
        public const int ANTS_MAX_NETWORK_CARD = 4;
        /// <summary>
        /// Sizes the reserved byRes block of ANTS_NET_DVR_LOGINPARAM.
        /// </summary>
        public const int ANTS_PATHNAME_LEN = 128;
        #endregion
        #region 结构体
        /// <summary>
        /// Marshaled with sequential layout: 48 serial bytes, then 12 one-byte fields, then 20
        /// reserved bytes, giving 80 bytes in all.
        /// </summary>
        public struct ANTS_NET_DVR_DEVICEINFO
        {
            /// <summary>
            /// ByValArray embeds the array inline in the struct instead of passing a pointer, and
            /// exactly SizeConst bytes cross the boundary.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANTS_SERIALNO_LEN)]
            public byte[] sSerialNumber; //序列号
            public byte byAlarmInPortNum;		//DVR报警输入个数
            public byte byAlarmOutPortNum;		//DVR报警输出个数
            public byte byDiskNum;				//DVR硬盘个数
            public byte byDVRType;				//DVR类型, 1:DVR 2:ATM DVR 3:DVS ......
            public byte byChanNum;				//DVR 通道个数
            public byte byStartChan;			//起始通道号,例如DVS-1,DVR - 1
            public byte byAudioChanNum;		//语音通道数
            public byte byIPChanNum;			//最大数字通道个数
            public byte byZeroChanNum;        //零通道路数
            public byte byMainProto;          //主辅码流传输协议 0～TCP，1～UDP，2～MCAST
            public byte bySubProto;           //主辅码流传输协议 0～TCP，1～UDP，2～MCAST
            /// <summary>
            /// Test one capability by masking, for example (bySupport &amp; 0x01) != 0.
            /// </summary>
            public byte bySupport;            //能力集扩充，位与结果为 0 表示不支持，1 表示支持
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] byRes1;			//保留
        }
        /// <summary>
        /// The string fields marshal as pointers to ANSI strings, because a struct's default
        /// character set is Ansi.
        /// </summary>
        public struct ANTS_NET_DVR_LOGINPARAM
        {
            public string lpUserName;							//用户名
            public string lpPassword;							//密码
            public string lpDVRIpV4;							//DVR设备IPv4地址
            public string lpManagerHostIpV4;					//管理服务器的IPv4地址
            /// <summary>
            /// Int16 ports above 32767 need an unchecked cast; for example 40000 is stored as 40000
            /// - 65536 = -25536.
            /// </summary>
            public Int16 wDVRPort;								//DVR设备端口号
            public Int16 wManagerHostPort;						//管理服务器的端口号
            /// <summary>
            /// Under the Ansi character set each char marshals as one byte, so this inline block is
            /// 48 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANTS_SERIALNO_LEN)]
            public char[] szSerialNo;							//设备序列号
            /// <summary>
            /// A freshly allocated byte[ANTS_PATHNAME_LEN] is already all zeros, which meets the
            /// requirement in the field's comment.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANTS_PATHNAME_LEN)]
            public byte[] byRes;								//保留参数，必须为0
        }

        public struct ANTS_NET_DVR_CLIENTINFO
        {
            public int lChannel;        //通道号
            /// <summary>
            /// The value combines both parts of the mode; for example, sub stream over UDP is
            /// 0x80000000 | 1, which is unchecked((int)0x80000001) = -2147483647 as an int.
            /// </summary>
            public int lLinkMode;       //最高位(31)为0表示主码流 为1表示子码流，0－30位表示连接方式: 0－TCP，1－UDP，2－多播，3 - RTP
            /// <summary>
            /// Pass IntPtr.Zero to receive data without a display window.
            /// </summary>
            public IntPtr hPlayWnd;     //播放窗口的句柄,为NULL表示不显示
            [MarshalAs(UnmanagedType.LPStr)]
            public string sMultiCastIP; //多播组地址
        }

        /// <summary>
        /// The delegate field marshals as a native function pointer, so the delegate must stay
        /// referenced from managed code for as long as streaming runs, or the garbage collector may
        /// collect it. The bool field marshals as a 4-byte Win32 BOOL.
        /// </summary>
        public struct ANTS_NET_DVR_STREAMREQ
        {
            /// ANTS_NET_DVR_CLIENTINFO
            public HengShiSDK.ANTS_NET_DVR_CLIENTINFO struClientInfo;

            /// PREALDATACALLBACKFUN
            public HengShiSDK.PREALDATACALLBACKFUN lpRealStreamCallBack;

            /// void*
            public System.IntPtr lpRealStreamUser;

            /// BOOL
            public bool bBlocked;

            /// LRealHandle
            public int lRealHandle;
        }
        #endregion
        #region 函数指针
        /// <summary>
        /// pBuffer points to dwBufSize bytes, which can be copied out with Marshal.Copy. With no
        /// calling-convention attribute, the delegate uses the platform default convention.
        /// </summary>
        public delegate void PREALDATACALLBACKFUN(int lRealHandle, Int16 dwDataType, IntPtr pBuffer, int dwBufSize, IntPtr pUser);
        #endregion
        #region 方法
        /// 初始化
        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_Init();


        /// 释放资源
        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_Cleanup();

        /// 登录
        /// int
        [DllImport(HSSDKDLL)]
        public static extern int ANTS_NET_DVR_Login(string lpDVRIP, int wDVRPort, string lpUserName, string lpPassword, ref ANTS_NET_DVR_DEVICEINFO lpDeviceInfo);


        /// int
        [DllImport(HSSDKDLL)]
        public static extern int ANTS_NET_DVR_LoginV2(ref ANTS_NET_DVR_LOGINPARAM lpLoginParam, ref ANTS_NET_DVR_DEVICEINFO lpDeviceInfo);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_Logout(int lUserID);

        /// Return Type: DWORD->unsigned int
        [DllImport(HSSDKDLL)]
        public static extern int ANTS_NET_DVR_GetLastError();


        /// Return Type: char* (the SDK's own text; read it with Marshal.PtrToStringAnsi)
        [DllImport(HSSDKDLL)]
        public static extern IntPtr ANTS_NET_DVR_GetErrorMsg(out int lpErrorNo);


        /// Return Type: int
        [DllImport(HSSDKDLL, EntryPoint = "ANTS_NET_DVR_PlayDirect")]
        public static extern int ANTS_NET_DVR_PlayDirect(
            string lpDVRIP,
            string lpUserName,
            string lpPassword,
            ref ANTS_NET_DVR_CLIENTINFO lpClientInfo,
            PREALDATACALLBACKFUN lpRealDataCallBack,
            System.IntPtr lpUser,
            [MarshalAs(UnmanagedType.Bool)] bool bBlock = false);


        /// Return Type: int
        [DllImport(HSSDKDLL)]
        public static extern int ANTS_NET_DVR_RealPlay(int lUserID, ref ANTS_NET_DVR_CLIENTINFO lpClientInfo, PREALDATACALLBACKFUN lpRealDataCallBack, System.IntPtr lpUser, [MarshalAs(UnmanagedType.Bool)] bool bBlocked = false);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_RealPlayEx(int lUserID, ref ANTS_NET_DVR_STREAMREQ lpStreamParams, int dwCount);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_StopRealPlay(int lRealHandle);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_StopRealPlayEx(out int lpRealHandle, int dwCount);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_StopPlayDirect(int lRealHandle);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_SetPlayerBufNumber(int lRealHandle, int dwBufNum);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_SetAudioMode(int dwMode);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_OpenSound(int lRealHandle);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_CloseSound();


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_OpenSoundShare(int lRealHandle);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_CloseSoundShare(int lRealHandle);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_Volumen(int lRealHandle, short wVolume);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_SaveRealData(int lRealHandle, string lpFileName);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_StopRealData(int lRealHandle);


        /// Return Type: BOOL->int
        [DllImport(HSSDKDLL)]
        public static extern bool ANTS_NET_DVR_CapturePicture(int lRealHandle, string lpPictureFileName);


        #endregion
    }
}
