/*
 * Declares the native entry points of a network video SDK DLL and the structs, enums and callback
 * delegates that cross that boundary, with two helpers that map between DateTime and the SDK's
 * time struct. The int returned by one call, such as a login ID or a playback, download or find
 * handle, is passed as the handle argument of the calls that follow. Callback delegates handed to
 * the DLL carry a caller-supplied int back in their dwUser argument.
 */
using System;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.SDKWrapper
{
    /// <summary>
    /// The class has no access modifier, so it is internal and visible only inside this assembly;
    /// all of its members are static and are used without an instance.
    /// </summary>
    class GTSDK
    {
        /// <summary>
        /// The path is relative and includes a folder, so the process must be able to find
        /// SDK\GTSDK\GTNetSDK.dll from where it loads libraries, or every call fails on first use.
        /// </summary>
        const string GTSDKDLL = @"SDK\GTSDK\GTNetSDK.dll";
         /// <summary>
         /// The struct has no StructLayout attribute, and C# structs default to sequential layout,
         /// so the field order here must match the native struct exactly.
         /// </summary>
         public struct RVNetDeviceInfo
    {
        /// <summary>
        /// SizeConst must be a compile-time constant, which is why it uses RV_SERIALNO_LEN; the
        /// array is marshaled inline as exactly 48 bytes rather than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = RV_SERIALNO_LEN)]
        public byte[] sSerialNumber;
        public byte byAlarmInPortNum; // Sensor port number
        public byte byAlarmOutPortNum; // Alarm port number
        public byte byDiskNum;
        public byte byDVRType;
        public byte byChanNum;	//DVR channel number
    }

        /// <summary>
        /// Six 4-byte ints in sequence; the helpers at the end of the class copy these fields one
        /// by one to and from DateTime.
        /// </summary>
        public struct RVNET_TIME
    {
        public int dwYear;
        public int dwMonth;
        public int dwDay;
        public int dwHour;
        public int dwMinute;
        public int dwSecond;
    }

         /// <summary>
         /// The nested RVNET_TIME fields are embedded inline, not as pointers, so the struct's size
         /// includes both of them.
         /// </summary>
         public struct RVNET_RECORDFILE_INFO
    {
        public int ch;
        /// <summary>
        /// With the default Ansi character set for structs, these 128 chars are marshaled as 128
        /// single-byte characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] filename;
        public int size;
        public RVNET_TIME starttime;
        public RVNET_TIME endtime;
        public int driveno;
        public int startcluster;
        public int nRecordFileType;
        public int partno;
        public int hint;
    }
                // define the streaming type
    public enum RV_RealPlayType
    {
        RV_RType_Realplay = 0,      // 实时预览
        RV_RType_Multiplay = 1,     // 多画面预览
        RV_RType_Realplay_0 = 2,        // 实时监视-主码流
        RV_RType_Realplay_1 = 3,        // 实时监视-子码流1
        RV_RType_Realplay_2 = 4,        // 实时监视-子码流2
        RV_RType_Realplay_3 = 5,        // 实时监视-子码流3
        RV_RType_Multiplay_1 = 6,       // 1画面预览
        RV_RType_Multiplay_4 = 7,       // 4画面预览
        RV_RType_Multiplay_8 = 8,       // 8画面预览
        RV_RType_Multiplay_9 = 9,       // 9画面预览
        RV_RType_Multiplay_16 = 10,     // 16画面预览
        RV_RType_Multiplay_6 = 11,      // 6画面预览
        RV_RType_Multiplay_12 = 12,	    // 12画面预览
    }

    // PTZ command codes of SDK_PTZControl
    public enum RV_PTZ_ControlType
    {
        RV_PTZ_UP = 0,
        RV_PTZ_DOWN = 1,
        RV_PTZ_LEFT = 2,
        RV_PTZ_RIGHT = 3,
        RV_PTZ_ZOOMIN = 4,
        RV_PTZ_ZOOMOUT = 5,
        RV_PTZ_FOCUSNEAR = 6,
        RV_PTZ_FOCUSFAR = 7,
        RV_PTZ_IRISOPEN = 8,
        RV_PTZ_IRISCLOSE = 9,
        RV_PTZ_GOTOPRESET = 10,     // dwParam: preset number
        RV_PTZ_SETPRESET = 11,      // dwParam: preset number
        /// <summary>
        /// The diagonal commands start at 32, leaving 12 to 31 unused by this enum.
        /// </summary>
        RV_PTZ_LEFTUP = 32,
        RV_PTZ_RIGHTUP = 33,
        RV_PTZ_LEFTDOWN = 34,
        RV_PTZ_RIGHTDOWN = 35,
    }
   

    /// <summary>
    /// RV_SERIALNO_LEN sizes the serial number array in RVNetDeviceInfo.
    /// </summary>
    public const int RV_SERIALNO_LEN = 48;
    public const int RV_MAX_DISKNUM = 32;	// The maximum number of devices disk(HDD,USB, eSATA, etc)
    public const int RV_MAX_SDCARDNUM = 32;	// SDCard number
    public const int RV_MAX_BURNING_DEV_NUM = 32;	
    public const int RV_BURNING_DEV_NAMELEN = 32;
    public const int RV_MAX_LINK = 6;
    public const int RV_MAX_CHANNUM	 = 32;// The maximum number of DVR channel
    public const int RV_MAX_ALARMIN = 128;	// Sensor port number
    public const int RV_MAX_ALARMOUT = 64;// Alarm port 
		
    /// <summary>
    /// Any delegate instance passed to the DLL must stay referenced, for example in a field, for as
    /// long as native code may call it, or the garbage collector can collect it.
    /// </summary>
    public delegate void FRealDataCallBack(int lRealHandle, int dwDataType, IntPtr pBuffer,int dwBufSize,int dwUser);

    public delegate int PFDataCallBack(int lRealHandle, int dwDataType, IntPtr pBuffer,int dwBufSize, int dwUser);

    public delegate void PFDisConnect(int lLoginID, string pchDVRIP, int nDVRPort, int dwUser);

    public delegate void PFDownloadPosCallBack(int lPlayHandle, int dwTotalSize, int dwDownloadSize, int dwUser);

    public delegate void PFSmartDLMessageCallBack( int lDownloadID, int dwMessage, int dwUser);

    /// <summary>
    /// The record file struct arrives by value, so each callback gets its own marshaled copy.
    /// </summary>
    public delegate void PFTimeDownloadPosCallBack(int lPlayHandle, int dwTotalSize, int dwDownloadSize, int index,RVNET_RECORDFILE_INFO recordfileInfo, int dwUser);

    /// <summary>
    /// A bool return is marshaled by default as a 4-byte Win32 BOOL.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern bool SDK_Init(PFDisConnect cbDisConnect,int dwUser);

    [DllImport(GTSDKDLL)]
    public static extern void SDK_Cleanup();

    [DllImport(GTSDKDLL)]
    public static extern int SDK_GetLastError();

    [DllImport(GTSDKDLL)]
    public static extern int SDK_GetSDKVersion();

    /// <summary>
    /// Without a CharSet setting, the string parameters are marshaled as ANSI strings. lpDeviceInfo
    /// is passed by ref, so the caller supplies a struct for the DLL to fill.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern int SDK_Login(string pchDVRIP,int wDVRPort,string pchUserName,
        string pchPassword,ref RVNetDeviceInfo lpDeviceInfo,IntPtr pCapParam,
        out int error,int nSpecCap=0);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_Logout(int lLoginID);

    /// <summary>
    /// rType defaults to plain real-time preview and nNetType to 0, so callers can omit both.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern int SDK_RealPlay(int lLoginID,int nChannelID,IntPtr hwND,
                RV_RealPlayType rType=RV_RealPlayType.RV_RType_Realplay,int nNetType=0);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_StopRealPlay(int lRealHandle);

    /// <summary>
    /// bResult is an out bool and is also marshaled as a 4-byte BOOL.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern bool SDK_QueryRecordTime(int lLoginID,int nChannelId,  
                int nRecordFileType,ref  RVNET_TIME tmStart,ref RVNET_TIME tmEnd,
                string pchCardid, out bool bResult,int waitTime=1000);

    /// <summary>
    /// The file list buffer is a raw IntPtr, so the caller must allocate unmanaged memory for it
    /// and read the entries back out, for example with Marshal.PtrToStructure, using filecount.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern bool SDK_QueryRecordFile(int lLoginID,int nChannelId, int nRecordFileType,
                ref RVNET_TIME tmStart,ref RVNET_TIME tmEnd,string pchCardid,
                IntPtr nriFileInfo,int maxLen,out int filecount,int waitTime=1000, bool bTime=false);

    [DllImport(GTSDKDLL)]
    public static extern int SDK_PlayBackByRecordFile(int lLoginID,ref RVNET_RECORDFILE_INFO lpRecordFile, 
                IntPtr hWnd,PFDownloadPosCallBack cbDownloadPos,int dwPosUser,
                PFDataCallBack fDownloadDataCallback, int dwDataUser=0);
            
    [DllImport(GTSDKDLL)]
    public static extern bool SDK_PausePlayBack( int lPlayHandle, bool bPause);

    /// <summary>
    /// The offsets are uint, so a negative value from int code must be cast and will wrap to a
    /// large number.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern bool SDK_SeekPlayBack(int lPlayHandle,uint offsettime,uint offsetbyte);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_StopPlayBack(int lPlayHandle);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_StepPlayBack( int lPlayHandle, bool bStop);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_FastPlayBack(int lPlayHandle);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_SlowPlayBack(int lPlayHandle);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_NormalPlayBack(int lPlayHandle);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_SetFramePlayBack(int lPlayHandle, int framerate);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_GetPlayBackOsdTime(int lPlayHandle,ref RVNET_TIME lpOsdTime,
                                   ref RVNET_TIME lpStartTime,ref RVNET_TIME lpEndTime);

    /// <summary>
    /// Both callbacks receive dwUserData and must stay referenced until the download ends.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern int SDK_SmartDownLByRecordFile(int lLoginID,
                ref RVNET_RECORDFILE_INFO lpRecordFile,string sSavedFileName,PFSmartDLMessageCallBack cbSmartDLMessage,
                PFDownloadPosCallBack cbDownloadPos,int dwUserData);

    [DllImport(GTSDKDLL)]
    public static extern int SDK_StopSmartDownload(int lHandle);

    [DllImport(GTSDKDLL)]
    public static extern int SDK_DownloadByRecordFile(int lLoginID,
                ref RVNET_RECORDFILE_INFO lpRecordFile,string sSavedFileName,PFDownloadPosCallBack cbDownloadPos,
                int dwUserData);
            
    /// <summary>
    /// Unlike the other download calls, this one reports progress through
    /// PFTimeDownloadPosCallBack, which also passes an index and a record file struct.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern int SDK_DownloadByTime(int lLoginID  ,  
                int nChannelId,   
                int nRecordFileType, 
                ref RVNET_TIME tmStart, 
                ref RVNET_TIME tmEnd, 
                string sSavedFileName,PFTimeDownloadPosCallBack cbTimeDownloadPos,
                int dwUserData);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_StopDownload(int lFileHandle);

    [DllImport(GTSDKDLL)]
    public static extern int SDK_PlayBackByTime(int lLoginID,int nChannelID,
                ref RVNET_TIME lpStartTime,
                ref RVNET_TIME lpStopTime, 
                IntPtr hWnd,
                PFDownloadPosCallBack cbDownloadPos,
                int dwPosUser,
		        PFDataCallBack fDownloadDataCallback, 
		        int dwDataUser=0,
                int nRecordType=0);
            

	/// <summary>
	/// The handle returned here is passed to SDK_FindNextFile, which fills one struct through its
	/// ref argument, and then to SDK_FindClose.
	/// </summary>
	[DllImport(GTSDKDLL)]
    public static extern int SDK_FindFile(int lLoginID,int nChannelId,
                             int nRecordFileType,string cardId,
		                     ref RVNET_TIME time_start, ref RVNET_TIME time_end,bool bTime=false,int waitTime=1000);

    [DllImport(GTSDKDLL)]
    public static extern int SDK_FindNextFile(int lFindHandle,
                                 ref RVNET_RECORDFILE_INFO lpFindData);

    
    [DllImport(GTSDKDLL)]
    public static extern bool SDK_FindClose(int lFindHandle);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_CapturePicture(int hPlayHandle,
                               string pchPicFileName);

    /// <summary>
    /// Plays a recording file on this machine. The handle takes the same playback calls as one
    /// from SDK_PlayBackByRecordFile.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern int SDK_PlayBackByLocalFile(string pchFileName, IntPtr hWnd);

    /// <summary>
    /// A move, zoom, focus or iris command runs with the speed in dwParam until it is sent again
    /// with dwStop; the preset commands take the preset number in dwParam.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern bool SDK_PTZControl(int lLoginID, int nChannelID, RV_PTZ_ControlType dwPTZCommand,
                int dwParam, bool dwStop);

    /// <summary>
    /// The time struct is passed by ref, so ConvertToStruct can build it from a DateTime first.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern bool SDK_SetupDeviceTime(int lLoginID, ref RVNET_TIME pDeviceTime);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_SetupChannelName(int lLoginID, int nChannelID, string pchName);

    [DllImport(GTSDKDLL)]
    public static extern bool SDK_SetVideoEffect(int lLoginID, int nChannelID, int nBrightness, int nContrast,
                int nSaturation, int nHue);

    /// <summary>
    /// The four out ints are written by the DLL; their range is not defined here.
    /// </summary>
    [DllImport(GTSDKDLL)]
    public static extern bool SDK_GetVideoEffect(int lLoginID, int nChannelID, out int nBrightness, out int nContrast,
                out int nSaturation, out int nHue);


    // convert the custom date time to the SDK native date time
    public static RVNET_TIME ConvertToStruct(DateTime dateTime)
    {
        // Only whole seconds are copied and the DateTime Kind is ignored; for example,
        // 14:05:09.750 becomes hour 14, minute 5 and second 9, and the 750 ms are lost.
        return new RVNET_TIME()
        {
            dwYear = dateTime.Year,
            dwMonth = dateTime.Month,
            dwDay = dateTime.Day,
            dwHour = dateTime.Hour,
            dwMinute = dateTime.Minute,
            dwSecond = dateTime.Second
        };
    }

    // convert the SDK native date time to the custom date time
    public static DateTime ConvertToDateTime(RVNET_TIME timeStruct)
    {
        // The DateTime constructor throws ArgumentOutOfRangeException for any invalid field, such
        // as month 13 or day 0, so unfilled or bad structs from the DLL must be checked first. The
        // result has Kind Unspecified, and a round trip through ConvertToStruct gives back the
        // input cut to whole seconds.
        return new DateTime(timeStruct.dwYear, timeStruct.dwMonth, timeStruct.dwDay,
                                                     timeStruct.dwHour, timeStruct.dwMinute, timeStruct.dwSecond);
    }
    }
}
