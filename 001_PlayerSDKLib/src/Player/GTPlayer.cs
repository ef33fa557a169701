/*
 * Adapts a second native library, imported through the static GTSDK wrapper, to RealPlayerBase
 * with the same live view, search, playback, download and PTZ operations as the other player.
 * Login stores LoginHandle, which nearly every later call uses. Play stores RealHandle for
 * capture. QueryFile walks a search handle into fileList, whose keys PlayBackByRecordFile and
 * DownloadByRecordFile take back. currentFileKey names the searched file that is playing, because
 * SetPlayFilePos seeks by that file's size. Sound is not offered here: OpenSound and CloseSound
 * report false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using static PlayerSDKLib.SDKWrapper.GTSDK;

namespace PlayerSDKLib.Player
{
	class GTPlayer : RealPlayerBase
	{
		private PFSmartDLMessageCallBack smartMessage;
		private Dictionary<string, RVNET_RECORDFILE_INFO> fileList = new Dictionary<string, RVNET_RECORDFILE_INFO>();
		/// <summary>
		/// Key of the searched file now playing, or empty. Only a successful PlayBackByRecordFile
		/// sets it; a new query, StopPlayBack and local playback clear it.
		/// </summary>
		private string currentFileKey = "";

		public GTPlayer()
		{
			smartMessage = new PFSmartDLMessageCallBack(SmartDownloadMessage);
			InitSDK();

			PlayerBrand = PlayerBrand.GT;
		}

		public override bool InitSDK()
		{
			if (!IsInited)
			{
				// A failed init leaves IsInited false, so the next call tries again.
				IsInited = SDK_Init(null, 0);
			}
			return IsInited;

		}

		private void SmartDownloadMessage(int lDownloadID, int dwMessage, int dwUser)
		{
			Console.WriteLine("download message " + lDownloadID + " " + dwMessage);
		}

		public override void CleanSDK()
		{

			if (IsInited)
			{
				SDK_Cleanup();
				IsInited = false;
			}
		}

		/// <summary>
		/// 登录
		/// </summary>
		/// <param name="ip"></param>
		/// <param name="port">端口</param>
		/// <param name="userName"></param>
		/// <param name="userPwd"></param>
		/// <returns></returns>
		public override bool Login(string ip, int port, string userName, string userPwd)
		{
			RVNetDeviceInfo deviceInfo = new RVNetDeviceInfo();
			int errCode = 0;
			// A zero handle means failure. The error code comes from the login call's own out
			// parameter, not from SDK_GetLastError.
			LoginHandle = SDK_Login(ip, port, userName, userPwd, ref deviceInfo, IntPtr.Zero, out errCode, 0);

			if (LoginHandle == 0)
			{
				LastErrorCode = errCode;
				return false;
			}

			return true;
		}

		/// <summary>
		/// 登出
		/// </summary>
		public override void Logout()
		{
			bool ret = SDK_Logout(LoginHandle);
			if (!ret)
			{
				LastErrorCode = SDK_GetLastError();
			}
		}

		/// <summary>
		/// 播放
		/// </summary>
		/// <param name="playProperty"></param>
		/// <param name="hWnd">绑定视频显示的窗口</param>
		/// <returns></returns>
		public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
		{
			int channel = Convert.ToInt32(playProperty);
			// isMainStream picks the stream type: true plays RV_RType_Realplay, and false plays
			// RV_RType_Realplay_1.
			RV_RealPlayType playType;
			if (isMainStream)
			{
				playType = RV_RealPlayType.RV_RType_Realplay;
			}
			else
			{
				playType = RV_RealPlayType.RV_RType_Realplay_1;
			}
			RealHandle = SDK_RealPlay(LoginHandle, channel, hWnd, playType, 0);
			// Failure here is -1, unlike the zero that marks failure for the login, playback and
			// download handles.
			if (RealHandle == -1)
			{
				LastErrorCode = SDK_GetLastError();
				return false;
			}

			return true;
		}

		/// <summary>
		/// 停止
		/// </summary>
		public override bool Stop()
		{
			bool ret = SDK_StopRealPlay(RealHandle);
			if (!ret)
			{
				LastErrorCode = SDK_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 截图
		/// </summary>
		/// <param name="fileName">截图的文件路径</param>
		public override bool CaptureImage(string fileName)
		{
			// No error code is recorded when capture fails.
			return SDK_CapturePicture(RealHandle, fileName);
		}

		/// <summary>
		/// 打开声音
		/// </summary>
		public override bool OpenSound()
		{
			// Always false, so callers see sound as unavailable.
			return false;
		}

		/// <summary>
		/// 关闭声音
		/// </summary>
		public override bool CloseSound()
		{
			return false;
		}

		public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
		{
			RVNET_TIME beginTime = ConvertToStruct(startTime), stopTime = ConvertToStruct(endTime);
			RVNET_RECORDFILE_INFO fileInfo = new RVNET_RECORDFILE_INFO();
			fileList.Clear();
			// playProperty is the channel, as in Play. QueryHandle holds the search only until
			// SDK_FindClose below.
			QueryHandle = SDK_FindFile(LoginHandle, Convert.ToInt32(playProperty), 0, null, ref beginTime, ref stopTime, false, 1000);
			int index = 0;
			// Each call fills fileInfo with the next match, and any result other than 1 ends the
			// list.
			while (SDK_FindNextFile(QueryHandle, ref fileInfo) == 1)
			{
				var fileStart = ConvertToDateTime(fileInfo.starttime);
				var fileEnd = ConvertToDateTime(fileInfo.endtime);

				// Keys have the same form as the other player's: the index, the start and the end,
				// comma-joined, in yyyy-MM-dd HH:mm:ss. The running index keeps equal time ranges
				// from colliding in Dictionary.Add.
				var key = index + "," + fileStart.ToString("yyyy-MM-dd HH:mm:ss") + "," + fileEnd.ToString("yyyy-MM-dd HH:mm:ss");
				fileList.Add(key, fileInfo);
				index++;
			}

			SDK_FindClose(QueryHandle);
			// A new search drops the playing file's key, so SetPlayFilePos refuses until a file is
			// played again.
			currentFileKey = "";
			return fileList.Keys;
		}

		public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
		{
			// Throws KeyNotFoundException for a key that did not come from the latest QueryFile.
			var fileInfo = fileList[recordFileInfoKey];
			FileHandle = SDK_PlayBackByRecordFile(LoginHandle, ref fileInfo, hWnd, null, 0, null, 0);
			if (FileHandle == 0)
			{
				return false;
			}

			// The key is kept only on success, so SetPlayFilePos never looks up a file that failed
			// to open.
			currentFileKey = recordFileInfoKey;
			return true;
		}

		public override bool StopPlayBack()
		{
			var result = SDK_StopPlayBack(FileHandle);
			// The key is cleared whatever the stop returns.
			currentFileKey = "";
			return result;
		}

		public override bool PlayBackByTime(int channel, DateTime startTime, DateTime endTime, IntPtr hWnd)
		{
			RVNET_TIME beg = ConvertToStruct(startTime);
			RVNET_TIME end = ConvertToStruct(endTime);
			FileHandle = SDK_PlayBackByTime(LoginHandle, channel, ref beg, ref end, hWnd, null, 0, null, 0, 0);
			if (FileHandle == 0)
			{
				return false;
			}
			return true;
		}

		public override bool StopDownload()
		{
			// DownHandle comes from the last DownloadByRecordFile.
			return SDK_StopDownload(DownHandle);
		}

		public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
		{
			var fileInfo = fileList[recordFileInfoKey];
			DownHandle = SDK_DownloadByRecordFile(LoginHandle, ref fileInfo, fileName, null, 0);
			if (DownHandle == 0)
			{
				return false;
			}
			return true;
		}

		public override bool PausePlayBack(bool isPause)
		{
			return SDK_PausePlayBack(FileHandle, isPause);
		}

		public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
		{
			return SDK_SeekPlayBack(FileHandle, offsettime, offsetbyte);
		}

		public override bool StepPlayBack(bool IsStop)
		{
			return SDK_StepPlayBack(FileHandle, IsStop);
		}

		public override bool FastPlayBack()
		{
			return SDK_FastPlayBack(FileHandle);
		}

		public override bool SlowPlayBack()
		{
			return SDK_SlowPlayBack(FileHandle);
		}

		public override bool NormalPlayBack()
		{
			return SDK_NormalPlayBack(FileHandle);
		}

		public override bool RealCapturePicture(string sPicFileName)
		{
			return SDK_CapturePicture(RealHandle, sPicFileName + "GT_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp");
		}

		public override int GetPlayFileTotalTime()
		{
			RVNET_TIME beg = new RVNET_TIME();
			RVNET_TIME cur = new RVNET_TIME();
			RVNET_TIME end = new RVNET_TIME();

			// The call fills the current, begin and end OSD times in that argument order. The
			// total is end minus begin; for example, 10:00:00 to 10:06:00 gives 360 seconds.
			bool ret = SDK_GetPlayBackOsdTime(FileHandle, ref cur, ref beg, ref end);
			if (ret)
			{
				var endTime = ConvertToDateTime(end);
				var begTime = ConvertToDateTime(beg);
				var timeSpan = endTime - begTime;
				return (int)(timeSpan.TotalSeconds);
			}
			return 0;
		}

		public override int GetPlayFileCurrentTime()
		{
			RVNET_TIME beg = new RVNET_TIME();
			RVNET_TIME cur = new RVNET_TIME();
			RVNET_TIME end = new RVNET_TIME();

			bool ret = SDK_GetPlayBackOsdTime(FileHandle, ref cur, ref beg, ref end);
			if (ret)
			{
				var curTime = ConvertToDateTime(cur);
				// The result is seconds elapsed since the file start.
				var beginTime = ConvertToDateTime(beg);
				var timeSpan = curTime - beginTime;
				return (int)(timeSpan.TotalSeconds);
			}
			return 0;
		}

		public override bool SetPlayFilePos(float pos)
		{
			if (currentFileKey == "")
			{
				return false;
			}
			var curFile = fileList[currentFileKey];
			var fileSize = curFile.size;
			
			// pos is a percentage of the file's size field: pos 25 with size 2000 gives byte
			// offset 500, which is sent with a time offset of 0xFFFFFFFF. Convert.ToUInt32 rounds
			// to the nearest whole number and throws OverflowException for values that round below
			// zero.
			float curPos = pos / 100.0f * fileSize;
			return SDK_SeekPlayBack(FileHandle, 0xFFFFFFFF, Convert.ToUInt32(curPos));
		}

		public override int GetPlayFilePos()
		{
			RVNET_TIME beg = new RVNET_TIME();
			RVNET_TIME cur = new RVNET_TIME();
			RVNET_TIME end = new RVNET_TIME();

			bool ret = SDK_GetPlayBackOsdTime(FileHandle, ref cur, ref beg, ref end);
			if (ret)
			{
				var curTime = ConvertToDateTime(cur);
				var beginTime = ConvertToDateTime(beg);
				var endTime = ConvertToDateTime(end);

				var totalSecond = (int)((endTime - beginTime).TotalSeconds);
				var curSecond = (int)((curTime - beginTime).TotalSeconds);
				// For example, 90 seconds into a 360-second file gives 25.0, truncated to 25.
				float pos = (float)curSecond / (float)totalSecond * 100.0f;
				return (int)pos;
			}
			return 0;
		}

		public override DateTime GetPlayBackOsdTime()
		{
			RVNET_TIME beg = new RVNET_TIME();
			RVNET_TIME cur = new RVNET_TIME();
			RVNET_TIME end = new RVNET_TIME();
			var bRet = SDK_GetPlayBackOsdTime(FileHandle, ref cur, ref beg, ref end);
			if (bRet)
			{
				return ConvertToDateTime(cur);
			}
			// DateTime.MinValue stands for a failed read.
			return DateTime.MinValue;
		}

		/// <summary>
		/// 回放本地文件; the playback handle is FileHandle, as for a recorder file. A local file has no
		/// search key, so SetPlayFilePos refuses it; SeekPlayBack moves it by seconds.
		/// </summary>
		public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
		{
			FileHandle = SDK_PlayBackByLocalFile(filePath, hWnd);
			// Cleared whatever the call returns, because a local file has no entry in fileList.
			currentFileKey = "";
			if (FileHandle == 0)
			{
				LastErrorCode = SDK_GetLastError();
				return false;
			}
			return true;
		}

		/// <summary>
		/// 云台控制
		/// </summary>
		public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
		{
			bool ret = SDK_PTZControl(LoginHandle, channel, ConvertPTZCommand(command), speed, isStop);
			if (!ret)
			{
				LastErrorCode = SDK_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 预置点控制
		/// </summary>
		public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
		{
			// Any preset command other than SetPreset becomes a goto.
			var command = preset == PresetCommand.SetPreset ? RV_PTZ_ControlType.RV_PTZ_SETPRESET : RV_PTZ_ControlType.RV_PTZ_GOTOPRESET;
			// presetIndex travels in the argument that PTZControl uses for speed, and isStop is
			// false.
			bool ret = SDK_PTZControl(LoginHandle, channel, command, presetIndex, false);
			if (!ret)
			{
				LastErrorCode = SDK_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// Maps the shared PTZCommand onto the GT command codes.
		/// </summary>
		private RV_PTZ_ControlType ConvertPTZCommand(PTZCommand command)
		{
			switch (command)
			{
				case PTZCommand.Left: return RV_PTZ_ControlType.RV_PTZ_LEFT;
				case PTZCommand.LeftUp: return RV_PTZ_ControlType.RV_PTZ_LEFTUP;
				case PTZCommand.Up: return RV_PTZ_ControlType.RV_PTZ_UP;
				case PTZCommand.RightUp: return RV_PTZ_ControlType.RV_PTZ_RIGHTUP;
				case PTZCommand.Right: return RV_PTZ_ControlType.RV_PTZ_RIGHT;
				case PTZCommand.RightDown: return RV_PTZ_ControlType.RV_PTZ_RIGHTDOWN;
				case PTZCommand.Down: return RV_PTZ_ControlType.RV_PTZ_DOWN;
				case PTZCommand.LeftDown: return RV_PTZ_ControlType.RV_PTZ_LEFTDOWN;
				case PTZCommand.ZoomIn: return RV_PTZ_ControlType.RV_PTZ_ZOOMIN;
				case PTZCommand.ZoomOut: return RV_PTZ_ControlType.RV_PTZ_ZOOMOUT;
				case PTZCommand.IrisOpen: return RV_PTZ_ControlType.RV_PTZ_IRISOPEN;
				case PTZCommand.IrisClose: return RV_PTZ_ControlType.RV_PTZ_IRISCLOSE;
				case PTZCommand.FocusFar: return RV_PTZ_ControlType.RV_PTZ_FOCUSFAR;
				case PTZCommand.FocusNear: return RV_PTZ_ControlType.RV_PTZ_FOCUSNEAR;
				// An unmapped command becomes -1, cast to the enum.
				default: return (RV_PTZ_ControlType)(-1);
			}
		}

		/// <summary>
		/// The SDK opens sound for no stream here (OpenSound reports false); the mode is only kept.
		/// </summary>
		public override bool SetAudioMode(SoundMode mode)
		{
			AudioSoundMode = mode;
			return true;
		}

		/// <summary>
		/// 设置系统时间
		/// </summary>
		public override bool SetDvrTime(DateTime time)
		{
			RVNET_TIME devTime = ConvertToStruct(time);
			bool ret = SDK_SetupDeviceTime(LoginHandle, ref devTime);
			if (!ret)
			{
				LastErrorCode = SDK_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 设置通道名称
		/// </summary>
		public override bool SetChannelName(int channel, string channelName)
		{
			bool ret = SDK_SetupChannelName(LoginHandle, channel, channelName);
			if (!ret)
			{
				LastErrorCode = SDK_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 设置视频参数
		/// </summary>
		public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
		{
			// Sets the effects by LoginHandle and channel, so no live stream is needed.
			bool ret = SDK_SetVideoEffect(LoginHandle, channel, bright, contrast, saturation, hue);
			if (!ret)
			{
				LastErrorCode = SDK_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 获取视频参数
		/// </summary>
		public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
		{
			// Unlike the other player, the effects are read per channel under LoginHandle rather
			// than from the live stream. The outs come straight from the SDK in this method's own
			// order.
			bool ret = SDK_GetVideoEffect(LoginHandle, channel, out bright, out contrast, out saturation, out hue);
			if (!ret)
			{
				LastErrorCode = SDK_GetLastError();
			}
			return ret;
		}
	}
}
