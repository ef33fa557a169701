/*
 * Adapts a native client library, imported through the static DaHuaSDK wrapper, to the
 * RealPlayerBase interface for live view, PTZ, device settings, recorder search, playback and
 * download. The constructor initialises the library, and IsInited keeps later InitSDK calls from
 * repeating it. Login stores LoginHandle, which PTZ, settings, search, playback and download calls
 * pass on. Play stores RealHandle, which capture, sound, video effects and Stop use. QueryFile
 * fills fileList under string keys, and PlayBackByRecordFile and DownloadByRecordFile look those
 * keys up, so a query must come first. Playback controls share FileHandle, and most failing calls
 * copy the library's last error into LastErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using static PlayerSDKLib.SDKWrapper.DaHuaSDK;

namespace PlayerSDKLib.Player
{
	public class DaHuaPlayer : RealPlayerBase
	{
		/// <summary>
		/// Records found by the latest QueryFile, under the keys it returned. QueryFile clears it
		/// first, so keys from an earlier query are gone, and the Dictionary indexer throws
		/// KeyNotFoundException for them.
		/// </summary>
		private Dictionary<string, NET_RECORDFILE_INFO> fileList = new Dictionary<string, NET_RECORDFILE_INFO>();

		public DaHuaPlayer()
		{
			// Because initialising happens here, every later call can assume the library is up.
			// InitSDK returns early once IsInited is true.
			InitSDK();

			PlayerBrand = PlayerBrand.DaHua;
		}

		[SecurityCritical]
		public override bool InitSDK()
		{
			if (!IsInited)
			{
				// IsInited takes the call's result, so a failed init leaves it false and the next
				// InitSDK tries again.
				IsInited = CLIENT_Init(null, IntPtr.Zero);
			}
			return IsInited;
		}

		[SecurityCritical]
		public override void CleanSDK()
		{
			if (IsInited)
			{
				CLIENT_Cleanup();
				// Clearing the flag lets a later InitSDK initialise the library anew.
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
		[SecurityCritical]
		public override bool Login(string ip, int port, string userName, string userPwd)
		{
			NET_DEVICEINFO deviceInfo = new NET_DEVICEINFO();
			int errCode = 0;
			// A zero handle means failure. The out error code and the filled device information
			// are not kept; the error is read from CLIENT_GetLastError instead.
			LoginHandle = CLIENT_Login(ip, port, userName, userPwd, ref deviceInfo, out errCode);
			if (LoginHandle == 0)
			{
				LastErrorCode = CLIENT_GetLastError();
				return false;
			}
			return true;
		}

		/// <summary>
		/// 登出
		/// </summary>
		[SecurityCritical]
		public override void Logout()
		{

			// Uses whatever LoginHandle the last Login stored; the handle is not reset here.
			bool ret = CLIENT_Logout(LoginHandle);
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
		}

		/// <summary>
		/// 播放
		/// </summary>
		/// <param name="playProperty"></param>
		/// <param name="hWnd">绑定视频显示的窗口</param>
		/// <returns></returns>
		[SecurityCritical]
		public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
		{
			// playProperty carries the channel number and must convert to int, or Convert throws.
			// isMainStream plays no part in this method.
			int channel = Convert.ToInt32(playProperty);
			// RealHandle is zero on failure. Capture, sound, video effects and Stop all act on it.
			RealHandle = CLIENT_RealPlay(LoginHandle, channel, hWnd);
			if (RealHandle == 0)
			{
				LastErrorCode = CLIENT_GetLastError();
				return false;
			}
			return true;
		}

		/// <summary>
		/// 停止
		/// </summary>
		[SecurityCritical]
		public override bool Stop()
		{
			var ret = CLIENT_StopRealPlay(RealHandle);
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 截图
		/// </summary>
		/// <param name="fileName">截图的文件路径</param>
		[SecurityCritical]
		public override bool CaptureImage(string fileName)
		{
			// fileName is used as given. RealCapturePicture builds its own name instead.
			bool ret = CLIENT_CapturePicture(RealHandle, fileName);
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 打开声音
		/// </summary>
		[SecurityCritical]
		public override bool OpenSound()
		{
			bool ret = CLIENT_OpenSound(RealHandle);
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 关闭声音
		/// </summary>
		[SecurityCritical]
		public override bool CloseSound()
		{
			// Takes no handle, unlike OpenSound, which names RealHandle.
			bool ret = CLIENT_CloseSound();
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 云台控制
		/// </summary>
		/// <param name="channel">通道</param>
		/// <param name="command">命令</param>
		/// <param name="speed">速度（1.0-8.0）</param>
		/// <param name="isStop">是否停止运动</param>
		[SecurityCritical]
		public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
		{
			// speed is cast to byte and sent as both speed arguments, so only 0 to 255 pass
			// unchanged; 300, for instance, wraps to 44. A command ConvertPTZCommand does not map
			// arrives as -1.
			bool ret = CLIENT_DHPTZControl(LoginHandle, channel, ConvertPTZCommand(command), (byte)speed, (byte)speed, 0, isStop, IntPtr.Zero);
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 预留位控制
		/// </summary>
		/// <param name="channel">通道号</param>
		/// <param name="presetIndex">设备预置点序号，取值（1--128）</param>
		[SecurityCritical]
		public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
		{
			// The first parameter is 0, the preset number goes in the second, and isStop is false.
			// The byte cast keeps only 0 to 255, so index 256 would arrive as 0.
			bool ret = CLIENT_DHPTZControl(LoginHandle, channel, ConvertPTZPreset(preset), 0, (byte)presetIndex, 0, false, IntPtr.Zero);
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 设置系统时间
		/// </summary>
		/// <param name="time">系统时间</param>
		[SecurityCritical]
		public override bool SetDvrTime(DateTime time)
		{
			var netTime = DateTimeToStruct(time);
			bool ret = CLIENT_SetupDeviceTime(LoginHandle, ref netTime);
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 设置通道名称
		/// </summary>
		/// <param name="channel">通道</param>
		/// <param name="channelName">名称</param>
		[SecurityCritical]
		public override bool SetChannelName(int channel, string channelName)
		{
			// Encoding.Default gives bytes in the system's default code page. The byte count, not
			// the character count, is sent, and no terminating zero is added.
			byte[] nameBytes = System.Text.Encoding.Default.GetBytes(channelName);

			bool ret = CLIENT_SetupChannelName(LoginHandle, nameBytes, nameBytes.Length);

			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 设置视频参数
		/// </summary>
		/// <param name="channel">通道号</param>
		/// <param name="bright">亮度 0-100</param>
		/// <param name="contrast">对比度 0-100</param>
		/// <param name="saturation">饱和度</param>
		/// <param name="hue">色度 0-100</param>
		[SecurityCritical]
		public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
		{
			// Acts on the live stream's RealHandle, so Play must succeed first. The byte casts
			// pass 0 to 100 unchanged, and hue goes before saturation, the same order
			// GetVideoEffect reads them back in.
			bool ret = CLIENT_ClientSetVideoEffect(RealHandle, (byte)bright, (byte)contrast, (byte)hue, (byte)saturation);
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			return ret;
		}

		/// <summary>
		/// 获取视频参数
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="bright">亮度</param>
		/// <param name="contrast">对比度</param>
		/// <param name="saturation">饱和度</param>
		/// <param name="hue">色度</param>
		[SecurityCritical]
		public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
		{
			// C# requires the outs to be assigned, and zeroing them first means callers get zeros
			// when the call fails.
			bright = 0;
			contrast = 0;
			saturation = 0;
			hue = 0;
			byte nBrightness, nContrast, nHue, nSaturation;
			// The out order is bright, contrast, hue, saturation, which differs from this
			// method's own parameter order.
			var ret = CLIENT_ClientGetVideoEffect(RealHandle, out nBrightness, out nContrast, out nHue, out nSaturation);
			if (!ret)
			{
				LastErrorCode = CLIENT_GetLastError();
			}
			else
			{
				bright = nBrightness;
				contrast = nContrast;
				saturation = nSaturation;
				hue = nHue;
			}
			return ret;
		}

		/// <summary>
		/// Maps the shared PTZCommand onto the library's codes. The four diagonals come from
		/// ExtPTZ_ControlType, and the straight directions, zoom, iris and focus come from
		/// PTZ_ControlType; any other value returns -1.
		/// </summary>
		private int ConvertPTZCommand(PTZCommand command)
		{
			int dhCommand = -1;
			switch (command)
			{
				case PTZCommand.Left:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_LEFT_CONTROL;
						break;
					}
				case PTZCommand.LeftUp:
					{
						dhCommand = (int)ExtPTZ_ControlType.dh_extptz_lefttop;
						break;
					}
				case PTZCommand.Up:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_UP_CONTROL;
						break;
					}
				case PTZCommand.RightUp:
					{
						dhCommand = (int)ExtPTZ_ControlType.dh_extptz_righttop;
						break;
					}
				case PTZCommand.Right:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_RIGHT_CONTROL;
						break;
					}
				case PTZCommand.RightDown:
					{
						dhCommand = (int)ExtPTZ_ControlType.dh_extptz_rightdown;
						break;
					}
				case PTZCommand.Down:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_DOWN_CONTROL;
						break;
					}
				case PTZCommand.LeftDown:
					{
						dhCommand = (int)ExtPTZ_ControlType.dh_extptz_leftdown;
						break;
					}
				case PTZCommand.ZoomIn:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_ZOOM_ADD_CONTROL;
						break;
					}
				case PTZCommand.ZoomOut:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_ZOOM_DEC_CONTROL;
						break;
					}
				case PTZCommand.IrisOpen:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_APERTURE_ADD_CONTROL;
						break;
					}
				case PTZCommand.IrisClose:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_APERTURE_DEC_CONTROL;
						break;
					}
				// FocusFar maps to the decrease code and FocusNear to the increase code.
				case PTZCommand.FocusFar:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_FOCUS_DEC_CONTROL;
						break;
					}
				case PTZCommand.FocusNear:
					{
						dhCommand = (int)PTZ_ControlType.DH_PTZ_FOCUS_ADD_CONTROL;
						break;
					}
			}
			return dhCommand;
		}

		/// <summary>
		/// Only SetPreset and GotoPreset are mapped. Anything else returns -1, which PTZPreset
		/// sends on unchanged.
		/// </summary>
		private int ConvertPTZPreset(PresetCommand command)
		{
			int dhCommand = -1;
			switch (command)
			{
				case PresetCommand.SetPreset:
					dhCommand = (int)PTZ_ControlType.DH_PTZ_POINT_SET_CONTROL;
					break;
				case PresetCommand.GotoPreset:
					dhCommand = (int)PTZ_ControlType.DH_PTZ_POINT_MOVE_CONTROL;
					break;
				default:
					break;
			}

			return dhCommand;
		}

		/// <summary>
		/// Searches one channel's recordings over a time range and copies each record out of an
		/// unmanaged buffer into fileList. It returns the dictionary's live key collection, so a
		/// later query changes what an earlier caller holds.
		/// </summary>
		public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
		{
			fileList.Clear();

			bool bRet = false;
			int nFindCount = 0;
			IntPtr buff = IntPtr.Zero;

			int maxFileCount = 30;
			// Room for 30 records, sized with the marshalled size of the record struct.
			int buffLen = maxFileCount * Marshal.SizeOf(typeof(NET_RECORDFILE_INFO));
			RECORD_FILE_TYPE recordType = RECORD_FILE_TYPE.ALLRECORDFILE;
			NET_RECORDFILE_INFO netRecordFileInfo = new NET_RECORDFILE_INFO();
			NET_RECORDFILE_INFO[] recordFileList = new NET_RECORDFILE_INFO[1024];

			try
			{
				var beginTime = ToNetTime(startTime);
				var finishTime = ToNetTime(endTime);
				// The unmanaged memory is freed in finally on every path, including exceptions.
				buff = Marshal.AllocHGlobal(buffLen);
				int readCount = 0;
				if (buff != IntPtr.Zero)
				{
					// playProperty is the channel, as in Play; the last numeric argument is a
					// 5000 ms wait.
					bRet = CLIENT_QueryRecordFile(LoginHandle, Convert.ToInt32(playProperty), (int)recordType, ref beginTime, ref finishTime, null, buff, buffLen, out nFindCount, 5000, false);

					IntPtr[] pBuff = new IntPtr[nFindCount];
					readCount = nFindCount <= recordFileList.Length ? nFindCount : recordFileList.Length;
					for (int i = 0; i < readCount; i++)
					{
						// Reads record i at offset i times the struct size; for example, with a
						// 100-byte struct, record 2 starts at buff+200.
						var fileInfo = (NET_RECORDFILE_INFO)Marshal.PtrToStructure((IntPtr)((long)buff + Marshal.SizeOf(typeof(NET_RECORDFILE_INFO)) * i), typeof(NET_RECORDFILE_INFO));
						DateTime fileStart = StructToDateTime(fileInfo.starttime);
						DateTime fileEnd = StructToDateTime(fileInfo.endtime);
						// A key is the index, the start and the end, joined by commas, with times
						// in yyyy-MM-dd HH:mm:ss. The leading index keeps two records with equal
						// times from colliding, which Dictionary.Add would reject with an
						// exception.
						var key = i + "," + fileStart.ToString("yyyy-MM-dd HH:mm:ss") + "," + fileEnd.ToString("yyyy-MM-dd HH:mm:ss");
						fileList.Add(key, fileInfo);
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception ends the read, and the keys gathered up to that point are still
				// returned.
				bRet = false;
			}
			finally
			{
				Marshal.FreeHGlobal(buff);
				buff = IntPtr.Zero;
			}
			return fileList.Keys;

		}

		/// <summary>
		/// Copies the calendar fields one by one, so milliseconds are dropped; 10:00:00.900 arrives
		/// as 10:00:00.
		/// </summary>
		static NET_TIME ToNetTime(DateTime dateTime)
		{
			return new NET_TIME()
			{
				dwYear = dateTime.Year,
				dwMonth = dateTime.Month,
				dwDay = dateTime.Day,
				dwHour = dateTime.Hour,
				dwMinute = dateTime.Minute,
				dwSecond = dateTime.Second
			};
		}

		/// <summary>
		/// 停止回放
		/// </summary>
		public override bool StopPlayBack()
		{
			// Like the other playback controls here, this passes FileHandle straight through and
			// leaves LastErrorCode unchanged.
			return CLIENT_StopPlayBack(FileHandle);
		}

		/// <summary>
		/// 回放文件
		/// </summary>
		/// <param name="recordFileInfoKey"></param>
		/// <param name="hWnd"></param>
		/// <returns></returns>
		public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
		{
			// The key must be one the latest QueryFile returned. A zero FileHandle means failure.
			var fileInfo = fileList[recordFileInfoKey];
			FileHandle = CLIENT_PlayBackByRecordFile(LoginHandle, ref fileInfo, hWnd, null, IntPtr.Zero);
			return FileHandle != 0;
		}

		/// <summary>
		/// 暂停回放
		/// </summary>
		public override bool PausePlayBack(bool isPause)
		{
			// Convert.ToInt32 turns true into 1 and false into 0.
			return CLIENT_PausePlayBack(FileHandle, Convert.ToInt32(isPause));
		}

		/// <summary>
		/// 回放跳转位置
		/// </summary>
		/// <param name="offsettime">偏移时间，单位s</param>
		public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
		{
			return CLIENT_SeekPlayBack(FileHandle, offsettime, offsetbyte);
		}

		/// <summary>
		/// 逐帧回放
		/// </summary>
		/// <param name="IsStop">True:继续回放 False:暂停回放并跳向下一帧</param>
		public override bool StepPlayBack(bool IsStop)
		{
			return CLIENT_StepPlayBack(FileHandle, IsStop);
		}

		/// <summary>
		/// 快放播放录像
		/// </summary>
		public override bool FastPlayBack()
		{
			return CLIENT_FastPlayBack(FileHandle);
		}

		/// <summary>
		/// 慢放播放录像
		/// </summary>
		public override bool SlowPlayBack()
		{
			return CLIENT_SlowPlayBack(FileHandle);
		}

		/// <summary>
		/// 实时抓图
		/// </summary>
		/// <param name="sPicFileName">保存的图像路径</param>
		public override bool RealCapturePicture(string sPicFileName)
		{

			// sPicFileName is a prefix, not a folder. The brand and a 14-digit local timestamp are
			// appended without a separator, so a folder path needs its trailing backslash. Two
			// captures in the same second get the same name.
			return CLIENT_CapturePicture(RealHandle, sPicFileName + "DaHua_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp");
		}

		/// <summary>
		/// 获取录像回放时OSD时间
		/// </summary>
		public override DateTime GetPlayBackOsdTime()
		{
			NET_TIME currentTime = new NET_TIME();
			NET_TIME starttime = new NET_TIME();
			NET_TIME departtime = new NET_TIME();
			// Only the current time is used here. GetPlayFileTotalTime and GetPlayFileCurrentTime
			// use the start and end outputs.
			var bRet = CLIENT_GetPlayBackOsdTime(FileHandle, ref currentTime, ref starttime, ref departtime);
			if (bRet)
			{
				return StructToDateTime(currentTime);
			}
			// DateTime.MinValue marks a failed read, so callers must test for it before showing
			// the time.
			return DateTime.MinValue;
		}

		/// <summary>
		/// 按时间回放
		/// </summary>
		public override bool PlayBackByTime(int channel, DateTime beg, DateTime end, IntPtr hWnd)
		{
			var startTime = ToNetTime(beg);
			var stopTime = ToNetTime(end);
			// Both times lose their milliseconds in ToNetTime. The new handle replaces FileHandle
			// for all playback controls.
			FileHandle = CLIENT_PlayBackByTime(LoginHandle, channel, ref startTime, ref stopTime, hWnd, null, IntPtr.Zero);
			return FileHandle != 0;
		}

		/// <summary>
		/// 回放本地文件; the playback handle is FileHandle, as for a recorder file.
		/// </summary>
		public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
		{
			FileHandle = CLIENT_PlayBackByLocalFile(filePath, hWnd);
			return FileHandle != 0;
		}

		/// <summary>
		/// 正常速度回放
		/// </summary>
		public override bool NormalPlayBack()
		{
			return CLIENT_NormalPlayBack(FileHandle);
		}

		/// <summary>
		/// 下载录像文件; the key must come from the latest QueryFile.
		/// </summary>
		public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
		{
			var fileInfo = fileList[recordFileInfoKey];
			// The download runs under its own DownloadHandle, separate from FileHandle, so a
			// download and a playback can be held at once.
			DownloadHandle = CLIENT_DownloadByRecordFile(LoginHandle, ref fileInfo, fileName, null, IntPtr.Zero);
			if (DownloadHandle == 0)
			{
				LastErrorCode = CLIENT_GetLastError();
				return false;
			}
			return true;
		}

		/// <summary>
		/// 停止下载
		/// </summary>
		public override bool StopDownload()
		{
			return CLIENT_StopDownload(DownloadHandle);
		}

		/// <summary>
		/// Length of the file being played back, in seconds, from its OSD start and end times.
		/// </summary>
		public override int GetPlayFileTotalTime()
		{
			NET_TIME currentTime = new NET_TIME();
			NET_TIME starttime = new NET_TIME();
			NET_TIME endtime = new NET_TIME();
			if (CLIENT_GetPlayBackOsdTime(FileHandle, ref currentTime, ref starttime, ref endtime))
			{
				// For example, an OSD start of 10:00:00 and an end of 10:06:00 give 360 seconds;
				// the cast drops fractions.
				return (int)(StructToDateTime(endtime) - StructToDateTime(starttime)).TotalSeconds;
			}
			return 0;
		}

		/// <summary>
		/// Seconds played since the start of the file.
		/// </summary>
		public override int GetPlayFileCurrentTime()
		{
			NET_TIME currentTime = new NET_TIME();
			NET_TIME starttime = new NET_TIME();
			NET_TIME endtime = new NET_TIME();
			if (CLIENT_GetPlayBackOsdTime(FileHandle, ref currentTime, ref starttime, ref endtime))
			{
				// For example, a current time of 10:01:30 with a start of 10:00:00 gives 90.
				return (int)(StructToDateTime(currentTime) - StructToDateTime(starttime)).TotalSeconds;
			}
			return 0;
		}

		/// <summary>
		/// Moves playback to pos percent of the file's length.
		/// </summary>
		public override bool SetPlayFilePos(float pos)
		{
			// pos runs from 0 to 100. With 360 seconds in total, pos 25 seeks to 90 seconds with
			// byte offset 0. A length of zero or a failed read returns false without seeking.
			int totalTime = GetPlayFileTotalTime();
			if (totalTime <= 0)
			{
				return false;
			}
			return CLIENT_SeekPlayBack(FileHandle, (uint)(pos / 100.0f * totalTime), 0);
		}

		/// <summary>
		/// Position in percent of the file's length.
		/// </summary>
		public override int GetPlayFilePos()
		{
			int totalTime = GetPlayFileTotalTime();
			if (totalTime <= 0)
			{
				return 0;
			}
			// Integer arithmetic truncates: 90 of 360 seconds gives 25, and 100 of 360 gives 27
			// rather than 27.7.
			return GetPlayFileCurrentTime() * 100 / totalTime;
		}

		/// <summary>
		/// The library opens sound for one stream at a time (OpenSound); the mode is only kept.
		/// </summary>
		public override bool SetAudioMode(SoundMode mode)
		{
			AudioSoundMode = mode;
			return true;
		}
	}
}
