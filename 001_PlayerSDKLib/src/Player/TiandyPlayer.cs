/*
 * Drives one device through the NVSSDK wrapper: SDK start-up and clean-up, logon, live view,
 * snapshots, sound, recording search, playback, download, PTZ and a few device settings. Login
 * must come first, because it stores the server id and IP in m_cltInfo and the logon handle in
 * LoginHandle. Play, the recording search, remote playback, download, PTZ and settings calls all
 * reuse those values. Each open SDK session is kept in a uint handle that holds uint.MaxValue when
 * none is open: uiConID for live view, uiPlayID for playback and uiDownID for download. QueryFile
 * fills fileList, whose keys are the only values PlayBackByRecordFile and DownloadByRecordFile
 * accept, and most methods treat a negative SDK result as failure and return false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using PlayerSDKLib.SDKWrapper;

namespace PlayerSDKLib.Player
{
    /// <summary>
    /// 天地伟业播放器
    /// </summary>
    public class TiandyPlayer : RealPlayerBase
    {
        /// <summary>
        /// Logon and stream details handed by reference to NetClient_StartRecv. Login fills the
        /// server id and remote IP, and Play fills the channel, net mode, stream number and file
        /// buffer, so Play uses whatever the last Login stored.
        /// </summary>
        private CLIENTINFO m_cltInfo;
        /// <summary>
        /// Connection id written by NetClient_StartRecv; uint.MaxValue means no live connection,
        /// and in that state Stop, CaptureImage and RealCapturePicture return false.
        /// </summary>
        uint uiConID = uint.MaxValue;
        /// <summary>
        /// 构造函数
        /// </summary>
        public TiandyPlayer()
        {
            // Runs SDK start-up on construction and ignores the result; a failed start shows only
            // through IsInited, and a later InitSDK call tries again.
            InitSDK();
            
            //default info
            this.PlayerBrand = PlayerBrand.Tiandy;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns>如果已经初始化，则返回true;否则调用sdk的初始化方法</returns>
        public override bool InitSDK()
        {
            if (!IsInited)
            {
                int ret;
                // Set before the four calls, so a failure below leaves it false and the next call
                // starts again.
                IsInited = true;
                ret = NVSSDK.NetClient_SetPort(3000, 6000);
                if (ret < 0)
                {
                    IsInited = false;
                }
                ret = NVSSDK.NetClient_SetMSGHandle(0x7E9, IntPtr.Zero, 91934u, 91935u);
                if (ret < 0)
                {
                    IsInited = false;
                }
                ret = NVSSDK.NetClient_Startup();
                if (ret < 0)
                {
                    IsInited = false;
                }
                ret = NVSSDK.NSLook_Startup();
                if (ret < 0)
                {
                    IsInited = false;
                }
            }
            return IsInited;
        }

        /// <summary>
        /// 
        /// </summary>
        public override void CleanSDK()
        {
            if (IsInited)
            {
                // NSLook_Cleanup runs either way, but IsInited is cleared only if
                // NetClient_Cleanup succeeded, so after a failed cleanup InitSDK still returns
                // true without starting again.
                bool bnet = (NVSSDK.NetClient_Cleanup() >= 0);
                NVSSDK.NSLook_Cleanup();
                if (bnet)
                {
                    IsInited = false;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="userName"></param>
        /// <param name="userPwd"></param>
        /// <returns>成功返回true,失败返回false</returns>
        public override bool Login(string ip, int port, string userName, string userPwd)
        {
            // Spaces are stripped, so a padded address is sent without its spaces.
            ip = ip.Replace(" ", "");
            byte[] _charAddress = System.Text.Encoding.ASCII.GetBytes(ip);
            // A negative result is the failure code; the server id is then set to -1 and
            // LoginHandle keeps its earlier value.
            var connectCode = NVSSDK.NetClient_Logon(string.Empty, ip, userName, userPwd, string.Empty, port);
            if (connectCode < 0)
            {
                m_cltInfo.m_iServerID = -1;
                return false;
            }
            m_cltInfo.m_iServerID = connectCode;
            // The remote IP field holds 16 characters; a dotted IPv4 address has at most 15, while
            // a longer string makes Array.Copy throw ArgumentException after the logon itself
            // succeeded.
            m_cltInfo.m_cRemoteIP = new char[16];
            Array.Copy(ip.ToCharArray(), m_cltInfo.m_cRemoteIP, ip.Length);
            LoginHandle = connectCode;
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public override void Logout()
        {
            // Logs off the handle stored by the last successful Login; the live view, playback and
            // download handles are not touched here.
            NVSSDK.NetClient_Logoff(LoginHandle);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="playProperty"></param>
        /// <param name="hWnd"></param>
        /// <param name="isMainStream"></param>
        /// <returns></returns>
        public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
        {
            // Convert.ToInt32 accepts an int, a numeric string such as "2", or null, which gives
            // channel 0.
            int channel = Convert.ToInt32(playProperty);

            m_cltInfo.m_iChannelNo = channel;
            m_cltInfo.m_iNetMode = 1;
            // Stream number 0 selects the main stream and 1 the sub stream.
            m_cltInfo.m_iStreamNO = isMainStream ? 0 : 1;
            m_cltInfo.m_cNetFile = new char[255];
            int nRet = 0;
            // StartRecv fills uiConID through ref; on failure it is reset to uint.MaxValue so the
            // other live-view methods see no connection.
            nRet = NVSSDK.NetClient_StartRecv(ref uiConID, ref m_cltInfo, null);
            if (nRet < 0)
            {
                uiConID = uint.MaxValue;
                return false;
            }

            // Capture is started before StartPlay, and its result is not checked.
            NVSSDK.NetClient_StartCaptureData(uiConID);
            // The RECT passed to StartPlay is all zeros.
            RECT rt=new RECT();
            nRet = NVSSDK.NetClient_StartPlay(uiConID, hWnd,rt, 0);
            if (nRet < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool Stop()
        {
            // Stops receive, then capture, then play; the first failure returns false and skips
            // the later steps, and uiConID keeps its value in every case.
            if (uiConID != uint.MaxValue)
            {
                int nRet = NVSSDK.NetClient_StopRecv(uiConID);
                if (nRet < 0)
                {
                    return false;
                }
                nRet = NVSSDK.NetClient_StopCaptureData(uiConID);
                if (nRet < 0)
                {
                    return false;
                }
                nRet = NVSSDK.NetClient_StopPlay(uiConID);
                if (nRet < 0)
                {
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public override bool CaptureImage(string fileName)
        {
            if (uiConID != uint.MaxValue)
            {
                // The picture goes to fileName as given; no name or extension is added.
                int nRet = NVSSDK.NetClient_CaptureBmpPic(uiConID, fileName);
                if (nRet < 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool OpenSound()
        {
            // Uses uiConID as it stands, so sound follows the live connection opened by Play.
            int nRet = NVSSDK.NetClient_AudioStart(uiConID);
            if (nRet < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool CloseSound()
        {
            int nRet = NVSSDK.NetClient_AudioStop(uiConID);
            if (nRet < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public override bool SetAudioMode(SoundMode mode)
        {
            return false;
        }

        /// <summary>
        /// 天地伟业抓图,调用SDK抓图
        /// </summary>
        /// <param name="sPicFileName"></param>
        /// <returns></returns>
        public override bool RealCapturePicture(string sPicFileName)
        {
            if (uiConID != uint.MaxValue)
            {
                // sPicFileName is only a prefix and no separator is added, so a folder path must
                // end in one. The name gets a fixed prefix, a 14-digit yyyyMMddHHmmss stamp and
                // .bmp, so two captures in the same second share a name.
                int nRet = NVSSDK.NetClient_CaptureBmpPic(uiConID, sPicFileName + "Tiandy_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp");
                if (nRet < 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The open playback and download, uint.MaxValue when there is none (like uiConID).
        /// </summary>
        uint uiPlayID = uint.MaxValue;
        uint uiDownID = uint.MaxValue;

        /// <summary>
        /// The recordings of the last QueryFile by key.
        /// </summary>
        private Dictionary<string, NVSSDK.NVS_RECORDFILE> fileList = new Dictionary<string, NVSSDK.NVS_RECORDFILE>();

        /// <summary>
        /// Copies the date and time to the second; milliseconds and DateTimeKind are dropped.
        /// </summary>
        private NVSSDK.NVS_DATETIME ConvertFromDate(DateTime date)
        {
            NVSSDK.NVS_DATETIME tTime = new NVSSDK.NVS_DATETIME();
            tTime.m_iYear = date.Year;
            tTime.m_iMonth = date.Month;
            tTime.m_iDay = date.Day;
            tTime.m_iHour = date.Hour;
            tTime.m_iMinute = date.Minute;
            tTime.m_iSecond = date.Second;
            return tTime;
        }

        /// <summary>
        /// The DateTime constructor throws ArgumentOutOfRangeException if the SDK gives an
        /// impossible value, such as month 0.
        /// </summary>
        private DateTime ConvertToDate(NVSSDK.NVS_DATETIME tTime)
        {
            return new DateTime(tTime.m_iYear, tTime.m_iMonth, tTime.m_iDay, tTime.m_iHour, tTime.m_iMinute, tTime.m_iSecond);
        }

        /// <summary>
        /// 查询录像文件; keys are "index,start,end" as for the other brands.
        /// </summary>
        public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
        {
            // Clearing first means keys from an earlier query stop working for
            // PlayBackByRecordFile and DownloadByRecordFile.
            fileList.Clear();
            NVSSDK.NVS_DATETIME tBegin = ConvertFromDate(startTime);
            NVSSDK.NVS_DATETIME tEnd = ConvertFromDate(endTime);
            // The SDK returns the number of found files; 0 gives an empty key collection and a
            // negative value returns null.
            int count = NVSSDK.NetClient_FindFile(LoginHandle, Convert.ToInt32(playProperty), ref tBegin, ref tEnd);
            if (count < 0)
            {
                return null;
            }
            for (int i = 0; i < count; i++)
            {
                NVSSDK.NVS_RECORDFILE file = new NVSSDK.NVS_RECORDFILE();
                // Files are fetched by index from 0 to count - 1; if one fetch fails the method
                // returns null, and the entries already added stay in fileList until the next
                // query.
                if (NVSSDK.NetClient_GetFoundFile(LoginHandle, i, ref file) < 0)
                {
                    return null;
                }
                // The key joins the index, begin and end with commas, with times as yyyy-MM-dd
                // HH:mm:ss. The leading index keeps keys unique when two files share a time span,
                // so for count 3 the keys start with 0, 1 and 2.
                string key = string.Concat(i, ",", ConvertToDate(file.m_tBegin).ToString("yyyy-MM-dd HH:mm:ss"), ",", ConvertToDate(file.m_tEnd).ToString("yyyy-MM-dd HH:mm:ss"));
                fileList.Add(key, file);
            }
            // Keys is a live view of fileList, so the next QueryFile empties the collection
            // returned here.
            return fileList.Keys;
        }

        /// <summary>
        /// 按文件回放; a playback still open is stopped first.
        /// </summary>
        public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
        {
            StopPlayBack();
            // Throws KeyNotFoundException for a key not returned by the last QueryFile, after the
            // old playback has already been stopped.
            NVSSDK.NVS_RECORDFILE file = fileList[recordFileInfoKey];
            // The SDK writes the new playback id into uiPlayID; failure resets it to
            // uint.MaxValue.
            if (NVSSDK.NetClient_PlayBackByFile(ref uiPlayID, LoginHandle, file.m_cFileName, hWnd) < 0)
            {
                uiPlayID = uint.MaxValue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same pattern as PlayBackByRecordFile, but searching by channel and time span instead of
        /// by file name.
        /// </summary>
        public override bool PlayBackByTime(int channel, DateTime beg, DateTime end, IntPtr hWnd)
        {
            StopPlayBack();
            NVSSDK.NVS_DATETIME tBegin = ConvertFromDate(beg);
            NVSSDK.NVS_DATETIME tEnd = ConvertFromDate(end);
            if (NVSSDK.NetClient_PlayBackByTime(ref uiPlayID, LoginHandle, channel, ref tBegin, ref tEnd, hWnd) < 0)
            {
                uiPlayID = uint.MaxValue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Plays a file from the local disk, so LoginHandle is not passed.
        /// </summary>
        public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
        {
            StopPlayBack();
            if (NVSSDK.NetClient_PlayBackLocalFile(ref uiPlayID, filePath, hWnd) < 0)
            {
                uiPlayID = uint.MaxValue;
                return false;
            }
            return true;
        }

        public override bool StopPlayBack()
        {
            // Returns false when nothing is open, which is why the calls made before a new
            // playback ignore its result.
            if (uiPlayID == uint.MaxValue)
            {
                return false;
            }
            int nRet = NVSSDK.NetClient_StopPlayBack(uiPlayID);
            // The id is cleared even when the SDK reports failure, so the old playback is never
            // addressed again.
            uiPlayID = uint.MaxValue;
            return nRet >= 0;
        }

        /// <summary>
        /// Sends one of NVSSDK's PLAYCTRL codes to the open playback; outValue stays 0 on failure.
        /// </summary>
        private bool PlayBackControl(int code, int inValue, out int outValue)
        {
            outValue = 0;
            // Every control code goes to uiPlayID, and the SDK's int result counts as success when
            // it is non-negative.
            return NVSSDK.NetClient_PlayBackControl(uiPlayID, code, inValue, ref outValue) >= 0;
        }

        public override bool PausePlayBack(bool isPause)
        {
            return PlayBackControl(isPause ? NVSSDK.PLAYCTRL_PAUSE : NVSSDK.PLAYCTRL_RESUME, 0, out _);
        }

        public override bool FastPlayBack()
        {
            return PlayBackControl(NVSSDK.PLAYCTRL_FAST, 0, out _);
        }

        public override bool SlowPlayBack()
        {
            return PlayBackControl(NVSSDK.PLAYCTRL_SLOW, 0, out _);
        }

        public override bool NormalPlayBack()
        {
            return PlayBackControl(NVSSDK.PLAYCTRL_NORMAL, 0, out _);
        }

        /// <summary>
        /// Each call shows one more frame; IsStop leaves single frame mode and plays on.
        /// </summary>
        public override bool StepPlayBack(bool IsStop)
        {
            return PlayBackControl(IsStop ? NVSSDK.PLAYCTRL_RESUME : NVSSDK.PLAYCTRL_STEP, 0, out _);
        }

        /// <summary>
        /// Seeks by time only; offsetbyte is not used.
        /// </summary>
        public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
        {
            // offsettime is cast to int without a check, so values above int.MaxValue wrap
            // negative: 3000000000 is sent as -1294967296.
            return PlayBackControl(NVSSDK.PLAYCTRL_SEEK, (int)offsettime, out _);
        }

        public override bool SetPlayFilePos(float pos)
        {
            // The float is truncated toward zero, so 37.9 becomes 37.
            return PlayBackControl(NVSSDK.PLAYCTRL_SETPOS, (int)pos, out _);
        }

        public override int GetPlayFilePos()
        {
            // A failure leaves pos at 0, so a failed read looks the same as position 0.
            PlayBackControl(NVSSDK.PLAYCTRL_GETPOS, 0, out int pos);
            return pos;
        }

        public override int GetPlayFileCurrentTime()
        {
            // Returns 0 when the read fails, the same as the start of the file.
            PlayBackControl(NVSSDK.PLAYCTRL_GETTIME, 0, out int seconds);
            return seconds;
        }

        public override int GetPlayFileTotalTime()
        {
            // Returns 0 when the read fails.
            PlayBackControl(NVSSDK.PLAYCTRL_GETTOTALTIME, 0, out int seconds);
            return seconds;
        }

        /// <summary>
        /// DateTime.MinValue when the time cannot be read.
        /// </summary>
        public override DateTime GetPlayBackOsdTime()
        {
            NVSSDK.NVS_DATETIME tOsd = new NVSSDK.NVS_DATETIME();
            // A negative result gives DateTime.MinValue.
            if (NVSSDK.NetClient_GetPlayBackOsdTime(uiPlayID, ref tOsd) < 0)
            {
                return DateTime.MinValue;
            }
            return ConvertToDate(tOsd);
        }

        public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
        {
            // Same key rule as PlayBackByRecordFile: only keys from the last QueryFile are
            // accepted.
            NVSSDK.NVS_RECORDFILE file = fileList[recordFileInfoKey];
            // The download id comes back through uiDownID and is reset to uint.MaxValue on
            // failure; StopDownload needs it.
            if (NVSSDK.NetClient_DownloadFile(ref uiDownID, LoginHandle, file.m_cFileName, fileName) < 0)
            {
                uiDownID = uint.MaxValue;
                return false;
            }
            return true;
        }

        public override bool StopDownload()
        {
            if (uiDownID == uint.MaxValue)
            {
                return false;
            }
            // As in StopPlayBack, the id is cleared whatever the SDK returns.
            int nRet = NVSSDK.NetClient_StopDownload(uiDownID);
            uiDownID = uint.MaxValue;
            return nRet >= 0;
        }

        public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
        {
            // PTZCommand goes out as its number, so ZoomIn is sent as 8, and isStop is sent as 1
            // or 0; the same call both starts and stops a motion.
            return NVSSDK.NetClient_PTZControl(LoginHandle, channel, (int)command, speed, isStop ? 1 : 0) >= 0;
        }

        public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
        {
            // PresetCommand goes out as its number: 0 to set presetIndex, 1 to go to it.
            return NVSSDK.NetClient_PTZPreset(LoginHandle, channel, (int)preset, presetIndex) >= 0;
        }

        public override bool SetDvrTime(DateTime time)
        {
            // The time is sent to the second, because ConvertFromDate drops milliseconds.
            NVSSDK.NVS_DATETIME tTime = ConvertFromDate(time);
            return NVSSDK.NetClient_SetDeviceTime(LoginHandle, ref tTime) >= 0;
        }

        public override bool SetChannelName(int channel, string channelName)
        {
            return NVSSDK.NetClient_SetChannelName(LoginHandle, channel, channelName) >= 0;
        }

        /// <summary>
        /// Reads the channel's video parameters first, so only the four levels change.
        /// </summary>
        public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
        {
            STR_VideoParam param = new STR_VideoParam();
            if (NVSSDK.NetClient_GetVideoParam(LoginHandle, channel, ref param) < 0)
            {
                return false;
            }
            // The casts to ushort do not check range: -1 becomes 65535 and 70000 becomes 4464.
            param.m_ustBrightness = (ushort)bright;
            param.m_ustContrast = (ushort)contrast;
            param.m_ustSaturation = (ushort)saturation;
            param.m_usHue = (ushort)hue;
            return NVSSDK.NetClient_SetVideoParam(LoginHandle, channel, ref param) >= 0;
        }

        public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
        {
            STR_VideoParam param = new STR_VideoParam();
            // The outs are set from param whatever the result, so they mean something only when
            // the method returns true.
            int nRet = NVSSDK.NetClient_GetVideoParam(LoginHandle, channel, ref param);
            bright = param.m_ustBrightness;
            contrast = param.m_ustContrast;
            saturation = param.m_ustSaturation;
            hue = param.m_usHue;
            return nRet >= 0;
        }
    }
}
