/*
 * Wraps the ANTS_NET_DVR_ SDK calls for login, live preview, snapshot, sound and audio mode behind
 * RealPlayerBase, and answers every other member with false, 0, null or DateTime.MinValue without
 * calling the SDK. Login stores LoginHandle, which Play needs, and Play stores RealHandle, which
 * Stop, the captures and OpenSound use, so the calls must come in that order: Login, Play, then
 * the rest. Only Login, Play and SetAudioMode record LastErrorCode on failure; the other SDK calls
 * just return the SDK's result.
 */
using System;
using System.Collections.Generic;
using PlayerSDKLib.SDKWrapper;

namespace PlayerSDKLib.Player
{
    /// <summary>
    /// This vendor supports only login, live preview, snapshot and sound; everything else reports
    /// that it is not supported.
    /// </summary>
    public class HengShiPlayer : RealPlayerBase
    {
        /// <summary>
        /// InitSDK runs at construction; Login here does not call it again, so after a successful
        /// CleanSDK the player needs InitSDK before logging in.
        /// </summary>
        public HengShiPlayer()
        {
            InitSDK();
            PlayerBrand = PlayerBrand.HengShi;
        }

        #region SDK
        public override bool InitSDK()
        {
            // IsInited guards the call, so only the first successful init per player reaches the
            // SDK.
            if (!IsInited)
            {
                IsInited = HengShiSDK.ANTS_NET_DVR_Init();
            }
            return IsInited;
        }

        public override void CleanSDK()
        {
            if (IsInited)
            {
                // A successful cleanup clears IsInited, so InitSDK sets the SDK up again.
                IsInited = !HengShiSDK.ANTS_NET_DVR_Cleanup();
            }
        }
        #endregion

        #region 实时预览
        /// <summary>
        ///     建立设备登陆
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="userName"></param>
        /// <param name="userPwd"></param>
        /// <returns></returns>
        public override bool Login(string ip, int port, string userName, string userPwd)
        {
            HengShiSDK.ANTS_NET_DVR_DEVICEINFO DeviceInfo = new HengShiSDK.ANTS_NET_DVR_DEVICEINFO();
            // Only the handle is kept: LoginInfo is not set and the device info the SDK fills is
            // dropped; -1 is failure with LastErrorCode set.
            LoginHandle = HengShiSDK.ANTS_NET_DVR_Login(ip, (ushort)port, userName, userPwd, ref DeviceInfo);
            if (LoginHandle == -1)
            {
                LastErrorCode = HengShiSDK.ANTS_NET_DVR_GetLastError();
                return false;
            }
            return true;
        }

        /// <summary>
        ///     注销登陆
        /// </summary>
        public override void Logout()
        {
            // The SDK's result is ignored, and LoginHandle keeps its value.
            HengShiSDK.ANTS_NET_DVR_Logout(LoginHandle);
        }

        /// <summary>
        ///     打开预览
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="hWnd"></param>
        /// <param name="isMainStream"></param>
        /// <returns></returns>       
        public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
        {
            int channel = Convert.ToInt32(playProperty);

            int LinkMode = 0;
            if (isMainStream)//是否请求码流，0：主码流，1：子码流
                LinkMode = 0;
            else
                LinkMode = 1;

            HengShiSDK.ANTS_NET_DVR_CLIENTINFO clientinfo = new HengShiSDK.ANTS_NET_DVR_CLIENTINFO();
            clientinfo.hPlayWnd = hWnd;//需要SDK解码时句柄设为有效值，仅取流不解码时可设为空
            clientinfo.lChannel = channel;//预览通道号
            clientinfo.lLinkMode = LinkMode;

            // No data callback is passed, so the SDK decodes into hWnd; only -1 counts as failure.
            RealHandle = HengShiSDK.ANTS_NET_DVR_RealPlay(LoginHandle, ref clientinfo, null, IntPtr.Zero, false);
            if (RealHandle == -1)
            {
                LastErrorCode = HengShiSDK.ANTS_NET_DVR_GetLastError();
                return false;
            }
            return true;
        }

