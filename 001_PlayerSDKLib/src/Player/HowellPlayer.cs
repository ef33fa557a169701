/*
 * Wraps the native network and playback libraries exposed by HowellSDK behind the RealPlayerBase
 * player interface. It covers SDK start-up, login, live preview, local recording, searching and
 * playing recorded files, downloads and device settings. Live data flows from HW_NET_OpenVideoEx2
 * into RealBack, which feeds the player handle m_p_handle and, while IsSaveing is set, appends the
 * raw buffers to fs. File playback runs QueryFile to fill fileList, then PlayBackByRecordFile,
 * whose download data reaches the player through the static down_process callback and the shared
 * PlayersCollection map. Each network stream shown in a window is opened in the same order: get a
 * network handle, read its 40-int header, open the player stream with that header, then play into
 * the window.
 */
using PlayerSDKLib.SDKWrapper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using static PlayerSDKLib.SDKWrapper.HowellSDK;
using WpfResourceToolkit.Windows;
using System.Threading;
using System.IO;
using System.Collections;

namespace PlayerSDKLib.Player
{
    /// <summary>
    /// One instance stores a single login handle, a single live-stream handle, a single player
    /// handle and a single download handle at a time. Opening another stream of any kind overwrites
    /// the stored value, so the methods that use m_p_handle act on whatever was opened last.
    /// </summary>
    public class HowellPlayer : RealPlayerBase
    {
        /// <summary>
        /// Runs CleanSDK when the object is collected. CleanSDK only clears IsInited, so no native
        /// stream, player or login handle is closed here.
        /// </summary>
        ~HowellPlayer()
        {
            try
            {
                CleanSDK();
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public HowellPlayer()
            : base()
        {
            // InitSDK calls HW_NET_Init only when IsInited is false, so constructing many players
            // does not call it again once it has succeeded.
            InitSDK();
            // The delegate is stored in a field before any stream is opened. Play hands this same
            // instance to the native library, and the field keeps it referenced for as long as the
            // player object lives.
            dataBack = RealBack;
            this.PlayerBrand = PlayerBrand.Howell;
        }

        public bool IsLogin;
        public bool IsPreview;
        /// <summary>
        /// RealBack appends live buffers to fs only while this is true. StartPcRecord sets it and
        /// StopPcRecord clears it.
        /// </summary>
        public bool IsSaveing;
        /// <summary>
        /// Target of StartPcRecord, and RealBack checks that the file exists before each write. It
        /// must be set before recording starts.
        /// </summary>
        public string SavingFileFullPath = "";
        /// <summary>
        /// Shared by PC recording (StartPcRecord and RealBack) and by file download
        /// (DownloadByRecordFile and DownloadProcess). StopPcRecord and StopDownload both flush and
        /// close whatever stream it holds.
        /// </summary>
        private FileStream fs;

        #region For System
        [SecurityCritical]
        public override bool InitSDK()
        {
            if (!IsInited)
            {
                // The flag keeps the result of the init call, so an init that failed is tried
                // again on the next call.
                IsInited = HW_NET_Init(8000);// 默认二进制命令监听端口
            }
            return IsInited;
        }
        [SecurityCritical]
        public override void CleanSDK()
        {
            if (IsInited)
            {
                // Only the flag is reset, so the next InitSDK calls HW_NET_Init again.
                IsInited = false;
            }
        }
        #endregion

        #region For Login

        private string _ipAddress;
        /// <summary>
        /// Handle of the network live stream from HW_NET_OpenVideoEx2. It is INVALID_HANDLE (-1)
        /// when no live stream is open.
        /// </summary>
        public int m_s_handle = INVALID_HANDLE;
        /// <summary>
        /// Player handle. Live preview, record-file playback, time playback and local-file playback
        /// all store their handle here. The hwplay_ wrappers below that take no handle argument,
        /// apart from hwplay_open_local_file, act on it.
        /// </summary>
        public int m_p_handle = INVALID_HANDLE;
        /// <summary>
        /// Handle of the running download, used by record-file playback, time playback and file
        /// download. is_playing and IsDownloading compare it with INVALID_HANDLE.
        /// </summary>
        private int m_download_handle = INVALID_HANDLE;
        private string _username;
        private string _password = "";
        private int _port = -1;
        HowellSDK.LiveStreamCallbackDelegate dataBack;
        /// <summary>
        /// Static map from download handle to player, shared by every instance. The static
        /// down_process callback receives only the stream ID, so it uses this map to find the
        /// player. The record-file playback methods add entries. StopPlayBack removes them, and so
        /// does PlayBackByRecordFileAndPos before it opens a new download.
        /// </summary>
        static ConcurrentDictionary<int, HowellPlayer> PlayersCollection = new ConcurrentDictionary<int, HowellPlayer>();
        private int playCount;
        /// <summary>
        /// Set by StopPlayBack while it tears playback down. It makes is_playing return false, so a
        /// down_process loop stops retrying its input.
        /// </summary>
        private bool m_stopping;
        private const int INVALID_HANDLE = -1;
        #region 属性
        /// <summary>
        /// Holds whichever download callback was last handed to the native library: down_process,
        /// DownloadProcess or RealBack. This keeps the delegate referenced from managed code while
        /// native code may still call it.
        /// </summary>
        public HowellSDK.LiveStreamCallbackDelegate record_data;

        #endregion

        [SecurityCritical]
        public override bool Login(string ipAddress, int port, string username, string password)
        {
            // A second call while logged in returns true at once and ignores the new address and
            // credentials. Logout has to run first before connecting to another device.
            if (IsLogin)
            {
                return true;
            }
            // A non-negative handle means success. LoginHandle is overwritten even when the login
            // fails.
            LoginHandle = HW_NET_Login(ipAddress, port, username, password);

            if (LoginHandle >= 0)
            {
                // The connection details are stored only after a successful login.
                _ipAddress = ipAddress;
                _port = port;
                _username = username;
                _password = password;
                IsLogin = true;
                return true;
            }

            IsLogin = false;
            return false;
        }

        [SecurityCritical]
        public override void Logout()
        {
            // Sound and player are closed before the network stream, and the login is closed last.
            // The stored handles keep their values after this method.
            HW_NET_CloseSound(m_p_handle);
            HowellSDK.hwplay_stop(m_p_handle);
            HW_NET_CloseVideo(m_s_handle);

            // LastErrorCode changes only when logout fails. IsLogin is cleared either way.
            if (!HW_NET_Logout(LoginHandle))
            {
                LastErrorCode = HW_NET_GetLastError();
            }
            IsLogin = false;
        }
        #endregion;

        #region For Preivew

        [SecurityCritical]
        public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
        {
            // playProperty is converted with Convert.ToInt32: null gives channel 0, and text that
            // is not a number throws FormatException.
            int channel = Convert.ToInt32(playProperty);
            // Opens the main stream over TCP. The live data arrives in RealBack through dataBack.
            m_s_handle = HW_NET_OpenVideoEx2(LoginHandle, Convert.ToInt32(playProperty), NetworkStreamType.Main, SocketFamily.TCP, dataBack, 1);

            playCount++;

            if (m_s_handle == INVALID_HANDLE)
            {
                return false;
            }

            // The header is read into 40 ints. The whole array is handed to hwplay_open_stream,
            // whatever length the call reports back in len.
            int[] array = new int[40];
            int len = 40;
            HW_NET_GetVideoHead(m_s_handle, array, array.Length, ref len);
            int bufferSize = 1024 * 1024; //缓冲区大小
            //HW_NET_GetVideoHead后 函数hwplay_open_stream才调用成功
            m_p_handle = hwplay_open_stream(array, array.Length, bufferSize, 0);
            if (m_p_handle == INVALID_HANDLE)
            {
                HowellSDK.hwplay_stop(m_p_handle);
                m_s_handle = INVALID_HANDLE;
                return false;
            }

            //播放
            var ret = HowellSDK.hwplay_play(m_p_handle, hWnd);
            // Asks the device for a forced I-frame on the channel as soon as hwplay_play returns,
            // whether play succeeded or not.
            HW_NET_SET_ForceIFrame(LoginHandle, channel);
            if (ret)
            {
                IsPreview = true;
                // Colour setup: adjustment is started, then the four values are set in the order
                // SetVideoEffect uses (bright, contrast, saturation, hue), giving 50, 50, 50 and
                // 0, then adjustment is started again.
                hwplay_start_color_adjust(m_p_handle);
                hwplay_set_color_value(m_p_handle, 50, 50, 50, 0);	//增加 设置颜色
                hwplay_start_color_adjust(m_p_handle);
                return true;
            }

            // When hwplay_play fails, IsPreview is left unchanged and LastErrorCode takes the
            // network library's last error.
            LastErrorCode = HW_NET_GetLastError();

            return false;
        }

        public bool ClosePlay()
        {
            // The player is stopped only when a handle is held, but the network video is closed in
            // every case. Only m_s_handle is reset; m_p_handle keeps its value.
            if (m_p_handle != INVALID_HANDLE)
            {
                HowellSDK.hwplay_stop(m_p_handle);
            }

            var closed = HW_NET_CloseVideo(m_s_handle);
            m_s_handle = INVALID_HANDLE;

            return closed;
        }

        public int GetZooM(int iUser)
        {
            // Picks a value from the device's factory code, read with GetCommboxValue. "WW" leads
            // to a second read of the digital-zoom switch: "Off" gives 40, and anything else gives
            // 50, including null from a failed read. "CN1" gives 40, "CN2" gives 50 and "CN3"
            // gives 60. Any other code gives 40, and so does null from a failed first read. iUser
            // is passed to the device command as given, not taken from LoginHandle.
            string factoryCode = GetCommboxValue(kxIDD.GetFactoryCodeInfo, iUser);
            if (factoryCode == "WW")
            {
                factoryCode = GetCommboxValue(kxIDD.GetDigitalZoomOnOff, iUser);
                if (factoryCode == "Off")
                {
                    return 40;
                }
                return 50;
            }
            if (factoryCode == "CN1")
            {
                return 40;
            }
            if (factoryCode == "CN2")
            {
                return 50;
            }
            if (factoryCode == "CN3")
            {
                return 60;
            }
            return 40;
        }

        public string GetCommboxValue(kxIDD kxIDD, int lUserID)
        {
            // The command text is the enum member's name, so kxIDD.GetFactoryCodeInfo sends the
            // string "GetFactoryCodeInfo", and cmdlen is its character count. The reply is read
            // from info.str. Null means the native call returned false.
            HowellSDK.KXCmdInfo info = new HowellSDK.KXCmdInfo();
            info.cmd = kxIDD.ToString();
            info.cmdlen = info.cmd.Length;
            bool ok = HowellSDK.HW_NET_KX_Command(lUserID, ref info);
            if (ok)
            {
                return info.str;
            }
            return null;
        }

        public bool StartPcRecord()
        {
            // FileMode.Append creates the file if it does not exist and writes at its end, so an
            // existing recording is extended. If File.Open throws, IsSaveing stays unchanged.
            // Whenever File.Open returns, the method returns true.
            fs = File.Open(SavingFileFullPath, FileMode.Append);
            IsSaveing = true;
            if (IsSaveing)
            {
                return true;
            }
            return false;
        }

        public bool StopPcRecord()
        {
            // Returns true only when a recording was active with an open stream. In any other case
            // the flag and the stream field are still cleared, and false is returned.
            if (IsSaveing && fs != null)
            {
                fs.Flush();
                fs.Close();
                fs = null;
                IsSaveing = false;
                return true;
            }
            fs = null;
            IsSaveing = false;
            return false;
        }

        /// <summary>
        /// Runs on the native library's callback thread, both for live preview and for time
        /// playback, which also uses this method. VideoHead frames are not passed on, because the
        /// player was already opened with the header read separately.
        /// </summary>
        private void RealBack(int s_handle, IntPtr buffer, int bufferLength, HowellSDK.FrameType frameType, int userToken)
        {
            if (frameType == HowellSDK.FrameType.VideoHead)
            {
                return;
            }
            // Data goes to the player only while a player handle is held. Buffers that arrive
            // after Stop has reset m_p_handle are dropped.
            if (m_p_handle != INVALID_HANDLE)
            {
                hwplay_input_data(m_p_handle, buffer, bufferLength);
            }
            if (!IsSaveing)
            {
                return;
            }
            // While recording, a missing file raises an exception inside the callback. Nothing is
            // written for that buffer, and the code after this check does not run.
            if (!File.Exists(SavingFileFullPath))
            {
                throw new Exception("录像文件不存在:" + SavingFileFullPath);
            }
            // The native buffer is copied into a managed array of exactly bufferLength bytes,
            // because FileStream writes from byte arrays.
            byte[] data = new byte[bufferLength];
            Marshal.Copy(buffer, data, 0, data.Length);
            // IsSaveing and fs are checked again here because StopPcRecord, called on another
            // thread, may have cleared them since the check above.
            if (fs != null && IsSaveing)
            {
                // A failed write is swallowed. That buffer is lost, and the callback returns
                // normally.
                try
                {
                    fs.Write(data, 0, data.Length);
                }
                catch (Exception)
                {
                }
            }
        }

        [SecurityCritical]
        public override bool Stop()
        {
            // Stops the player and closes the live stream, then resets both handles and IsPreview.
            // It returns true whatever the native calls report.
            HowellSDK.hwplay_stop(m_p_handle);
            HW_NET_CloseVideo(m_s_handle);
            m_s_handle = INVALID_HANDLE;
            m_p_handle = INVALID_HANDLE;
            IsPreview = false;

            return true;
        }

        [SecurityCritical]
        public bool CloseVideo()
        {
            // The native calls run only when both handles are valid. The handles keep their values
            // afterwards; only IsPreview is cleared.
            if (m_s_handle != INVALID_HANDLE && m_p_handle != INVALID_HANDLE)
            {
                HowellSDK.hwplay_stop(m_p_handle);
                HW_NET_CloseVideo(m_s_handle);
            }
            IsPreview = false;
            return true;
        }
        [SecurityCritical]
        public bool CloseBackFileVideo()
        {
            HowellSDK.hwplay_stop(m_p_handle);
            return true;
        }

        public override bool CaptureImage(string fileName)
        {
            // Saves the current frame of m_p_handle as a JPEG at quality 100, exactly as
            // RealCapturePicture does.
            return hwplay_save_to_jpg(fileName, 100);
        }

        public override bool RealCapturePicture(string sPicFileName)
        {
            return hwplay_save_to_jpg(sPicFileName, 100);
        }

        #endregion

        #region For Device Settings

        public override bool SetDvrTime(DateTime time)
        {
            // Only the fields set below are filled. DayOfWeek casts to a number from 0 for Sunday
            // to 6 for Saturday.
            HowellSDK.SYSTEMTIME sysTime = new HowellSDK.SYSTEMTIME();
            sysTime.wYear = (UInt16)time.Year;
            sysTime.wMonth = (UInt16)time.Month;
            sysTime.wDayOfWeek = (UInt16)time.DayOfWeek;
            sysTime.wDay = (UInt16)time.Day;
            sysTime.wHour = (UInt16)time.Hour;
            sysTime.wMinute = (UInt16)time.Minute;
            sysTime.wSecond = (UInt16)time.Second;
            return HW_NET_SET_SetSystime(LoginHandle, ref sysTime);
        }

        /// <summary>
        /// Reads the channel's title settings first, so only the name changes.
        /// </summary>
        public override bool SetChannelName(int channel, string channelName)
        {
            // The read receives the struct by ref and may rewrite it, so slot is set again
            // afterwards before the name is changed.
            HowellSDK.tOsdChannel osdChannel = new HowellSDK.tOsdChannel();
            osdChannel.slot = channel;
            HW_NET_SET_GetChannelName(LoginHandle, ref osdChannel);
            osdChannel.slot = channel;
            osdChannel.name = channelName;
            return HW_NET_SET_SetChannelName(LoginHandle, ref osdChannel);
        }

        /// <summary>
        /// Colour of the picture being played, as set with SetVideoEffect.
        /// </summary>
        public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
        {
            // C# requires the out parameters to be assigned before they are passed by ref, so all
            // four start at 0.
            bright = contrast = saturation = hue = 0;
            return hwplay_get_color_value(m_p_handle, ref bright, ref contrast, ref saturation, ref hue);
        }

        public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
        {
            // Acts on m_p_handle, so the channel argument does not choose a picture. The values go
            // in the order bright, contrast, saturation, hue.
            return hwplay_set_color_value(m_p_handle, bright, contrast, saturation, hue);
        }

        #endregion

        #region For Play Options

        #region Sound

        public override bool OpenSound()
        {
            // Both sound calls return true without calling the SDK.
            return true;
        }

        public override bool CloseSound()
        {
            return true;
        }

        /// <summary>
        /// The recorder offers no sound modes; the mode is only kept.
        /// </summary>
        public override bool SetAudioMode(SoundMode mode)
        {
            AudioSoundMode = mode;
            return true;
        }

        #endregion

        #region PTZ

        public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
        {
            // Shows a message box saying the function is not supported. The call still returns
            // true, and the same holds for PTZPreset.
            MessageBoxController.Show("不支持此功能", false);
            return true;
        }

        public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
        {
            MessageBoxController.Show("不支持此功能", false);
            return true;
        }

        #endregion

        #endregion

        #region For Playback

        /// <summary>
        /// Results of the last successful QueryFile, keyed by the strings it returns. The playback
        /// and download methods look up a file here by that key, so a key from an older query fails
        /// once a newer query has run.
        /// </summary>
        private Dictionary<string, HowellSDK.tRecFile> fileList = new Dictionary<string, HowellSDK.tRecFile>();
        DateTime subTime = new DateTime(1970, 1, 1, 0, 0, 0);

        public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
        {
            HowellSDK.SYSTEMTIME begTime = new HowellSDK.SYSTEMTIME();
            HowellSDK.SYSTEMTIME endTime1 = new HowellSDK.SYSTEMTIME();

            begTime.wYear = (UInt16)startTime.Year;
            begTime.wMonth = (UInt16)startTime.Month;
            begTime.wDay = (UInt16)startTime.Day;
            begTime.wHour = (UInt16)startTime.Hour;
            begTime.wMinute = (UInt16)startTime.Minute;
            begTime.wSecond = (UInt16)startTime.Second;
            endTime1.wYear = (UInt16)endTime.Year;
            endTime1.wMonth = (UInt16)endTime.Month;
            endTime1.wDay = (UInt16)endTime.Day;
            endTime1.wHour = (UInt16)endTime.Hour;
            endTime1.wMinute = (UInt16)endTime.Minute;
            endTime1.wSecond = (UInt16)endTime.Second;
            HowellSDK.tRecFile recFile = new HowellSDK.tRecFile();
            recFile.slot = Convert.ToInt32(playProperty);	// 查询指定通道的录像(0通道为第1路)
            recFile.beg = begTime;	// 开始时间 ( 要满足： 开始时间 < 结束时间)
            recFile.end = endTime1;	// 结束时间
            recFile.type = 0;	// 录像类型：0 - 全部，1 - 定时录像，2 - 移动触发告警录像，3 - 报警录像
            // If the search cannot start, the previous result is kept and the keys of the existing
            // fileList are returned unchanged.
            int result = HW_NET_PLAY_FindFile(LoginHandle, ref recFile);
            if (result == INVALID_HANDLE)
            {
                return fileList.Keys;
            }
            else
            {
                // A new dictionary replaces the old one instead of clearing it. A key collection
                // returned by an earlier call is bound to its own dictionary, so it keeps showing
                // that earlier result.
                fileList = new Dictionary<string, HowellSDK.tRecFile>();
                fileList.Clear();
                int i = 0;
                // The loop ends only on a status other than 1000 and 1002. It has no time limit
                // while the device keeps answering 1002.
                while (true)
                {
                    // Polls the search handle. 1002 means the search is still running, so the loop
                    // sleeps 10 ms and asks again. 1001 and 1003 mean there are no files. 1000
                    // delivers one file into recFile. 1004 ends the search, and so does any other
                    // code (an error).
                    int np = HW_NET_PLAY_FindNextFile(result, ref recFile);
                    if (np == 1002) //正在查找请等待
                    {
                        Thread.Sleep(10);
                    }
                    else if (np == 1003 || np == 1001) //没有找到录像文件
                    {
                        break;
                    }
                    else if (np == 1000) //已经找到了一个文件
                    {
                        // The key is the index, then the begin time, then the end time, with
                        // unpadded fields. For the first file found, beginning at hour 8 minute 5
                        // second 0, the key starts with "0," and its begin part ends in "8:5:0".
                        // The running index makes every key unique, so Add never meets a
                        // duplicate.
                        string str = i + "," + recFile.beg.wYear + "/" + recFile.beg.wMonth + "/" + recFile.beg.wDay + " " + recFile.beg.wHour + ":" + recFile.beg.wMinute + ":" + recFile.beg.wSecond + "," + recFile.end.wYear + "/" + recFile.end.wMonth + "/" + recFile.end.wDay + " " + recFile.end.wHour + ":" + recFile.end.wMinute + ":" + recFile.end.wSecond;
                        fileList.Add(str, recFile);
                        i++;
                    }
                    else //查找结束
                    {
                        // The search handle is closed only on this path.
                        HW_NET_PLAY_FindFileClose(result);
                        break;
                    }
                }
            }
            return fileList.Keys;
        }



        public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
        {
            // Opens the local recording into m_p_handle, replacing any stored handle, and plays it
            // into hWnd. The colour values are then set to 50, 50, 50 and 0. Only the result of
            // hwplay_play is returned.
            m_p_handle = hwplay_open_local_file(filePath);
            var ret = HowellSDK.hwplay_play(m_p_handle, hWnd);
            hwplay_set_color_value(m_p_handle, 50, 50, 50, 0);	//增加 设置颜色
            return ret;
        }
        /// <summary>
        /// Static download callback for record-file playback. The stream ID is the download handle,
        /// which PlayersCollection maps to its player; data for a handle that is not in the map is
        /// dropped. Each non-header buffer is retried every 1 ms until hwplay_input_data accepts
        /// it. This blocks the native callback thread while the player will not take more data, and
        /// the loop stops as soon as is_playing returns false.
        /// </summary>
        public static void down_process(int streamID, IntPtr buffer, int bufferLength, HowellSDK.FrameType frameType, int userToken)
        {
            HowellPlayer player = null;
            if (!PlayersCollection.TryGetValue(streamID, out player)) return;
            if (frameType != HowellSDK.FrameType.VideoHead)
            {
                while (player.is_playing())
                {
                    if (hwplay_input_data(player.m_p_handle, buffer, bufferLength)) break;

                    Thread.Sleep(1);
                }


            }
        }

        private bool is_playing()
        {
            // Reads the three fields under the player's lock, so the result matches a consistent
            // state of StopPlayBack's changes. StopPlayBack releases this lock while it stops the
            // download, so this check can still run during the stop.
            lock (this)
            {
                return !m_stopping && m_p_handle != INVALID_HANDLE && m_download_handle != INVALID_HANDLE;
            }
        }

        /// <summary>
        /// 回放录像文件，使用按文件的模式回放
        /// </summary>
        /// <param name="recordFileInfoKey"></param>
        /// <returns></returns>
        public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
        {
            // The lock keeps StopPlayBack and is_playing from seeing the handles while they are
            // half set up.
            lock (this)
            {
                // The key must come from the last QueryFile. An unknown key throws
                // KeyNotFoundException.
                HowellSDK.tRecFile recFile = fileList[recordFileInfoKey];
                // The delegate is kept in record_data because the native library holds a pointer
                // to it for as long as the download runs.
                record_data = down_process;

                GC.KeepAlive(record_data);
                m_download_handle = HW_NET_SET_DownloadFileEx(LoginHandle, ref recFile, record_data, 0);
                if (m_download_handle == INVALID_HANDLE)
                {
                    return false;
                }
                int[] array = new int[40];
                int len = 40;
                // The download header is read before hwplay_open_stream, in the same order as live
                // preview. The last argument of hwplay_open_stream is 1 here, where live preview
                // passes 0.
                HW_NET_SET_GetDownloadHead(m_download_handle, array, 40, ref len);
                int bufferSize = 1024 * 1024; //缓冲区大小
                //HW_NET_GetVideoHead后 函数hwplay_open_stream才调用成功
                m_p_handle = hwplay_open_stream(array, array.Length, bufferSize, 1);
                if (m_p_handle == INVALID_HANDLE)
                {
                    // If the player cannot open, the download is stopped and its handle cleared,
                    // so is_playing stays false.
                    HW_NET_SET_StopDownload(m_download_handle);
                    m_download_handle = INVALID_HANDLE;
                    return false;
                }
                //播放
                var ret = HowellSDK.hwplay_play(m_p_handle, hWnd);
                if (ret)
                {
                    // Registration happens only after play succeeds and before capture starts, so
                    // down_process can already find this player when capture begins.
                    PlayersCollection.TryAdd(m_download_handle, this);

                    HW_NET_SET_StartDownloadCapture(m_download_handle);

                    return true;
                }

                m_p_handle = INVALID_HANDLE;
                m_download_handle = INVALID_HANDLE;

                LastErrorCode = -1;

                return false;
            }
        }



        /// <summary>
        /// 回放录像文件，使用按文件的模式回放
        /// </summary>
        /// <param name="recordFileInfoKey"></param>
        /// <returns></returns>
        public bool PlayBackByRecordFileAndPos(string recordFileInfoKey, IntPtr hWnd, HowellSDK.SYSTEMTIME newBeg)
        {
            // Same setup as PlayBackByRecordFile, with an optional new start time: a newBeg whose
            // wYear is 0 keeps the file's own begin time, and any other value replaces it.
            HowellSDK.tRecFile recFile = fileList[recordFileInfoKey];
            if (newBeg.wYear != 0)
            {
                recFile.beg = newBeg;
            }
            record_data = down_process;

            GC.KeepAlive(record_data);

            // The current download handle is taken out of PlayersCollection first, so data that
            // still arrives for it no longer reaches this player through down_process.
            PlayersCollection.TryRemove(m_download_handle, out _);

            m_download_handle = HW_NET_SET_DownloadFileEx( LoginHandle, ref recFile, record_data, 0);

            int[] array = new int[40];
            int len = 40;
            HW_NET_SET_GetDownloadHead(m_download_handle, array, 40, ref len);
            int bufferSize = 1024 * 1024; //缓冲区大小
            //HW_NET_GetVideoHead后 函数hwplay_open_stream才调用成功
            m_p_handle = hwplay_open_stream(array, array.Length, bufferSize, 1);
            if (m_p_handle == INVALID_HANDLE)
            {
                HW_NET_SET_StopDownload(m_download_handle); 
                m_download_handle = INVALID_HANDLE;
                return false;
            }
            //播放
            var ret = HowellSDK.hwplay_play(m_p_handle, hWnd);
            if (ret)
            {
                // The new download handle is registered under this player before capture starts,
                // as in PlayBackByRecordFile.
                PlayersCollection.TryAdd(m_download_handle, this);

                HW_NET_SET_StartDownloadCapture(m_download_handle);

                return true;
            }

            m_p_handle = INVALID_HANDLE;
            m_download_handle = INVALID_HANDLE;


            LastErrorCode = HW_NET_GetLastError();

            return false;
        }

        public override bool StopPlayBack()
        {
            // m_stopping is set under the lock, so is_playing returns false and any down_process
            // loop stops retrying.
            lock (this)
            {
                try
                {
                    isPlayingBack = false;
                    m_stopping = true;
                    if (m_download_handle != INVALID_HANDLE)
                    {
                        // The lock is released while the native download is stopped and is taken
                        // back afterwards. A down_process call waiting in is_playing can then get
                        // the lock, see m_stopping and return.
                        Monitor.Exit(this);
                        try
                        {
                            HW_NET_SET_StopDownload(m_download_handle);
                        }
                        finally
                        {
                            Monitor.Enter(this);
                        }
                        // The map entry is removed after the stop, while m_download_handle still
                        // holds the old key.
                        PlayersCollection.TryRemove(m_download_handle, out _);
                    }
                    return HowellSDK.hwplay_stop(m_p_handle);
                }
                finally
                {
                    // The finally block resets both handles and clears m_stopping on every path,
                    // even if a native call throws, so the next playback starts from
                    // INVALID_HANDLE.
                    m_download_handle = INVALID_HANDLE;
                    m_p_handle = INVALID_HANDLE;
                    m_stopping = false;
                }
            }
        }

        public override bool PausePlayBack(bool isPause)
        {
            // Before pausing or resuming, the colour values are set to 50, 50, 50 and 0 again, as
            // at playback start. The overload below does the same for an explicit player handle.
            hwplay_set_color_value(m_p_handle, 50, 50, 50, 0);	//增加 设置颜色
            return hwplay_pause(m_p_handle, isPause);
        }

        public bool PausePlayBack(int _hand, bool isPause)
        {
            hwplay_set_color_value(_hand, 50, 50, 50, 0);	//增加 设置颜色
            return hwplay_pause(_hand, isPause);
        }

        /// <summary>
        /// Reports only whether a download handle is held. StopPlayBack and StopDownload both clear
        /// it.
        /// </summary>
        public bool IsDownloading()
        {
            // Returns true from a successful DownloadByRecordFile, record-file playback or time
            // playback until a stop clears the handle.
            return m_download_handle != INVALID_HANDLE;
        }

        public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
        {
            HowellSDK.tRecFile recFile = fileList[recordFileInfoKey];
            // Assigning record_data inside the argument keeps the DownloadProcess delegate
            // referenced for the whole download.
            m_download_handle = HW_NET_SET_DownloadFileEx(LoginHandle, ref recFile, record_data = DownloadProcess, 0);
            if (m_download_handle != INVALID_HANDLE)
            {
                int lenBack = 0;
                int[] array = new int[40];
                // The header is written first as 40 bytes. Each int is cast to a byte, which keeps
                // only its low 8 bits, so 0x1234 becomes 0x34.
                HW_NET_SET_GetDownloadHead(m_download_handle, array, 40, ref lenBack);
                // Create truncates an existing file, so nothing of an older download stays.
                fs = new FileStream(fileName, FileMode.Create);
                List<byte> list = new List<byte>();
                foreach (var item in array)
                {
                    list.Add((byte)item);
                }
                fs.Write(list.ToArray(), 0, array.Length);
                // Capture starts only after fs exists and holds the header, because
                // DownloadProcess writes every later buffer to fs.
                HW_NET_SET_StartDownloadCapture(m_download_handle);
            }


            return m_download_handle != INVALID_HANDLE;
        }
        /// <summary>
        /// Appends each buffer to fs but skips any buffer that is exactly 40 bytes long. fs must be
        /// open when this runs.
        /// </summary>
        private void DownloadProcess(int streamID, IntPtr buf, int len, HowellSDK.FrameType frameType, int userToken)
        {
            if (len != 40)
            {
                Byte[] array = new Byte[len];
                Marshal.Copy(buf, array, 0, len);
                fs.Write(array, 0, array.Length);
            }
        }

        public override bool StepPlayBack(bool IsForward)
        {
            if (IsForward)
                return HowellSDK.hwplay_step_froward(m_p_handle);
            else
                return HowellSDK.hwplay_step_back(m_p_handle);
        }

        /// <summary>
        /// Speed factor shared by FastPlayBack, SlowPlayBack and NormalPlayBack, each of which
        /// starts from the last value. Two fast calls go from 1 to 2 to 4, a slow call then gives
        /// 2, and NormalPlayBack sets it back to 1.
        /// </summary>
        float speed = 1.0f;
        public override bool FastPlayBack()
        {
            speed *= 2.0f;
            return HowellSDK.hwplay_set_speed(m_p_handle, speed);
        }

        /// <summary>
        /// The float overloads set the player speed directly and leave the speed field as it is. A
        /// later FastPlayBack() therefore doubles the stored value, not the value passed here.
        /// </summary>
        public bool FastPlayBack(float _speed)
        {
            hwplay_set_color_value(m_p_handle, 50, 50, 50, 0);	//增加 设置颜色
            return HowellSDK.hwplay_set_speed(m_p_handle, _speed);
        }

        public override bool SlowPlayBack()
        {
            speed /= 2.0f;
            return HowellSDK.hwplay_set_speed(m_p_handle, speed);
        }

        public bool SlowPlayBack(float _speed)
        {
            return HowellSDK.hwplay_set_speed(m_p_handle, _speed);
        }

        public override int GetPlayFileTotalTime()
        {
            return 0;
        }

        /// <summary>
        /// Played time of the current playback, in seconds.
        /// </summary>
        public override int GetPlayFileCurrentTime()
        {
            int msec = 0;
            // Integer division truncates, so 2999 ms gives 2.
            hwplay_get_played_msec(ref msec);
            return msec / 1000;
        }

        /// <summary>
        /// Position in percent of the file.
        /// </summary>
        public override int GetPlayFilePos()
        {
            int pos = 0;
            hwplay_get_pos(ref pos);
            return pos;
        }

        public override bool SetPlayFilePos(float pos)
        {
            // The float is truncated toward zero before the call, so 37.9 becomes 37.
            return hwplay_set_pos((int)pos);
        }

        /// <summary>
        /// offsettime is in seconds from the start of the file; the player is positioned by percent
        /// of its length.
        /// </summary>
        public override bool SeekPlayBack(uint offsettime, uint offsetbyte)
        {
            // A failed length query, or a length of 0 or less, returns false before any division.
            int totalmsec = 0;
            if (!hwplay_get_total_msec(ref totalmsec) || totalmsec <= 0)
            {
                return false;
            }
            // The arithmetic is done in long, so large offsets do not overflow int. For example,
            // 30 s in a file of 120000 ms gives 30 * 1000 * 100 / 120000 = 25. offsetbyte is not
            // used.
            return hwplay_set_pos((int)(offsettime * 1000L * 100 / totalmsec));
        }

        public override bool NormalPlayBack()
        {
            speed = 1.0f;
            return HowellSDK.hwplay_set_speed(m_p_handle, speed);
        }

        public override DateTime GetPlayBackOsdTime()
        {
            // Uses the parameterless hwplay_get_osd below, which reads m_p_handle.
            return hwplay_get_osd();
        }

        /// <summary>
        /// Stops the download started by DownloadByRecordFile and closes its file.
        /// </summary>
        public override bool StopDownload()
        {
            // The download is stopped before fs is flushed, closed and cleared. The method returns
            // true whether or not a download was running.
            HW_NET_SET_StopDownload(m_download_handle);
            m_download_handle = INVALID_HANDLE;
            if (fs != null)
            {
                fs.Flush();
                fs.Close();
                fs = null;
            }
            return true;
        }

        private bool isPlayingBack = false;

        /// <summary>
        /// Plays recordings of a channel by time range. RealBack feeds the player, so this playback
        /// is not registered in PlayersCollection; StopPlayBack stops its download.
        /// </summary>
        public override bool PlayBackByTime(int channel, DateTime startTime, DateTime endTime, IntPtr hWnd)
        {
            HowellSDK.SYSTEMTIME begTime = new HowellSDK.SYSTEMTIME();
            HowellSDK.SYSTEMTIME endTime1 = new HowellSDK.SYSTEMTIME();

            begTime.wYear = (UInt16)startTime.Year;
            begTime.wMonth = (UInt16)startTime.Month;
            begTime.wDay = (UInt16)startTime.Day;
            begTime.wHour = (UInt16)startTime.Hour;
            begTime.wMinute = (UInt16)startTime.Minute;
            begTime.wSecond = (UInt16)startTime.Second;
            endTime1.wYear = (UInt16)endTime.Year;
            endTime1.wMonth = (UInt16)endTime.Month;
            endTime1.wDay = (UInt16)endTime.Day;
            endTime1.wHour = (UInt16)endTime.Hour;
            endTime1.wMinute = (UInt16)endTime.Minute;
            endTime1.wSecond = (UInt16)endTime.Second;
            HowellSDK.tRecFile recFile = new HowellSDK.tRecFile();
            recFile.slot = channel;	// 查询指定通道的录像(0通道为第1路)
            recFile.beg = begTime;	// 开始时间 ( 要满足： 开始时间 < 结束时间)
            recFile.end = endTime1;	// 结束时间
            recFile.type = 0;	// 录像类型：0 - 全部，1 - 定时录像，2 - 移动触发告警录像，3 - 报警录像
            // Time playback sends download data through RealBack, the same callback as live
            // preview. The player is fed through m_p_handle, and a PC recording that is running
            // also receives these buffers.
            record_data = RealBack;
            // The handle stays in a local variable until the player opens, so a failed open leaves
            // m_download_handle unchanged.
            int handle = HowellSDK.HW_NET_SET_DownloadFileEx(LoginHandle, ref recFile, record_data, 0);
            if (handle != INVALID_HANDLE)
            {
                //获得视频头部
                int[] array = new int[40];
                int lenBack = 0;
                HowellSDK.HW_NET_SET_GetDownloadHead(handle, array, 40, ref lenBack);
                int bufferSize = 1048576; //缓冲区大小
                //HW_NET_GetVideoHead后 函数hwplay_open_stream才调用成功
                m_p_handle = HowellSDK.hwplay_open_stream(array, 40, bufferSize, 1);
                if (m_p_handle == INVALID_HANDLE)
                {
                    HowellSDK.HW_NET_SET_StopDownload(handle);
                    handle = INVALID_HANDLE;
                    return false;
                }
                m_download_handle = handle;
                // Unlike record-file playback, capture starts before hwplay_play is called, and
                // nothing is added to PlayersCollection.
                HowellSDK.HW_NET_SET_StartDownloadCapture(handle);

                //播放
                if (HowellSDK.hwplay_play(m_p_handle, hWnd))
                {
                    return true;
                }
                return false;
            }
            return false;

        }

        /// <summary>
        /// 指定开始时间播放
        /// </summary>
        /// <returns></returns>
        public bool PlayBackByTimeAndPos(int channel, DateTime startTime, DateTime endTime, IntPtr hWnd, HowellSDK.SYSTEMTIME newBeg)
        {
            HowellSDK.SYSTEMTIME begTime = new HowellSDK.SYSTEMTIME();
            HowellSDK.SYSTEMTIME endTime1 = new HowellSDK.SYSTEMTIME();

            begTime.wYear = (UInt16)startTime.Year;
            begTime.wMonth = (UInt16)startTime.Month;
            begTime.wDay = (UInt16)startTime.Day;
            begTime.wHour = (UInt16)startTime.Hour;
            begTime.wMinute = (UInt16)startTime.Minute;
            begTime.wSecond = (UInt16)startTime.Second;
            endTime1.wYear = (UInt16)endTime.Year;
            endTime1.wMonth = (UInt16)endTime.Month;
            endTime1.wDay = (UInt16)endTime.Day;
            endTime1.wHour = (UInt16)endTime.Hour;
            endTime1.wMinute = (UInt16)endTime.Minute;
            endTime1.wSecond = (UInt16)endTime.Second;
            HowellSDK.tRecFile recFile = new HowellSDK.tRecFile();
            recFile.slot = channel;	// 查询指定通道的录像(0通道为第1路)
            recFile.beg = begTime;	// 开始时间 ( 要满足： 开始时间 < 结束时间)
            recFile.end = endTime1;	// 结束时间
            recFile.type = 0;	// 录像类型：0 - 全部，1 - 定时录像，2 - 移动触发告警录像，3 - 报警录像
            // A newBeg whose wYear is 0 means no override. Any other value replaces the begin
            // time, while the end time stays at endTime.
            if (newBeg.wYear != 0)
            {
                recFile.beg = newBeg;
            }
            record_data = RealBack;
            // From here on the method follows PlayBackByTime step by step: RealBack callback,
            // header, open, store handle, capture, play.
            int handle = HowellSDK.HW_NET_SET_DownloadFileEx(LoginHandle, ref recFile, record_data, 0);
            if (handle != INVALID_HANDLE)
            {
                //获得视频头部
                int[] array = new int[40];
                int lenBack = 0;
                HowellSDK.HW_NET_SET_GetDownloadHead(handle, array, 40, ref lenBack);
                int bufferSize = 1048576; //缓冲区大小
                //HW_NET_GetVideoHead后 函数hwplay_open_stream才调用成功
                m_p_handle = HowellSDK.hwplay_open_stream(array, 40, bufferSize, 1);
                if (m_p_handle == INVALID_HANDLE)
                {
                    HowellSDK.HW_NET_SET_StopDownload(handle);
                    handle = INVALID_HANDLE;
                    return false;
                }
                m_download_handle = handle;
                HowellSDK.HW_NET_SET_StartDownloadCapture(handle);

                //播放
                if (HowellSDK.hwplay_play(m_p_handle, hWnd))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        #endregion

        #region 新增API
        public bool hwplay_get_pos(ref int pos)
        {
            // The position wrappers act on m_p_handle, the handle of the last stream opened.
            return HowellSDK.hwplay_get_pos(m_p_handle, ref pos);
        }
        public bool hwplay_set_pos(int pos)
        {
            return HowellSDK.hwplay_set_pos(m_p_handle, pos);
        }
        //指定通道调用
        public bool hwplay_set_pos(int pos, int _hand)
        {
            return HowellSDK.hwplay_set_pos(_hand, pos);

        }

        public bool hwplay_get_total_msec(ref int totalmsec)//获取当前本地文件的总长度
        {
            // Depends on the player handle, so it reports on whatever m_p_handle currently plays.
            // SeekPlayBack relies on it.
            return HowellSDK.hwplay_get_total_msec(m_p_handle, ref totalmsec);
        }
        public bool hwplay_get_current_frame(ref int frame_num)//获取当前播放帧在整个播放文件中的位置，单位是帧数
        {
            return HowellSDK.hwplay_get_current_frame(m_p_handle, ref frame_num);
        }
        public bool hwplay_get_current_frame(int _hand, ref int frame_num)//获取当前播放帧在整个播放文件中的位置，单位是帧数
        {
            return HowellSDK.hwplay_get_current_frame(_hand, ref frame_num);
        }

        public bool hwplay_get_total_frame(ref int frame_num)
        {
            return HowellSDK.hwplay_get_total_frame(m_p_handle, ref frame_num);
        }
        public bool hwplay_set_frame(int frame_num)//用来设置正在播放的录像文件通过帧数检索的位置
        {
            return HowellSDK.hwplay_set_frame(m_p_handle, frame_num);
        }
        public bool hwplay_get_osd(ref HowellSDK.SYSTEMTIME sys)//获取正在播放的OSD时间
        {
            return HowellSDK.hwplay_get_osd(m_p_handle, ref sys);

        }
        public DateTime hwplay_get_osd(int hendle)//获取正在播放的OSD时间
        {
            HowellSDK.SYSTEMTIME sys = new HowellSDK.SYSTEMTIME();
            HowellSDK.hwplay_get_osd(m_p_handle, ref sys);
            return new DateTime(sys.wYear, sys.wMonth, sys.wDay, sys.wHour, sys.wMinute, sys.wSecond);

        }
        /// <summary>
        /// 播放器最后一帧数据的时间
        /// </summary>
        /// <returns></returns>
        public DateTime hwplay_get_osd()//获取正在播放的OSD时间
        {
            HowellSDK.SYSTEMTIME sys = new HowellSDK.SYSTEMTIME();
            HowellSDK.hwplay_get_osd(m_p_handle, ref sys);
            // The native result is not checked, and the fields go straight into the DateTime.
            // DateTime throws ArgumentOutOfRangeException when the month or day is 0.
            return new DateTime(sys.wYear, sys.wMonth, sys.wDay, sys.wHour, sys.wMinute, sys.wSecond);

        }
        public bool hwplay_save_to_jpg(string jpg_path, int quality)//当前回放画面整个抓拍到硬盘收的jpg图片上
        {
            // Used by CaptureImage and RealCapturePicture to capture the frame of m_p_handle.
            return HowellSDK.hwplay_save_to_jpg(m_p_handle, jpg_path, quality);

        }
        public bool hwplay_get_played_msec(ref int msec)//获取播放的时间
        {
            return HowellSDK.hwplay_get_played_msec(m_p_handle, ref msec);
        }
        public bool HW_NET_SET_GetOnvif(int lUserID, ref HowellSDK.TonvifInfo onvifInfo)//获取指定设备指定通道的Onvif配置
        {
            return HowellSDK.HW_NET_SET_GetOnvif(lUserID, ref onvifInfo);
        }
        public bool HW_NET_SET_SetOnvif(int lUserID, ref HowellSDK.TonvifInfo onvif)//设置指定设备指定通道的Onvif配置
        {
            return HowellSDK.HW_NET_SET_SetOnvif(lUserID, ref onvif);
        }
        public bool HW_NET_SET_GetTimeZone(int lUserID, ref HowellSDK.KXTimeZone tz)//获取设备时区
        {
            return HowellSDK.HW_NET_SET_GetTimeZone(lUserID, ref tz);
        }
        public bool HW_NET_SET_SetTimeZone(int lUserID, HowellSDK.KXTimeZone tz)//设置设备时区
        {
            return HowellSDK.HW_NET_SET_SetTimeZone(lUserID, ref tz);
        }
        public bool HW_NET_SET_GetGB(int lUserID, ref HowellSDK.TGBInfo gbInfo)//获取国标参数
        {
            return HowellSDK.HW_NET_SET_GetGB(lUserID, ref gbInfo);
        }
        public bool HW_NET_SET_SetGB(int lUserID, ref HowellSDK.TGBInfo gbInfo)//设置国标参数
        {
            return HowellSDK.HW_NET_SET_SetGB(lUserID, ref gbInfo);
        }
        public bool HW_NET_SET_GetTd(int lUserID, ref HowellSDK.net_td_t td)//获取FTP端口等信息
        {
            return HowellSDK.HW_NET_SET_GetTd(lUserID, ref td);
        }
        public bool HW_NET_SET_GetDvrVersion(int lUserID, ref int pVersion)//获取设备当前软件版本
        {
            return HowellSDK.HW_NET_SET_GetDvrVersion(lUserID, ref pVersion);
        }
        /// <summary>
        /// Takes an explicit player handle instead of using m_p_handle.
        /// </summary>
        public bool SetPlayScale(int playHandle, string scale)//设置视频分割方式
        {
            return HowellSDK.hwplay_set_scale(playHandle, scale);
        }
        /// <summary>
        /// 添加的自己的接口：打开本地文件接口
        /// </summary>
        /// <param name="filename">本地文件名和路径</param>
        /// <returns></returns>
        public int hwplay_open_local_file(string filename)//打开一个本地录像文件
        {
            // Returns the handle without storing it. PlayBackByLocalFile is the method that puts
            // it into m_p_handle.
            return HowellSDK.hwplay_open_local_file(filename);
        }
        /// <summary>
        /// 开芯私有命令函数，用于设置或获取用户设置的特殊参数
        /// </summary>
        /// <returns></returns>
        public bool HW_NET_KX_Command(int lUserID, ref HowellSDK.KXCmdInfo info)//设置/获取开芯私有命令
        {
            return HowellSDK.HW_NET_KX_Command(lUserID, ref info);
        }
        //HW_NET_KX_Command1 HW_NET_KX_Command通过字符串设置枚举值兼容32位dvr端
        /// <summary>
        /// 开芯私有命令函数，用于设置或获取用户设置的特殊参数
        /// 兼容32位dvr
        /// </summary>
        /// <returns></returns>
        public bool HW_NET_KX_Command1(int lUserID, ref HowellSDK.KXCmdInfo1 info)//设置/获取开芯私有命令
        {
            // Calls the KXCmdInfo1 overload of HowellSDK.HW_NET_KX_Command.
            return HowellSDK.HW_NET_KX_Command(lUserID, ref info);
        }

        public bool HW_NET_SET_GetOsdDate(int lUserID, ref HowellSDK.tOsdDate pOsdDate)//获取时间设置
        {
            return HowellSDK.HW_NET_SET_GetOsdDate(lUserID, ref pOsdDate);
        }

        public bool HW_NET_SET_SetOsdDate(int lUserID, ref HowellSDK.tOsdDate pOsdDate)//设置时间设置
        {
            return HowellSDK.HW_NET_SET_SetOsdDate(lUserID, ref pOsdDate);
        }

        public bool HW_NET_SET_GetChannelName(int lUserID, ref HowellSDK.tOsdChannel pOsdChannel)//获取通道标题
        {
            return HowellSDK.HW_NET_SET_GetChannelName(lUserID, ref pOsdChannel);
        }
        public bool HW_NET_SET_SetChannelName(int lUserID, ref HowellSDK.tOsdChannel pOsdChannel)//设置通道标题
        {
            return HowellSDK.HW_NET_SET_SetChannelName(lUserID, ref pOsdChannel);
        }

        public bool HW_NET_SET_GetSystime(int lUserID, ref HowellSDK.SYSTEMTIME sysTime)//获取设备系统时间
        {
            return HowellSDK.HW_NET_SET_GetSystime(lUserID, ref sysTime);
        }
        //有底层获取时间
        public DateTime HW_NET_SET_GetSystime(int IUserID)//获取设备系统时间
        {
            HowellSDK.SYSTEMTIME time = new HowellSDK.SYSTEMTIME();
            // The native result is not checked. As in hwplay_get_osd, DateTime throws
            // ArgumentOutOfRangeException when the month or day comes back as 0.
            HowellSDK.HW_NET_SET_GetSystime(IUserID, ref time);

            return new DateTime(time.wYear, time.wMonth, time.wDay, time.wHour, time.wMinute, time.wSecond);
        }
        public bool HW_NET_SET_SetSystime(int lUserID, ref HowellSDK.SYSTEMTIME sysTime)//设置设备系统时间
        {
            return HowellSDK.HW_NET_SET_SetSystime(lUserID, ref sysTime);

        }

        public bool HW_NET_SET_GetNetworkSetting(int lUserID, ref HowellSDK.tNetworkSetInfo networkSetInfo)//获取网络设置
        {
            return HowellSDK.HW_NET_SET_GetNetworkSetting(lUserID, ref networkSetInfo);
        }
        public bool HW_NET_SET_SetNetworkSetting(int lUserID, ref HowellSDK.tNetworkSetInfo networkSetInfo)
        {
            return HowellSDK.HW_NET_SET_SetNetworkSetting(lUserID, ref networkSetInfo);
        }

        public bool HW_NET_KX_Memdata(int lUserID, ref HowellSDK.KXMemInfo info)
        {
            return HowellSDK.HW_NET_KX_Memdata(lUserID, ref info);
        }

        public bool HW_NET_Reboot(int lUserID)
        {
            return HowellSDK.HW_NET_Reboot(lUserID);
        }
        public bool HW_NET_SET_StartRecord(int lUserID, int slot)//开始一路录像，点击开启和关闭时调用（测试线程数量用）
        {
            return HowellSDK.HW_NET_SET_StartRecord(lUserID, slot);
        }
        public bool HW_NET_SET_StopRecord(int lUserID, int slot)//结束一路录像，点击开启和关闭时调用（测试线程数量用）
        {
            return HowellSDK.HW_NET_SET_StopRecord(lUserID, slot);
        }
        public bool HW_NET_GetVideoHead(int playHandle, int[] head, int len, ref int head_len)
        {
            return HowellSDK.HW_NET_GetVideoHead(playHandle, head, len, ref head_len);
        }
        public bool HW_NET_GetVideoHead1(int playHandle, byte[] head, int len, ref int head_len) //兼容32位dvr
        {
            // Calls the byte[] overload of HowellSDK.HW_NET_GetVideoHead.
            return HowellSDK.HW_NET_GetVideoHead(playHandle, head, len, ref head_len);
        }
        public bool HW_NET_SET_IPCAM_AutoFocusStart(int lUserID, ref HowellSDK.tAutoFocus1 pAutoFocus)//ipcam自动灵敏对焦
        {
            return HowellSDK.HW_NET_SET_IPCAM_AutoFocusStart(lUserID, ref pAutoFocus);
        }
        //3.0码流  
        /// <summary>
        /// 获取指定通道码流类型
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="pStreamType"></param>
        /// <returns></returns>
        public bool HW_NET_SET_GetStreamType(int lUserID, ref HowellSDK.tStreamType pStreamType)
        {
            return HowellSDK.HW_NET_SET_GetStreamType(lUserID, ref pStreamType);
        }
        /// <summary>
        /// 设置指定通道码流类型
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="pStreamType"></param>
        /// <returns></returns>
        public bool HW_NET_SET_SetStreamType(int lUserID, ref HowellSDK.tStreamType pStreamType)
        {
            return HowellSDK.HW_NET_SET_SetStreamType(lUserID, ref pStreamType);
        }
        /// <summary>
        /// 获取指定通道的视频质量
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="pVideoQuality"></param>
        /// <returns></returns>
        public bool HW_NET_SET_GetVideoQuality(int lUserID, ref HowellSDK.tVideoQuality pVideoQuality)
        {
            return HowellSDK.HW_NET_SET_GetVideoQuality(lUserID, ref pVideoQuality);
        }
        /// <summary>
        /// 设置指定通道的视频质量
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="pVideoQuality"></param>
        /// <returns></returns>
        public bool HW_NET_SET_SetVideoQuality(int lUserID, ref HowellSDK.tVideoQuality pVideoQuality)
        {
            return HowellSDK.HW_NET_SET_SetVideoQuality(lUserID, ref pVideoQuality);
        }
        /// <summary>
        /// 获取主码流全部通道的视频标准
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="pSubChannelSet"></param>
        /// <returns></returns>
        public bool HW_NET_SET_GetSubChannelSet(int lUserID, ref HowellSDK.tSubChannelSet pSubChannelSet)
        {
            return HowellSDK.HW_NET_SET_GetSubChannelSet(lUserID, ref pSubChannelSet);
        }
        /// <summary>
        /// 设置主码流全部通道的视频标准
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="setpSubChannelSet"></param>
        /// <returns></returns>
        public bool HW_NET_SET_SetSubChannelSet(int lUserID, ref HowellSDK.tSubChannelSet setpSubChannelSet)
        {
            return HowellSDK.HW_NET_SET_SetSubChannelSet(lUserID, ref setpSubChannelSet);
        }
        /// <summary>
        /// 获取子码流全部通道的视频标准
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="pSubChannelSet"></param>
        /// <returns></returns>
        public bool HW_NET_SET_GetSSubChannelSet(int lUserID, ref HowellSDK.tSubChannelSet pSubChannelSet)
        {
            return HowellSDK.HW_NET_SET_GetSSubChannelSet(lUserID, ref pSubChannelSet);
        }
        /// <summary>
        /// 设置子码流全部通道的视频标准
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="setpSubChannelSet"></param>
        /// <returns></returns>
        public bool HW_NET_SET_SetSSubChannelSet(int lUserID, ref HowellSDK.tSubChannelSet setpSubChannelSet)
        {
            return HowellSDK.HW_NET_SET_SetSSubChannelSet(lUserID, ref setpSubChannelSet);
        }
        //3.0硬盘
        /// <summary>
        /// 获取主机信息
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="pDevConfig"></param>
        /// <returns></returns>
        public bool HW_NET_SET_GetDevConfig(int lUserID, ref HowellSDK.tDevConfig pDevConfig)
        {
            return HowellSDK.HW_NET_SET_GetDevConfig(lUserID, ref pDevConfig);
        }
        //3.0固件升级
        /// <summary>
        /// 获取准备状态
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="ready"></param>
        /// <returns></returns>
        public bool HW_NET_SET_UpgradeRequest(int lUserID, ref int ready)
        {
            return HowellSDK.HW_NET_SET_UpgradeRequest(lUserID, ref ready);
        }
        /// <summary>
        ///  发送ISFP升级数据的固定载体
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool HW_NET_SET_SendUpgradeFile(int lUserID, string fileName)
        {
            return HowellSDK.HW_NET_SET_SendUpgradeFile(lUserID, fileName);
        }
        /// <summary>
        /// 停止升级
        /// </summary>
        /// <param name="lUserID"></param>
        /// <returns></returns>
        public bool HW_NET_SET_StopSendUpgFile(int lUserID)
        {
            return HowellSDK.HW_NET_SET_StopSendUpgFile(lUserID);
        }
        /// <summary>
        /// 读取升级状态
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="upgrade_state"></param>
        /// <returns></returns>
        public bool HW_NET_SET_GetUpgradeState(int lUserID, ref int upgrade_state)
        {
            return HowellSDK.HW_NET_SET_GetUpgradeState(lUserID, ref upgrade_state);
        }
        public bool hwplay_set_file_end_msg(IntPtr hWnd, UInt32 msg)
        {
            // Acts on m_p_handle, so it has to be called after the local file has been opened into
            // it.
            return HowellSDK.hwplay_set_file_end_msg(m_p_handle, hWnd, msg);
        }
        public bool HWStopPlayBackLocalFile()
        {
            // Stops m_p_handle but does not reset it to INVALID_HANDLE.
            return HowellSDK.hwplay_stop(m_p_handle);
        }
        #endregion

        /// <summary>
        /// 强制I 帧
        /// </summary>
        /// <param name="lUserID"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public bool HW_NET_SET_ForceIFrame(int lUserID, int channel)
        {
            return HowellSDK.HW_NET_SET_ForceIFrame(lUserID, channel);
        }

        public bool HW_NET_SET_GetEncode(int lUserID, int slot, int stream, ref HowellSDK.encode_video_t encode_video, ref HowellSDK.h264_t video_arg,
     ref HowellSDK.encode_audio_t encode_audio, char[] audio_arg)
        {
            return HowellSDK.HW_NET_SET_GetEncode(lUserID, slot, stream, ref encode_video, ref video_arg, ref encode_audio, audio_arg);
        }

        public bool HW_NET_SET_SetEncode(int lUserID, int slot, int stream, ref HowellSDK.encode_video_t encode_video, ref HowellSDK.h264_t video_arg,
     ref HowellSDK.encode_audio_t encode_audio, char[] audio_arg)
        {
            return HowellSDK.HW_NET_SET_SetEncode(lUserID, slot, stream,ref encode_video, ref video_arg, ref encode_audio, audio_arg);
        }

        public bool HW_NET_SET_GetEncodeInfoNew(int lUserID, ref HowellSDK.tEncodeInfo encode)
        {
            return HowellSDK.HW_NET_SET_GetEncodeInfo(lUserID, ref encode);
        }
        public bool HW_NET_SET_GetNTPInfo(int lUserId, ref HowellSDK.ntp_info_t info)
        {
            return HowellSDK.HW_NET_SET_GetNTPInfo(lUserId, ref info);
        }

        public bool HW_NET_SET_SetNTPInfo(int lUserId, ref HowellSDK.ntp_info_t info)
        {
            return HowellSDK.HW_NET_SET_SetNTPInfo(lUserId, ref info);
        }

        public int HW_NET_Get_Activation(string sIP, int port)
        {
            return HowellSDK.HW_NET_Get_Activation(sIP, port);
        }
        public int HW_NET_LoginEx(string sIP, int port, ref HowellSDK._kx_tLogin plogin)
        {
            // Stores the returned handle in LoginHandle as a side effect. Unlike Login, it does
            // not set IsLogin or save the connection details.
            return LoginHandle = HowellSDK.HW_NET_LoginEx(sIP, port, ref plogin);
        }

        public bool HW_NET_CHANGE_PWD(int lUserID, ref HowellSDK._kx_tUser pUser)
        {
            return HowellSDK.HW_NET_CHANGE_PWD(lUserID, ref pUser);
        }
        public bool HW_NET_SET_SetEncodeInfoNew(int lUserID, ref HowellSDK.tEncodeInfo encode)
        {
            return HowellSDK.HW_NET_SET_SetEncodeInfo(lUserID, ref encode);
        }

        /// <summary>
        /// 录像回放专用
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool HW_NET_KX_Setting(int lUserID, ref HowellSDK.KXSettingInfo info)
        {
            return HowellSDK.HW_NET_KX_Setting(lUserID, ref info);
        }

        public bool hwplay_get_video_size(int lhandle, ref int width, ref int height)
        {
            return HowellSDK.hwplay_get_video_size(lhandle, ref width, ref height);
        }

        public bool hwplay_zoom_rect (int handle, [MarshalAs(UnmanagedType.Bool)] bool benable,  ref HowellSDK.tagRECT dst, ref HowellSDK.tagRECT src)
        {
            return HowellSDK.hwplay_zoom_rect(handle, benable, ref dst, ref src);
        }
         
		public bool hwplay_is_idx_end(int handle) //判断是否是结尾帧，以便于文件回放时判断回放结束
        {
           // Takes the player handle explicitly, as do hwplay_get_frame_info, hwplay_zoom_rect and
           // hwplay_get_video_size.
           return HowellSDK.hwplay_is_idx_end(handle);
        }
        public bool hwplay_get_frame_info(int handle, int mode, int value, ref HowellSDK.frame_info fr)
        {
            return HowellSDK.hwplay_get_frame_info(handle, mode, value, ref fr);
        }
        public bool HW_NET_KX_GetRecordState(int lUserID, ref HowellSDK.kx_tRecordState pRS)
        {
            return HowellSDK.HW_NET_KX_GetRecordState(lUserID, ref pRS);
        }
        public bool HW_NET_SET_GetAppPorts(int lUserID, ref HowellSDK._kx_tAppPorts pRS)
        {
            return HowellSDK.HW_NET_SET_GetAppPorts(lUserID, ref pRS);
        }
        public bool HW_NET_SET_SetAppPorts(int lUserID, ref HowellSDK._kx_tAppPorts pRS)
        {
            return HowellSDK.HW_NET_SET_SetAppPorts(lUserID, ref pRS);
        }
    }
}
