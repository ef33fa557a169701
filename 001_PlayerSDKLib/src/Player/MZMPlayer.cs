/*
 * Drives one device through two layers: MZMSDK handles login, live forwarding, record search,
 * playback and download over the network, while ShenGuangPlaySDK decodes the data and draws it to
 * a window on a per-player decoder port. All instances share sessions through the static
 * LoginedList, keyed by device IP, so several players reuse one login handle. A session closes
 * only when no player or stream is left on it. Calls are expected in this order: Login, then Play,
 * or QueryFile followed by PlayBackByRecordFile, then Stop or StopPlayBack, then Logout.
 */
using System;
using System.Collections.Generic;
using PlayerSDKLib.SDKWrapper;

namespace PlayerSDKLib.Player
{
    public class MZMPlayer : RealPlayerBase 
    {
        /// <summary>
        /// Static, so every instance sees the same list: one entry per logged-in IP, with its
        /// handle, open streams and players.
        /// </summary>
        static List<LoginedItem> LoginedList = new List<LoginedItem>();
        /// <summary>
        /// Each Login takes the current value and increments it, so the first login gets decoder
        /// port 1 and the second gets port 2, whether or not the session was reused.
        /// </summary>
        static int nextPort = 1;
        /// <summary>
        /// Live and playback data callback, held in a field so the delegate handed to native code
        /// stays reachable while this player lives.
        /// </summary>
        MZMSDK.DataPlayCallBack dataBack;
        /// <summary>
        /// The download's callback, kept for the same reason.
        /// </summary>
        MZMSDK.DataPlayCallBack downloadBack;
        /// <summary>
        /// The exception callback last registered; the registration is one for the whole SDK, so
        /// the field is static and the newest delegate stays alive.
        /// </summary>
        static MZMSDK.NetExceptionCallBack exceptionBack;
        /// <summary>
        /// Decoder port for every ShenGuangPlaySDK call made by this player; it stays 1 until Login
        /// assigns a port from nextPort.
        /// </summary>
        int decodePort = 1;
        /// <summary>
        /// Records found by the last QueryFile, keyed by the strings it returned; record playback
        /// and download look them up here.
        /// </summary>
        Dictionary<string, MZMSDK.FILE_INFO> fileList = new Dictionary<string, MZMSDK.FILE_INFO>();
        /// <summary>
        /// Unix epoch, used to convert DateTime values to and from the SDK's second counts without
        /// any time zone conversion.
        /// </summary>
        DateTime subTime = new DateTime(1970, 1, 1, 0, 0, 0);
        /// <summary>
        /// A failed exception-callback registration only sets LastErrorCode, so the constructor
        /// does not report it in any other way.
        /// </summary>
        public MZMPlayer()
        {
            InitSDK();
            dataBack = new MZMSDK.DataPlayCallBack(RealBack);
            downloadBack = new MZMSDK.DataPlayCallBack(DataPlayCallBack);
            exceptionBack = new MZMSDK.NetExceptionCallBack(MZMNetExceptionCallBack);
            bool ret = MZMSDK.NS_NET_ExceptionCallBack(0, IntPtr.Zero, exceptionBack, IntPtr.Zero);
            if (!ret)
            {
                LastErrorCode = MZMSDK.NS_NET_GetLastErr();
            }
            this.PlayerBrand = PlayerBrand.MZM;
        }
        public void MZMNetExceptionCallBack(int Type, int UserID, int Handle, IntPtr pUser)
        {

        }
        /// <summary>
        /// Calls NS_NET_Initate only while this instance's IsInited is false and stores the result,
        /// so a failed start is tried again on the next call.
        /// </summary>
        public override bool InitSDK()
        {
            if (!IsInited)
            {
                IsInited = MZMSDK.NS_NET_Initate();

            }
            return IsInited;
        }
        /// <summary>
        /// Both live view and record playback pass dataBack, so their data all lands here; any
        /// exception is swallowed so nothing reaches the native caller.
        /// </summary>
        void RealBack(int PlayHandle, int DataType, IntPtr pBuffer, int BufferSize, IntPtr pUser)
        {
            try
            {
                // Retries every 500 ms for as long as the decoder's buffer is full, which blocks
                // the SDK thread calling in; the same buffer is sent again each time. Data refused
                // for another reason (the port not open or stopped) is dropped.
                while (!ShenGuangPlaySDK.OV_Play_InputData(decodePort, pBuffer, BufferSize)
                    && ShenGuangPlaySDK.OV_Play_GetLastError() == ShenGuangPlaySDK.OV_PLAY_ERROR_BUFFER_FULL)
                {
                    System.Threading.Thread.Sleep(500);
                }

            }
            catch (Exception)
            { }


        }
        /// <summary>
        /// The session list is static, so a successful NS_NET_Clear empties it for every player,
        /// not only this one; IsInited is reset whether or not the call succeeds.
        /// </summary>
        public override void CleanSDK()
        {
            if (IsInited)
            {
                bool ret = MZMSDK.NS_NET_Clear();
                if (ret)
                {
                    LoginedList.Clear();
                }
                IsInited = false;
            }

        }

