/*
 * Drives one camera or recorder through the SDK's NET_DVR_ calls behind the RealPlayerBase
 * interface: login, live preview, sound, PTZ, record search and playback, download, talk and
 * device messages. Login yields LoginHandle, which most device calls take, and Play yields
 * RealHandle, which snapshot, sound and PTZ use. The playback calls share FileHandle and stop any
 * previous playback before opening another. QueryFile fills a per-player map whose keys
 * PlayBackByRecordFile and DownloadByRecordFile look up, so a search must come first. Device
 * messages arrive either through one static callback, which dispatches to players armed with
 * SetupAlarmChan, or through StartListen straight to one player. Most failing SDK calls store
 * NET_DVR_GetLastError in LastErrorCode and return false or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerSDKLib.SDKWrapper;
using System.Runtime.InteropServices;

namespace PlayerSDKLib.Player
{
    public class HaiKangPlayer : RealPlayerBase
    {
        /// <summary>
        /// InitSDK runs first so the SDK is ready before any login; Login calls it again, which
        /// does nothing while IsInited holds.
        /// </summary>
        public HaiKangPlayer()
        {
            InitSDK();
            PlayerBrand = PlayerBrand.HaiKang;
            // -1 marks no playback: the SDK's handles start at 0.
            FileHandle = -1;
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread for every instance. IsInited is this
        /// player's own, and the SDK pairs each NET_DVR_Init with one NET_DVR_Cleanup, so a
        /// collected player releases only its own initialisation.
        /// </summary>
        ~HaiKangPlayer()
        {
            CleanSDK(); 
        }


        #region 转换公共方法

        /// <summary>
        /// Copies the six fields into a DateTime; a field out of range, such as month 0 in a zeroed
        /// struct, makes the constructor throw ArgumentOutOfRangeException, so callers must pass a
        /// filled-in time.
        /// </summary>
        private DateTime StructToDateTime(HaiKangSDK.NET_DVR_TIME struTime)
        {
            return new DateTime((int)struTime.dwYear, (int)struTime.dwMonth, (int)struTime.dwDay, (int)struTime.dwHour, (int)struTime.dwMinute, (int)struTime.dwSecond);
        }

        #endregion

        #region SDK
        private static bool isInited = false;

        /// <summary>
        /// Registers the device message callback on the transition to initialised. The SDK keeps
        /// one callback for the process, so every instance registers the same static delegate,
        /// which hands each message to the players armed on that device.
        /// </summary>
        [System.Security.SecurityCritical]
        public override bool InitSDK()
        {
            // Guarded by IsInited, so repeat calls from the constructor and Login do nothing until
            // CleanSDK has succeeded.
            if (!IsInited)
            {
                IsInited = HaiKangSDK.NET_DVR_Init();
                // The delegate is kept in a static field so the garbage collector does not reclaim
                // it while native code still holds the function pointer, whichever player is
                // collected. Dropping this reference would crash the process on the next device
                // message.
                HaiKangSDK.NET_DVR_SetDVRMessageCallBack_V30(m_falarmData, IntPtr.Zero);
            }
            return IsInited;
        }

        [System.Security.SecurityCritical]
        public override void CleanSDK()
        {
            // IsInited is cleared only when NET_DVR_Cleanup succeeds, so a failed cleanup is tried
            // again on the next call and InitSDK does not set the SDK up a second time in the
            // meantime.
            if (IsInited)
            {
                bool ret = HaiKangSDK.NET_DVR_Cleanup();
                if (ret)
                {
                    IsInited = false;
                }
            }
        }
        private static readonly HaiKangSDK.MSGCallBack m_falarmData = AlarmCallback;
        /// <summary>
        /// Players armed by SetupAlarmChan and removed by CloseAlarmChan; AlarmCallback reads it,
        /// and every access locks the set itself.
        /// </summary>
        private static readonly HashSet<HaiKangPlayer> alarmPlayers = new HashSet<HaiKangPlayer>();

        /// <summary>
        /// Hands a device message to each player armed (SetupAlarmChan) on the device that sent it.
        /// </summary>
        static void AlarmCallback(int lCommand, ref HaiKangSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser)
        {
            HaiKangPlayer[] players;
            // The set is copied under the lock and the handlers run outside it, so a handler that
            // calls SetupAlarmChan or CloseAlarmChan neither waits on the lock nor changes the set
            // while it is being walked.
            lock (alarmPlayers)
            {
                players = alarmPlayers.ToArray();
            }
            foreach (HaiKangPlayer player in players)
            {
                // A player matches on both login IP and port, so two players logged in to the same
                // device both get the message; a player with no LoginInfo gives null on the left
                // and is skipped while the device IP is set.
                if (player.LoginInfo?.Ip == pAlarmer.sDeviceIP && player.LoginInfo.Port == pAlarmer.wLinkPort)
                {
                    player.MsgCallback(lCommand, ref pAlarmer, pAlarmInfo, dwBufLen, pUser);
                }
            }
        }

        void MsgCallback(int lCommand, ref HaiKangSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser)
        {
            // With no subscriber the message is dropped before any parsing.
            if (OnMessageCallBack == null)
            {
                return;
            }

            DeviceMessageType messageType = DeviceMessageType.None;
            // Both listed command codes map to the same message type; any other code leaves None
            // and nothing is raised.
            switch (lCommand)
            {
                case 4434:
                    {
                        //可视对讲按钮按下报警类型
                        messageType = DeviceMessageType.可视对讲按钮按下报警;
                        HaiKangSDK.NET_BUTTON_DOWN_EXCEPTION_ALARM oAlarm = (HaiKangSDK.NET_BUTTON_DOWN_EXCEPTION_ALARM)Marshal.PtrToStructure(pAlarmInfo, typeof(HaiKangSDK.NET_BUTTON_DOWN_EXCEPTION_ALARM));
                        break;
                    }
                case 4391:
                    {
                        messageType = DeviceMessageType.可视对讲按钮按下报警;
                        break;
                    }
            }

            if (messageType!=DeviceMessageType.None)
            {
                DeviceMessageInfo info = new DeviceMessageInfo();
                info.MessageType = messageType;
                info.DeviceName = pAlarmer.sDeviceName;
                info.DeviceIp = pAlarmer.sDeviceIP;
                info.DevicePort = pAlarmer.wLinkPort;
                // MessageTime is the local time the message was handled, not a time sent by the
                // device.
                info.MessageTime = DateTime.Now;
                OnMessageCallBack.Invoke(this, info);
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
            // Sets the SDK up again if CleanSDK has released it, since the login needs it.
            InitSDK();
            HaiKangSDK.NET_DVR_DEVICEINFO DeviceInfo = new HaiKangSDK.NET_DVR_DEVICEINFO();
            // On success this handle is what the device calls below pass to the SDK; -1 marks
            // failure.
            LoginHandle = HaiKangSDK.NET_DVR_Login(ip, (ushort)port, userName, userPwd, ref DeviceInfo);
            if (LoginHandle == -1)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                return false;
            }
            // LoginInfo is replaced only on success; AlarmCallback matches incoming messages
            // against its Ip and Port.
            LoginInfo = new LoginModel()
            {
                DeviceBrand = PlayerBrand,
                Ip = ip,
                Port = port,
                UserName = userName,
                UserPwd = userPwd
            };
            return true;
        }

        /// <summary>
        ///     注销登陆
        /// </summary>
        [System.Security.SecurityCritical]
        public override void Logout()
        {
            // Failure is recorded in LastErrorCode only; LoginHandle keeps its value.
            bool ret = HaiKangSDK.NET_DVR_Logout_V30(LoginHandle);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
        }

        /// <summary>
        ///     打开预览
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="hWnd"></param>
        /// <param name="isMainStream"></param>
        /// <returns></returns>       
        [System.Security.SecurityCritical]
        public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
        {
            // Convert.ToInt32 accepts a boxed number or a numeric string, so channel 1 can come as
            // 1 or "1"; anything it cannot convert throws.
            int channel = Convert.ToInt32(playProperty);

            HaiKangSDK.NET_DVR_PREVIEWINFO clientinfo = new HaiKangSDK.NET_DVR_PREVIEWINFO();
            clientinfo.hPlayWnd = hWnd;
            clientinfo.lChannel = channel;
            // 0 asks for the main stream and 1 for the sub stream.
            clientinfo.dwStreamType = (uint)(isMainStream ? 0 : 1);
            clientinfo.dwLinkMode = 0;
            clientinfo.bBlocked = true;
            clientinfo.dwDisplayBufNum = 15;

            // No data callback is given, so the SDK decodes into hWnd itself; a negative handle is
            // failure.
            RealHandle = HaiKangSDK.NET_DVR_RealPlay_V40(LoginHandle, ref clientinfo, null, IntPtr.Zero);
            if (RealHandle < 0)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                return false;
            }
            return true;
        }

        /// <summary>
        ///     停止打开预览
        /// </summary>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public override bool Stop()
        {
            bool ret = HaiKangSDK.NET_DVR_StopRealPlay(RealHandle);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            else
            {
                // OnPlayStoped is raised with null arguments, and only when the stop succeeded.
                if (OnPlayStoped != null)
                {
                    OnPlayStoped.Invoke(this, null);
                }
            }
            return ret;
        }

        /// <summary>
        ///     图像抓拍
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public override bool CaptureImage(string fileName)
        {
            bool ret = HaiKangSDK.NET_DVR_CapturePicture(RealHandle, fileName);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        /// <summary>
        ///     开启声音
        /// </summary>
        /// <returns></returns>
        public override bool OpenSound()
        {
            SoundMode soundMode = this.AudioSoundMode;

            // The branch follows AudioSoundMode as last set by a successful SetAudioMode; any
            // other mode returns false without touching LastErrorCode.
            switch (soundMode)
            {
                case SoundMode.Single:
                    {
                        bool ret = HaiKangSDK.NET_DVR_OpenSound(RealHandle);
                        if (!ret)
                        {
                            LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                        }
                        return ret;
                    }
                case SoundMode.Share:
                    {
                        bool ret = HaiKangSDK.NET_DVR_OpenSoundShare(RealHandle);
                        if (!ret)
                        {
                            LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                        }
                        return ret;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        ///     关闭声音
        /// </summary>
        /// <returns></returns>
        public override bool CloseSound()
        {
            SoundMode soundMode = this.AudioSoundMode;

            switch (soundMode)
            {
                case SoundMode.Single:
                    {
                        // Single mode closes with no handle, while share mode closes by
                        // RealHandle, matching NET_DVR_OpenSoundShare.
                        bool ret = HaiKangSDK.NET_DVR_CloseSound();
                        if (!ret)
                        {
                            LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                        }
                        return ret;
                    }
                case SoundMode.Share:
                    {
                        bool ret = HaiKangSDK.NET_DVR_CloseSoundShare(RealHandle);
                        if (!ret)
                        {
                            LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                        }
                        return ret;
                    }
                default:
                    {
                        return false;
                    }
            }

        }
        #endregion

        #region 设备参数与云台控制

        /// <summary>
        /// Returns false without calling the SDK, as SetDvrTime below also does.
        /// </summary>
        public override bool SetChannelName(int channel, string channelName)
        {
            return false;
        }

        public override bool SetDvrTime(DateTime time)
        {
            return false;
        }

        public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
        {
            // Convert.ToUInt32 throws OverflowException for a negative value, so every colour
            // value must be 0 or more; the call goes by LoginHandle and channel, not by the
            // preview.
            bool ret = HaiKangSDK.NET_DVR_SetVideoEffect(LoginHandle, channel, Convert.ToUInt32(bright), Convert.ToUInt32(contrast), Convert.ToUInt32(saturation), Convert.ToUInt32(hue));
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
        {
            // The four values start at 0 and are converted back whether or not the call succeeded;
            // a value above int.MaxValue would make Convert.ToInt32 throw.
            uint brightValue = 0;
            uint contrastValue = 0;
            uint saturationValue = 0;
            uint hueValue = 0;
            bool ret = HaiKangSDK.NET_DVR_GetVideoEffect(LoginHandle, channel, ref brightValue, ref contrastValue, ref saturationValue, ref hueValue);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            bright = Convert.ToInt32(brightValue);
            contrast = Convert.ToInt32(contrastValue);
            saturation = Convert.ToInt32(saturationValue);
            hue = Convert.ToInt32(hueValue);
            return ret;
        }

        public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
        {
            // The command goes to the preview opened by Play (RealHandle), so Play must have
            // succeeded first. isStop becomes 1 or 0 through Convert.ToUInt32, and an unmapped
            // command gives -1, which Convert.ToUInt32 rejects with OverflowException before the
            // SDK is called.
            int ptzCommand = ConvertPTZCommand(command);
            bool ret = HaiKangSDK.NET_DVR_PTZControlWithSpeed(RealHandle, Convert.ToUInt32(ptzCommand), Convert.ToUInt32(isStop), Convert.ToUInt32(speed));
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
        {
            // Also acts on RealHandle; an unmapped preset command or a negative presetIndex ends
            // in an OverflowException from Convert.ToUInt32.
            int presetCommand = ConvertPTZPreset(preset);
            bool ret = HaiKangSDK.NET_DVR_PTZPreset(RealHandle, Convert.ToUInt32(presetCommand), Convert.ToUInt32(presetIndex));
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        /// <summary>
        /// Maps each of the fourteen direction, zoom, iris and focus commands to the SDK's code;
        /// any other value returns -1.
        /// </summary>
        private int ConvertPTZCommand(PTZCommand command)
        {
            int ptzCommand = -1;
            switch (command)
            {
                case PTZCommand.Left:
                    ptzCommand = 23;
                    break;
                case PTZCommand.LeftUp:
                    ptzCommand = 25;
                    break;
                case PTZCommand.Up:
                    ptzCommand = 21;
                    break;
                case PTZCommand.RightUp:
                    ptzCommand = 26;
                    break;
                case PTZCommand.Right:
                    ptzCommand = 24;
                    break;
                case PTZCommand.RightDown:
                    ptzCommand = 28;
                    break;
                case PTZCommand.Down:
                    ptzCommand = 22;
                    break;
                case PTZCommand.LeftDown:
                    ptzCommand = 27;
                    break;
                case PTZCommand.ZoomIn:
                    ptzCommand = 11;
                    break;
                case PTZCommand.ZoomOut:
                    ptzCommand = 12;
                    break;
                case PTZCommand.IrisOpen:
                    ptzCommand = 15;
                    break;
                case PTZCommand.IrisClose:
                    ptzCommand = 16;
                    break;
                case PTZCommand.FocusFar:
                    ptzCommand = 14;
                    break;
                case PTZCommand.FocusNear:
                    ptzCommand = 13;
                    break;
            }
            return ptzCommand;
        }

        /// <summary>
        /// Only SetPreset and GotoPreset are mapped; any other command returns -1.
        /// </summary>
        private int ConvertPTZPreset(PresetCommand command)
        {
            int presetCommand = -1;
            switch (command)
            {
                case PresetCommand.SetPreset:
                    presetCommand = 8;
                    break;
                case PresetCommand.GotoPreset:
                    presetCommand = 39;
                    break;
            }
            return presetCommand;
        }

        #endregion

        #region 录像回放

        /// <summary>
        /// Copies date and time to the second; milliseconds are dropped, so 10:00:05.900 is sent as
        /// 10:00:05.
        /// </summary>
        private HaiKangSDK.NET_DVR_TIME ConvertFromDate(DateTime date)
        {
            HaiKangSDK.NET_DVR_TIME decDate = new HaiKangSDK.NET_DVR_TIME();
            decDate.dwYear = (uint)date.Year;
            decDate.dwMonth = (uint)date.Month;
            decDate.dwDay = (uint)date.Day;
            decDate.dwHour = (uint)date.Hour;
            decDate.dwMinute = (uint)date.Minute;
            decDate.dwSecond = (uint)date.Second;
            return decDate;
        }


        /// <summary>
        /// Search results of this player, keyed by the strings QueryFile returns;
        /// PlayBackByRecordFile and DownloadByRecordFile look records up here, so a key is good
        /// only until the next QueryFile.
        /// </summary>
        private Dictionary<string, HaiKangSDK.NET_DVR_FINDDATA_V30> fileList = new Dictionary<string, HaiKangSDK.NET_DVR_FINDDATA_V30>();


        /// <summary>
        ///     查询录像文件
        /// </summary>
        /// <param name="playProperty"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
        {
            // The map is cleared before the search, so keys from an earlier search stop working
            // even if this one fails and returns null.
            fileList.Clear();
            HaiKangSDK.NET_DVR_FILECOND struFileCond = new HaiKangSDK.NET_DVR_FILECOND();
            HaiKangSDK.NET_DVR_TIME struTimeStart = ConvertFromDate(startTime);
            HaiKangSDK.NET_DVR_TIME struTimeEnd = ConvertFromDate(endTime);
            struFileCond.struStartTime = struTimeStart;
            struFileCond.struStopTime = struTimeEnd;
            struFileCond.lChannel = Convert.ToInt32(playProperty);
            struFileCond.dwIsLocked = 0;
            struFileCond.dwFileType = 0xff;
            struFileCond.dwUseCardNo = 0;
            struFileCond.sCardNumber = new byte[32];
            int findHandle = HaiKangSDK.NET_DVR_FindFile_V30(LoginHandle, ref struFileCond);
            // A handle of -1 means the search could not start; then null is returned, not an empty
            // collection.
            if (findHandle == -1)
            {
                return null;
            }
            int idx = 0;
            // Code 1000 feeds the loop and 1002 (still searching) just polls again without delay, so
            // this spins until the search finishes. Any other status, an end or a failure, ends it.
            while (true)
            {
                HaiKangSDK.NET_DVR_FINDDATA_V30 FindData = new HaiKangSDK.NET_DVR_FINDDATA_V30();
                int findResult = HaiKangSDK.NET_DVR_FindNextFile_V30(findHandle, ref FindData);
                if (findResult == 1000)
                {
                    DateTime fileStart = StructToDateTime(FindData.struStartTime);
                    DateTime fileEnd = StructToDateTime(FindData.struStopTime);
                    // The key joins the running index, start and end with commas, the times as
                    // yyyy-MM-dd HH:mm:ss; the leading index keeps two files with equal times from
                    // colliding in the dictionary.
                    string key = string.Concat(idx, ",", fileStart.ToString("yyyy-MM-dd HH:mm:ss"), ",", fileEnd.ToString("yyyy-MM-dd HH:mm:ss"));
                    fileList.Add(key, FindData);
                    idx++;
                }
                else if (findResult != 1002)
                {
                    break;
                }

            }
            // The search handle is closed on every way out of the loop.
            HaiKangSDK.NET_DVR_FindClose_V30(findHandle);
            // Keys is a live view of the dictionary, so the returned collection changes when the
            // next QueryFile clears and refills it.
            return fileList.Keys;
        }

        public override bool StopPlayBack()
        {
            bool ret = HaiKangSDK.NET_DVR_StopPlayBack(FileHandle);
            if (ret)
            {
                // The SDK may hand the stopped handle to another playback, so it is not kept.
                FileHandle = -1;
            }
            return ret;
        }

        public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
        {
            // Handle 0 is valid for the SDK; -1 marks no playback.
            if (FileHandle >= 0)
            {
                //如果以前正在回放的话，需要先停止，再开启新的回放
                HaiKangSDK.NET_DVR_StopPlayBack(FileHandle);
            }
            // The key must come from this player's latest QueryFile; an unknown key throws
            // KeyNotFoundException, and by then any earlier playback has already been stopped.
            HaiKangSDK.NET_DVR_FINDDATA_V30 pFindData =  fileList[recordFileInfoKey];

            String fileName = pFindData.sFileName;
            // The record is opened by its file name on the recorder; a negative handle returns
            // false.
            FileHandle = HaiKangSDK.NET_DVR_PlayBackByName(LoginHandle, fileName, hWnd);
            if (FileHandle >= 0)
            {
                uint dwOutValue = 0;
                return HaiKangSDK.NET_DVR_PlayBackControl(FileHandle, 1, 0, ref dwOutValue);//开始录像回放
            }
            return false;
        }

        public override bool RealCapturePicture(string sPicFileName)
        {
            // The name is sPicFileName with HIK_, the time as yyyyMMddHHmmss and .bmp appended, so
            // the prefix should end with a path separator; two captures in the same second get the
            // same name.
            return HaiKangSDK.NET_DVR_CapturePicture(RealHandle, sPicFileName + "HIK_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp");
        }

        public override int GetPlayFileTotalTime()
        {
            uint dwOutValue = 0;
            // dwOutValue starts at 0 and is returned whether or not the call succeeded.
            bool ret = HaiKangSDK.NET_DVR_PlayBackControl(FileHandle, 17, 0, ref dwOutValue);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return (int)dwOutValue;
        }

        public override int GetPlayFileCurrentTime()
        {
            uint dwOutValue = 0;
            // Same pattern as GetPlayFileTotalTime, with another control code.
            bool ret = HaiKangSDK.NET_DVR_PlayBackControl(FileHandle, 14, 0, ref dwOutValue);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return (int)dwOutValue;
        }

        public override bool SetPlayFilePos(float pos)
        {
            uint dwOutValue = 0;
            // The float is cut to a whole number, so 37.9 is sent as 37.
            return HaiKangSDK.NET_DVR_PlayBackControl(FileHandle, 12, (uint)pos, ref dwOutValue);
        }

        public override int GetPlayFilePos()
        {
            uint dwOutValue = 0;
            // The call's result is ignored; the returned value is whatever dwOutValue holds,
            // starting at 0.
            HaiKangSDK.NET_DVR_PlayBackControl(FileHandle, 13, 0, ref dwOutValue);
            return (int)dwOutValue;
        }


        public override DateTime GetPlayBackOsdTime()
        {
            HaiKangSDK.NET_DVR_TIME outValue = new HaiKangSDK.NET_DVR_TIME();
            bool isSuccess = HaiKangSDK.NET_DVR_GetPlayBackOsdTime(FileHandle, ref outValue);

            if (isSuccess)
            {
                return StructToDateTime(outValue);
            }
            // DateTime.MinValue stands for failure, so callers compare against it.
            return DateTime.MinValue;
        }

        public override bool PlayBackByTime(int channel, DateTime beg, DateTime end, IntPtr hWnd)
        {
            // Any earlier playback is stopped first and that stop's result ignored, so FileHandle
            // is replaced even if the stop fails.
            if (FileHandle >= 0)
            {
                HaiKangSDK.NET_DVR_StopPlayBack(FileHandle);
            }
            HaiKangSDK.NET_DVR_TIME struStartTime = ConvertFromDate(beg);
            HaiKangSDK.NET_DVR_TIME struStopTime = ConvertFromDate(end);
            // The range reaches the recorder to the second, since ConvertFromDate drops
            // milliseconds.
            FileHandle = HaiKangSDK.NET_DVR_PlayBackByTime(LoginHandle, channel, ref struStartTime, ref struStopTime, hWnd);
            if (FileHandle < 0)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                return false;
            }
            // Like playback by name, it opens paused until control code 1 starts it.
            return PlayBackControl(1, 0);
        }

        public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
        {
            if (FileHandle >= 0)
            {
                HaiKangSDK.NET_DVR_StopPlayBack(FileHandle);
            }
            // Plays a file from the local disk and takes no LoginHandle.
            FileHandle = HaiKangSDK.NET_DVR_PlayBackLocalFile(filePath, hWnd);
            if (FileHandle < 0)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                return false;
            }
            return PlayBackControl(1, 0);
        }

        /// <summary>
        /// Sends a control code to the current playback: 3 pause, 4 resume, 5 faster, 6 slower,
        /// 7 normal speed, 8 one frame, 18 jump to a played time in seconds.
        /// </summary>
        private bool PlayBackControl(uint controlCode, uint inValue)
        {
            uint dwOutValue = 0;
            bool ret = HaiKangSDK.NET_DVR_PlayBackControl(FileHandle, controlCode, inValue, ref dwOutValue);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        public override bool PausePlayBack(bool isPause)
        {
            return PlayBackControl(isPause ? 3u : 4u, 0);
        }

        public override bool FastPlayBack()
        {
            return PlayBackControl(5, 0);
        }

        public override bool SlowPlayBack()
        {
            return PlayBackControl(6, 0);
        }

        public override bool NormalPlayBack()
        {
            return PlayBackControl(7, 0);
        }

        public override bool StepPlayBack(bool IsStop)
        {
            // Each call shows one more frame; IsStop leaves single frame mode and plays on.
            return PlayBackControl(IsStop ? 4u : 8u, 0);
        }

        public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
        {
            // The recorder seeks by time only; offsetbyte is not used.
            return PlayBackControl(18, offsettime);
        }

        public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
        {
            HaiKangSDK.NET_DVR_FINDDATA_V30 pFindData = fileList[recordFileInfoKey];
            // Downloads the recorder file behind a QueryFile key to the local fileName; an unknown
            // key throws KeyNotFoundException, and DownloadHandle is kept for StopDownload.
            DownloadHandle = HaiKangSDK.NET_DVR_DownloadByName(LoginHandle, pFindData.sFileName, fileName);
            if (DownloadHandle < 0)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                return false;
            }
            return true;
        }

        public override bool StopDownload()
        {
            bool ret = HaiKangSDK.NET_DVR_StopDownload(DownloadHandle);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        public override bool SetAudioMode(SoundMode mode)
        {
            // AudioSoundMode, which OpenSound and CloseSound branch on, changes only if the SDK
            // accepts the mode; the enum's value is passed straight through.
            if (HaiKangSDK.NET_DVR_SetAudioMode((uint)mode))
            {
                AudioSoundMode = mode;
                return true;
            }
            return false;
        }
        #endregion
        #region 屏幕回调
        /// <summary>
        /// -1 until StartVoice succeeds; StopVoice passes whatever value it holds.
        /// </summary>
        private int _voiceHandle = -1;
        /// <summary>
        /// -1 until SetupAlarmChan succeeds; CloseAlarmChan closes by this handle.
        /// </summary>
        private int alarmHandle = -1;

        public override bool StartVoice(int channel)
        {
            // On success the handle is kept for StopVoice; -1 is failure.
            _voiceHandle = HaiKangSDK.NET_DVR_StartVoiceCom_V30(LoginHandle, (uint)channel, true, null, IntPtr.Zero);
            if (_voiceHandle == -1)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                return false;
            }
            return true;
        }

        public override bool StopVoice()
        {
            bool ret = HaiKangSDK.NET_DVR_StopVoiceCom(_voiceHandle);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        public override bool StartVoice_MR(int channel)
        {
            // Always returns false without calling the SDK.
            return false;
        }


        public override int AddVoiceBroadcastDVR(int channel)
        {
            // Returns the SDK's result as it is: -1 on failure with LastErrorCode set, otherwise
            // the value later handed to DelVoiceBroadcastDVR.
            int ret = HaiKangSDK.NET_DVR_AddDVR_V30(LoginHandle, (UInt32)channel);
            if (ret == -1)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        public override bool DelVoiceBroadcastDVR(int addResult)
        {
            // Defers to RealPlayerBase; no SDK call is made here.
            return base.DelVoiceBroadcastDVR(addResult);
        }

        public override bool ClientAudioStart()
        {
            // The empty callback is kept in a static field, so the garbage collector does not
            // reclaim it while the SDK still calls it.
            bool ret = HaiKangSDK.NET_DVR_ClientAudioStart_V30(m_fclientAudio, System.IntPtr.Zero);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        private static readonly HaiKangSDK.CLIENTAUDIOCALLBACK m_fclientAudio = (p, len, pUser) => { };

        public override bool ClientAudioStop()
        {
            // Returns the SDK's result without recording an error code.
            return HaiKangSDK.NET_DVR_ClientAudioStop();
        }

        /// <summary>
        /// Listener handle from StartListen, read by StopListen; 0 until StartListen runs.
        /// </summary>
        private int listen;
        private HaiKangSDK.MSGCallBack m_flistenData;
        /// <summary>
        /// Messages from this listener go straight to this player's MsgCallback, without the IP and
        /// port match that AlarmCallback applies; m_flistenData is created once per player and
        /// reused.
        /// </summary>
        public override bool StartListen(string localIp, int port)
        {
            // The delegate is kept in a field, so it is not collected while the listener is still
            // running.
            listen = HaiKangSDK.NET_DVR_StartListen_V30(localIp, (ushort)port, m_flistenData ??= new HaiKangSDK.MSGCallBack(MsgCallback), IntPtr.Zero);
            if (listen == -1)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                return false;
            }
            return true;
        }

        public override bool StopListen()
        {
            // Returns the SDK's result without recording an error code.
            return HaiKangSDK.NET_DVR_StopListen_V30(listen);
        }

        public override bool DeviceCaptureImage(object channel, string fileName)
        {
            HaiKangSDK.NET_DVR_JPEGPARA pJpegPara = new HaiKangSDK.NET_DVR_JPEGPARA();
            pJpegPara.wPicQuality = 5; /* 图像质量 Image quality */
            pJpegPara.wPicSize = 1; /* 抓图分辨率 Picture size: 0xff-Auto(使用当前码流分辨率) */
            // channel is unboxed with a cast, so it must be a boxed int; a string or long throws
            // InvalidCastException, unlike Play's Convert.ToInt32. The device takes the snapshot
            // through LoginHandle and needs no running preview.
            bool ret = HaiKangSDK.NET_DVR_CaptureJPEGPicture(LoginHandle, (int)channel, ref pJpegPara, fileName);

            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }

            return ret;
        }

        public override bool SetupAlarmChan()
        {
            // alarmHandle is overwritten on each call, so a second arming replaces the handle
            // CloseAlarmChan will close.
            alarmHandle = HaiKangSDK.NET_DVR_SetupAlarmChan_V30(LoginHandle);
            if (alarmHandle == -1)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
                return false;
            }
            // The player joins the set only after the SDK accepts, so AlarmCallback never
            // dispatches to a player whose arming failed; as a set it never holds the player
            // twice. The static set keeps a strong reference, so an armed player stays reachable,
            // and its finalizer cannot run, until CloseAlarmChan.
            lock (alarmPlayers)
            {
                alarmPlayers.Add(this);
            }
            return true;
        }

        public override bool CloseAlarmChan()
        {
            // The player leaves the set before the SDK close, so no further message reaches it
            // even if the close fails.
            lock (alarmPlayers)
            {
                alarmPlayers.Remove(this);
            }
            bool ret = HaiKangSDK.NET_DVR_CloseAlarmChan_V30(alarmHandle);
            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        public override bool DeviceCaptureImageByte(object channel, string fileName, byte[] picBuffer, uint picSize, ref uint dataSize)
        {
            HaiKangSDK.NET_DVR_JPEGPARA pJpegPara = new HaiKangSDK.NET_DVR_JPEGPARA();
            pJpegPara.wPicQuality = 5; /* 图像质量 Image quality */
            pJpegPara.wPicSize = 1; /* 抓图分辨率 Picture size: 0xff-Auto(使用当前码流分辨率) */
            // Writes the JPEG into the caller's picBuffer, whose size picSize tells the SDK;
            // dataSize receives the number of bytes written. channel must be a boxed int, as in
            // DeviceCaptureImage.
            bool ret = HaiKangSDK.NET_DVR_CaptureJPEGPicture_NEW(LoginHandle, (int)channel, ref pJpegPara, picBuffer, picSize, ref dataSize);

            if (!ret)
            {
                LastErrorCode = HaiKangSDK.NET_DVR_GetLastError();
            }

            return ret;

        }

        #endregion
    }
}