        /// <summary>
        ///     停止打开预览
        /// </summary>
        /// <returns></returns>
        public override bool Stop()
        {
            // Returns the SDK's result directly, leaves LastErrorCode alone on failure and raises
            // no OnPlayStoped event.
            return HengShiSDK.ANTS_NET_DVR_StopRealPlay(RealHandle);
        }

        /// <summary>
        ///     图像抓拍
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public override bool CaptureImage(string fileName)
        {
            // Needs the preview from Play; the file is written under the exact name given.
            return HengShiSDK.ANTS_NET_DVR_CapturePicture(RealHandle, fileName);
        }

        /// <summary>
        ///     开启声音
        /// </summary>
        /// <returns></returns>
        public override bool OpenSound()
        {
            return HengShiSDK.ANTS_NET_DVR_OpenSound(RealHandle);
        }

        /// <summary>
        ///     关闭声音
        /// </summary>
        /// <returns></returns>
        public override bool CloseSound()
        {
            // Closes sound without a handle, so it does not depend on RealHandle.
            return HengShiSDK.ANTS_NET_DVR_CloseSound();
        }

        /// <summary>
        ///     声音模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public override bool SetAudioMode(SoundMode mode)
        {
            // The enum value is passed straight through as the SDK's audio mode.
            if (HengShiSDK.ANTS_NET_DVR_SetAudioMode((int)mode))
            {
                AudioSoundMode = mode;
                return true;
            }
            LastErrorCode = HengShiSDK.ANTS_NET_DVR_GetLastError();
            return false;
        }

        /// <summary>
        ///     实时预览图片抓拍
        /// </summary>
        /// <param name="sPicFileName"></param>
        /// <returns></returns>
        public override bool RealCapturePicture(string sPicFileName)
        {
            // The name is appended directly, so sPicFileName should end with a path separator.
            return HengShiSDK.ANTS_NET_DVR_CapturePicture(RealHandle, sPicFileName + "HS_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp");
        }

        #endregion

        #region 不支持
        // The SDK has no record search, playback, download, PTZ, device time, channel name or video
        // colour calls, so these report that the job is not supported.
        public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
        {
            // null, as HaiKangPlayer.QueryFile returns when a search cannot start, so callers must
            // check for it before reading keys.
            return null;
        }

        public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
        {
            return false;
        }

        public override bool PlayBackByTime(int channel, DateTime beg, DateTime end, IntPtr hWnd)
        {
            return false;
        }

        public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
        {
            return false;
        }

        public override bool StopPlayBack()
        {
            return false;
        }

        public override bool PausePlayBack(bool isPause)
        {
            return false;
        }

        public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
        {
            return false;
        }

        public override bool StopDownload()
        {
            return false;
        }

        public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
        {
            return false;
        }

        public override bool StepPlayBack(bool IsStop)
        {
            return false;
        }

        public override bool FastPlayBack()
        {
            return false;
        }

        public override bool SlowPlayBack()
        {
            return false;
        }

        public override bool NormalPlayBack()
        {
            return false;
        }

        public override int GetPlayFileTotalTime()
        {
            // The time and position getters return 0, the same value a playback at its start would
            // report.
            return 0;
        }

        public override int GetPlayFileCurrentTime()
        {
            return 0;
        }

        public override bool SetPlayFilePos(float pos)
        {
            return false;
        }

        public override int GetPlayFilePos()
        {
            return 0;
        }

        public override DateTime GetPlayBackOsdTime()
        {
            // DateTime.MinValue is the same no-time value HaiKangPlayer returns when the OSD time
            // cannot be read.
            return DateTime.MinValue;
        }

        public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
        {
            return false;
        }

        public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
        {
            return false;
        }

        public override bool SetDvrTime(DateTime time)
        {
            return false;
        }

        public override bool SetChannelName(int channel, string channelName)
        {
            return false;
        }

        public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
        {
            return false;
        }

        public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
        {
            // Out parameters must be assigned before returning, so all four are set to 0.
            bright = contrast = saturation = hue = 0;
            return false;
        }
        #endregion
    }
}
