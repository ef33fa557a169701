/*
 * Wraps the NS_NET network SDK and the OV_Play decoder behind RealPlayerBase. NS_NET logs in,
 * searches files and carries live, playback and download streams, while RealBack pushes live and
 * playback data into this player's OV_Play port for rendering. Logins are shared per IP through
 * the static LoginedList, whose items track which channels are playing and which players hold the
 * login, so Play, Stop and Logout coordinate across the players on one device. Each Login takes a
 * fresh decoder port from the static nextPort counter. QueryFile fills fileList, whose keys
 * PlayBackByRecordFile and DownloadByRecordFile take; most playback controls act on the decoder
 * port, while StopPlayBack and SetPlayFilePos act on FileHandle.
 */
using static PlayerSDKLib.SDKWrapper.MZMSDK;
using System;
using System.Collections.Generic;
using static PlayerSDKLib.SDKWrapper.ShenGuangPlaySDK;
using System.Threading;

namespace PlayerSDKLib.Player
{
    /// <summary>
    /// Adapter for the second vendor SDK. The network SDK carries the stream and the OV_Play
    /// decoder renders it on the decoder port decodePort.
    /// </summary>
    public class ShenGuangPlayer : RealPlayerBase
    {
        /// <summary>
        /// 登陆项
        /// </summary>
        private class LoginedItem
        {
            /// <summary>
            /// IP地址
            /// </summary>
            public string Ip;
            /// <summary>
            /// 登陆句柄
            /// </summary>
            public int LoginHandle;
            /// <summary>
            /// 已登陆各通道视频传送列表
            /// </summary>
            public List<PlayedItem> PlayedList;
            /// <summary>
            /// 已登陆此设备的播放器实例
            /// </summary>
            public HashSet<RealPlayerBase> Players;
        }
        /// <summary>
        /// 视频传送通道项
        /// </summary>
        private class PlayedItem
        {
            /// <summary>
            /// 录像通道
            /// </summary>
            public int PlayedChanel;
            /// <summary>
            /// 通道播放器实例
            /// </summary>
            public RealPlayerBase Player;
        }

        /// <summary>
        /// 获取已登陆项集合
        /// </summary>
        private static List<LoginedItem> LoginedList = new List<LoginedItem>();

        /// <summary>
        /// Kept in a field so the delegate stays referenced while the SDK holds it.
        /// </summary>
        private DataPlayCallBack dataBack = null;
        /// <summary>
        /// The download's callback, kept for the same reason.
        /// </summary>
        private DataPlayCallBack downloadBack = null;
        /// <summary>
        /// The exception callback last registered. The registration is one for the whole SDK, so
        /// the field is static and the newest delegate stays alive.
        /// </summary>
        private static NetExceptionCallBack exceptionBack = null;
        //通道
        private int decodePort = 1;
        /// <summary>
        /// Shared counter behind decodePort. Every Login, new or cached, takes its value and moves
        /// it on by one, so ports run 1, 2, 3 across all players in the process and are not handed
        /// back. The initial decodePort of 1 applies only before the first Login.
        /// </summary>
        private static int nextPort = 1;

        /// <summary>
        /// Results of this player's last QueryFile, keyed by index, start and end time. QueryFile
        /// clears it, so keys from an earlier query stop working.
        /// </summary>
        private Dictionary<string, FILE_INFO> fileList = new Dictionary<string, FILE_INFO>();


        /// <summary>
        /// The Unix epoch as a DateTime, used to turn the SDK's second counts into times and back.
        /// For example, a value of 86400 maps to exactly one day after this point, with no
        /// time-zone conversion.
        /// </summary>
        private DateTime subTime = new DateTime(1970, 1, 1, 0, 0, 0);


        public ShenGuangPlayer()
        {
            InitSDK();

            // One delegate instance is reused for live and playback data, another for downloads.
            dataBack = new DataPlayCallBack(RealBack);
            downloadBack = new DataPlayCallBack(DataPlayCallBack);
            exceptionBack = new NetExceptionCallBack(MZMNetExceptionCallBack);

            // The registration result only sets LastErrorCode; construction goes on either way.
            bool result = NS_NET_ExceptionCallBack(0, IntPtr.Zero, exceptionBack,
                  System.IntPtr.Zero);

            if (!result)
                LastErrorCode = NS_NET_GetLastErr();

            this.PlayerBrand = PlayerBrand.ShenGuang;
        }

