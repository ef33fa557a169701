/*
 * Wraps the native platform SDK, reached through the DaHuaDssSDK wrapper, as a RealPlayerBase
 * player for live view, recorded playback and download. The constructor runs InitSDK, which
 * creates the SDK handle in nPDLLHandle and registers the callback delegates. Login must succeed
 * before Play, QueryFile or any playback call. Play keeps its stream sequence in realseq.
 * QueryFile fills fileList and cameraIdList under shared string keys, which PlayBackByRecordFile
 * and DownloadByRecordFile later look up. The playback controls act on playbackseq, and most
 * wrapper results are read with zero meaning success.
 */
using PlayerSDKLib.SDKWrapper;
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.IO;			// 用于文件的写入

namespace PlayerSDKLib.Player
{
    public class DaHuaDSSPlayer : RealPlayerBase
    {
        /// <summary>
        /// Filled by DPSDK_Create in InitSDK and passed to almost every later SDK call; CleanSDK
        /// and the finalizer hand it to DPSDK_Destroy.
        /// </summary>
        public IntPtr nPDLLHandle = new IntPtr();	// SDK初始化成功后得到的SDK唯一标识符

		/// <summary>
		/// Set through the out parameter of DPSDK_StartRealplay in Play. Stop, the video effect
		/// methods and RealCapturePicture use it, so only the most recent live stream is tracked.
		/// </summary>
		public IntPtr realseq;  //实况回放句柄
		/// <summary>
		/// Overwritten by each of PlayBackByRecordFile, PlayBackByTime and PlayBackByLocalFile;
		/// every playback control and time query acts on whichever of these ran last.
		/// </summary>
		public IntPtr playbackseq;  //本地文件或者按时间回放的句柄
		/// <summary>
		/// Written by DownloadByRecordFile and read by StopDownload, so only the latest download
		/// can be stopped.
		/// </summary>
		public int downloadSeq;
		public IntPtr nGroupLen = new IntPtr(0);
		public int PrePointCount = 0;
		public int TvWallId = -1;
		public int ScreenId = -1;
		public int WindowId = -1;
		public SDKWrapper.DaHuaDssSDK.Ptz_Prepoint_Info_t ptz_Prepoint_Info_t;

		/// <summary>
		/// Keys have the form "index,begin,end" and are built by QueryFile, which clears this map
		/// first. A key from an earlier query therefore fails lookup with KeyNotFoundException.
		/// </summary>
		private Dictionary<String, SDKWrapper.DaHuaDssSDK.Single_Record_Info_t> fileList = new Dictionary<string, SDKWrapper.DaHuaDssSDK.Single_Record_Info_t>();
		/// <summary>
		/// Uses the same keys as fileList and maps each one to the camera id that was queried, so
		/// both maps always hold the same key set.
		/// </summary>
		private Dictionary<String, String> cameraIdList = new Dictionary<string, string>();
		/// <summary>
		/// These delegate fields are assigned in InitSDK and passed to the matching
		/// DPSDK_Set...Callback registration.
		/// </summary>
		public SDKWrapper.DaHuaDssSDK.fDPSDKAlarmCallback nFun;
		public SDKWrapper.DaHuaDssSDK.fDPSDKDevStatusCallback fDevStatus;
		public SDKWrapper.DaHuaDssSDK.fDPSDKTrafficAlarmCallback fTrafficAlarmCallback;
		public SDKWrapper.DaHuaDssSDK.fDPSDKGetBayCarInfoCallbackEx fBayCarInfoEx;
		public SDKWrapper.DaHuaDssSDK.fDPSDKGeneralJsonTransportCallbackEx fJsonCallback;
		public SDKWrapper.DaHuaDssSDK.fDownloadProgressCallback fDownLoadProcess;
		public SDKWrapper.DaHuaDssSDK.fDownloadFinishedCallback fDownLoadFinish;
		public SDKWrapper.DaHuaDssSDK.fDPSDKPecDoorStarusCallBack fPecDoorStatus;
		public DaHuaDSSPlayer()
		{
			// The bool that InitSDK returns is discarded, so construction completes even when
			// initialisation fails; IsInited then stays false.
			InitSDK();
			PlayerBrand = PlayerBrand.DaHuaDss;
		}

