/*
 * Wraps the XNS_DEV device SDK behind RealPlayerBase. Live view, snapshots and sound run on
 * RealHandle; recorded playback and its controls run on FileHandle; downloads run on
 * DownloadHandle; PTZ and device settings run on LoginHandle. Logins are shared per IP through two
 * static dictionaries, one mapping IP to handle and one counting players per handle, so Login and
 * Logout calls must be paired. QueryFile blocks while search results arrive through the static
 * message callback, which routes each message by login handle to the waiting player and fills that
 * player's fileList under the searchPlayers lock. The keys QueryFile returns are what
 * PlayBackByRecordFile and DownloadByRecordFile take, and every playback stores its start and stop
 * times for the position and time members.
 */
using static PlayerSDKLib.SDKWrapper.SamsungSDK;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace PlayerSDKLib.Player
{
    public class SamsungPlayer : RealPlayerBase
    {
        /// <summary>
        /// 存储登录中获得的句柄和IP地址讯息
        /// </summary>
        private static Dictionary<string, Int32> LoginDictionary = new Dictionary<string, Int32>();
        /// <summary>
        /// How many players use each cached login handle; Logout logs the handle out with the last.
        /// </summary>
        private static Dictionary<Int32, int> LoginUsers = new Dictionary<Int32, int>();
        /// <summary>
        /// Running index of the files received in the current search. It starts each key, so keys
        /// stay distinct even when two recordings have the same times. QueryFile resets it to 0.
        /// </summary>
        private int nCount = 0;
        /// <summary>
        /// 姿势兰板卡的回放文件讯息集合
        /// </summary>
        private Dictionary<string, LPXNS_DEV_FILECOND> fileList = new Dictionary<string, LPXNS_DEV_FILECOND>();
        /// <summary>
        /// Kept in fields so the delegates stay referenced while the SDK holds them. The SDK keeps one
        /// message callback for the process, so that one is static and hands each message to the
        /// player whose QueryFile waits on that login handle (searchPlayers, also its lock).
        /// </summary>
        private static Dictionary<Int32, SamsungPlayer> searchPlayers = new Dictionary<Int32, SamsungPlayer>();
        /// <summary>
        /// Runs on the SDK's thread. Holding the searchPlayers lock means CBMessage fills fileList
        /// and sets searchEnded only while QueryFile is not reading them. PulseAll wakes the wait
        /// in QueryFile, so its ten-second window starts again after each message. A message for a
        /// handle with no registered player is dropped.
        /// </summary>
        private static CallBackMessage messageCallBack = (dwType, nDeviceHandle, nChannel, nError, nParam1, nParam2) =>
        {
            lock (searchPlayers)
            {
                SamsungPlayer player;
                if (searchPlayers.TryGetValue((Int32)nDeviceHandle, out player))
                {
                    player.CBMessage(dwType, nDeviceHandle, nChannel, nError, nParam1, nParam2);
                    Monitor.PulseAll(searchPlayers);
                }
            }
        };
        /// <summary>
        /// Created once per player in the constructor and held here because the SDK keeps it after
        /// XNS_DEV_SetPlaybackDataCallBack; the delegate wraps PlayBackCallBack.
        /// </summary>
        private CallBackStream playBackCallBack;
        /// <summary>
        /// Set by the message that ends the search QueryFile waits for.
        /// </summary>
        private bool searchEnded;
        /// <summary>
        /// Start and stop time of what FileHandle plays, for the position and time members.
        /// </summary>
        private LPXNS_DEV_TIME playStartTime, playStopTime;

        /// <summary>
        /// Each construction passes the same static message delegate to XNS_DEV_SetMessCallBack.
        /// The playback delegate is created before any playback can use it.
        /// </summary>
        public SamsungPlayer()
        {
            InitSDK();
            this.PlayerBrand = PlayerBrand.SAMSUNG;
            playBackCallBack = new CallBackStream(PlayBackCallBack);
            XNS_DEV_SetMessCallBack(messageCallBack, null);
        }

        /// <summary>
        /// Called only from messageCallBack, inside the searchPlayers lock, for the player
        /// registered under the message's device handle. Only search-result messages are handled;
        /// every other type is ignored.
        /// </summary>
        private void CBMessage(int dwType, uint nDeviceHandle, int nChannel, int nError, IntPtr nParam1, int nParam2)
        {
            if (dwType == (int)LPXNSconst.XNS_DEV_CALLBACK_SEARCHRET)
            {
                // The value -1 in nParam1 carries no file and ends the search. Any other value is
                // read as the address of a file structure.
                if (nParam1 != -1)
                {
                    // PtrToStructure copies the structure into a managed value, so the stored
                    // entry no longer depends on nParam1 after this call.
                    LPXNS_DEV_FILECOND struFile = (LPXNS_DEV_FILECOND)Marshal.PtrToStructure(nParam1, typeof(LPXNS_DEV_FILECOND));

                    // The channel is taken from the message rather than the structure, so
                    // PlayBackByRecordFile and DownloadByRecordFile use the channel the result
                    // arrived on.
                    struFile.lChannel = nChannel;
                    DateTime dStartTime = StructToDateTime(struFile.struStartTime);
                    DateTime dStopTime = StructToDateTime(struFile.struStopTime);
                    // The key is the index, start and stop joined by commas, with times as
                    // yyyy-MM-dd HH:mm:ss. The leading nCount keeps Add from throwing on two
                    // recordings with equal times. For example, the first file of a search starts
                    // with 0.
                    string strKey = nCount + "," + dStartTime.ToString("yyyy-MM-dd HH:mm:ss") + "," + dStopTime.ToString("yyyy-MM-dd HH:mm:ss");

                    fileList.Add(strKey, struFile);

                    nCount++;
                }
                else
                {
                    searchEnded = true;
                }
            }
        }

        #region RealPlayerBase 成员

        /// <summary>
        /// XNS_DEV_Init is called only until it succeeds. A failure leaves IsInited false, so the
        /// next call tries again, and stores the SDK error code in LastErrorCode.
        /// </summary>
        public override bool InitSDK()
        {
            if (!IsInited)
            {
                IsInited = XNS_DEV_Init();
                if (!IsInited)
                {
                    LastErrorCode = XNS_DEV_GetLastError();
                    string error = Marshal.PtrToStringAnsi(XNS_DEV_ErrorString(LastErrorCode));
                }
            }

            return IsInited;
        }

        /// <summary>
        /// The login caches are dropped only after a successful cleanup. If XNS_DEV_Cleanup fails,
        /// IsInited stays true and the cached handles remain, so a later CleanSDK call tries again.
        /// </summary>
        public override void CleanSDK()
        {
            if (IsInited)
            {
                bool result = XNS_DEV_Cleanup();
                if (result)
                {
                    LoginDictionary.Clear();
                    LoginUsers.Clear();
                    IsInited = false;
                }
            }
        }

        /// <summary>
        /// Logs in once per IP. A later player asking for a cached IP gets the same handle, and
        /// that call's port, user name and password are not used. A handle of 0 means failure: the
        /// code is kept in LastErrorCode and nothing is cached or counted.
        /// </summary>
        public override bool Login(string ip, int port, string userName, string userPwd)
        {
            if (!LoginDictionary.ContainsKey(ip))
            {
                LPXNS_DEV_DEVICEINFO struDeviceInfo = new LPXNS_DEV_DEVICEINFO();

                LoginHandle = XNS_DEV_Login(ip, (ushort)port, userName, userPwd, null, IntPtr.Zero, ref struDeviceInfo, true, 80);
                if (LoginHandle == 0)
                {
                    LastErrorCode = XNS_DEV_GetLastError();
                    string error = Marshal.PtrToStringAnsi(XNS_DEV_ErrorString(LastErrorCode));
                    return false;
                }
                LoginDictionary.Add(ip, LoginHandle);
            }
            else
            {
                LoginHandle = LoginDictionary[ip];
            }
            int users;
            // Counts this use of the handle. A missing entry starts at 1, otherwise one is added;
            // for example, a third player on one IP raises the count to 3.
            LoginUsers[LoginHandle] = LoginUsers.TryGetValue(LoginHandle, out users) ? users + 1 : 1;
            return true;
        }

        /// <summary>
        /// While other players still use the shared login handle, only this player's use of it ends.
        /// With the last one the handle is logged out and its IP's cached login dropped.
        /// </summary>
        public override void Logout()
        {
            // A missing entry and a count of 1 both fall through to the real logout. With two
            // players on one IP, the first Logout only takes the count from 2 to 1.
            int users;
            if (LoginUsers.TryGetValue(LoginHandle, out users) && users > 1)
            {
                LoginUsers[LoginHandle] = users - 1;
                return;
            }
            // If the SDK logout fails, both caches keep the handle and its count of 1, so the next
            // Logout tries the real logout again.
            bool result = XNS_DEV_Logout(LoginHandle);
            if (result)
            {
                LoginUsers.Remove(LoginHandle);
                // The pairs are copied into an ArrayList first because removing from
                // LoginDictionary while enumerating it would throw. Every IP mapped to this handle
                // is removed.
                ArrayList tmpList = new ArrayList(LoginDictionary);
                for (int i = tmpList.Count - 1; i > -1; i--)
                {
                    KeyValuePair<string, Int32> keyVal = (KeyValuePair<string, Int32>)tmpList[i];
                    if (keyVal.Value == LoginHandle)
                    {
                        LoginDictionary.Remove(keyVal.Key);
                    }
                }
            }
        }

        /// <summary>
        /// playProperty is the channel number, converted with Convert.ToInt32. A RealHandle of 0
        /// means failure, with the SDK code kept in LastErrorCode.
        /// </summary>
        public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
        {
            int channel = Convert.ToInt32(playProperty);
            RealHandle = XNS_DEV_StartRealPlay(LoginHandle, channel, hWnd);
            if (RealHandle == 0)
            {
                LastErrorCode = XNS_DEV_GetLastError();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stop, CaptureImage, OpenSound and CloseSound all act on the RealHandle from the last
        /// Play and return the SDK result without recording an error code.
        /// </summary>
        public override bool Stop()
        {
            return XNS_DEV_StopRealPlay(RealHandle);
        }

        public override bool CaptureImage(string fileName)
        {
            return XNS_DEV_SaveSnapshot(RealHandle, fileName, 0);
        }

        public override bool OpenSound()
        {
            return XNS_DEV_OpenSound(RealHandle);
        }

        public override bool CloseSound()
        {
            return XNS_DEV_CloseSound(RealHandle);
        }

        /// <summary>
        /// 按文件查询录像文件
        /// </summary>
        /// <param name="playProperty">查询属性</param>
        /// <param name="startTime">起始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns>录像文件信息的键列表</returns>
        public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
        {
            // The reset and the registration happen under the lock, so the callback never sees
            // fileList half-cleared. From here on, messages for LoginHandle are routed to this
            // player.
            lock (searchPlayers)
            {
                fileList.Clear();
                nCount = 0;
                searchEnded = false;
                searchPlayers[LoginHandle] = this;
            }

            //开始查询
            LPXNS_DEV_FILECOND mFindFileCond = new LPXNS_DEV_FILECOND();
            mFindFileCond.dwFileType = REC_TYPE_ALL;//全部录像
            mFindFileCond.lChannel = Convert.ToInt32(playProperty);//通过参数传入通道号
            mFindFileCond.struStartTime = DateTimeToStruct(startTime);
            mFindFileCond.struStopTime = DateTimeToStruct(endTime);

            // Results do not come back from this call; they arrive later as messages through
            // messageCallBack. A false result skips the wait below and makes the method return
            // null.
            bool result = XNS_DEV_SearchFileByDay(LoginHandle, ref mFindFileCond);

            lock (searchPlayers)
            {
                // Waits for the message that ends the search, or until the SDK has sent nothing
                // for ten seconds.
                while (result && !searchEnded && Monitor.Wait(searchPlayers, 10000))
                {
                }
                // The handle is unregistered whether the search ended or timed out, so late
                // messages are dropped. On a timeout, the caller gets the files gathered so far.
                searchPlayers.Remove(LoginHandle);
                if (result)
                {
                    // A copy, so later messages and queries do not change what the caller holds.
                    return new List<string>(fileList.Keys);
                }
            }
            return null;
        }


        public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
        {
            // A playback already running on this player is stopped first, so it does not keep
            // running after its handle is replaced.
            if (FileHandle > 0)
            {
                XNS_DEV_PlayBackRemoteStop(FileHandle);
            }
            // The key must come from this player's latest QueryFile; an unknown key throws
            // KeyNotFoundException.
            LPXNS_DEV_FILECOND mFindFileCond = fileList[recordFileInfoKey];
            FileHandle = XNS_DEV_PlayBackRemoteFile(LoginHandle, mFindFileCond.lChannel, mFindFileCond.struStartTime, mFindFileCond.struStopTime, hWnd);
            if (FileHandle == 0)
            {
                LastErrorCode = XNS_DEV_GetLastError();
                return false;
            }
            // The times are stored only after the open succeeds; GetPlayFileTotalTime and
            // GetPlayFileCurrentTime measure from them.
            playStartTime = mFindFileCond.struStartTime;
            playStopTime = mFindFileCond.struStopTime;
            // The result of the start control only decides whether the data callback is set. The
            // method returns true once the playback handle is open.
            bool result = XNS_DEV_PlayBackControl(FileHandle, (int)LPXNSconst.XNS_DEV_PLAYBACK_START, 1);
            if (result)
            {
                XNS_DEV_SetPlaybackDataCallBack(FileHandle, playBackCallBack, IntPtr.Zero, mFindFileCond.struStartTime, mFindFileCond.struStopTime);
            }
            return true;
        }

        private void PlayBackCallBack(IntPtr pContext, int uDeviceHandle, int lChannel, int lHeaderSize, byte[] pData, int lMediaType, int lFrameType, int lFrameTime, int lDataSize, int uTimeStamp)
        {
        }

        /// <summary>
        /// 停止录像回放
        /// </summary>
        /// <returns>操作结果</returns>
        public override bool StopPlayBack()
        {
            return XNS_DEV_PlayBackRemoteStop(FileHandle);
        }

        public override bool PausePlayBack(bool isPause)
        {
            // Pause is sent with 0; playing on is the start control, as in NormalPlayBack.
            if (isPause)
            {
                return XNS_DEV_PlayBackControl(FileHandle, (int)LPXNSconst.XNS_DEV_PLAYBACK_PAUSE, 0);
            }
            return XNS_DEV_PlayBackControl(FileHandle, (int)LPXNSconst.XNS_DEV_PLAYBACK_START, 1);
        }


        public override bool PlayBackByTime(int channel, DateTime startTime, DateTime endTime, IntPtr hWnd)
        {
            LPXNS_DEV_TIME struStartTime = DateTimeToStruct(startTime);
            LPXNS_DEV_TIME struEndTime = DateTimeToStruct(endTime);
            // As in PlayBackByRecordFile, an earlier playback is stopped first. No start control is
            // sent.
            if (FileHandle > 0)
            {
                XNS_DEV_PlayBackRemoteStop(FileHandle);
            }
            FileHandle = XNS_DEV_PlayBackRemoteFile(LoginHandle, channel, struStartTime, struEndTime, hWnd);
            if (FileHandle == 0)
            {
                LastErrorCode = XNS_DEV_GetLastError();
                return false;
            }
            // Stored so that the position, seek and time members also work on a playback opened by
            // time range.
            playStartTime = struStartTime;
            playStopTime = struEndTime;
            return true;
        }

        public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
        {
            // The recording is fetched by its channel and time span from the latest QueryFile.
            LPXNS_DEV_FILECOND mFindFileCond = fileList[recordFileInfoKey];
            // The file type from the search result is passed along with the channel and times. A
            // DownloadHandle of 0 means failure, and StopDownload acts on the last handle stored
            // here.
            DownloadHandle = XNS_DEV_GetFileByTime(LoginHandle, mFindFileCond.lChannel, mFindFileCond.struStartTime, mFindFileCond.struStopTime, fileName, mFindFileCond.dwFileType);
            if (DownloadHandle == 0)
            {
                LastErrorCode = XNS_DEV_GetLastError();
                return false;
            }
            return true;
        }

        public override bool StopDownload()
        {
            return XNS_DEV_StopGetFile(DownloadHandle);
        }

        /// <summary>
        /// 录像回放单步
        /// </summary>
        /// <param name="IsStop">是否停止，如果停止则传0</param>
        /// <returns>操作结果</returns>
        public override bool StepPlayBack(bool IsStop)
        {
            // Step, fast, slow and normal playback each send one control code to FileHandle with
            // parameter 1, and keep the SDK error code on failure.
            bool result = XNS_DEV_PlayBackControl(FileHandle, (int)LPXNSconst.XNS_DEV_PLAYBACK_SINGLE, 1);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// 录像回放快放
        /// </summary>
        /// <returns>操作结果</returns>
        public override bool FastPlayBack()
        {
            bool result = XNS_DEV_PlayBackControl(FileHandle, (int)LPXNSconst.XNS_DEV_PLAYBACK_FAST, 1);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// 录像回放慢放
        /// </summary>
        /// <returns>操作结果</returns>
        public override bool SlowPlayBack()
        {
            bool result = XNS_DEV_PlayBackControl(FileHandle, (int)LPXNSconst.XNS_DEV_PLAYBACK_SLOW, 1);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// 录像回放正常播放
        /// </summary>
        /// <returns>操作结果</returns>
        public override bool NormalPlayBack()
        {
            bool result = XNS_DEV_PlayBackControl(FileHandle, (int)LPXNSconst.XNS_DEV_PLAYBACK_START, 1);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// 实时截图
        /// </summary>
        /// <param name="sPicFileName">截图保存的路径</param>
        /// <returns></returns>
        public override bool RealCapturePicture(string sPicFileName)
        {
            // The file name is sPicFileName with SS_, the local time as yyyyMMddHHmmss and .bmp
            // appended directly, with no separator added. A folder path must therefore end in its
            // separator; otherwise the prefix joins the last folder name.
            return XNS_DEV_SaveSnapshot(RealHandle, sPicFileName + "SS_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp", 0);
        }

        /// <summary>
        /// 设置回放文件播放进度
        /// </summary>
        /// <param name="pos">文件播放百分比</param>
        /// <returns>操作结果</returns>
        public override bool SetPlayFilePos(float pos)
        {
            // pos is passed as a percentage of the file. SeekPlayBack reaches the same control by
            // turning seconds into a percentage.
            bool result = XNS_DEV_PlayBackControl(FileHandle, (int)LPXNSconst.XNS_DEV_PLAYBACK_SETPOS, pos);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// 按时间定位回放: offsettime is seconds from the start; the SDK moves by percent (SETPOS),
        /// so offsetbyte is not used.
        /// </summary>
        public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
        {
            // A total of 0 or less means nothing is playing or the span is empty. The seek is
            // refused then, instead of sending a percentage computed from that total.
            int totalTime = GetPlayFileTotalTime();
            if (totalTime <= 0)
            {
                return false;
            }
            // Example: an offsettime of 90 in a 600-second span gives 90 * 100.0 / 600 = 15
            // percent.
            bool result = XNS_DEV_PlayBackControl(FileHandle, (int)LPXNSconst.XNS_DEV_PLAYBACK_SETPOS, offsettime * 100.0 / totalTime);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// Length of what is playing, in seconds; 0 when nothing plays.
        /// </summary>
        public override int GetPlayFileTotalTime()
        {
            // The OSD query only checks that FileHandle still plays. The length comes from the
            // stored stop time minus the stored start time; for example, a 30-minute span gives
            // 1800.
            if (GetPlayBackOsdTime() == DateTime.MinValue)
            {
                return 0;
            }
            return (int)(StructToDateTime(playStopTime) - StructToDateTime(playStartTime)).TotalSeconds;
        }

        /// <summary>
        /// Seconds played since the start.
        /// </summary>
        public override int GetPlayFileCurrentTime()
        {
            DateTime osdTime = GetPlayBackOsdTime();
            if (osdTime == DateTime.MinValue)
            {
                return 0;
            }
            // Example: an OSD time of 10:05:00 against a stored start of 10:00:00 gives 300.
            return (int)(osdTime - StructToDateTime(playStartTime)).TotalSeconds;
        }

        /// <summary>
        /// Position in percent of the length.
        /// </summary>
        public override int GetPlayFilePos()
        {
            int totalTime = GetPlayFileTotalTime();
            if (totalTime <= 0)
            {
                return 0;
            }
            // Integer division rounds down: 300 of 1800 seconds gives 30000 / 1800 = 16. The two
            // calls above each query the OSD time, so this method queries it twice.
            return GetPlayFileCurrentTime() * 100 / totalTime;
        }

        public override DateTime GetPlayBackOsdTime()
        {
            LPXNS_DEV_TIME struOsdTime = new LPXNS_DEV_TIME();
            // DateTime.MinValue is the failure marker that the time and position members test for.
            if (!XNS_DEV_GetPlayBackOsdTime(FileHandle, ref struOsdTime))
            {
                LastErrorCode = XNS_DEV_GetLastError();
                return DateTime.MinValue;
            }
            return StructToDateTime(struOsdTime);
        }

        /// <summary>
        /// 本地录像文件回放; the file's start and stop time come from the SDK, and the playback then
        /// takes the same controls as a remote one.
        /// </summary>
        public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
        {
            // An earlier playback is stopped with the same remote stop call used for remote
            // playbacks.
            if (FileHandle > 0)
            {
                XNS_DEV_PlayBackRemoteStop(FileHandle);
            }
            FileHandle = XNS_DEV_PlayBackLocalFile(filePath, hWnd);
            // Both the open and the time query must succeed. A time query returning 0 also fails
            // the call, although FileHandle then already holds the opened local file.
            if (FileHandle == 0 || XNS_DEV_PlayBackLocalFileGetTime(FileHandle, ref playStartTime, ref playStopTime) == 0)
            {
                LastErrorCode = XNS_DEV_GetLastError();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 云台控制
        /// </summary>
        public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
        {
            // ConvertPTZCommand returns -1 for commands it does not map, and that value is passed
            // to the SDK as is. speed and isStop pass through unchanged.
            bool result = XNS_DEV_PTZControl(LoginHandle, channel, ConvertPTZCommand(command), speed, isStop);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// 预置点控制
        /// </summary>
        public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
        {
            // Any value other than SetPreset goes to the preset. presetIndex travels in the SDK's
            // speed argument, and the stop flag is always false here.
            int command = preset == PresetCommand.SetPreset ? XNS_DEV_PTZ_SETPRESET : XNS_DEV_PTZ_GOTOPRESET;
            bool result = XNS_DEV_PTZControl(LoginHandle, channel, command, presetIndex, false);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// Maps the shared PTZCommand onto the XNS_DEV_PTZControl codes; -1 for anything else.
        /// </summary>
        private int ConvertPTZCommand(PTZCommand command)
        {
            switch (command)
            {
                case PTZCommand.Left: return XNS_DEV_PTZ_LEFT;
                case PTZCommand.LeftUp: return XNS_DEV_PTZ_LEFTUP;
                case PTZCommand.Up: return XNS_DEV_PTZ_UP;
                case PTZCommand.RightUp: return XNS_DEV_PTZ_RIGHTUP;
                case PTZCommand.Right: return XNS_DEV_PTZ_RIGHT;
                case PTZCommand.RightDown: return XNS_DEV_PTZ_RIGHTDOWN;
                case PTZCommand.Down: return XNS_DEV_PTZ_DOWN;
                case PTZCommand.LeftDown: return XNS_DEV_PTZ_LEFTDOWN;
                case PTZCommand.ZoomIn: return XNS_DEV_PTZ_ZOOMIN;
                case PTZCommand.ZoomOut: return XNS_DEV_PTZ_ZOOMOUT;
                case PTZCommand.IrisOpen: return XNS_DEV_PTZ_IRISOPEN;
                case PTZCommand.IrisClose: return XNS_DEV_PTZ_IRISCLOSE;
                case PTZCommand.FocusFar: return XNS_DEV_PTZ_FOCUSFAR;
                case PTZCommand.FocusNear: return XNS_DEV_PTZ_FOCUSNEAR;
                default: return -1;
            }
        }

        /// <summary>
        /// Sound is opened per live stream (OpenSound); the mode is only kept.
        /// </summary>
        public override bool SetAudioMode(SoundMode mode)
        {
            AudioSoundMode = mode;
            return true;
        }

        /// <summary>
        /// 设置设备时间
        /// </summary>
        public override bool SetDvrTime(DateTime time)
        {
            // The time goes through DateTimeToStruct, the same conversion used for search and
            // playback times.
            bool result = XNS_DEV_SetDevTime(LoginHandle, DateTimeToStruct(time));
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// 设置通道名称
        /// </summary>
        public override bool SetChannelName(int channel, string channelName)
        {
            bool result = XNS_DEV_SetChannelName(LoginHandle, channel, channelName);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// 设置视频参数
        /// </summary>
        public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
        {
            bool result = XNS_DEV_SetVideoEffect(LoginHandle, channel, bright, contrast, saturation, hue);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        /// <summary>
        /// 获取视频参数
        /// </summary>
        public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
        {
            // The out values come from the SDK call; read them only when it returns true.
            bool result = XNS_DEV_GetVideoEffect(LoginHandle, channel, out bright, out contrast, out saturation, out hue);
            if (!result)
            {
                LastErrorCode = XNS_DEV_GetLastError();
            }
            return result;
        }

        #endregion

    }
}
