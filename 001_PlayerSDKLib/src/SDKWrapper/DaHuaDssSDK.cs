using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PlayerSDKLib.SDKWrapper
{
	/// <summary>
	/// Managed declarations for the video platform client library (DPSDK_*) that DaHuaDSSPlayer
	/// drives: enums, callback delegates and the field that keeps the process-wide one alive,
	/// marshalled structs and P/Invoke entry points. Every call takes the SDK handle from
	/// DPSDK_Create and returns 0 on success or an error code; streams are named by the sequence
	/// numbers the start calls give. Layouts here must match the native library exactly.
	/// </summary>
	public class DaHuaDssSDK
	{
		/// <summary>
		/// Relative path, resolved from the process's search path like the other vendor libraries.
		/// </summary>
		private const string DaHuaDssSDKDLL = @"SDK\DaHuaDss\dpsdk.dll";

		/// <summary>
		/// Length of the camera id, user name, password and address strings in the structs.
		/// </summary>
		public const int DPSDK_ID_LEN = 64;
		public const int DPSDK_URL_LEN = 256;

		#region Enum

		public enum dpsdk_sdk_type_e
		{
			DPSDK_CORE_SDK_SERVER = 1
		}

		public enum dpsdk_log_level_e
		{
			DPSDK_LOG_LEVEL_DEBUG = 1
		}

		public enum dpsdk_protocol_version_e
		{
			DPSDK_PROTOCOL_VERSION_II = 2
		}

		public enum dpsdk_check_right_e
		{
			DPSDK_CORE_NOT_CHECK_RIGHT = 0
		}

		public enum dpsdk_stream_type_e
		{
			DPSDK_CORE_STREAMTYPE_MAIN = 1
		}

		public enum dpsdk_media_type_e
		{
			DPSDK_CORE_MEDIATYPE_ALL = 0
		}

		public enum dpsdk_trans_type_e
		{
			DPSDK_CORE_TRANSTYPE_TCP = 1
		}

		public enum dpsdk_recsource_type_e
		{
			DPSDK_CORE_PB_RECSOURCE_DEVICE = 1
		}

		public enum dpsdk_record_type_e
		{
			DPSDK_CORE_PB_RECORD_UNKONWN = 0
		}

		public enum dpsdk_pb_mode_e
		{
			DPSDK_CORE_PB_MODE_NORMAL = 1
		}

		/// <summary>
		/// Reported in traffic alarms; the player only prints it.
		/// </summary>
		public enum dpsdk_alarm_type_e
		{
		}

		/// <summary>
		/// Reported by the door status callback; the player does not read it.
		/// </summary>
		public enum dpsdk_door_status_e
		{
		}

		#endregion Enum

		#region Struct

		/// <summary>
		/// Only the type of DaHuaDSSPlayer.ptz_Prepoint_Info_t; nothing reads or writes its content.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Ptz_Prepoint_Info_t
		{
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct Pic_Url_t
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_URL_LEN)]
			public string szPicUrl;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct Traffic_Alarm_Info_t
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szCameraId;
			public dpsdk_alarm_type_e type;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szCarNum;
			public int nCarColor;
			/// <summary>
			/// Six picture URLs; the player reads all six.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public Pic_Url_t[] szPicUrl;
			public int nAlarmTime;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szDeviceName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szDeviceChnName;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct Login_Info_t
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szIp;
			public UInt32 nPort;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szUsername;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szPassword;
			public dpsdk_protocol_version_e nProtocol;
			public UInt32 iType;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct Get_RealStream_Info_t
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szCameraId;
			public dpsdk_check_right_e nRight;
			public dpsdk_stream_type_e nStreamType;
			public dpsdk_media_type_e nMediaType;
			public dpsdk_trans_type_e nTransType;
		}

		/// <summary>
		/// Times are seconds since 1970-01-01 00:00 UTC.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct Query_Record_Info_t
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szCameraId;
			public dpsdk_check_right_e nRight;
			public dpsdk_recsource_type_e nSource;
			public dpsdk_record_type_e nRecordType;
			public UInt64 uBeginTime;
			public UInt64 uEndTime;
		}

		/// <summary>
		/// Reads entries nBegin to nBegin + nCount of the latest DPSDK_QueryRecord for szCameraId
		/// into pSingleRecord, which must hold nCount Single_Record_Info_t; nRetCount is how many
		/// were written.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct Record_Info_t
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szCameraId;
			public UInt32 nBegin;
			public UInt32 nCount;
			public UInt32 nRetCount;
			public IntPtr pSingleRecord;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct Single_Record_Info_t
		{
			public UInt64 uBeginTime;
			public UInt64 uEndTime;
		}

		/// <summary>
		/// A camera's recordings between two times; for playback and for download.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct Get_RecordStream_Time_Info_t
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = DPSDK_ID_LEN)]
			public string szCameraId;
			public dpsdk_check_right_e nRight;
			public dpsdk_pb_mode_e nMode;
			public dpsdk_recsource_type_e nSource;
			public UInt64 uBeginTime;
			public UInt64 uEndTime;
		}

		#endregion Struct

		#region Delegate

		public delegate IntPtr fDPSDKAlarmCallback(IntPtr nPDLLHandle,
			[MarshalAs(UnmanagedType.LPStr)] StringBuilder szAlarmId,
			IntPtr nDeviceType,
			[MarshalAs(UnmanagedType.LPStr)] StringBuilder szCameraId,
			[MarshalAs(UnmanagedType.LPStr)] StringBuilder szDeviceName,
			[MarshalAs(UnmanagedType.LPStr)] StringBuilder szChannelName,
			[MarshalAs(UnmanagedType.LPStr)] StringBuilder szCoding,
			[MarshalAs(UnmanagedType.LPStr)] StringBuilder szMessage,
			IntPtr nAlarmType,
			IntPtr nEventType,
			IntPtr nLevel,
			Int64 nTime,
			[MarshalAs(UnmanagedType.LPStr)] StringBuilder pAlarmData,
			IntPtr nAlarmDataLen,
			[MarshalAs(UnmanagedType.LPStr)] StringBuilder pPicData,
			IntPtr nPicDataLen,
			IntPtr pUserParam);

		public delegate IntPtr fDPSDKDevStatusCallback(IntPtr nPDLLHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szDeviceId, IntPtr nStatus, IntPtr pUserParam);

		public delegate IntPtr fDPSDKTrafficAlarmCallback(IntPtr nPDLLHandle, ref Traffic_Alarm_Info_t pRetInfo, IntPtr pUserParam);

		public delegate IntPtr fDPSDKGetBayCarInfoCallbackEx(IntPtr nPDLLHandle,
			IntPtr szDeviceId, int nDeviceIdLen,
			int nDevChnId,
			IntPtr szChannelId, int nChannelIdLen,
			IntPtr szDeviceName, int nDeviceNameLen,
			IntPtr szDeviceChnName, int nChanNameLen,
			IntPtr szCarNum, int nCarNumLen,
			int nCarNumType,
			int nCarNumColor,
			int nCarSpeed,
			int nCarType,
			int nCarColor,
			int nCarLen,
			int nCarDirect,
			int nWayId,
			UInt64 lCaptureTime,
			UInt32 lPicGroupStoreID,
			int nIsNeedStore,
			int nIsStoraged,
			IntPtr szCaptureOrg, int nCaptureOrgLen,
			IntPtr szOptOrg, int nOptOrgLen,
			IntPtr szOptUser, int nOptUserLen,
			IntPtr szOptNote, int nOptNoteLen,
			IntPtr szImg0Path, int nImg0PathLen,
			IntPtr szImg1Path, int nImg1PathLen,
			IntPtr szImg2Path, int nImg2PathLen,
			IntPtr szImg3Path, int nImg3PathLen,
			IntPtr szImg4Path, int nImg4PathLen,
			IntPtr szImg5Path, int nImg5PathLen,
			IntPtr szImgPlatePath, int nImgPlatePathLen,
			int icarLog,
			int iPlateLeft,
			int iPlateRight,
			int iPlateTop,
			int iPlateBottom,
			IntPtr pUserParam);

		public delegate IntPtr fDPSDKGeneralJsonTransportCallbackEx(IntPtr nPDLLHandle, IntPtr ptrJson, int JsonLen, IntPtr pUserParam);

		/// <summary>
		/// position is the percentage downloaded; 100 when the download is complete.
		/// </summary>
		public delegate IntPtr fDownloadProgressCallback(IntPtr nPDLLHandle, int downloadSeq, int position, IntPtr pUserParam);

		public delegate IntPtr fDownloadFinishedCallback(IntPtr nPDLLHandle, int downloadSeq, IntPtr pUserParam);

		/// <summary>
		/// Called when the first frame of a stream arrives; szCamearId holds nCameraIDLen bytes.
		/// </summary>
		public delegate IntPtr fMediaDataFirstFrameCallback(IntPtr nPDLLHandle, int nSequence, IntPtr szCamearId, int nCameraIDLen, int nPlayMode, int nFactoryType, IntPtr pUserParam);

		public delegate IntPtr fDPSDKPecDoorStarusCallBack(IntPtr nPDLLHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szCameraId, dpsdk_door_status_e nStatus, Int64 nTime, IntPtr pUserParam);

		/// <summary>
		/// The first-frame callback is one for the whole process, so it lives here and the garbage
		/// collector keeps it while the library may call it; the others are kept by each player.
		/// </summary>
		public static fMediaDataFirstFrameCallback fMediaDataFirstFrame;

		#endregion Delegate

		#region DLLImport

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_Create(dpsdk_sdk_type_e nType, ref IntPtr nPDLLHandle);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_Destroy(IntPtr nPDLLHandle);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_InitExt();

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_UnitExt();

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetLog(IntPtr nPDLLHandle, dpsdk_log_level_e nLevel, string szFilename, bool bScreen, bool bDebugger);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_StartMonitor(IntPtr nPDLLHandle, string szDumpName);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetDPSDKAlarmCallback(IntPtr nPDLLHandle, fDPSDKAlarmCallback fun, IntPtr pUser);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetDPSDKDeviceStatusCallback(IntPtr nPDLLHandle, fDPSDKDevStatusCallback fun, IntPtr pUser);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetDPSDKTrafficAlarmCallback(IntPtr nPDLLHandle, fDPSDKTrafficAlarmCallback fun, IntPtr pUser);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetDPSDKGetBayCarInfoCallbackEx(IntPtr nPDLLHandle, fDPSDKGetBayCarInfoCallbackEx fun, IntPtr pUser);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetGeneralJsonTransportCallbackEx(IntPtr nPDLLHandle, fDPSDKGeneralJsonTransportCallbackEx fun, IntPtr pUser);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetDownloadProgressCallback(IntPtr nPDLLHandle, fDownloadProgressCallback fun, IntPtr pUser);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetDownloadFinishedCallback(IntPtr nPDLLHandle, fDownloadFinishedCallback fun, IntPtr pUser);

		/// <summary>
		/// One callback for every SDK handle in the process.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetMediaDataFirstFrameCallback(fMediaDataFirstFrameCallback fun, IntPtr pUser);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetPecDoorStatusCallback(IntPtr nPDLLHandle, fDPSDKPecDoorStarusCallBack fun, IntPtr pUser);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_Login(IntPtr nPDLLHandle, ref Login_Info_t pLoginInfo, IntPtr nTimeout);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_Logout(IntPtr nPDLLHandle, IntPtr nTimeout);

		/// <summary>
		/// Channel names of the platform, as one buffer of nBufLen bytes.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetChannelName(IntPtr nPDLLHandle, byte[] pBuf, int nBufLen, IntPtr nTimeout);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_StartRealplay(IntPtr nPDLLHandle, out IntPtr nRealSeq, ref Get_RealStream_Info_t pGetInfo, IntPtr hWnd, IntPtr nTimeout);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_StopRealplayBySeq(IntPtr nPDLLHandle, IntPtr nRealSeq, IntPtr nTimeout);

		/// <summary>
		/// Writes a picture of the live stream nRealSeq to szFilename.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_CapturePictureBySeq(IntPtr nPDLLHandle, IntPtr nRealSeq, string szFilename);

		/// <summary>
		/// Colour of the live stream nRealSeq; note hue comes before saturation.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SetVideoEffectBySeq(IntPtr nPDLLHandle, IntPtr nRealSeq, Byte nBrightness, Byte nContrast, Byte nHue, Byte nSaturation);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_GetVideoEffectBySeq(IntPtr nPDLLHandle, IntPtr nRealSeq, out Byte nBrightness, out Byte nContrast, out Byte nHue, out Byte nSaturation);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern int DPSDK_QueryRecord(IntPtr nPDLLHandle, ref Query_Record_Info_t pQueryInfo, out int nRecordCount, IntPtr nTimeout);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern int DPSDK_GetRecordInfo(IntPtr nPDLLHandle, ref Record_Info_t pRecords);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_StartPlaybackByTime(IntPtr nPDLLHandle, out IntPtr nPlaybackSeq, ref Get_RecordStream_Time_Info_t pRecordInfo, IntPtr hWnd, IntPtr nTimeout);

		/// <summary>
		/// Plays a file on this machine; the sequence is used like one of a recorder playback.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_StartPlaybackByLocalFile(IntPtr nPDLLHandle, out IntPtr nPlaybackSeq, string szFilename, IntPtr hWnd);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_StopPlaybackBySeq(IntPtr nPDLLHandle, IntPtr nPlaybackSeq, IntPtr nTimeout);

		/// <summary>
		/// bPause 1 pauses, 0 resumes.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_PausePlaybackBySeq(IntPtr nPDLLHandle, IntPtr nPlaybackSeq, int bPause, IntPtr nTimeout);

		/// <summary>
		/// offsetTime is in seconds from the start; 0xFFFFFFFF there makes offsetByte apply.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SeekPlaybackBySeq(IntPtr nPDLLHandle, IntPtr nPlaybackSeq, UInt32 offsetTime, UInt32 offsetByte, IntPtr nTimeout);

		/// <summary>
		/// bStop false pauses and shows the next frame; true goes on playing.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_StepPlaybackBySeq(IntPtr nPDLLHandle, IntPtr nPlaybackSeq, bool bStop, IntPtr nTimeout);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_FastPlaybackBySeq(IntPtr nPDLLHandle, IntPtr nPlaybackSeq, IntPtr nTimeout);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_SlowPlaybackBySeq(IntPtr nPDLLHandle, IntPtr nPlaybackSeq, IntPtr nTimeout);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_NormalPlaybackBySeq(IntPtr nPDLLHandle, IntPtr nPlaybackSeq, IntPtr nTimeout);

		/// <summary>
		/// Time shown by the playback (uOsdTime) and the times it runs between, in seconds since
		/// 1970-01-01 00:00 UTC.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_GetPlaybackTimeBySeq(IntPtr nPDLLHandle, IntPtr nPlaybackSeq, out UInt64 uOsdTime, out UInt64 uBeginTime, out UInt64 uEndTime);

		/// <summary>
		/// Downloads the recordings of pRecordInfo to szFilename; progress and the end come through
		/// the download callbacks with downloadSeq.
		/// </summary>
		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_DownloadRecordByTime(IntPtr nPDLLHandle, out int downloadSeq, ref Get_RecordStream_Time_Info_t pRecordInfo, string szFilename, IntPtr nTimeout);

		[DllImport(DaHuaDssSDKDLL)]
		public static extern IntPtr DPSDK_StopDownloadBySeq(IntPtr nPDLLHandle, int downloadSeq, IntPtr nTimeout);

		#endregion DLLImport
	}
}