        public void MZMNetExceptionCallBack(int Type, int UserID, int Handle, IntPtr pUser)
        {

        }

        /// <summary>
        /// 
        /// </summary>
        public override bool InitSDK()
        {
            // NS_NET_Initate is called only until it succeeds once. No error code is kept when it
            // fails.
            if (!IsInited)
            {
                IsInited = NS_NET_Initate();
            }
            return IsInited;
        }

        /// <summary>
        /// 实时流回调方法
        /// </summary>
        /// <param name="PlayHandle"></param>
        /// <param name="DataType"></param>
        /// <param name="pBuffer"></param>
        /// <param name="BufferSize"></param>
        /// <param name="pUser"></param>
        private void RealBack(int PlayHandle, int DataType, IntPtr pBuffer, int BufferSize, IntPtr pUser)
        {
            // Retries every 500 ms while the decoder's buffer is full. This blocks the SDK
            // callback thread while the decoder stays full. Data refused for another reason (the
            // port not open or stopped) is dropped.
            while (!OV_Play_InputData(decodePort, pBuffer, BufferSize) && OV_Play_GetLastError() == OV_PLAY_ERROR_BUFFER_FULL)
            {
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override void CleanSDK()
        {
            if (IsInited)
            {
                // IsInited turns false even if NS_NET_Clear fails, but LoginedList is emptied only
                // after a successful clear.
                bool result = NS_NET_Clear();
                if (result)
                {
                    LoginedList.Clear();
                }
                IsInited = false;
            }
        }

        /// <summary>
        /// 登录设备
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="userName"></param>
        /// <param name="userPwd"></param>
        public override bool Login(string ip, int port, string userName, string userPwd)
        {
            USER_PRIVILEGE user_info = new USER_PRIVILEGE();
            NVR_SYS_INFO sys_info = new NVR_SYS_INFO();

            // A cached item for the IP is reused as is; the port, user name and password of the
            // later call are not used.
            LoginedItem loginItem = LoginedList.Find(ee => ee.Ip == ip);
            if (loginItem == null)
            {
                int tryCount = 0;
                int loginHandle = 0;
                do
                {
                    // Only the already-logged-on error is retried. tryCount counts retries, and
                    // continue re-tests the loop condition, so there are at most three attempts.
                    // After the third failure tryCount is 3, the loop ends and the check below
                    // returns false. Any other error returns false at once.
                    loginHandle = NS_NET_Login(ip, port, userName, userPwd, ref user_info, ref sys_info);

                    if (loginHandle == 0)
                    {
                        LastErrorCode = NS_NET_GetLastErr();
                        //已登录
                        if (LastErrorCode == (int)SDK_ErrorCode.NET_DVR_USER_LOGON)
                        {
                            //需要重试登录
                            if (tryCount < 3)
                            {
                                tryCount++;
                                continue;
                            }
                        }
                        return false;
                    }
                    else
                    {
                        break;
                    }
                } while (tryCount < 3);

                if (loginHandle == 0)
                {
                    return false;
                }


                // A new decoder port is taken for each login, whether the login is new or cached.
                decodePort = ShenGuangPlayer.nextPort;
                ShenGuangPlayer.nextPort++;
                LoginHandle = loginHandle;

                loginItem = new LoginedItem();
                loginItem.Ip = ip;
                loginItem.LoginHandle = LoginHandle;
                loginItem.PlayedList = new List<PlayedItem>();
                // The creating player counts as the first holder, so Logout keeps the login until
                // that player leaves too.
                loginItem.Players = new HashSet<RealPlayerBase> { this };
                LoginedList.Add(loginItem);
            }
            else
            {
                decodePort = ShenGuangPlayer.nextPort;
                ShenGuangPlayer.nextPort++;
                LoginHandle = loginItem.LoginHandle;
                // The HashSet keeps one entry per player, even if the same player logs in twice.
                loginItem.Players.Add(this);
            }
            return true;
        }

        /// <summary>
        /// 反登录设备
        /// </summary>
        public override void Logout()
        {
            //如果该登出句柄还有通道被播放，则不执行。
            LoginedItem loginItem = LoginedList.Find(ee => ee.LoginHandle == LoginHandle);
            if (loginItem != null)
            {
                // Logout is skipped while any channel on this login is still being played or another
                // player is still logged in on it, because the handle is shared.
                loginItem.Players.Remove(this);
                if (loginItem.PlayedList.Count > 0 || loginItem.Players.Count > 0)
                {
                    return;
                }
                // On a failed logout the item stays in LoginedList with no players, so the next
                // Login for its IP still reuses the handle.
                bool result = NS_NET_Logout(LoginHandle);
                if (!result)
                {
                    LastErrorCode = NS_NET_GetLastErr();
                    return;
                }
                LoginedList.Remove(loginItem);
            }
        }

        /// <summary>
        /// 播放实时流
        /// </summary>
        /// <param name="playProperty">通道号</param>
        /// <param name="hWnd">视频播放窗口(当为IntPtr.Zero时，则只是获取封装的流数据）</param>
        /// <returns></returns>
        public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
        {
            int channel = Convert.ToInt32(playProperty);

            LoginedItem loginItem = LoginedList.Find(ee => ee.LoginHandle == LoginHandle);

            // No item means this player has not logged in, or its login was dropped after an
            // invalid-handle error.
            if (loginItem == null)
            {
                return false;
            }
            // A channel that is already playing on this login, and this player's own earlier stream,
            // are stopped through their owning player before the new one starts.
            foreach (PlayedItem playedItem in loginItem.PlayedList.FindAll(ee => ee.PlayedChanel == channel || ee.Player == this))
            {
                // Stop on the owning player removes its PlayedItem. FindAll returns a separate
                // list, so those removals do not disturb this loop.
                playedItem.Player.Stop();
            }

            // rate_type 0 asks for the main stream and 1 for the sub stream.
            int rate_type = 0;
            if (isMainStream)
            {
                rate_type = 0;
            }
            else
            {
                rate_type = 1;//子码流
            }
            TRANSPOND_INFO info = new TRANSPOND_INFO();
            info.channel = channel;
            info.rate_type = rate_type;

            //设置流传输
            RealHandle = NS_NET_VideoTranspondStart(LoginHandle, dataBack, ref info, hWnd,
                   System.IntPtr.Zero);

            // An invalid-handle error means the cached login no longer works, so it is logged out
            // and dropped, and the next Login for the IP creates a new one.
            if (RealHandle == 0)
            {
                LastErrorCode = NS_NET_GetLastErr();
                //如果句柄非法，则移除已登陆列表里的句柄。
                if (LastErrorCode == (int)SDK_ErrorCode.NET_DVR_INVALID_HANDLE)
                {
                    NS_NET_Logout(LoginHandle);
                    LoginedList.Remove(loginItem);
                }
                return false;
            }
            // 设置流模式
            bool result = OV_Play_SetStreamOpenMode(decodePort, OV_PLAY_MODE_LIVESTREAM);

            // 开启码流
            result = OV_Play_OpenStream(decodePort, IntPtr.Zero, 0, 2 << 20);

            // 开始播放
            result = OV_Play_Play(decodePort, hWnd);

            // Only the result of OV_Play_Play is returned; the decoder setup results above are
            // overwritten. The channel is recorded as played once the transfer has started,
            // whatever the decoder reports.
            PlayedItem item = new PlayedItem();
            item.PlayedChanel = channel;
            item.Player = this;
            loginItem.PlayedList.Add(item);

            return result;
        }

        /// <summary>
        /// 停止播放实时流
        /// </summary>
        /// <returns></returns>
        public override bool Stop()
        {
            //停止传输
            bool result = NS_NET_VideoTranspondStop(RealHandle);

            // Only a successful transfer stop removes the PlayedItem and raises OnPlayStoped. The
            // decoder port is stopped either way.
            if (result)
            {
                LoginedItem loginItem = LoginedList.Find(ee => ee.LoginHandle == LoginHandle);
                // The item is found by comparing each owner's current RealHandle with this
                // player's handle.
                PlayedItem playedItem = loginItem.PlayedList.Find(ee => ee.Player.RealHandle == RealHandle);
                if (playedItem != null)
                {
                    loginItem.PlayedList.Remove(playedItem);
                }
                if (OnPlayStoped != null)
                {
                    OnPlayStoped(this, null);
                }
            }

            //停止解码播放
            OV_Play_Stop(decodePort);

            return result;
        }

        /// <summary>
        /// 截图
        /// </summary>
        /// <param name="fileName">保存文件名(.bmp)</param>
        /// <returns></returns>
        public override bool CaptureImage(string fileName)
        {
            // Snapshot, sound and the playback controls use the decoder port, so they act on
            // whatever stream this player last fed into it.
            return OV_Play_GetCurrentImage(decodePort, fileName);
        }

        /// <summary>
        /// 打开声音
        /// </summary>
        /// <returns></returns>
        public override bool OpenSound()
        {
            return OV_Play_PlaySound(decodePort);
        }

        /// <summary>
        /// 关闭声音
        /// </summary>
        /// <returns></returns>
        public override bool CloseSound()
        {
            return OV_Play_StopSound(decodePort);
        }

        /// <summary>
        /// 查询文件
        /// </summary>
        /// <param name="playProperty"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
        {
            SEARCH_COND SearchCond = new SEARCH_COND();
            SearchCond.channel = Convert.ToInt32(playProperty);//通道号
            // Times go to the SDK as whole seconds since subTime, truncated by the int cast.
            SearchCond.start_time = (int)(startTime - subTime).TotalSeconds;
            SearchCond.end_time = (int)(endTime - subTime).TotalSeconds;           
            SearchCond.type = 0;// 0所有

            QueryHandle = NS_NET_SearchFile(LoginHandle, ref SearchCond);
            // fileList is cleared on every query, so keys from the previous query stop working.
            fileList.Clear();
            int count = 0;

            while (true)
            {
                FILE_INFO fileInfo = new FILE_INFO();
                // A result of 0 adds one file, 2 loops again at once without waiting, and any
                // other value ends the search.
                int result = NS_NET_SearchNextFile(QueryHandle, ref fileInfo);
                if (result == 0)
                {
                    // Key times are start_time and end_time as seconds since the epoch.
                    TimeSpan startSpan = TimeSpan.FromSeconds(fileInfo.start_time);
                    DateTime startDateTime = subTime + startSpan;
                    TimeSpan endSpan = TimeSpan.FromSeconds(fileInfo.end_time);
                    DateTime endDateTime = subTime + endSpan;

                    // Same key layout as the other player: count, start and end. For example, the
                    // third file found starts with 2.
                    string strKey = count + "," + startDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "," + endDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    fileList.Add(strKey, fileInfo);
                    count++;
                }
                else if (result != 2)
                {
                    break;
                }
            }
            NS_NET_SearchFileClose(QueryHandle);
            // The keys are a live view of fileList, so the next QueryFile on this player empties
            // what the caller holds.
            return fileList.Keys;
        }

        /// <summary>
        /// 录像回放
        /// </summary>
        /// <param name="recordFileInfoKey"></param>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
        {
            // A running playback on this player is stopped before the new one opens.
            if (FileHandle != 0)
            {
                NS_NET_PlayBackStop(FileHandle);
            }
            FILE_INFO fileInfo = fileList[recordFileInfoKey];
            FileHandle = NS_NET_PlayBackStartByName(LoginHandle, ref fileInfo, 0, dataBack, hWnd,
                    System.IntPtr.Zero);

            // This SDK call reports failure as -1, not 0 as the live transfer does.
            if (FileHandle == -1)
            {
                LastErrorCode = NS_NET_GetLastErr();
                return false;
            }

            // Playback data arrives through dataBack and RealBack like live data, so the same
            // decoder port is reopened in file-stream mode. Only the result of OV_Play_Play is
            // returned.
            bool result = OV_Play_SetStreamOpenMode(decodePort, OV_PLAY_MODE_FILESTREAM);
            result = OV_Play_OpenStream(decodePort, IntPtr.Zero, 0, 2 << 20);
            result = OV_Play_Play(decodePort, hWnd);

            return result;
        }

        public override bool StopPlayBack()
        {
            // Stops the network playback only; the decoder port is not stopped here.
            return NS_NET_PlayBackStop(FileHandle);
        }

        /// <summary>
        /// 根据文件开始下载
        /// </summary>
        /// <param name="recordFileInfoKey">文件标识</param>
        /// <param name="fileName">下载后文件保存路径+文件名(.mp4)</param>
        /// <returns></returns>
        public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
        {
            FILE_INFO fileInfo = fileList[recordFileInfoKey];

            DownloadHandle = NS_NET_DownloadStart(LoginHandle, ref fileInfo, downloadBack, fileName,
                    System.IntPtr.Zero);

            // Failure is -1, and no error code is stored for it.
            if (DownloadHandle == -1)
            {
                return false;
            }
            return true;
        }

        private void DataPlayCallBack(int PlayHandle, int DataType, IntPtr pBuffer, int BufferSize, IntPtr pUser)
        {

        }

        public override bool StopDownload()
        {
            return NS_NET_DownloadStop(DownloadHandle);
        }

        public override bool PausePlayBack(bool isPause)
        {
            // isPause true pauses and false resumes; the flag is passed straight to the decoder.
            return OV_Play_Pause(decodePort, isPause);
        }

        public override bool StepPlayBack(bool IsStop)
        {
            return OV_Play_FrameStep(decodePort);
        }

        public override bool FastPlayBack()
        {
            // Fast, slow and normal each set a fixed speed, so calling FastPlayBack twice leaves
            // the same speed.
            return OV_Play_SetPlaySpeed(decodePort, OV_PLAY_SPEED.OV_SPEED_FAST_2);
        }

        public override bool SlowPlayBack()
        {
            return OV_Play_SetPlaySpeed(decodePort, OV_PLAY_SPEED.OV_SPEED_SLOW_2);
        }

        public override bool NormalPlayBack()
        {
            return OV_Play_SetPlaySpeed(decodePort, OV_PLAY_SPEED.OV_SPEED_NORMAL);
        }

        public override bool RealCapturePicture(string sPicFileName)
        {
            // As in the other player, the prefix and timestamp are appended with no separator, so
            // the caller's path must end in one.
            return OV_Play_GetCurrentImage(decodePort, sPicFileName + "MZM_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp");
        }

        public override int GetPlayFileTotalTime()
        {
            return OV_Play_GetFileTime(decodePort);
        }

        public override int GetPlayFileCurrentTime()
        {
            return OV_Play_GetPlayedTime(decodePort);
        }

        public override bool SetPlayFilePos(float pos)
        {
            // pos is cut to an int before it reaches the network playback; for example, 37.9
            // becomes 37.
            return NS_NET_SetPlayBackPos(FileHandle, (int)pos);
        }

        public override int GetPlayFilePos()
        {
            float playedtime = OV_Play_GetPlayedTime(decodePort);
            float filetime = OV_Play_GetFileTime(decodePort);
            // Example: 45 played of 180 gives 45 / 180 * 100 = 25, truncated by the int cast.
            float pos = playedtime / filetime * 100;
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

        public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
        {
            throw new NotImplementedException();
        }

        #region 本地录像文件播放
        public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
        {
            // The same decoder port as live view and playback; only the file open result decides
            // whether playback starts.
            bool result = OV_Play_SetStreamOpenMode(decodePort, (int)OV_PLAY_MODE.OV_STREAM_MODE_FILE);
            // No earlier network playback on FileHandle is stopped before the file opens.
            result = OV_Play_OpenStream(decodePort, IntPtr.Zero, 0, 2 << 20);
            bool bNeedPlay = OV_Play_OpenFile(decodePort, filePath);
            if (bNeedPlay)
            {
                return OV_Play_Play(decodePort, hWnd);
            }
            return false;
        }
        #endregion

        public override bool PlayBackByTime(int channel, System.DateTime beg, System.DateTime end, IntPtr hWnd)
        {
            throw new NotImplementedException();
        }

    }
}