        /// <summary>
        /// If LoginedList already holds the IP (exact string match), the session is reused and port
        /// and credentials are ignored. Otherwise the method logs in and records a new session.
        /// Either way this player gets a new decoder port.
        /// </summary>
        public override bool Login(string ip, int port, string userName, string userPwd)
        {
            MZMSDK.USER_PRIVILEGE userPrivilege = new MZMSDK.USER_PRIVILEGE();
            MZMSDK.NVR_SYS_INFO sysInfo = new MZMSDK.NVR_SYS_INFO();
            LoginedItem item = LoginedList.Find((ee)=>{return ee.Ip==ip; });
            if (item==null)
            {
                int tryCount = 0;
                int loginHandle=-1;
                // A handle of zero means failure. For NET_DVR_USER_LOGON or 2117 the login is
                // retried at once with no delay, and the fifth such failure returns false, so at
                // most five calls are made. Any other error returns false on its first occurrence.
                while(true)
                {
                    loginHandle = MZMSDK.NS_NET_Login(ip, port, userName, userPwd, ref userPrivilege, ref sysInfo);
                    if(loginHandle!=0)
                    {
                        break; 
                    }
                    LastErrorCode = MZMSDK.NS_NET_GetLastErr();
                    if (LastErrorCode==(int)MZMSDK.SDK_ErrorCode.NET_DVR_USER_LOGON||LastErrorCode==2117)
                    {
                        tryCount++;
                        if(tryCount>=5)
                        {
                            return false;
                        }
                    }
                    else
                        return false;
                }
                // Port and handle are assigned only after a successful login, so a failed Login
                // leaves this player's earlier values in place.
                decodePort = MZMPlayer.nextPort;
                MZMPlayer.nextPort++;
                LoginHandle = loginHandle;

                item = new LoginedItem();
                item.Ip = ip;
                item.LoginHandle = LoginHandle;
                item.PlayedList = new List<PlayedItem>();
                item.Players = new HashSet<RealPlayerBase> { this };
                LoginedList.Add(item);
                return true;
            }
            else
            {
                // The player joins the session's Players set, so Logout keeps the shared handle
                // open while this player still uses it.
                decodePort = MZMPlayer.nextPort;
                MZMPlayer.nextPort++;
                LoginHandle = item.LoginHandle;
                item.Players.Add(this);
                return true;
            }
       
        }

        public override void Logout()
        {
            LoginedItem item = LoginedList.Find((ee) => { return ee.LoginHandle == LoginHandle; });
            if (item != null)
            {
                // A session that still has live streams or another logged-in player is left open, so
                // Logout does nothing more until each stream has been stopped with Stop and the last
                // player logs out.
                item.Players.Remove(this);
                if (item.PlayedList.Count > 0 || item.Players.Count > 0)
                    return;
                // If the SDK logout fails, the session stays in LoginedList with this player
                // already removed from it.
                bool ret = MZMSDK.NS_NET_Logout(LoginHandle);
                if (!ret)
                {
                    LastErrorCode = MZMSDK.NS_NET_GetLastErr();
                    return;
                }
                LoginedList.Remove(item);
            }
        }

