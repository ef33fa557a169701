using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// A receive request of NetClient_StartRecv: the logon, the device address, the channel and
    /// stream. The char arrays are inline one-byte characters, so each array must have exactly its
    /// SizeConst length or be null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct CLIENTINFO
    {
        public int m_iServerID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] m_cRemoteIP;
        public int m_iChannelNo;
        public int m_iNetMode;
        public int m_iStreamNO;    // 0 主码流, 1 子码流
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
        public char[] m_cNetFile;
    }

    /// <summary>
    /// Managed declarations for the Tiandy network client library (NetClient_*, NSLook_*) that
    /// TiandyPlayer calls. Internal because NetClient_StartPlay takes the internal RECT. Every call
    /// returns a negative value on failure.
    /// </summary>
    internal class NVSSDK
    {
        /// <summary>
        /// Relative path, resolved from the process's search path like the other vendor libraries.
        /// </summary>
        private const string NVSSDKDLL = @"SDK\Tiandy\TiandyNet.dll";

        #region const

        // Control codes of NetClient_PlayBackControl.
        public const int PLAYCTRL_PAUSE = 1;
        public const int PLAYCTRL_RESUME = 2;
        public const int PLAYCTRL_FAST = 3;
        public const int PLAYCTRL_SLOW = 4;
        public const int PLAYCTRL_NORMAL = 5;
        public const int PLAYCTRL_STEP = 6;
        public const int PLAYCTRL_SEEK = 7;          // in: seconds from the start
        public const int PLAYCTRL_SETPOS = 8;        // in: position 0~100
        public const int PLAYCTRL_GETPOS = 9;        // out: position 0~100
        public const int PLAYCTRL_GETTIME = 10;      // out: played seconds
        public const int PLAYCTRL_GETTOTALTIME = 11; // out: total seconds

        #endregion

        #region struct

        [StructLayout(LayoutKind.Sequential)]
        public struct NVS_DATETIME
        {
            public int m_iYear;
            public int m_iMonth;
            public int m_iDay;
            public int m_iHour;
            public int m_iMinute;
            public int m_iSecond;
        }

        /// <summary>
        /// One recording found by NetClient_FindFile.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct NVS_RECORDFILE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string m_cFileName;
            public NVS_DATETIME m_tBegin;
            public NVS_DATETIME m_tEnd;
        }

        #endregion

        #region function

        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_SetPort(int _iServerPort, int _iClientPort);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_SetMSGHandle(int _iMessage, IntPtr _hWnd, uint _uiParaMsg, uint _uiAlarmMsg);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_Startup();
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_Cleanup();
        [DllImport(NVSSDKDLL)]
        public static extern int NSLook_Startup();
        [DllImport(NVSSDKDLL)]
        public static extern int NSLook_Cleanup();

        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_Logon(string _cProxy, string _cIP, string _cUserName, string _cPassword, string _cProductID, int _iPort);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_Logoff(int _iLogonID);

        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_StartRecv(ref uint _uiConID, ref CLIENTINFO _cltInfo, RECVDATA_NOTIFY _cbkDataArrive);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_StopRecv(uint _uiConID);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_StartCaptureData(uint _uiConID);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_StopCaptureData(uint _uiConID);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_StartPlay(uint _uiConID, IntPtr _hWnd, RECT _rcShow, int _iDecflag);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_StopPlay(uint _uiConID);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_CaptureBmpPic(uint _uiConID, string _cFileName);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_AudioStart(uint _uiConID);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_AudioStop(uint _uiConID);

        /// <summary>
        /// Searches a channel's recordings in a time window; returns how many were found.
        /// </summary>
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_FindFile(int _iLogonID, int _iChannelNo, ref NVS_DATETIME _tBegin, ref NVS_DATETIME _tEnd);
        /// <summary>
        /// Reads the recording at _iIndex (0 up to the count less one) of the logon's last search.
        /// </summary>
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_GetFoundFile(int _iLogonID, int _iIndex, ref NVS_RECORDFILE _tFile);

        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_PlayBackByFile(ref uint _uiPlayID, int _iLogonID, string _cFileName, IntPtr _hWnd);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_PlayBackByTime(ref uint _uiPlayID, int _iLogonID, int _iChannelNo, ref NVS_DATETIME _tBegin, ref NVS_DATETIME _tEnd, IntPtr _hWnd);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_PlayBackLocalFile(ref uint _uiPlayID, string _cFileName, IntPtr _hWnd);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_PlayBackControl(uint _uiPlayID, int _iCode, int _iInValue, ref int _iOutValue);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_GetPlayBackOsdTime(uint _uiPlayID, ref NVS_DATETIME _tOsdTime);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_StopPlayBack(uint _uiPlayID);

        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_DownloadFile(ref uint _uiDownID, int _iLogonID, string _cFileName, string _cSaveFile);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_StopDownload(uint _uiDownID);

        /// <summary>
        /// _iCommand counts in the order of PTZCommand; _iSpeed is 1~7 when a motion starts.
        /// </summary>
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_PTZControl(int _iLogonID, int _iChannelNo, int _iCommand, int _iSpeed, int _iStop);
        /// <summary>
        /// _iCommand: 0 set the preset, 1 go to it.
        /// </summary>
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_PTZPreset(int _iLogonID, int _iChannelNo, int _iCommand, int _iPreset);

        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_SetDeviceTime(int _iLogonID, ref NVS_DATETIME _tTime);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_SetChannelName(int _iLogonID, int _iChannelNo, string _cName);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_GetVideoParam(int _iLogonID, int _iChannelNo, ref STR_VideoParam _tParam);
        [DllImport(NVSSDKDLL)]
        public static extern int NetClient_SetVideoParam(int _iLogonID, int _iChannelNo, ref STR_VideoParam _tParam);

        #endregion
    }
}
