/*
 * Exposes a native network video SDK to managed code through StdCall imports from SSNetSDK.dll,
 * along with the integer codes they take and sequential structs that mirror native records. It
 * also declares three callback delegate types and two helpers that convert LPXNS_DEV_TIME to and
 * from DateTime. The int from XNS_DEV_Login is the device handle that real-time play, search,
 * remote playback, download, talk and PTZ calls take. Real-time and playback calls return their
 * own handles for the calls that stop or control them. Search results arrive through the message
 * callback registered with XNS_DEV_SetMessCallBack.
 */
using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// 三星SDK封装类
    /// </summary>
    public class SamsungSDK
    {
        /// <summary>
        /// Every import in the class uses this one path.
        /// </summary>
        private const string NETSDKDLL = @"SDK\Samsung\SSNetSDK.dll";

        /// <summary>
        /// These are playback control codes for XNS_DEV_PlayBackControl, numbered 1 to 9 across
        /// this block and the one after MAX_CHANNUM. The values must match the native codes.
        /// </summary>
        public const int XNS_DEV_PLAY         = 1;

        public const int XNS_DEV_PLAYSTOP     = 2;

        public const int XNS_DEV_PLAYPAUSE    = 3;

        public const int XNS_DEV_PLAYFRAME    = 8;

        public const int XNS_DEV_SETPOS       = 9;

        /// <summary>
        /// STR_LEN_VERSION sizes sVersion in LPXNS_DEV_DEVICEINFO, and MAX_CHANNUM sizes
        /// struChanStatus in LPXNS_DEV_WORKSTATE. Changing either one changes the size of those
        /// native records.
        /// </summary>
        public const int STR_LEN_VERSION = 128;
        public const int MAX_CHANNUM = 64;

        public const int XNS_DEV_PLAYRESTART = 4;//重播

        public const int XNS_DEV_PLAYFAST    = 5;//播放快进

        public const int XNS_DEV_PLAYSLOW    = 6; //播放慢进

        public const int XNS_DEV_PLAYNORMAL  = 7; //正常播放

        /// <summary>
        /// Codes for XNS_DEV_PTZControl. A move, zoom, focus or iris code takes a speed in nParam
        /// and runs until it is sent again with bStop; the preset codes take the preset number.
        /// </summary>
        public const int XNS_DEV_PTZ_UP        = 1;
        public const int XNS_DEV_PTZ_DOWN      = 2;
        public const int XNS_DEV_PTZ_LEFT      = 3;
        public const int XNS_DEV_PTZ_RIGHT     = 4;
        public const int XNS_DEV_PTZ_LEFTUP    = 5;
        public const int XNS_DEV_PTZ_LEFTDOWN  = 6;
        public const int XNS_DEV_PTZ_RIGHTUP   = 7;
        public const int XNS_DEV_PTZ_RIGHTDOWN = 8;
        public const int XNS_DEV_PTZ_ZOOMIN    = 9;
        public const int XNS_DEV_PTZ_ZOOMOUT   = 10;
        public const int XNS_DEV_PTZ_FOCUSNEAR = 11;
        public const int XNS_DEV_PTZ_FOCUSFAR  = 12;
        public const int XNS_DEV_PTZ_IRISOPEN  = 13;
        public const int XNS_DEV_PTZ_IRISCLOSE = 14;
        public const int XNS_DEV_PTZ_SETPRESET = 15; //设置预置点
        public const int XNS_DEV_PTZ_GOTOPRESET = 16; //调用预置点

        /// <summary>
        /// The names SamsungPlayer uses: the XNS_DEV_PlayBackControl codes above, and the message
        /// type of a search result in the message callback.
        /// </summary>
        public enum LPXNSconst
        {
            /// <summary>
            /// The members alias the constants, so (int)LPXNSconst.XNS_DEV_PLAYBACK_PAUSE is 3, the
            /// same code as XNS_DEV_PLAYPAUSE.
            /// </summary>
            XNS_DEV_PLAYBACK_START = XNS_DEV_PLAY,
            XNS_DEV_PLAYBACK_PAUSE = XNS_DEV_PLAYPAUSE,
            XNS_DEV_PLAYBACK_SINGLE = XNS_DEV_PLAYFRAME,
            XNS_DEV_PLAYBACK_FAST = XNS_DEV_PLAYFAST,
            XNS_DEV_PLAYBACK_SLOW = XNS_DEV_PLAYSLOW,
            XNS_DEV_PLAYBACK_SETPOS = XNS_DEV_SETPOS,
            XNS_DEV_CALLBACK_SEARCHRET = 100
        }

        /// <summary>
        /// Apart from NONE and ALL, each recording type is a single bit, so types combine with |.
        /// For example, MOTION | ALARM is 3, and ALL (255) sets the low eight bits and so covers
        /// every flag here.
        /// </summary>
        public const int REC_TYPE_NONE       = 0;
        public const int REC_TYPE_MOTION     = 1;
        public const int REC_TYPE_ALARM      = 2;
        public const int REC_TYPE_VLOSS      = 4;
        public const int REC_TYPE_MANUAL     = 8;
        public const int REC_TYPE_CONTINUOS  = 16;
        public const int REC_TYPE_ALL        = 255;

        /// <summary>
        /// There is no StructLayout attribute, but a C# struct is sequential by default. Every
        /// field is a byte or byte array, so there is no padding: 128 + 7 + 24 = 159 bytes.
        /// </summary>
        public struct LPXNS_DEV_DEVICEINFO
        {
            [MarshalAs( UnmanagedType.ByValArray, SizeConst = STR_LEN_VERSION )]
            public byte[] sVersion;
            public byte byAlarmInPortNum;
            public byte byAlarmOutPortNum;
            public byte byDvr;
            public byte byNetCam;
            public byte byChanNum; 						 //包括模拟和网络通道总和
            public byte byEncoderNum; 						//模拟通道数
            public byte byIPChanNum;						//网络通道数
            [MarshalAs( UnmanagedType.ByValArray,SizeConst = 24 )]
            public byte[] byRes1;
        }
        /// <summary>
        /// Six ints, 24 bytes. Several imports take it by value, which copies all 24 bytes into the
        /// call; others take it by ref so the SDK can write into it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct LPXNS_DEV_TIME
        {
            public int dwYear;
            public int dwMonth;
            public int dwDay;
            public int dwHour;
            public int dwMinute;
            public int dwSecond;
        }

        /// <summary>
        /// 4 + 4 + 24 + 24 = 56 bytes, with the two embedded times after the channel and type.
        /// XNS_DEV_SearchFileByDay takes it by reference.
        /// </summary>
        [StructLayout( LayoutKind.Sequential )]
        public struct LPXNS_DEV_FILECOND
        {
            public int lChannel;//查找的文件通道号
            public int dwFileType;//录像类型
            public LPXNS_DEV_TIME struStartTime;  //开始时间
            public LPXNS_DEV_TIME struStopTime;  //结束时间
        }

        /// <summary>
        /// Five status bytes plus 12 reserved, 17 bytes with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct XNS_DEV_CHANNELSTATE
        {
            public byte bySignalStatus;						//通道状态,0--正常,1--视频丢失
            public byte byRecordStatus;                      //通道录像状态,0--不录,1--在录像
            public byte byLocalRecordStatus;					//通道本地录像状态,0--不录,1--在录像
            public byte byListenStatus;						//是否正在监听
            public byte byTalkStatus;						//是否正在对讲
            [MarshalAs( UnmanagedType.ByValArray, SizeConst = 12 )]
            public byte[] byRes;						//保留
        }
        /// <summary>
        /// The ByValArray lays out XNS_DEV_CHANNELSTATE inline MAX_CHANNUM times. Because the
        /// channel state holds only bytes, nothing pads the array, giving 4 + 64 × 17 + 2 + 10 =
        /// 1104 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct LPXNS_DEV_WORKSTATE
        {
            public int dwDeviceStatus;						//DVR的状态,0---正常，其它值---错误
            [MarshalAs( UnmanagedType.ByValArray, SizeConst = MAX_CHANNUM )]
            public XNS_DEV_CHANNELSTATE[] struChanStatus; 		//各位DVR通道状态
            public byte byAlarmOutStatus;						//各位DVR的报警输出口是否有输出
            public byte byAlarmInStatus;						//各位DVR的报警输入口是否有信号输入
            [MarshalAs( UnmanagedType.ByValArray, SizeConst = 10 )]
            public byte[] byRes; 						//保留		
        }

        #region DllImport
        /// <summary>
        /// Each extern bool here marshals as a 4-byte Win32 BOOL. No import sets SetLastError, so
        /// failure detail comes from XNS_DEV_GetLastError and XNS_DEV_ErrorString.
        /// </summary>
        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_Init();

        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_Cleanup();

        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern int XNS_DEV_GetLastError();

        /// <summary>
        /// The text belongs to the SDK, so it is read with Marshal.PtrToStringAnsi and not freed.
        /// </summary>
        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public extern static IntPtr XNS_DEV_ErrorString(int nErrorNum);


        /// <summary>
        /// The delegates given to XNS_DEV_SetMessCallBack and to the data-callback calls reach
        /// native code as function pointers. The caller must keep those delegate objects referenced
        /// while they are registered, or the garbage collector can collect them and the next
        /// callback fails.
        /// </summary>
        public delegate void CallBackMessage(int dwType, uint nDeviceHandle, int nChannel, int nError, IntPtr nParam1, int nParam2);
        public delegate void CallBackDetect(string szVendorName, string szModelName, string szDeviceName, string szIP, string szSubnetMask, string szGateway, string szMac, int nPort, int nHttpPort, bool bSupportIpInstall);
        /// <summary>
        /// SizeParamIndex = 8 points at lDataSize, the ninth parameter. On each call the marshaler
        /// allocates a managed array of lDataSize bytes and copies the native data into it, so a
        /// 4096-byte frame arrives as a new 4096-element array.
        /// </summary>
        public delegate void CallBackStream(IntPtr pContext, int uDeviceHandle, int lChannel, int lHeaderSize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 8)] byte[] pData, int lMediaType, int lFrameType, int lFrameTime, int lDataSize, int uTimeStamp);

        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_SetMessCallBack(CallBackMessage cbMessage, CallBackDetect cbDetect);

        /// <summary>
        /// Strings marshal as ANSI, since no CharSet is given. bBlock and wHttpPort are C# optional
        /// parameters, so a call that omits them passes true and 80, with bBlock going across as a
        /// 4-byte BOOL.
        /// </summary>
        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int XNS_DEV_Login(
            string sDEVIP,
            ushort wDEVPort,
            string sUserName,
            string sPassword,
            string sModelName,
            IntPtr pContext,
            ref LPXNS_DEV_DEVICEINFO lpDeviceInfo,
            bool bBlock = true,
            ushort wHttpPort = 80 );

        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_Logout(int ulDeviceHandle);


        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr XNS_DEV_GetContextFromDeviceHandle(int ulDeviceHandle);


        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_GetDevInfo(int ulDeviceHandle, ref LPXNS_DEV_DEVICEINFO lpDeviceInfo);

        /// <summary>
        /// Takes the 1104-byte LPXNS_DEV_WORKSTATE by reference.
        /// </summary>
        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern bool XNS_DEV_GetDevState(int ulDeviceHandle, ref LPXNS_DEV_WORKSTATE lpDeviceState);

        /// <summary>
        /// Returns the handle that the calls with an ulRealHandle parameter take: stop, data
        /// callback, snapshot and the sound calls.
        /// </summary>
        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int XNS_DEV_StartRealPlay(int ulDeviceHandle, int lChannel, IntPtr hPlayWnd);

        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_StopRealPlay(int ulRealHandle);

        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_SetRealDataCallBack(int ulRealHandle, CallBackStream cbRealDataCallBack, IntPtr pUser);


        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern int XNS_DEV_StartStreamPlay(IntPtr hPlayWnd);


        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_SearchFileByDay(int ulDeviceHandle, ref LPXNS_DEV_FILECOND pFindCond);


        /// <summary>
        /// Both times are passed by value as 24-byte structs; DateTimeToStruct builds them from
        /// DateTime values.
        /// </summary>
        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern int XNS_DEV_PlayBackRemoteFile(
            int DeviceHandle, int lChannel,
            LPXNS_DEV_TIME lpStartTime, LPXNS_DEV_TIME StopTime,
            IntPtr hPlayWnd);

        /// <summary>
        /// dwControlCode takes the playback codes above, such as XNS_DEV_SETPOS (9). nParam carries
        /// the code's argument, always as a double.
        /// </summary>
        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_PlayBackControl(int ulPlayHandle, int dwControlCode, double nParam);

        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_PlayBackRemoteStop(int ulPlayHandle);
        //============================================
        // 录像下载
        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern int XNS_DEV_GetFileByTime(
            int       lDeviceHandle,
            int lChannel,
            LPXNS_DEV_TIME pStartTime,
            LPXNS_DEV_TIME lpStopTime,
            string    sSavedFileName,
            int       nFileType );


        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern bool XNS_DEV_StopGetFile( int ulDownloadHandle );

        /// <summary>
        /// The recorder time of the frame a remote or local playback shows.
        /// </summary>
        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern bool XNS_DEV_GetPlayBackOsdTime(int ulPlayHandle, ref LPXNS_DEV_TIME lpOsdTime);
        //============================================
        // 本地录像文件回放
        /// <summary>
        /// The handle takes the XNS_DEV_PlayBackControl codes and XNS_DEV_PlayBackRemoteStop like a
        /// remote playback.
        /// </summary>
        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern int XNS_DEV_PlayBackLocalFile(string szFile, IntPtr hPlayWnd);

        /// <summary>
        /// Unlike the times on remote playback, both times are ref here so the SDK can write them
        /// back.
        /// </summary>
        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern int XNS_DEV_PlayBackLocalFileGetTime(int ulFileHandle, ref LPXNS_DEV_TIME lpStartTime, ref LPXNS_DEV_TIME lpStopTime);

        /// <summary>
        /// ref ulong passes pointers to 8-byte values, so the native side writes 64-bit counts
        /// through them.
        /// </summary>
        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern int XNS_DEV_PlayBackLocalFileGetFrameNumAndTime(string szFile, ref ulong uiFrameNum, ref ulong uiTotalTime);
        //============================================
        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern bool XNS_DEV_SaveSnapshot(int ulRealHandle, string szFile, int nFormat);

        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern bool XNS_DEV_OpenSound(int ulRealHandle);

        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern bool XNS_DEV_CloseSound(int ulRealHandle);

        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern bool XNS_DEV_SetVolume(int ulRealHandle, ushort wVolume);

        /// <summary>
        /// blSendData is optional, so a call that omits it passes false.
        /// </summary>
        [DllImport( NETSDKDLL, CallingConvention = CallingConvention.StdCall )]
        public static extern bool XNS_DEV_StartTalk( int ulDeviceHandle, int lChannel, bool blSendData = false );

        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_StopTalk(int ulDeviceHandle, int lChannel);

        /// <summary>
        /// The two times are passed by value alongside the callback. The delegate must stay
        /// referenced while playback data can arrive.
        /// </summary>
        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_SetPlaybackDataCallBack(int ulRealHandle, CallBackStream cbPlaybackDataCallBack, IntPtr pUser,LPXNS_DEV_TIME starttime, LPXNS_DEV_TIME stoptime);
        //============================================
        // 云台控制与设备设置
        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_PTZControl(int ulDeviceHandle, int lChannel, int dwPTZCommand, int nParam, bool bStop);

        /// <summary>
        /// struTime is passed by value; DateTimeToStruct builds it from a DateTime.
        /// </summary>
        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_SetDevTime(int ulDeviceHandle, LPXNS_DEV_TIME struTime);

        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_SetChannelName(int ulDeviceHandle, int lChannel, string szName);

        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_SetVideoEffect(int ulDeviceHandle, int lChannel, int nBright, int nContrast, int nSaturation, int nHue);

        /// <summary>
        /// Each out int is written by the native call, but C# treats them as assigned even when the
        /// call returns false. Check the result before using them.
        /// </summary>
        [DllImport(NETSDKDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern bool XNS_DEV_GetVideoEffect(int ulDeviceHandle, int lChannel, out int nBright, out int nContrast, out int nSaturation, out int nHue);

        //==============================DEFINE===============================
        public static DateTime StructToDateTime(LPXNS_DEV_TIME struTime)
        {
            // new DateTime throws ArgumentOutOfRangeException for out-of-range fields, so a zeroed
            // struct (year 0, month 0) throws instead of returning a value. The result has
            // DateTimeKind.Unspecified, with no time-zone conversion.
            return new DateTime( struTime.dwYear, struTime.dwMonth, struTime.dwDay, struTime.dwHour, struTime.dwMinute, struTime.dwSecond );
        }

        /// <summary>
        /// Sub-second parts are dropped: 10:15:30.750 becomes dwSecond 30, so converting back with
        /// StructToDateTime gives 10:15:30.000.
        /// </summary>
        public static LPXNS_DEV_TIME DateTimeToStruct(DateTime dateTime)
        {
            return new LPXNS_DEV_TIME
            {
                dwYear   = dateTime.Year,
                dwMonth  = dateTime.Month,
                dwDay    = dateTime.Day,
                dwHour   = dateTime.Hour,
                dwMinute = dateTime.Minute,
                dwSecond = dateTime.Second
            };
        }
        #endregion DllImport

    }
}