        /// <summary>
        /// The channel comes from Convert.ToInt32, so playProperty can be a number or a numeric
        /// string; main stream maps to rate type 0 and sub stream to 1.
        /// </summary>
        public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
        {
            int channel = Convert.ToInt32(playProperty);

            LoginedItem item = LoginedList.Find((ee) => { return ee.LoginHandle == LoginHandle; });
            int streamType = 0;//默认主码流打开
            if(isMainStream)
                streamType = 0;
            else
                streamType=1;
            // This instance's earlier stream is stopped first, since RealHandle holds only one.
            if (item != null && item.PlayedList.Exists((ee) => { return ee.Player == this; }))
                Stop();
            MZMSDK.TRANSPOND_INFO trans_info = new MZMSDK.TRANSPOND_INFO();
            trans_info.channel = channel;
            trans_info.rate_type = streamType;
            // Stream data arrives through dataBack into RealBack, which feeds decodePort; the decoder
            // on that port is opened only after this call returns.
            RealHandle = MZMSDK.NS_NET_VideoTranspondStart(LoginHandle, dataBack, ref trans_info, hWnd, IntPtr.Zero);
            // A zero handle means failure. An invalid-handle error logs out the shared session and
            // removes it, which affects every player using that handle.
            if (RealHandle == 0)
            {
                LastErrorCode = MZMSDK.NS_NET_GetLastErr();
                if (LastErrorCode == (int)MZMSDK.SDK_ErrorCode.NET_DVR_INVALID_HANDLE)//未登录错误 直接退出本次登录
                {
                    MZMSDK.NS_NET_Logout(LoginHandle);
                    LoginedList.Remove(item);


                }

                return false;
            }

            // Sets up the decoder in realtime mode with a buffer of 2 * 1024 * 1024 = 2,097,152
            // bytes. The results of the first two calls are overwritten, so the method returns
            // only the OV_Play_Play result.
            bool b = ShenGuangPlaySDK.OV_Play_SetStreamOpenMode(decodePort, (int)ShenGuangPlaySDK.OV_PLAY_MODE.OV_STREAM_MODE_REALTIME);
            b = ShenGuangPlaySDK.OV_Play_OpenStream(decodePort, IntPtr.Zero, 0, 2 * 1024 * 1024);
            b = ShenGuangPlaySDK.OV_Play_Play(decodePort, hWnd);

            // Keeps the session open in Logout while this stream runs; Stop removes the entry.
            PlayedItem played = new PlayedItem();
            played.PlayedChanel = channel;
            played.Player = this;
            item.PlayedList.Add(played);
            return b;
        }

        /// <summary>
        /// On success, removes the PlayedItem that matches RealHandle and raises OnPlayStoped with
        /// null event data. The decoder port is stopped whatever the network result, but only the
        /// network stop decides the return value.
        /// </summary>
        public override bool Stop()
        {

            bool ret = MZMSDK.NS_NET_VideoTranspondStop(RealHandle);
            if (ret)
            {
                LoginedItem item = LoginedList.Find((ee) => { return ee.LoginHandle == LoginHandle; });
                PlayedItem played = item.PlayedList.Find((ee) => { return ee.Player.RealHandle == RealHandle; });
                if (played != null)
                    item.PlayedList.Remove(played);
                if (OnPlayStoped != null)
                    OnPlayStoped(this, null);
            }
            ShenGuangPlaySDK.OV_Play_Stop(decodePort);
            return ret;
        }

        public override bool CaptureImage(string fileName)
        {
            return ShenGuangPlaySDK.OV_Play_GetCurrentImage(decodePort, fileName);
        }

        public override bool OpenSound()
        {
            return ShenGuangPlaySDK.OV_Play_PlaySound(decodePort);
        }

        public override bool CloseSound()
        {
            return ShenGuangPlaySDK.OV_Play_StopSound(decodePort);
        }

        public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
        {
            throw new NotImplementedException();
        }

        public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
        {
            throw new NotImplementedException();
        }

        public override bool SetDvrTime(DateTime time)
        {
            throw new NotImplementedException();
        }

        public override bool SetChannelName(int channel, string channelName)
        {
            throw new NotImplementedException();
        }

        public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
        {
            throw new NotImplementedException();
        }

