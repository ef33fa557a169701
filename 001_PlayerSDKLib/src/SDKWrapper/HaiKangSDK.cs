using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// Managed declarations for the HaiKang recorder network library: the callback delegates, the
    /// marshalled structs and the entry points HaiKangPlayer calls. Every layout here must match the
    /// native library exactly.
    /// </summary>
    class HaiKangSDK
    {
        /// <summary>
        /// Relative path, resolved from the process's search path like the other vendor libraries.
        /// </summary>
        private const string HaiKangNETSDKDLL = @"SDK\HaiKang\HaiKangNet.dll";

        #region struct

        /// <summary>
        /// A calendar time of the recorder, six 32-bit fields in native order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_TIME
        {
            public uint dwYear;
            public uint dwMonth;
            public uint dwDay;
            public uint dwHour;
            public uint dwMinute;
            public uint dwSecond;
        }

        /// <summary>
        /// Filled by NET_DVR_Login: the recorder's video channels are dwStartChannel up to
        /// dwStartChannel + dwChannelNum - 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DEVICEINFO
        {
            public uint dwChannelNum;
            public uint dwStartChannel;
        }

        /// <summary>
        /// A live preview request; hPlayWnd is pointer sized (8 bytes in a 64-bit process).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_PREVIEWINFO
        {
            public IntPtr hPlayWnd;
            public int lChannel;
            public uint dwStreamType;  // 0 主码流, 1 子码流
            public uint dwLinkMode;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bBlocked;
            public uint dwDisplayBufNum;
        }

        /// <summary>
        /// A record search: channel, file type, lock and card filters and the time window.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_FILECOND
        {
            public int lChannel;
            public uint dwFileType;   // 0xff 全部
            public uint dwIsLocked;
            public uint dwUseCardNo;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] sCardNumber;
            public NET_DVR_TIME struStartTime;
            public NET_DVR_TIME struStopTime;
        }

        /// <summary>
        /// One found recording: its name on the recorder and its time span.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct NET_DVR_FINDDATA_V30
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string sFileName;
            public NET_DVR_TIME struStartTime;
            public NET_DVR_TIME struStopTime;
        }

        /// <summary>
        /// The device a message comes from.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct NET_DVR_ALARMER
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string sDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string sDeviceIP;
            public ushort wLinkPort;
        }

        /// <summary>
        /// Payload of the intercom button alarm (message 4434); dwSize is the payload's size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_BUTTON_DOWN_EXCEPTION_ALARM
        {
            public uint dwSize;
        }

        /// <summary>
        /// JPEG snapshot parameters taken on the device.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_JPEGPARA
        {
            public ushort wPicSize;
            public ushort wPicQuality;
        }

        #endregion

        #region delegate

        /// <summary>
        /// Device message callback (alarms). The delegate must stay referenced while it is
        /// registered.
        /// </summary>
        public delegate void MSGCallBack(int lCommand, ref NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser);

        /// <summary>
        /// Stream data of a live preview.
        /// </summary>
        public delegate void REALDATACALLBACK(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr pUser);

        /// <summary>
        /// Audio data of a talk session.
        /// </summary>
        public delegate void VOICEDATACALLBACK(int lVoiceComHandle, IntPtr pRecvDataBuffer, uint dwBufSize, byte byAudioFlag, IntPtr pUser);

        /// <summary>
        /// Audio data captured on the client for two-way talk.
        /// </summary>
        public delegate void CLIENTAUDIOCALLBACK(IntPtr pDataBuffer, uint dwBufSize, IntPtr pUser);

        #endregion

        #region function

        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_Init();
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_Cleanup();
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_SetDVRMessageCallBack_V30(MSGCallBack fMessageCallBack, IntPtr pUser);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_GetLastError();

        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_Login(string sDVRIP, ushort wDVRPort, string sUserName, string sPassword, ref NET_DVR_DEVICEINFO lpDeviceInfo);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_Logout_V30(int lUserID);

        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_RealPlay_V40(int lUserID, ref NET_DVR_PREVIEWINFO lpPreviewInfo, REALDATACALLBACK fRealDataCallBack, IntPtr pUser);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_StopRealPlay(int lRealHandle);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_CapturePicture(int lRealHandle, string sPicFileName);

        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_OpenSound(int lRealHandle);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_OpenSoundShare(int lRealHandle);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_CloseSound();
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_CloseSoundShare(int lRealHandle);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_SetAudioMode(uint dwMode);

        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_SetVideoEffect(int lUserID, int lChannel, uint dwBrightValue, uint dwContrastValue, uint dwSaturationValue, uint dwHueValue);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_GetVideoEffect(int lUserID, int lChannel, ref uint pBrightValue, ref uint pContrastValue, ref uint pSaturationValue, ref uint pHueValue);

        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_PTZControlWithSpeed(int lRealHandle, uint dwPTZCommand, uint dwStop, uint dwSpeed);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_PTZPreset(int lRealHandle, uint dwPTZPresetCmd, uint dwPresetIndex);

        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_FindFile_V30(int lUserID, ref NET_DVR_FILECOND pFindCond);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_FindNextFile_V30(int lFindHandle, ref NET_DVR_FINDDATA_V30 lpFindData);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_FindClose_V30(int lFindHandle);

        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_PlayBackByName(int lUserID, string sPlayBackFileName, IntPtr hWnd);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_PlayBackByTime(int lUserID, int lChannel, ref NET_DVR_TIME lpStartTime, ref NET_DVR_TIME lpStopTime, IntPtr hWnd);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_PlayBackLocalFile(string sFileName, IntPtr hWnd);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_PlayBackControl(int lPlayHandle, uint dwControlCode, uint dwInValue, ref uint lpOutValue);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_StopPlayBack(int lPlayHandle);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_GetPlayBackOsdTime(int lPlayHandle, ref NET_DVR_TIME pOsdTime);

        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_DownloadByName(int lUserID, string sDVRFileName, string sSavedFileName);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_StopDownload(int lFileHandle);

        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_StartVoiceCom_V30(int lUserID, uint dwVoiceChan, bool bNeedCBNoEncData, VOICEDATACALLBACK fVoiceDataCallBack, IntPtr pUser);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_StopVoiceCom(int lVoiceComHandle);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_AddDVR_V30(int lUserID, uint dwVoiceChan);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_ClientAudioStart_V30(CLIENTAUDIOCALLBACK fClientAudioCallBack, IntPtr pUser);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_ClientAudioStop();

        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_StartListen_V30(string sLocalIP, ushort wLocalPort, MSGCallBack fMessageCallBack, IntPtr pUser);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_StopListen_V30(int lListenHandle);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern int NET_DVR_SetupAlarmChan_V30(int lUserID);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_CloseAlarmChan_V30(int lAlarmHandle);

        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_CaptureJPEGPicture(int lUserID, int lChannel, ref NET_DVR_JPEGPARA lpJpegPara, string sPicFileName);
        [DllImport(HaiKangNETSDKDLL)]
        public static extern bool NET_DVR_CaptureJPEGPicture_NEW(int lUserID, int lChannel, ref NET_DVR_JPEGPARA lpJpegPara, byte[] sJpegPicBuffer, uint dwPicSize, ref uint lpSizeReturned);

        #endregion
    }
}