		/// <summary>
		/// Runs the same teardown pair as CleanSDK, DPSDK_Destroy and then DPSDK_UnitExt, but only
		/// while IsInited is still true. After CleanSDK has run it does nothing.
		/// </summary>
		~DaHuaDSSPlayer()
        {
			try
			{
				if (IsInited)
				{
					DaHuaDssSDK.DPSDK_Destroy(nPDLLHandle);
					DaHuaDssSDK.DPSDK_UnitExt();
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
        }
		#region Convert time
		public static DateTime ConvertIntDateTime(double seconds)
		{
			// The bare epoch date is treated as UTC and shifted into the machine's zone. On a
			// UTC+8 machine, seconds = 0 gives 1970-01-01 08:00 and seconds = 3600 gives 09:00.
			DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
			return startTime.AddSeconds(seconds);
		}
		//convert date to int.  
		public static double ConvertDateTimeInt(System.DateTime time)
		{
			DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
			return (time - startTime).TotalSeconds;
		}
		#endregion
		// 事件记录, 报警回调
		private IntPtr AlarmCallback(IntPtr nPDLLHandle,
														[MarshalAs(UnmanagedType.LPStr)]StringBuilder szAlarmId, 
														IntPtr nDeviceType, 
														[MarshalAs(UnmanagedType.LPStr)]StringBuilder szCameraId,
														[MarshalAs(UnmanagedType.LPStr)]StringBuilder szDeviceName,
														[MarshalAs(UnmanagedType.LPStr)]StringBuilder szChannelName,
														[MarshalAs(UnmanagedType.LPStr)]StringBuilder szCoding,
														[MarshalAs(UnmanagedType.LPStr)]StringBuilder szMessage,
														IntPtr nAlarmType,
														IntPtr nEventType,
														IntPtr nLevel, 
														Int64 nTime,
														[MarshalAs(UnmanagedType.LPStr)]StringBuilder pAlarmData,
														IntPtr nAlarmDataLen,
														[MarshalAs(UnmanagedType.LPStr)]StringBuilder pPicData,
														IntPtr nPicDataLen,
														IntPtr pUserParam)
        {
			return IntPtr.Zero;
		}

		/// <summary>
		/// Device status callback. nStatus 1 selects the online label and 2 the offline label,
		/// while any other value keeps the unknown label; the method always returns zero.
		/// </summary>
		private IntPtr DevStatusCallback(IntPtr nPDLLHandle,
														[MarshalAs(UnmanagedType.LPStr)]StringBuilder szDeviceId,
														IntPtr nStatus,
														IntPtr pUserParam)
        {
			String strEvent = "未知";
			if (new IntPtr(1) == nStatus)
			{
				strEvent = "上线";
			}
			else if (new IntPtr(2) == nStatus)
			{
				strEvent = "离线";
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Traffic alarm callback. It copies the struct fields into locals and joins them into one
		/// CRLF-separated text block.
		/// </summary>
		private IntPtr DPSDKTrafficAlarmCallback(IntPtr nPDLLHandle, ref SDKWrapper.DaHuaDssSDK.Traffic_Alarm_Info_t pRetInfo,
														IntPtr pUserParam)
        {
			string szCameraId = pRetInfo.szCameraId;						// 相机编码
			SDKWrapper.DaHuaDssSDK.dpsdk_alarm_type_e type = pRetInfo.type;	// 报警类型
			string szCarNum = pRetInfo.szCarNum;							// 车牌号码
			int nCarColor = pRetInfo.nCarColor;

			// Exactly six picture URL slots are copied, so pRetInfo.szPicUrl must expose at least
			// six entries, or the loop throws IndexOutOfRangeException.
			SDKWrapper.DaHuaDssSDK.Pic_Url_t[] pUrl = new SDKWrapper.DaHuaDssSDK.Pic_Url_t[6];
			for (int i = 0; i < 6; i++)
			{
				pUrl[i].szPicUrl = pRetInfo.szPicUrl[i].szPicUrl;
			}

			int nAlarmTime = pRetInfo.nAlarmTime;
			String deviceName = pRetInfo.szDeviceName;
			String deviceChnName = pRetInfo.szDeviceChnName;
		
			
			String strEvent = "CameraId: " + szCameraId
							+ "\r\nAlarmType: " + type
							+ "\r\nAlarmTime: " + nAlarmTime
							+ "\r\nCarNum: " + szCarNum
							+ "\r\nCarColor: " + nCarColor
							+ "\r\nPictureURL0: " + pUrl[0].szPicUrl
							+ "\r\nPictureURL1: " + pUrl[1].szPicUrl
							+ "\r\nPictureURL2: " + pUrl[2].szPicUrl
							+ "\r\nPictureURL3: " + pUrl[3].szPicUrl
							+ "\r\nPictureURL4: " + pUrl[4].szPicUrl
							+ "\r\nPictureURL5: " + pUrl[5].szPicUrl
							+ "\r\nDeviceName: " + deviceName
							+ "\r\nDeviceChnName: " + deviceChnName;
			Byte[] eventBytes = Encoding.Default.GetBytes(strEvent);
			Encoding utf8 = Encoding.GetEncoding("utf-8");
			string strResult = utf8.GetString(eventBytes);		// utf-8编码， 则其他编码方式打印出来的是乱码

		
			return IntPtr.Zero;
		}

		/// <summary>
		/// Bay vehicle callback. Every string arrives as a pointer plus a byte length rather than a
		/// terminated string, so each one is copied out by its length and decoded as UTF-8.
		/// </summary>
		private IntPtr DPSDKGetBayCarInfoCallbackEx(IntPtr nPDLLHandle,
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
													IntPtr pUserParam)
        {
			// The stated length bounds the copy. With nDeviceIdLen 5, exactly five bytes are read
			// and no terminator is needed. A length of 0 yields an empty string, and a negative
			// length throws when the array is created.
			Byte[] szDeviceIdBytes = new Byte[nDeviceIdLen];
			Marshal.Copy(szDeviceId, szDeviceIdBytes, 0, nDeviceIdLen);
			String _szDeviceId = Encoding.GetEncoding("utf-8").GetString(szDeviceIdBytes);

			Byte[] szChannelIdBytes = new Byte[nChannelIdLen];
			Marshal.Copy(szChannelId, szChannelIdBytes, 0, nChannelIdLen);
			String _szChannelId = Encoding.GetEncoding("utf-8").GetString(szChannelIdBytes);

			Byte[] szDeviceNameBytes = new Byte[nDeviceNameLen];
			Marshal.Copy(szDeviceName, szDeviceNameBytes, 0, nDeviceNameLen);
			String _szDeviceName = Encoding.GetEncoding("utf-8").GetString(szDeviceNameBytes);

			Byte[] szDeviceChnNameBytes = new Byte[nChanNameLen];
			Marshal.Copy(szDeviceChnName, szDeviceChnNameBytes, 0, nChanNameLen);
			String _szDeviceChnName = Encoding.GetEncoding("utf-8").GetString(szDeviceChnNameBytes);

			Byte[] szCarNumBytes = new Byte[nCarNumLen];
			Marshal.Copy(szCarNum, szCarNumBytes, 0, nCarNumLen);
			String _szCarNum = Encoding.GetEncoding("utf-8").GetString(szCarNumBytes);

			Byte[] szCaptureOrgBytes = new Byte[nCaptureOrgLen];
			Marshal.Copy(szCaptureOrg, szCaptureOrgBytes, 0, nCaptureOrgLen);
			String _szCaptureOrg = Encoding.GetEncoding("utf-8").GetString(szCaptureOrgBytes);

			Byte[] szOptOrgBytes = new Byte[nOptOrgLen];
			Marshal.Copy(szOptOrg, szOptOrgBytes, 0, nOptOrgLen);
			String _szOptOrg = Encoding.GetEncoding("utf-8").GetString(szOptOrgBytes);

			Byte[] szOptUserBytes = new Byte[nOptUserLen];
			Marshal.Copy(szOptUser, szOptUserBytes, 0, nOptUserLen);
			String _szOptUser = Encoding.GetEncoding("utf-8").GetString(szOptUserBytes);

			Byte[] szOptNoteBytes = new Byte[nOptNoteLen];
			Marshal.Copy(szOptNote, szOptNoteBytes, 0, nOptNoteLen);
			String _szOptNote = Encoding.GetEncoding("utf-8").GetString(szOptNoteBytes);

			Byte[] szImg0PathBytes = new Byte[nImg0PathLen];
			Marshal.Copy(szImg0Path, szImg0PathBytes, 0, nImg0PathLen);
			String _szImg0Path = Encoding.GetEncoding("utf-8").GetString(szImg0PathBytes);

			Byte[] szImg1PathBytes = new Byte[nImg1PathLen];
			Marshal.Copy(szImg1Path, szImg1PathBytes, 0, nImg1PathLen);
			String _szImg1Path = Encoding.GetEncoding("utf-8").GetString(szImg1PathBytes);

			Byte[] szImg2PathBytes = new Byte[nImg2PathLen];
			Marshal.Copy(szImg2Path, szImg2PathBytes, 0, nImg2PathLen);
			String _szImg2Path = Encoding.GetEncoding("utf-8").GetString(szImg2PathBytes);

			Byte[] szImg3PathBytes = new Byte[nImg3PathLen];
			Marshal.Copy(szImg3Path, szImg3PathBytes, 0, nImg3PathLen);
			String _szImg3Path = Encoding.GetEncoding("utf-8").GetString(szImg3PathBytes);

			Byte[] szImg4PathBytes = new Byte[nImg4PathLen];
			Marshal.Copy(szImg4Path, szImg4PathBytes, 0, nImg4PathLen);
			String _szImg4Path = Encoding.GetEncoding("utf-8").GetString(szImg4PathBytes);

			Byte[] szImg5PathBytes = new Byte[nImg5PathLen];
			Marshal.Copy(szImg5Path, szImg5PathBytes, 0, nImg5PathLen);
			String _szImg5Path = Encoding.GetEncoding("utf-8").GetString(szImg5PathBytes);

			Byte[] szImgPlatePathBytes = new Byte[nImgPlatePathLen];
			Marshal.Copy(szImgPlatePath, szImgPlatePathBytes, 0, nImgPlatePathLen);
			String _szImgPlatePath = Encoding.GetEncoding("utf-8").GetString(szImgPlatePathBytes);
			// Only the channel id (labelled CameraID), the names, the plate number and the seven
			// image paths go into this text. The device id, the organisation and operator strings
			// and the numeric fields are decoded or received but left out.
			String strResult = "CameraID:" + _szChannelId
											+ "  DeviceName:" + _szDeviceName
											+ "  ChannelName:" + _szDeviceChnName
											+ "  CarNum:" + _szCarNum
											+ "    PictureURL1:" + _szImg0Path
											+ "    PictureURL2:" + _szImg1Path
											+ "    PictureURL3:" + _szImg2Path
											+ "    PictureURL4:" + _szImg3Path
											+ "    PictureURL5:" + _szImg4Path
											+ "    PictureURL6:" + _szImg5Path
											+ "    PlatePicURL:" + _szImgPlatePath;

		

			return IntPtr.Zero;
		}
		/// <summary>
		/// JSON transport callback. It copies JsonLen bytes from ptrJson and writes them to a fixed
		/// file path. FileMode.Create truncates that file on each call, so it only ever holds the
		/// latest JSON payload.
		/// </summary>
		private IntPtr GeneralJsonTransportCallback(IntPtr nPDLLHandle,
		IntPtr ptrJson,
		int JsonLen,
		IntPtr pUserParam)
        {
			FileStream fst = new FileStream("D:\\Csharpjson.txt", FileMode.Create);
			Byte[] jsonBytes = new Byte[JsonLen];
			Marshal.Copy(ptrJson, jsonBytes, 0, JsonLen);
			fst.Write(jsonBytes, 0, JsonLen);//写入到文件  
			fst.Flush();
			fst.Close();
			return IntPtr.Zero;
		}
		/// <summary>
		/// Download progress callback. The position is compared with 100 but neither branch acts,
		/// and the method returns zero.
		/// </summary>
		private IntPtr DownloadProgressCallback(IntPtr nPDLLHandle,
		int downloadSeq,
		int position,
		IntPtr pUserParam)
        {
			if (100 != position)
			{
			}
			return IntPtr.Zero;
		}
		/// <summary>
		/// Door status callback. It ignores its arguments and returns zero.
		/// </summary>
		private IntPtr PecDoorStarusCallBack(IntPtr nPDLLHandle,
																											[MarshalAs(UnmanagedType.LPStr)] StringBuilder szCameraId,
		SDKWrapper.DaHuaDssSDK.dpsdk_door_status_e nStatus,
		Int64 nTime,
		IntPtr pUserParam)
        {
			return IntPtr.Zero;
		}
		/// <summary>
		/// First-frame callback. It decodes the camera id from its pointer and byte length as
		/// UTF-8, then returns zero.
		/// </summary>
		private IntPtr MediaDataFirstFrameCallback(IntPtr nPDLLHandle,
													int nSequence,
													IntPtr szCamearId,
													int nCameraIDLen,
													int nPlayMode,
													int nFactoryType,
													IntPtr pUserParam)
        {
			Byte[] szIdBytes = new Byte[nCameraIDLen];
			Marshal.Copy(szCamearId, szIdBytes, 0, nCameraIDLen);
			String _szCameraId = Encoding.GetEncoding("utf-8").GetString(szIdBytes);
			return IntPtr.Zero;
		}
		/// <summary>
		/// Download finished callback. It returns zero without acting on downloadSeq.
		/// </summary>
		private IntPtr DownloadFinishedCallback(IntPtr nPDLLHandle,
																			int downloadSeq,
																			IntPtr pUserParam)
        {
			return IntPtr.Zero;
		}
		//以上为回调事件

		[SecurityCritical]
        public override bool InitSDK()
        {
            // Stays true only while every checked step returns zero. Once any step fails, later
            // successes cannot set it back, because each success branch ANDs with the current
            // value.
            bool isSucceed = true;

            // Once IsInited is true, repeat calls skip everything. After a failed run IsInited is
            // false, so the next call runs DPSDK_Create and every registration again.
            if (!IsInited)
            {
				IntPtr dpRes = DaHuaDssSDK.DPSDK_Create(SDKWrapper.DaHuaDssSDK.dpsdk_sdk_type_e.DPSDK_CORE_SDK_SERVER, ref nPDLLHandle);
				IntPtr unitRes = DaHuaDssSDK.DPSDK_InitExt();
				if (new IntPtr(0) == dpRes && new IntPtr(0) == unitRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}
				// The results of SetLog and StartMonitor are stored in logRes and then overwritten
				// by the next registration, so they never affect isSucceed.
				IntPtr logRes = new IntPtr(10);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetLog(nPDLLHandle, SDKWrapper.DaHuaDssSDK.dpsdk_log_level_e.DPSDK_LOG_LEVEL_DEBUG, "D:\\DPSDK_LOG", false, false);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_StartMonitor(nPDLLHandle, "DPSDK_Dump");

				//监听函数设置
				IntPtr nUser = new IntPtr();
				// The delegate is kept in a field of this player so the garbage collector cannot
				// reclaim it while native code still holds its pointer.
				nFun = new SDKWrapper.DaHuaDssSDK.fDPSDKAlarmCallback(AlarmCallback);

				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetDPSDKAlarmCallback(nPDLLHandle, nFun, nUser);
				if (new IntPtr(0) == logRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}
				// As with nFun, each callback delegate is stored in a field to stay reachable for
				// as long as the SDK may call it.
				fDevStatus = new SDKWrapper.DaHuaDssSDK.fDPSDKDevStatusCallback(DevStatusCallback);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetDPSDKDeviceStatusCallback(nPDLLHandle, fDevStatus, nUser);
				if (new IntPtr(0) == logRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}
				fTrafficAlarmCallback = new SDKWrapper.DaHuaDssSDK.fDPSDKTrafficAlarmCallback(DPSDKTrafficAlarmCallback);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetDPSDKTrafficAlarmCallback(nPDLLHandle, fTrafficAlarmCallback, nUser);
				if (new IntPtr(0) == logRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}
				fBayCarInfoEx = new SDKWrapper.DaHuaDssSDK.fDPSDKGetBayCarInfoCallbackEx(DPSDKGetBayCarInfoCallbackEx);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetDPSDKGetBayCarInfoCallbackEx(nPDLLHandle, fBayCarInfoEx, nUser);
				if (new IntPtr(0) == logRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}
				fJsonCallback = new SDKWrapper.DaHuaDssSDK.fDPSDKGeneralJsonTransportCallbackEx(GeneralJsonTransportCallback);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetGeneralJsonTransportCallbackEx(nPDLLHandle, fJsonCallback, nUser);
				if (new IntPtr(0) == logRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}
				fDownLoadProcess = new SDKWrapper.DaHuaDssSDK.fDownloadProgressCallback(DownloadProgressCallback);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetDownloadProgressCallback(nPDLLHandle, fDownLoadProcess, nUser);
				if (new IntPtr(0) == logRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}
				fDownLoadFinish = new SDKWrapper.DaHuaDssSDK.fDownloadFinishedCallback(DownloadFinishedCallback);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetDownloadFinishedCallback(nPDLLHandle, fDownLoadFinish, nUser);
				if (new IntPtr(0) == logRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}
				// This delegate lives in a static field of the wrapper class and is registered
				// without nPDLLHandle. A second player instance therefore overwrites the field
				// that the first instance set.
				SDKWrapper.DaHuaDssSDK.fMediaDataFirstFrame = new SDKWrapper.DaHuaDssSDK.fMediaDataFirstFrameCallback(MediaDataFirstFrameCallback);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetMediaDataFirstFrameCallback(SDKWrapper.DaHuaDssSDK.fMediaDataFirstFrame, nUser);
				if (new IntPtr(0) == logRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}
				fPecDoorStatus = new SDKWrapper.DaHuaDssSDK.fDPSDKPecDoorStarusCallBack(PecDoorStarusCallBack);
				logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetPecDoorStatusCallback(nPDLLHandle, fPecDoorStatus, nUser);
				if (new IntPtr(0) == logRes)
				{
					isSucceed = true && isSucceed;
				}
				else
				{
					isSucceed = false;
				}

				// The only place in this class that sets IsInited to true. Any failed step leaves
				// it false, even though the handle and earlier callbacks were already set up.
				IsInited = isSucceed;
			}

            return IsInited;
        }

        [SecurityCritical]
        public override void CleanSDK()
        {
            // Resetting IsInited lets InitSDK run again and makes the finalizer skip a second
            // teardown.
            if (IsInited)
            {
				DaHuaDssSDK.DPSDK_Destroy(nPDLLHandle);
				DaHuaDssSDK.DPSDK_UnitExt();
				IsInited = false;
			}
        }

        [SecurityCritical]
        public override bool Login(string ip, int port, string userName, string userPwd)
        {
			// Builds the login struct. A negative port converts to UInt32 and wraps to a large
			// value in an unchecked context. The 10000 wait value is passed to the SDK unchanged.
			SDKWrapper.DaHuaDssSDK.Login_Info_t logininfo = new SDKWrapper.DaHuaDssSDK.Login_Info_t();
			logininfo.szIp = ip;
			logininfo.nPort =(UInt32) port; 
		    logininfo.szUsername = userName;
			logininfo.szPassword = userPwd;
			logininfo.nProtocol = SDKWrapper.DaHuaDssSDK.dpsdk_protocol_version_e.DPSDK_PROTOCOL_VERSION_II;
			logininfo.iType = 1;
			IntPtr logRes = SDKWrapper.DaHuaDssSDK.DPSDK_Login(nPDLLHandle,
															ref logininfo, // 登录参数
															new IntPtr(10000)); // 登录最大等待时间
			if (new IntPtr(0) == logRes)
				return true;
			else
				return false;
		}

        [SecurityCritical]
        public override void Logout()
        {
			// The logout result is ignored, and the same 10000 timeout value as Login is used.
			SDKWrapper.DaHuaDssSDK.DPSDK_Logout(nPDLLHandle, new IntPtr(10000));
		}

        [SecurityCritical]
        public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
        {
			// playProperty must be the camera id string, because a value of another type throws
			// InvalidCastException at the cast. Whatever isMainStream says, the main stream is
			// always requested over TCP, with all media types and no rights check.
			SDKWrapper.DaHuaDssSDK.Get_RealStream_Info_t realStreaminfo = new SDKWrapper.DaHuaDssSDK.Get_RealStream_Info_t();
			realStreaminfo.szCameraId = (String)playProperty;		//是放资源树的唯一编码
			realStreaminfo.nRight = SDKWrapper.DaHuaDssSDK.dpsdk_check_right_e.DPSDK_CORE_NOT_CHECK_RIGHT;  //不校验权限
			realStreaminfo.nStreamType = SDKWrapper.DaHuaDssSDK.dpsdk_stream_type_e. DPSDK_CORE_STREAMTYPE_MAIN; //主码流
			realStreaminfo.nMediaType = SDKWrapper.DaHuaDssSDK.dpsdk_media_type_e.DPSDK_CORE_MEDIATYPE_ALL;
			realStreaminfo.nTransType = SDKWrapper.DaHuaDssSDK.dpsdk_trans_type_e.DPSDK_CORE_TRANSTYPE_TCP;
			IntPtr logRes = SDKWrapper.DaHuaDssSDK.DPSDK_StartRealplay(nPDLLHandle,
																out realseq,
																ref realStreaminfo,     // 实况回放参数
																hWnd,               // 窗口句柄
																new IntPtr(10000));   // 响应超时时间
			if (new IntPtr(0) != logRes)
				return false;
			else
				return true;
		}

        [SecurityCritical]
        public override bool Stop()
        {
			// Stops the live stream and then logs out, whatever the stop call returned. A later
			// Play therefore needs a fresh Login, even though the return value reflects only the
			// stop call.
			IntPtr logRes = SDKWrapper.DaHuaDssSDK.DPSDK_StopRealplayBySeq(nPDLLHandle, realseq, new IntPtr(10000));
			Logout();
			if (new IntPtr(0) != logRes)
				return false;
			return true;
		}

        [SecurityCritical]
        public override bool CaptureImage(string fileName)
        {
			// This method and the other throwing stubs below raise a plain Exception carrying the
			// method name; CloseSound instead returns false.
			throw new Exception("CaptureImage");
        }

        [SecurityCritical]
        public override bool OpenSound()
        {
			throw new Exception("OpenSound");
        }

        [SecurityCritical]
        public override bool CloseSound()
        {
			return false;
        }

        [SecurityCritical]
        public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
        {
			throw new Exception("PTZControl");
		}

		[SecurityCritical]
		public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
        {
			throw new Exception("PTZPreset");
		}

		[SecurityCritical]
		public override bool SetDvrTime(DateTime time)
		{
			throw new Exception("SetDvrTime");
		}

		[SecurityCritical]
		public override bool SetChannelName(int channel, string channelName)
        {
			// The channel argument is not passed on. The name is encoded in the system default
			// code page, and its byte count goes to the SDK. On failure the SDK code is kept in
			// LastErrorCode.
			byte[] name = Encoding.Default.GetBytes(channelName);
			IntPtr logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetChannelName(nPDLLHandle, name, name.Length, new IntPtr(10000));
			bool result = new IntPtr(0) == logRes;
			if (!result)
			{
				LastErrorCode = logRes.ToInt32();
			}
			return result;
		}

		[SecurityCritical]
		public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
		{
			// Acts on the current live stream realseq and ignores channel. Each value is cast to
			// byte, which truncates: 300 becomes 44 and -1 becomes 255. The wrapper takes hue
			// before saturation, hence the swapped order here.
			IntPtr logRes = SDKWrapper.DaHuaDssSDK.DPSDK_SetVideoEffectBySeq(nPDLLHandle, realseq, (byte)bright, (byte)contrast, (byte)hue, (byte)saturation);
			bool result = new IntPtr(0) == logRes;
			if (!result)
				LastErrorCode = logRes.ToInt32();
			return result;
		}

		[SecurityCritical]
		public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
		{
			// The outputs are zeroed first, so a failed query returns all zeros along with false.
			bright = 0;
			contrast = 0;
			saturation = 0;
			hue = 0;

			byte nBriLevel;
			byte nConLevel;
			byte nSatLevel;
			byte nHueLevel;
			// The SDK returns hue before saturation, and the else branch maps each level to its
			// own output.
			IntPtr logRes = SDKWrapper.DaHuaDssSDK.DPSDK_GetVideoEffectBySeq(nPDLLHandle, realseq, out nBriLevel, out nConLevel, out nHueLevel, out nSatLevel);
			bool result = new IntPtr(0) == logRes;
			if (!result)
			{
				LastErrorCode = logRes.ToInt32();
			}
			else
			{
				bright = nBriLevel;
				contrast = nConLevel;
				saturation = nSatLevel;
				hue = nHueLevel;
			}
			return result;
		}

		/// <summary>
		/// Maps a PTZCommand to the numeric code named in each trailing comment; any command
		/// without a case returns -1.
		/// </summary>
		private int ConvertPTZCommand(PTZCommand command)
		{
			int ret = -1;
			switch (command)
			{
				case PTZCommand.Left:
					ret = 2; //DH_PTZ_LEFT_CONTROL;
					break;
				case PTZCommand.LeftUp:
					ret = 32; //DH_EXTPTZ_LEFTTOP;
					break;

				case PTZCommand.Up:
					ret = 0; //DH_PTZ_UP_CONTROL;
					break;

				case PTZCommand.RightUp:
					ret = 33; //DH_EXTPTZ_RIGHTTOP;
					break;

				case PTZCommand.Right:
					ret = 3; //DH_PTZ_RIGHT_CONTROL;
					break;

				case PTZCommand.RightDown:
					ret = 35; //DH_EXTPTZ_RIGHTDOWN;
					break;

				case PTZCommand.Down:
					ret = 1; //DH_PTZ_DOWN_CONTROL;
					break;

				case PTZCommand.LeftDown:
					ret = 34; //DH_EXTPTZ_LEFTDOWN;
					break;

				case PTZCommand.ZoomIn:
					ret = 4; //DH_PTZ_ZOOM_DEC_CONTRO;
					break;

				case PTZCommand.ZoomOut:
					ret = 5; //DH_PTZ_ZOOM_ADD_CONTROL;
					break;

				case PTZCommand.IrisOpen:
					ret = 8; //DH_PTZ_APERTURE_DEC_CONTROL;
					break;

				case PTZCommand.IrisClose:
					ret = 9; //DH_PTZ_APERTURE_ADD_CONTROL;
					break;

				case PTZCommand.FocusFar:
					ret = 7; //DH_PTZ_FOCUS_DEC_CONTROL;
					break;

				case PTZCommand.FocusNear:
					ret = 6; //DH_PTZ_FOCUS_ADD_CONTROL;
					break;
			}
			return ret;
		}

		/// <summary>
		/// Only SetPreset and GotoPreset have codes; any other PresetCommand returns -1.
		/// </summary>
		private int ConvertPTZPreset(PresetCommand command)
		{
			int ret = -1;
			switch (command)
			{
				case PresetCommand.SetPreset:
					ret = 11; //DH_EXTPTZ_SETPRESET;
					break;

				case PresetCommand.GotoPreset:
					ret = 10; //DH_EXTPTZ_GOTOPRESET;
					break;
			}
			return ret;
		}

		public override ICollection<string> QueryFile(object playProperty, 
											System.DateTime nBegin,
											System.DateTime nEnd)
        {
			// Both maps are cleared before anything can fail. A failed or empty query therefore
			// also leaves no old keys behind.
			fileList.Clear();
			cameraIdList.Clear();
			try
			{
				SDKWrapper.DaHuaDssSDK.Query_Record_Info_t _queryInfo = new SDKWrapper.DaHuaDssSDK.Query_Record_Info_t();
				_queryInfo.szCameraId = (String)playProperty;
				_queryInfo.nRight = SDKWrapper.DaHuaDssSDK.dpsdk_check_right_e.DPSDK_CORE_NOT_CHECK_RIGHT;
				_queryInfo.nSource = SDKWrapper.DaHuaDssSDK.dpsdk_recsource_type_e.DPSDK_CORE_PB_RECSOURCE_DEVICE;    //存储类型
				_queryInfo.nRecordType = SDKWrapper.DaHuaDssSDK.dpsdk_record_type_e.DPSDK_CORE_PB_RECORD_UNKONWN;    //录像类型
				// Seconds since 1970-01-01 00:00 UTC, the same count ConvertIntDateTime turns back
				// into the keys below. Earlier times give a negative value, which Convert.ToUInt64
				// rejects with an OverflowException.
				_queryInfo.uBeginTime = Convert.ToUInt64(ConvertDateTimeInt(nBegin));
				_queryInfo.uEndTime = Convert.ToUInt64(ConvertDateTimeInt(nEnd));
				int count = 0;
				int logRes = SDKWrapper.DaHuaDssSDK.DPSDK_QueryRecord(nPDLLHandle,
																	ref _queryInfo,    //录像参数
																	out count, //返回总数
																	new IntPtr(10000) ); //等待返回最大时间
				// Error handling runs in two stages. A nonzero query result throws, a zero record
				// count throws instead of returning an empty set, and a nonzero GetRecordInfo
				// result throws.
				if (0 == logRes)
				{
					if (count > 0)
					{
						SDKWrapper.DaHuaDssSDK.Record_Info_t recordInfo = new SDKWrapper.DaHuaDssSDK.Record_Info_t();
						recordInfo.szCameraId = _queryInfo.szCameraId;
						recordInfo.nBegin = 0;      //起始位置
						recordInfo.nCount = (UInt32)count;
						// The unmanaged buffer holds count structs back to back; for a count of 3
						// it is three times the struct size.
						recordInfo.pSingleRecord = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SDKWrapper.DaHuaDssSDK.Single_Record_Info_t)) * count);	//分配内存
						logRes = SDKWrapper.DaHuaDssSDK.DPSDK_GetRecordInfo(nPDLLHandle, ref recordInfo);
						if (0 == logRes)
						{
							// The array is sized by nRetCount, the count the SDK reports in
							// GetRecordInfo, and not by the count from the first query.
							SDKWrapper.DaHuaDssSDK.Single_Record_Info_t[] _recordInfo = new SDKWrapper.DaHuaDssSDK.Single_Record_Info_t[recordInfo.nRetCount];

							for (int i = 0; i < recordInfo.nRetCount; i++)
							{
								// Record i is read at the buffer base plus i times the struct
								// size, so record 2 starts two struct sizes in.
								_recordInfo[i] = (SDKWrapper.DaHuaDssSDK.Single_Record_Info_t)Marshal.PtrToStructure(new IntPtr(recordInfo.pSingleRecord.ToInt64() + i * Marshal.SizeOf(typeof(SDKWrapper.DaHuaDssSDK.Single_Record_Info_t))), typeof(SDKWrapper.DaHuaDssSDK.Single_Record_Info_t));

								// The leading index keeps keys unique when two records share begin
								// and end times. Without it, Dictionary.Add would throw
								// ArgumentException on the duplicate.
								String strBuf = i + "," + "" + ConvertIntDateTime(_recordInfo[i].uBeginTime).ToString("yyyy-MM-dd HH:mm:ss") + "," + ConvertIntDateTime(_recordInfo[i].uEndTime).ToString("yyyy-MM-dd HH:mm:ss");
								fileList.Add(strBuf, _recordInfo[i]);
								cameraIdList.Add(strBuf, recordInfo.szCameraId);
							}
						}
						else
						{
							throw new Exception("获取录像信息失败，错误码：" + logRes.ToString());
						}
						// The buffer is released after every record has been copied into managed
						// structs, which do not point back into it.
						Marshal.FreeHGlobal(recordInfo.pSingleRecord);
					}
					else
					{
						throw new Exception("该时间段内没有录像文件");
					}
				}
				else
				{
					throw new Exception("查询录像失败，错误码：" + logRes.ToString());
				}
			}
			catch (Exception ex)
			{
				// Every failure is rethrown as a new Exception whose message is the whole text of
				// the first one, including its type and stack trace.
				throw new Exception(ex.ToString());
			}
			// Keys is a live view of fileList, so a caller's copy of this collection changes when
			// the next QueryFile clears and refills the map.
			return fileList.Keys;
		}

		/// <summary>
		/// Copies the calendar fields into the other wrapper's NET_TIME struct; milliseconds are
		/// dropped.
		/// </summary>
		private static SDKWrapper.DaHuaSDK.NET_TIME ToNetTime(DateTime dateTime)
		{
			return new SDKWrapper.DaHuaSDK.NET_TIME
			{
				dwYear = dateTime.Year,
				dwMonth = dateTime.Month,
				dwDay = dateTime.Day,
				dwHour = dateTime.Hour,
				dwMinute = dateTime.Minute,
				dwSecond = dateTime.Second
			};
		}

        public override bool StopPlayBack()
        {
			// Stops whichever playback playbackseq currently names.
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_StopPlaybackBySeq(nPDLLHandle, playbackseq, new IntPtr(10000));
        }

		public override bool PlayBackByRecordFile(String recordFileInfoKey, IntPtr hWnd)
		{

			// A key not produced by the latest QueryFile throws KeyNotFoundException. The record's
			// own begin and end seconds are replayed as a time-range playback.
			SDKWrapper.DaHuaDssSDK.Single_Record_Info_t recordInfo = fileList[recordFileInfoKey];
			SDKWrapper.DaHuaDssSDK.Get_RecordStream_Time_Info_t recordTimeStreamInfo = new SDKWrapper.DaHuaDssSDK.Get_RecordStream_Time_Info_t();
			recordTimeStreamInfo.szCameraId = cameraIdList[recordFileInfoKey];		 // 字符串CameraID编码
			recordTimeStreamInfo.nRight = SDKWrapper.DaHuaDssSDK.dpsdk_check_right_e.DPSDK_CORE_NOT_CHECK_RIGHT;       // 不校验权限
			recordTimeStreamInfo.nMode = SDKWrapper.DaHuaDssSDK.dpsdk_pb_mode_e.DPSDK_CORE_PB_MODE_NORMAL;  //正常模式
			recordTimeStreamInfo.nSource = SDKWrapper.DaHuaDssSDK.dpsdk_recsource_type_e.DPSDK_CORE_PB_RECSOURCE_DEVICE;        // 从设备读取
			recordTimeStreamInfo.uBeginTime = recordInfo.uBeginTime; // 开始时间
			recordTimeStreamInfo.uEndTime = recordInfo.uEndTime;     // 结束时间
			IntPtr logRes = SDKWrapper.DaHuaDssSDK.DPSDK_StartPlaybackByTime(nPDLLHandle,
				out playbackseq,
				ref recordTimeStreamInfo,    // 回放参数
				hWnd,					 // 窗口句柄
				new IntPtr(10000));   // 响应超时时间
			// A failure throws here, so whenever the method returns normally it returns true.
			if (new IntPtr(0) != logRes)
				throw new Exception("按时间回放录像失败，错误码：" + logRes.ToString());
			return new IntPtr(0) == logRes;
		}

		public override bool PausePlayBack(bool isPause)
		{
			// Convert.ToInt32 turns true into 1 and false into 0 before the value reaches the SDK.
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_PausePlaybackBySeq(nPDLLHandle, playbackseq, Convert.ToInt32(isPause), new IntPtr(10000));
		}

		public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
		{
			// Both offsets go to the SDK unchanged; SetPlayFilePos passes seconds with a zero byte
			// offset.
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_SeekPlaybackBySeq(nPDLLHandle, playbackseq, offsettime, offsetbyte, new IntPtr(10000));
		}

		public override bool StepPlayBack(bool IsStop)
		{
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_StepPlaybackBySeq(nPDLLHandle, playbackseq, IsStop, new IntPtr(10000));
		}

		public override bool FastPlayBack()
		{
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_FastPlaybackBySeq(nPDLLHandle, playbackseq, new IntPtr(10000));
		}

		public override bool SlowPlayBack()
		{
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_SlowPlaybackBySeq(nPDLLHandle, playbackseq, new IntPtr(10000));
		}

		public override bool RealCapturePicture(string sPicFileName)
		{
			// The name is formed by plain concatenation: "pics\\" gives pics\DaHua_ followed by a
			// 14-digit local timestamp and .bmp. The prefix must end with a separator to act as a
			// folder, and two captures within one second get the same name.
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_CapturePictureBySeq(nPDLLHandle, realseq, sPicFileName + "DaHua_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp");
		}

		/// <summary>
		/// 录像时间戳。
		/// 在回放录像时，通过此接口获得当前已经播放的录像切片时间，仅在按时间回放时有效
		/// </summary>
		/// <returns></returns>
		public override DateTime GetPlayBackOsdTime()
		{
			// The start and stop times are required out parameters but only osdTime is used.
			UInt64 startTime;
			UInt64 stopTime;
			UInt64 osdTime;
			bool results = new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_GetPlaybackTimeBySeq(nPDLLHandle, playbackseq, out osdTime, out startTime, out stopTime);
			if (results)
			{
				return ConvertIntDateTime(osdTime);
			}
			else
			{
				// DateTime.MinValue signals a failed time query to the caller.
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Plays the camera named by the channel number between beg and end; the sequence goes to
		/// playbackseq, as for PlayBackByRecordFile.
		/// </summary>
		public override bool PlayBackByTime(int channel, DateTime beg, DateTime end, IntPtr hWnd)
		{
			SDKWrapper.DaHuaDssSDK.Get_RecordStream_Time_Info_t recordTimeStreamInfo = new SDKWrapper.DaHuaDssSDK.Get_RecordStream_Time_Info_t();
			// The channel number is used directly as the camera id text, so channel 5 becomes "5".
			recordTimeStreamInfo.szCameraId = channel.ToString();
			recordTimeStreamInfo.nRight = SDKWrapper.DaHuaDssSDK.dpsdk_check_right_e.DPSDK_CORE_NOT_CHECK_RIGHT;
			recordTimeStreamInfo.nMode = SDKWrapper.DaHuaDssSDK.dpsdk_pb_mode_e.DPSDK_CORE_PB_MODE_NORMAL;
			recordTimeStreamInfo.nSource = SDKWrapper.DaHuaDssSDK.dpsdk_recsource_type_e.DPSDK_CORE_PB_RECSOURCE_DEVICE;
			// Uses the same seconds conversion as QueryFile, so a time before the epoch throws
			// OverflowException.
			recordTimeStreamInfo.uBeginTime = Convert.ToUInt64(ConvertDateTimeInt(beg));
			recordTimeStreamInfo.uEndTime = Convert.ToUInt64(ConvertDateTimeInt(end));
			IntPtr logRes = SDKWrapper.DaHuaDssSDK.DPSDK_StartPlaybackByTime(nPDLLHandle, out playbackseq, ref recordTimeStreamInfo, hWnd, new IntPtr(10000));
			return new IntPtr(0) == logRes;
		}

		public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
		{
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_StartPlaybackByLocalFile(nPDLLHandle, out playbackseq, filePath, hWnd);
		}

		public override bool NormalPlayBack()
		{
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_NormalPlaybackBySeq(nPDLLHandle, playbackseq, new IntPtr(10000));
		}

		/// <summary>
		/// Downloads a record of the latest QueryFile to fileName; the download callbacks report its
		/// progress and end under downloadSeq.
		/// </summary>
		public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
		{
			// Uses the same key lookup rules as PlayBackByRecordFile, but here an SDK failure
			// returns false instead of throwing.
			SDKWrapper.DaHuaDssSDK.Single_Record_Info_t recordInfo = fileList[recordFileInfoKey];
			SDKWrapper.DaHuaDssSDK.Get_RecordStream_Time_Info_t recordTimeStreamInfo = new SDKWrapper.DaHuaDssSDK.Get_RecordStream_Time_Info_t();
			recordTimeStreamInfo.szCameraId = cameraIdList[recordFileInfoKey];
			recordTimeStreamInfo.nRight = SDKWrapper.DaHuaDssSDK.dpsdk_check_right_e.DPSDK_CORE_NOT_CHECK_RIGHT;
			recordTimeStreamInfo.nMode = SDKWrapper.DaHuaDssSDK.dpsdk_pb_mode_e.DPSDK_CORE_PB_MODE_NORMAL;
			recordTimeStreamInfo.nSource = SDKWrapper.DaHuaDssSDK.dpsdk_recsource_type_e.DPSDK_CORE_PB_RECSOURCE_DEVICE;
			recordTimeStreamInfo.uBeginTime = recordInfo.uBeginTime;
			recordTimeStreamInfo.uEndTime = recordInfo.uEndTime;
			IntPtr logRes = SDKWrapper.DaHuaDssSDK.DPSDK_DownloadRecordByTime(nPDLLHandle, out downloadSeq, ref recordTimeStreamInfo, fileName, new IntPtr(10000));
			return new IntPtr(0) == logRes;
		}

		public override bool StopDownload()
		{
			return new IntPtr(0) == SDKWrapper.DaHuaDssSDK.DPSDK_StopDownloadBySeq(nPDLLHandle, downloadSeq, new IntPtr(10000));
		}

		/// <summary>
		/// Length of the playback in seconds.
		/// </summary>
		public override int GetPlayFileTotalTime()
		{
			UInt64 osdTime, beginTime, endTime;
			if (new IntPtr(0) != SDKWrapper.DaHuaDssSDK.DPSDK_GetPlaybackTimeBySeq(nPDLLHandle, playbackseq, out osdTime, out beginTime, out endTime))
				return 0;
			// Begin 1000 and end 1600 give 600. A failed time query returns 0, which callers treat
			// as having no length.
			return (int)(endTime - beginTime);
		}

		/// <summary>
		/// Seconds played since the start of the playback.
		/// </summary>
		public override int GetPlayFileCurrentTime()
		{
			UInt64 osdTime, beginTime, endTime;
			if (new IntPtr(0) != SDKWrapper.DaHuaDssSDK.DPSDK_GetPlaybackTimeBySeq(nPDLLHandle, playbackseq, out osdTime, out beginTime, out endTime))
				return 0;
			// osd 1150 with begin 1000 gives 150 seconds played.
			return (int)(osdTime - beginTime);
		}

		/// <summary>
		/// Moves playback to pos percent of its length.
		/// </summary>
		public override bool SetPlayFilePos(float pos)
		{
			int totalTime = GetPlayFileTotalTime();
			if (totalTime <= 0)
				return false;
			// pos 25 with a total of 600 seeks to 150 seconds. A zero or failed total returns
			// false without seeking.
			return SeekPlayBack((uint)(pos / 100.0f * totalTime), 0);
		}

		/// <summary>
		/// Position in percent of the playback's length.
		/// </summary>
		public override int GetPlayFilePos()
		{
			int totalTime = GetPlayFileTotalTime();
			if (totalTime <= 0)
				return 0;
			// Current 150 of 600 gives 25. Integer division truncates, so 599 of 600 gives 99.
			return GetPlayFileCurrentTime() * 100 / totalTime;
		}

		/// <summary>
		/// The platform has no sound mode to set; the mode is only kept.
		/// </summary>
		public override bool SetAudioMode(SoundMode mode)
		{
			// Kept in the base AudioSoundMode property, and the method always returns true.
			AudioSoundMode = mode;
			return true;
		}

	}
}