        public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Both bounds become whole seconds since subTime, truncated to int; for example, one day
        /// after subTime becomes 86400.
        /// </summary>
        public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
        {
            MZMSDK.SEARCH_COND cond = new MZMSDK.SEARCH_COND();
            cond.channel = Convert.ToInt32(playProperty);
            cond.start_time = (int)startTime.Subtract(subTime).TotalSeconds;
            cond.end_time = (int)endTime.Subtract(subTime).TotalSeconds;
            cond.type = 0;//0:全部 1：定时录像 2：报警录像 3：手动录像

            QueryHandle = MZMSDK.NS_NET_SearchFile(LoginHandle, ref cond);
            // Cleared before each search, so keys from an earlier query stop working. The returned
            // Keys collection is a live view of this dictionary and changes when it does.
            fileList.Clear();
            int index = 0;
            while (true)
            {
                MZMSDK.FILE_INFO info = new MZMSDK.FILE_INFO();
                int result = MZMSDK.NS_NET_SearchNextFile(QueryHandle, ref info);
                if (result == 0)//成功
                {
                    // Start and end times of the recording, both read as epoch seconds.
                    TimeSpan timeSpanEnd = TimeSpan.FromSeconds(info.end_time);
                    DateTime endTm = subTime + timeSpanEnd;

                    TimeSpan timeSpanStart = TimeSpan.FromSeconds(info.start_time);
                    DateTime startTm = subTime + timeSpanStart;
                    // Key format is "index,start,end", for example
                    // "0,2020-01-01 07:00:00,2020-01-01 08:00:00"; the index makes each key unique,
                    // so Add never throws on a duplicate.
                    string key = index + "," + startTm.ToString("yyyy-MM-dd HH:mm:ss") + "," + endTm.ToString("yyyy-MM-dd HH:mm:ss");
                    fileList.Add(key, info);
                    index++;
                }
                else if (result != 2)
                {
                    break;
                }

            }


            MZMSDK.NS_NET_SearchFileClose(QueryHandle);
            return fileList.Keys;
        }

        /// <summary>
        /// The key must come from the latest QueryFile, or the dictionary indexer throws
        /// KeyNotFoundException. Any playback still on FileHandle is stopped first.
        /// </summary>
        public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
        {
            if (FileHandle != 0)
            {
                MZMSDK.NS_NET_PlayBackStop(FileHandle);
            }
            MZMSDK.FILE_INFO info = fileList[recordFileInfoKey];
            // Playback data also goes through dataBack into RealBack and decodePort; here -1 is
            // treated as failure.
            FileHandle = MZMSDK.NS_NET_PlayBackStartByName(LoginHandle, ref info, 0, dataBack, hWnd, IntPtr.Zero);

            if (FileHandle == -1)
            {
                LastErrorCode = MZMSDK.NS_NET_GetLastErr();
                return false;
            }
            bool b = ShenGuangPlaySDK.OV_Play_SetStreamOpenMode(decodePort, (int)ShenGuangPlaySDK.OV_PLAY_MODE.OV_STREAM_MODE_PLAYBACK);
            b = ShenGuangPlaySDK.OV_Play_OpenStream(decodePort, IntPtr.Zero, 0, 2 * 1024 * 1024);
            b = ShenGuangPlaySDK.OV_Play_Play(decodePort, hWnd);
            return b;
        }

        /// <summary>
        /// Stops only the network playback; the decoder on decodePort is not touched here.
        /// </summary>
        public override bool StopPlayBack()
        {
            return MZMSDK.NS_NET_PlayBackStop(FileHandle);
        }

        /// <summary>
        /// Looks up the record like PlayBackByRecordFile and starts a download to fileName; only a
        /// -1 handle counts as failure.
        /// </summary>
        public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
        {
            MZMSDK.FILE_INFO info = fileList[recordFileInfoKey];
            DownloadHandle = MZMSDK.NS_NET_DownloadStart(LoginHandle, ref info, downloadBack, fileName, IntPtr.Zero);

            if (DownloadHandle == -1)
            {
                return false;
            }
            return true;
        }

        void DataPlayCallBack(int PlayHandle, int DataType, IntPtr pBuffer, int BufferSize, IntPtr pUser)
        {

        }
        public override bool StopDownload()
        {
            return MZMSDK.NS_NET_DownloadStop(DownloadHandle);
        }

        /// <summary>
        /// Pause, frame step and the speed methods act on the local decoder port, not on the
        /// network playback handle; each speed call sets a fixed rate.
        /// </summary>
        public override bool PausePlayBack(bool isPause)
        {
            return ShenGuangPlaySDK.OV_Play_Pause(decodePort, isPause);
        }


        public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
        {
            throw new NotImplementedException();
        }

        public override bool StepPlayBack(bool IsStop)
        {
            return ShenGuangPlaySDK.OV_Play_FrameStep(decodePort);
        }

        public override bool FastPlayBack()
        {

            return ShenGuangPlaySDK.OV_Play_SetPlaySpeed(decodePort, ShenGuangPlaySDK.OV_PLAY_SPEED.OV_SPEED_FAST_2);
        }

        public override bool SlowPlayBack()
        {
            return ShenGuangPlaySDK.OV_Play_SetPlaySpeed(decodePort, ShenGuangPlaySDK.OV_PLAY_SPEED.OV_SPEED_SLOW_2);
        }

