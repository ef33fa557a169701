/*
 * Declares managed signatures for a native video-device network library so the rest of the program
 * can log in to devices, show live video, query, play back or download recorded files, drive
 * pan/tilt/zoom, and read or set device time. Constants size the fixed-length arrays in the
 * marshaled structs, enums supply the integer codes that the Int32 command and file-type
 * parameters take, and delegates describe the callbacks native code invokes. Handles flow as plain
 * Int32 values: the value CLIENT_Login returns is passed as lLoginID to later calls, and values
 * returned by the play and download calls go to their stop, pause, seek and speed counterparts.
 * Two helpers convert between NET_TIME and DateTime for the time-based calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace PlayerSDKLib.SDKWrapper
{
	/// <summary>
	/// The class has no access modifier, so it is internal and visible only inside this assembly;
	/// every member is static or nested, so nothing holds per-instance state.
	/// </summary>
	class DaHuaSDK
	{

		/// <summary>
		/// DllImport loads this relative path lazily, on the first call to any import below, so a
		/// missing or misplaced file shows up as a DllNotFoundException at that call rather than
		/// when the program starts.
		/// </summary>
		private const string DaHuaNETSDKDLL = @"SDK\DaHua\dhnetsdk.dll";

		#region const

		/// <summary>
		/// These lengths feed SizeConst on marshaled arrays, so changing one that a struct uses
		/// changes the byte layout the native side sees; DH_SERIALNO_LEN sizes
		/// NET_DEVICEINFO.sSerialNumber and DH_MAX_STRING_LEN sizes NET_RECORDFILE_INFO.filename.
		/// </summary>
		public const int DH_SERIALNO_LEN = 48;       //序列号长度
		public const int DH_MAX_DISKNUM = 256;       //最大硬盘数
		public const int DH_MAX_SDCARDNUM = 32;       //最大SD卡数
		public const int DH_MAX_BURNING_DEV_NUM = 32;       //最大刻录机数量
		public const int DH_BURNING_DEV_NAMELEN = 32;        //一个刻录机名称的长度
		public const int DH_MAX_LINK = 6;       //一个视频通道最大连接数
		public const int DH_MAX_CHANNUM = 16;       //设备最大视频通道
		public const int DH_MAX_DECODER_CHANNUM = 64;       //解码器最大通道数
		public const int DH_MAX_ALARMIN = 128;      //最大报警输入个数
		public const int DH_MAX_ALARMOUT = 64;      //最大报警输出个数
		public const int DH_MAX_RIGHT_NUM = 100;      //最大权限个数
		public const int DH_MAX_GROUP_NUM = 20;      //最大用户组个数
		public const int DH_MAX_USER_NUM = 200;      //最大用户个数
		public const int DH_RIGHT_NAME_LENGTH = 32;     //权限名字长度
		public const int DH_USER_NAME_LENGTH = 8;       //用户名长度
		public const int DH_USER_PSW_LENGTH = 8;       //密码长度
		public const int DH_MEMO_LENGTH = 32;      //备注长度
		public const int DH_MAX_STRING_LEN = 128;
		public const int DH_DVR_SERIAL_RETURN  = 1;
		public const int DH_DVR_DISCONNECT     = -1;

		public const int MAX_STRING_LINE_LEN = 6;    //最大行数
		public const int MAX_PER_STRING_LEN = 20;    //每行最大的长度

		public const int DH_MAX_MAIL_NAME_LEN = 64;    //允许设置邮箱用户名长度
		public const int DH_MAX_MAIL_PSW_LEN = 64;    //允许设置邮箱密码长度

		public const int DH_SPEEDLIMIT_TYPE_LEN
			= 32;


		public const int DH_VEHICLE_TYPE_LEN
			= 32;


		public const int DH_VEHICLE_INFO_LEN
			= 32;


		public const int DH_VEHICLE_DRIVERNO_LEN
			= 32;


		public const int DH_MAX_CROSSING_NUM
			= 128;


		public const int DH_MAX_CROSSING_ID
			= 32;
		public const int DH_MAX_CARD_INFO_LEN
			= 256;

		public const int DH_MAX_CHANNUM_EX = 32;
		public const int DH_MAX_SAERCH_IP_NUM = 256;//搜索网络上IP的最大数目

		/// <summary>
		/// The imports take the record file type as a plain Int32, so a member must be cast to int
		/// before it is passed to CLIENT_FindFile or CLIENT_QueryRecordFile.
		/// </summary>
		public enum RECORD_FILE_TYPE : Int32
		{
			ALLRECORDFILE = 0,//所有录象文件
			OUTALARM = 1,     //外部报警
			DYNAMICSCANALARM = 2,//动态监测报警
			ALLALARM = 3,         //所有报警 
			CARDNOSEACH = 4,      //卡号查询(按卡号查询录象记录时使用)
			COMBINEDSEACH = 5,      //卡号&类型组合查询(按卡号和文件类型查询录象记录时使用)
		}

		public enum EM_FILE_QUERY_TYPE : Int32
		{
			DH_FILE_QUERY_TRAFFICCAR = 0,
			DH_FILE_QUERY_ATM = 1,
			DH_FILE_QUERY_ATMTXN = 2,
		}

		/// <summary>
		/// SDK ExtPTZControl参数
		/// </summary>
		public enum ExtPTZ_ControlType : Int32
		{
			/// <summary>
			/// Members are sent as the Int32 dwPTZCommand of CLIENT_DHPTZControl after a cast; they
			/// start at 0x20, above the highest PTZ_ControlType value of 14, so the two enums never
			/// share a code.
			/// </summary>
			dh_extptz_lefttop = 0x20,
			// PTZ LeftTop( X , Y )
			dh_extptz_righttop = 0x21,
			// PTZ RightTop( X , Y )
			dh_extptz_leftdown = 0x22,
			// PTZ LeftDown( X , Y )
			dh_extptz_rightdown = 0x23,
			// PTZ RightDown( X , Y )
			dh_extptz_addtoloop = 0x24,
			// 加入预置点到巡航 ( Preset , Tour )
			dh_extptz_delfromloop = 0x25,
			// 删除巡航中预置点 ( Preset , Tour )
			dh_extptz_closeloop = 0x26,
			// 删除鱼巡航线路 ( Tour )
			dh_extptz_startpancruise = 0x27,
			// 开始水平自动巡航 无参数
			dh_extptz_stoppancruise = 0x28,
			// 停止水平自动巡航 无参数
			dh_extptz_setleftborder = 0x29,
			// 设置自动巡航左边界
			dh_extptz_setrightborder = 0x2a,
			// 设置自动巡航右边界
			dh_extptz_startlinescan = 0x2b,
			// 开始线扫
			dh_extptz_closelinescan = 0x2c,
			// 关闭线扫
			dh_extptz_setmodestart = 0x2d,
			// 设置模式开始

			dh_extptz_setmodestop = 0x2e,
			// 设置模式结束
			dh_extptz_runmode = 0x2f,
			// 运行模式

			dh_extptz_stopmode = 0x30,
			// 停止模式
			dh_extptz_deletemode = 0x31,
			// 删除模式
			dh_extptz_reversecomm = 0x32,
			// 翻转命令，不需要预置点 控制输入为0x00表示联动打开开关量输出1，
			// 输入为0x01关闭开关量输出1
			dh_extptz_fastgoto = 0x33,
			// 快速定位　（ 水平坐标（2 bytes）垂直坐标（2 bytes） 变倍（2 bytes）） 坐标设置值 = 实际坐标位置*8192/360
			dh_extptz_auxiopen = 0x34,
			// 辅助设备开关开
			dh_extptz_auxiclose = 0x35,
			// 辅助设备开关关
			dh_extptz_openmenu = 0x36,
			dh_extptz_closemenu = 0x37,
			dh_extptz_menuok = 0x38,
			// 菜单确定无特殊参数
			dh_extptz_menucancel = 0x39,
			// 菜单取消无特殊参数
			dh_extptz_menuup = 0x3a,
			// 菜单上无特殊参数
			dh_extptz_menudown = 0x3b,
			// 菜单下无特殊参数
			dh_extptz_menuleft = 0x3c,
			// 菜单左无特殊参数
			dh_extptz_menuright = 0x3d,
			/// <summary>
			/// Numbering skips from 0x3d to 0x40, so 0x3e and 0x3f have no name here, and
			/// dh_extptz_total takes the next value after 0x7f, which is 0x80.
			/// </summary>
			dh_extptz_alarmhandle = 0x40,
			// 报警联动0x01有效, 0x00 无效
			dh_extptz_matrixswitch = 0x41,
			// 矩阵切换，菜单索引、显示通道、预视通道
			dh_extptz_lightcontrol = 0x42,
			// 关灯开灯，0开灯 1关灯
			dh_extptz_exactgoto = 0x43,
			// 精确定位 点坐标
			dh_extptz_resetzero = 0x44,
			// 复归
			dh_extptz_up_tele = 0x70,
			// 上 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_down_tele = 0x71,
			// 下 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_left_tele = 0x72,
			// 左 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_right_tele = 0x73,
			// 右 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_leftup_tele = 0x74,
			// 左上 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_leftdown_tele = 0x75,
			// 左下 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_tightup_tele = 0x76,
			// 右上 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_rightdown_tele = 0x77,
			// 右下 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_up_wide = 0x78,
			// 上 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_down_wide = 0x79,
			// 下 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_left_wide = 0x7a,
			// 左 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_right_wide = 0x7b,
			// 右 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_leftup_wide = 0x7c,
			// 左上 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_leftdown_wide = 0x7d,
			// 左下 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_tightup_wide = 0x7e,
			// 右上 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_rightdown_wide = 0x7f,
			// 右下 ( send_value = phsical_value*8184 ) / 255
			dh_extptz_total,
		}
		#endregion const

		#region Enum

		/// <summary>
		/// SDK PTZControl 参数
		/// </summary>
		public enum PTZ_ControlType : Int32
		{
			/// <summary>
			/// Only the first member is set, so the rest count up by one: DH_PTZ_POINT_MOVE_CONTROL
			/// is 10 and DH_PTZ_LAMP_CONTROL is 14, and inserting a member in the middle shifts
			/// every later code sent to the device.
			/// </summary>
			DH_PTZ_UP_CONTROL = 0,
			DH_PTZ_DOWN_CONTROL,
			DH_PTZ_LEFT_CONTROL,
			DH_PTZ_RIGHT_CONTROL,
			DH_PTZ_ZOOM_ADD_CONTROL,
			DH_PTZ_ZOOM_DEC_CONTROL,
			DH_PTZ_FOCUS_ADD_CONTROL,
			DH_PTZ_FOCUS_DEC_CONTROL,
			DH_PTZ_APERTURE_ADD_CONTROL,
			DH_PTZ_APERTURE_DEC_CONTROL,
			DH_PTZ_POINT_MOVE_CONTROL, // 关键点的位置的移动，Param2 代表的关键点的位置,如果为 70 ，代表第 70 个位置
			DH_PTZ_POINT_SET_CONTROL,	//设置关键点，Param2 代表的关键点的位置
			DH_PTZ_POINT_DEL_CONTROL,	//删除关键点，Param2 代表的关键点的位置
			DH_PTZ_POINT_LOOP_CONTROL,  //在 CLIENT_ConfigDevice 配置命令中下发了“轨迹”的情况下，开始轨迹循环。 //轨迹包含关键点
			DH_PTZ_LAMP_CONTROL
		}
		#endregion Enum

		#region Delegate
		/// <summary>
		/// Native code keeps only a function pointer to a delegate passed as any of these types, so
		/// the caller must hold a reference (for example in a field) for as long as the library may
		/// call back, or the garbage collector can collect it while still registered.
		/// </summary>
		public delegate void fDisConnect(Int32 lLoginID, StringBuilder pchDVRIP, Int32 nDVRPort, IntPtr dwUser);

		public delegate Int32 fServiceCallBack(Int32 lHandle, string pIp, System.UInt16 wPort, Int32 lCommand, string pParam, System.UInt16 dwParamLen, IntPtr dwUserData);

		public delegate bool fMessCallBack(Int32 lCommand, Int32 lLoginID, IntPtr pBuf, UInt32 dwBufLen, IntPtr  pchDVRIP, Int32 nDVRPort, UInt32 dwUser);

		/// <summary>
		/// A percentage is dwDownLoadSize * 100 / dwTotalSize, so 512 of 2048 gives 25; a zero
		/// total must be checked first, and in 32-bit unsigned arithmetic the multiplication
		/// overflows once dwDownLoadSize exceeds 42,949,672, so widen to long first.
		/// </summary>
		public delegate void fDownLoadPosCallBack(Int32 lPlayHandle, UInt32 dwTotalSize, UInt32 dwDownLoadSize, IntPtr dwUser);

		/// <summary>
		/// pBuffer is an unmanaged pointer to dwBufSize bytes, so the data has to be copied with
		/// Marshal.Copy to be kept in managed memory.
		/// </summary>
		public delegate Int32 fDataCallBack(Int32 lRealHandle, UInt32 dwDataType, IntPtr pBuffer, UInt32 dwBufSize, UInt32 dwUser);

		public delegate void fTimeDownLoadPosCallBack(Int32 lPlayHandle, Int32 dwTotalSize, Int32 dwDownLoadSize, Int32 index, NET_RECORDFILE_INFO recordfileinfo, IntPtr dwUser);

		#endregion Delegate

		#region Struct

		/// <summary>
		/// Without a StructLayout attribute a C# struct still marshals sequentially, so this is 48
		/// serial-number bytes followed by five one-byte counts, 53 bytes with no padding because
		/// every field is byte-aligned.
		/// </summary>
		public struct NET_DEVICEINFO
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = DH_SERIALNO_LEN)]
			public byte[] sSerialNumber;
			public byte byAlarmInPortNum;
			public byte byAlarmOutPortNum;
			public byte byDiskNum;
			public byte byDVRType;
			public byte byChanNum;
		}

		/// <summary>
		/// Six 32-bit fields make 24 bytes; a default instance has every field zero, which
		/// StructToDateTime rejects.
		/// </summary>
		public struct NET_TIME
		{
			public int dwYear; //年
			public int dwMonth; // 月
			public int dwDay; // 日
			public int dwHour; // 时
			public int dwMinute; // 分
			public int dwSecond; // 秒
		}


		/// <summary>
		/// Sequential layout gives 4 + 128 + 4 + 24 + 24 + 4 + 4 + 4 = 196 bytes with every field
		/// 4-byte aligned, so in an unmanaged buffer of these records the i-th one starts at i *
		/// Marshal.SizeOf(typeof(NET_RECORDFILE_INFO)), that is i * 196.
		/// </summary>
		public struct NET_RECORDFILE_INFO
		{
			public UInt32 ch;                     // 通道号
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = DH_MAX_STRING_LEN)]
			public byte[] filename;                       // 文件名
			public UInt32 size;                      // 文件长度 
			public NET_TIME starttime;                  // 文件起始时间
			public NET_TIME endtime;                    // 文件结束时间
			public UInt32 driveno;                   // 硬盘号
			public UInt32 startcluster;                // 起始簇号
			public Int32 nRecordFileType; //录像文件类型
		}

		#endregion Struct

		#region DLLImport
		/// <summary>
		/// Every bool return and parameter in these imports marshals as a four-byte Win32 BOOL by
		/// default, string parameters marshal as null-terminated ANSI text, and each import uses
		/// the platform default calling convention because none sets one.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_Init(fDisConnect cbDisconnect, IntPtr dwUser);
		[DllImport(DaHuaNETSDKDLL)]
		public static extern void CLIENT_Cleanup();

		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_GetLastError();

		/// <summary>
		/// The returned Int32 is the value later calls take as lLoginID; lpDeviceInfo is passed by
		/// ref so the native side can write into it and the marshaler copies the result back.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_Login(string pchDVRIP, int wDVRPort, string pchUserName, string pchPassword, ref NET_DEVICEINFO lpDeviceInfo, out Int32 error);
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_Logout(Int32 lLoginID);
		/// <summary>
		/// The window is a raw IntPtr, so a WPF caller must supply an HWND, for example from
		/// WindowInteropHelper, not a WPF element.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_RealPlay(Int32 lLoginID, Int32 nChannelID, IntPtr Hwnd);
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_StopRealPlay(Int32 lRealHandle);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_CapturePicture(Int32 hPlayHandle, string pchPicFileName);

		/// <summary>
		/// Each effect is a Byte, so values are limited to 0–255 by the type; the Get variant
		/// returns the same four values through out parameters in the same order.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_ClientSetVideoEffect(Int32 lPlayHandle, Byte nBrightness, Byte nContrast, Byte nHue, Byte nSaturation);
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_ClientGetVideoEffect(Int32 lPlayHandle, out Byte nBrightness, out Byte nContrast, out Byte nHue, out Byte nSaturation);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_OpenSound(Int32 lPlayHandle);
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_CloseSound();

		/// <summary>
		/// param1 to param3 are single bytes, so any argument they carry must fit in 0–255.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_DHPTZControl(Int32 lLoginID, Int32 nChannelID, Int32 dwPTZCommand, Byte param1, Byte param2, Byte param3, bool dwstop, IntPtr param4);

		/// <summary>
		/// pChannelName is a blittable byte array, so the marshaler pins it and native writes land
		/// directly in the caller's array; callers that omit waitTime pass 1000.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_QueryChannelName(Int32 lLoginID, byte[] pChannelName, Int32 maxLen, out Int32 nChannelCount, Int32 waitTime = 1000);
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_SetupChannelName(Int32 lLoginID, byte[] pBuf, int nBuflen);


		/// <summary>
		/// Callers that omit the last argument pass 1000; DateTimeToStruct builds the NET_TIME
		/// these time calls take.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_QueryDeviceTime(Int32 lLoginID, ref NET_TIME pDeviceTime, Int32 waittIME = 1000);
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_SetupDeviceTime(Int32 lLoginID, ref NET_TIME pDeviceTime);

		/// <summary>
		/// The IntPtr buffers here are unmanaged memory the caller allocates and frees, for example
		/// with Marshal.AllocHGlobal and Marshal.FreeHGlobal, reading records back with
		/// Marshal.PtrToStructure.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_FindNextFileEx(Int32 lFindHandle, Int32 nFilecount, IntPtr pMediaFileInfo, Int32 maxlen, IntPtr reserved, Int32 waittime);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_FindNextFile(Int32 lFindHandle, IntPtr lpFindData);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_StopDownloadMediaFile(Int32 lFileHandle);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_FindFile(Int32 lLoginID, Int32 nChannelId, Int32 nRecordFileType, string cardid, ref NET_TIME time_start, ref NET_TIME time_end, bool bTime, Int32 waittime);
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_FindCloseEx(Int32 lFindHandle);

		/// <summary>
		/// This overload takes a caller-allocated unmanaged buffer so several records can be
		/// returned, stepped through at the 196-byte record size.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_QueryRecordFile(Int32 lLoginID, Int32 nChannelId, Int32 nRecordFileType, ref NET_TIME tmStart, ref NET_TIME tmEnd, string pchCardid, IntPtr nriFileinfo, Int32 maxlen, out Int32 filecount, Int32 waittime, bool bTime);

		/// <summary>
		/// This overload marshals exactly one NET_RECORDFILE_INFO, copied in and back out through
		/// ref.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_QueryRecordFile(Int32 lLoginID, Int32 nChannelId, Int32 nRecordFileType, ref NET_TIME tmStart, ref NET_TIME tmEnd, string pchCardid, ref NET_RECORDFILE_INFO nriFileinfo, Int32 maxlen, out Int32 filecount, Int32 waittime, bool bTime);

		/// <summary>
		/// cbDownLoadPos and the data callbacks in the calls below must stay referenced until the
		/// returned handle is stopped.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_PlayBackByRecordFile(Int32 lLoginID, ref NET_RECORDFILE_INFO lpRecordFile, IntPtr hWnd, fDownLoadPosCallBack cbDownLoadPos, IntPtr dwUserData);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_PlayBackByTimeEx(Int32 lLoginID, Int32 nChannelID, ref NET_TIME lpStartTime, ref NET_TIME lpStopTime, IntPtr hWnd, fDownLoadPosCallBack cbDownLoadPos, IntPtr dwPosUser, fDataCallBack fDownLoadDataCallBack, IntPtr dwDataUser);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_PlayBackByRecordFileEx(Int32 lLoginID, ref NET_RECORDFILE_INFO lpRecordFile, IntPtr hWnd, fDownLoadPosCallBack cbDownLoadPos, IntPtr dwPosUser, fDataCallBack fDownLoadDataCallBack, IntPtr dwDataUser);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_PlayBackByTime(Int32 lLoginID, Int32 nChannelID, ref NET_TIME lpStartTime, ref NET_TIME lpStopTime, IntPtr hWnd, fDownLoadPosCallBack cbDownLoadPos, IntPtr dwUserData);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_StopPlayBack(Int32 lPlayHandle);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_PausePlayBack(Int32 lPlayHandle, Int32 bPause);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_SeekPlayBack(Int32 lPlayHandle, uint offsettime, uint offsetbyte);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_StepPlayBack(Int32 lPlayHandle, bool bStop);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_FastPlayBack(Int32 lPlayHandle);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_SlowPlayBack(Int32 lPlayHandle);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_NormalPlayBack(Int32 lPlayHandle);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_PlayBackByLocalFile(string pchFileName, IntPtr hWnd);

		/// <summary>
		/// sSavedFileName is marshaled as ANSI text like the other string paths.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern Int32 CLIENT_DownloadByRecordFile(Int32 lLoginID, ref NET_RECORDFILE_INFO lpRecordFile, string sSavedFileName, fDownLoadPosCallBack cbDownLoadPos, IntPtr dwUserData);

		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_StopDownload(Int32 lFileHandle);

		/// <summary>
		/// All three times come back as NET_TIME and can be converted with StructToDateTime, which
		/// throws if a field is left zero.
		/// </summary>
		[DllImport(DaHuaNETSDKDLL)]
		public static extern bool CLIENT_GetPlayBackOsdTime(Int32 lPlayHandle, ref NET_TIME lpOsdTime, ref NET_TIME lpStartTime, ref NET_TIME lpEndTime);

		#endregion DLLImport

		/// <summary>
		/// The DateTime constructor checks every field, so a NET_TIME left at its defaults (month
		/// and day 0) or any out-of-range value throws ArgumentOutOfRangeException; the result has
		/// DateTimeKind.Unspecified.
		/// </summary>
		public static DateTime StructToDateTime(NET_TIME struTime)
		{
			return new DateTime(struTime.dwYear, struTime.dwMonth, struTime.dwDay, struTime.dwHour, struTime.dwMinute, struTime.dwSecond);
		}
		/// <summary>
		/// Fields are copied without any time-zone conversion or check of Kind, and sub-second
		/// parts are dropped, so 10:15:30.750 becomes dwHour 10, dwMinute 15, dwSecond 30, and a
		/// round trip through StructToDateTime returns the value cut to whole seconds.
		/// </summary>
		public static NET_TIME DateTimeToStruct(DateTime dateTime)
		{
			NET_TIME ctTime = new NET_TIME();
			ctTime.dwYear = dateTime.Year;
			ctTime.dwMonth = dateTime.Month;
			ctTime.dwDay = dateTime.Day;
			ctTime.dwHour = dateTime.Hour;
			ctTime.dwMinute = dateTime.Minute;
			ctTime.dwSecond = dateTime.Second;
			return ctTime;
		}
	}
}