        public override bool NormalPlayBack()
        {
            return ShenGuangPlaySDK.OV_Play_SetPlaySpeed(decodePort, ShenGuangPlaySDK.OV_PLAY_SPEED.OV_SPEED_NORMAL);
        }

        /// <summary>
        /// 实时预览图片抓拍
        /// </summary>
        /// <param name="sPicFileName">抓拍文件存储路径</param>
        /// <returns>成功返回true，失败返回false</returns>
        public override bool RealCapturePicture(string sPicFileName)
        {

            // A path ending in a backslash is taken as a folder and gets the name MZM_ plus local
            // time as yyyyMMddHHmmss plus .bmp. An empty string takes this branch too, since
            // LastIndexOf returns -1 and Length - 1 is -1, which leaves only the generated name.
            if (sPicFileName.LastIndexOf("\\") == sPicFileName.Length - 1)
                return ShenGuangPlaySDK.OV_Play_GetCurrentImage(decodePort, sPicFileName + "MZM_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp");
            else
                return ShenGuangPlaySDK.OV_Play_GetCurrentImage(decodePort, sPicFileName);

        }
        /// <summary>
        /// 抓拍后获取文件总时长
        /// </summary>
        /// <returns>文件播放总时长s</returns>
        public override int GetPlayFileTotalTime()
        {
            return ShenGuangPlaySDK.OV_Play_GetFileTime(decodePort);
        }
        /// <summary>
        /// 抓拍后获取文件当前时长
        /// </summary>
        /// <returns>文件播放当前时长</returns>
        public override int GetPlayFileCurrentTime()
        {
            return ShenGuangPlaySDK.OV_Play_GetPlayedTime(decodePort);
        }
        /// <summary>
        /// pos is truncated toward zero, so 42.9 becomes 42, and goes to the network playback
        /// handle, while GetPlayFilePos reads from the decoder.
        /// </summary>
        public override bool SetPlayFilePos(float pos)
        {
            return MZMSDK.NS_NET_SetPlayBackPos(FileHandle, (int)pos);
        }

        /// <summary>
        /// Gives played time as a whole percentage of the decoder's total file time: 30 of 120
        /// gives 30 / 120 * 100 = 25. The division is done in float, so a total of 0 does not
        /// throw.
        /// </summary>
        public override int GetPlayFilePos()
        {
            float playPos = ShenGuangPlaySDK.OV_Play_GetPlayedTime(decodePort);
            float fileTotalTime = ShenGuangPlaySDK.OV_Play_GetFileTime(decodePort);
            float pos = playPos / fileTotalTime * 100;
            return (int)pos;
        }

        public override DateTime GetPlayBackOsdTime()
        {
            throw new NotImplementedException();
        }

        public override bool SetAudioMode(SoundMode mode)
        {
            throw new NotImplementedException();
        }

        #region 本地录像文件播放
        /// <summary>
        /// Opens decodePort in file mode and plays only if OV_Play_OpenFile succeeds; the
        /// OpenStream result is discarded.
        /// </summary>
        public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
        {
            bool b = ShenGuangPlaySDK.OV_Play_SetStreamOpenMode(decodePort, (int)ShenGuangPlaySDK.OV_PLAY_MODE.OV_STREAM_MODE_FILE);
            b = ShenGuangPlaySDK.OV_Play_OpenStream(decodePort, IntPtr.Zero, 0, 2 * 1024 * 1024);
            bool bNeedPlay = ShenGuangPlaySDK.OV_Play_OpenFile(decodePort, filePath);
            if (bNeedPlay)
            {
                return ShenGuangPlaySDK.OV_Play_Play(decodePort, hWnd);
            }
            else
                return false;
       }

        #endregion

        public override bool PlayBackByTime(int channel, System.DateTime beg, System.DateTime end, IntPtr hWnd)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// One shared device session: its IP, its handle, the streams open on it and the players
        /// logged in on it.
        /// </summary>
        private class LoginedItem
        {
            public string Ip;
            public int LoginHandle;
            public List<PlayedItem> PlayedList;
            public HashSet<RealPlayerBase> Players;
        }

        /// <summary>
        /// Ties an open live channel to the player that opened it; Stop finds the entry through
        /// that player's RealHandle.
        /// </summary>
        private class PlayedItem
        {
            public int PlayedChanel;
            public RealPlayerBase Player;
        }
    }
}
