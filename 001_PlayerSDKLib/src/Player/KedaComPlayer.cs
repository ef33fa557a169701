/*
 * Drives live video, recorded playback, download, snapshots, PTZ and device settings through the
 * KedaComSDK native calls, with every player instance sharing one static SDK handle that InitSDK
 * creates. Logins are kept in a static list keyed by IP, and each successful live play is
 * registered on its login, so Logout leaves a login in place while another player still plays on
 * it. Recorded playback needs QueryFile first: it creates the record task and fills fileList, and
 * PlayBackByRecordFile and DownloadByRecordFile take its keys, while PlayBackByTime also plays on
 * that task. The record play controls act on recordPlayId from the last playback start. PTZ and
 * the device setters act on the channel saved by the last successful Play, and most failures store
 * the SDK error code in LastErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PlayerSDKLib.SDKWrapper;

namespace PlayerSDKLib.Player
{
    public class KedaComPlayer : RealPlayerBase
    {
        /// <summary>
        /// Shared by all players: set only when Kdm_Init on mcuHandle returns 1, and cleared again
        /// by CleanSDK.
        /// </summary>
        public static bool _IsInit;
        /// <summary>
        /// The single SDK handle that every login, play, record task and device call of every
        /// instance goes through.
        /// </summary>
        public static IntPtr mcuHandle;
        /// <summary>
        /// One entry per logged-in IP, shared across players, so a second player for the same IP
        /// reuses the login instead of logging in again.
        /// </summary>
        private static List<LoginedItem> LoginedList = new List<LoginedItem>();
        private string _loginIp = "";
        /// <summary>
        /// Records found by the last QueryFile of this instance, keyed by an index plus start and
        /// end time; the playback and download methods look records up here.
        /// </summary>
        private Dictionary<string, TRecordInfo> fileList = new Dictionary<string, TRecordInfo>();
        /// <summary>
        /// Counter shared by all players; each new SDK login takes the next value as its
        /// LoginHandle, so the first login gets 1.
        /// </summary>
        public static int _LoginId = 0;

        public KedaComPlayer()
        {
            // Each construction calls InitSDK, but only the first call while _IsInit is false
            // creates the handle.
            InitSDK();
            PlayerBrand = PlayerSDKLib.Player.PlayerBrand.KedaCom;
        }
        public override bool InitSDK()
        {
            if (!_IsInit)
            {
                mcuHandle = PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_CreateMcuSdk();
                // If Kdm_Init does not return 1, _IsInit stays false, so the next InitSDK call
                // creates a handle again and registers the callback again.
                _IsInit = (PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_Init(mcuHandle) == 1);
                uint pUserData = 0;
                cb = new PlayerSDKLib.SDKWrapper.KedaComSDK.cbFreshDevStatusD(cbFreshDevStatus);
                PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_SetDevStatusCallback(mcuHandle, cb, pUserData);
            }
            return _IsInit;
        }

        /// <summary>
        /// Status callback that the SDK calls on mcuHandle; it reads the device id bytes as UTF-8
        /// and returns 0 without acting on the status.
        /// </summary>
        public static int cbFreshDevStatus(PlayerSDKLib.SDKWrapper.IDs id, ref PlayerSDKLib.SDKWrapper.DeviceStatus1 status, uint userData)
        {
            string tmpUserID = Encoding.UTF8.GetString(id.szID);
            return 0;
        }

        // Static like the SDK handle it is registered with, so the delegate outlives the player
        // that created it.
        static PlayerSDKLib.SDKWrapper.KedaComSDK.cbFreshDevStatusD cb;
        public override void CleanSDK()
        {
            if (_IsInit)
            {
                // Once the handle is destroyed, _IsInit is cleared below, so the next InitSDK
                // creates a fresh handle.
                PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_DestroyMcuSdk(mcuHandle);
                // The logins were made on the destroyed handle, so none is kept for the next one.
                LoginedList.Clear();
                _IsInit = false;
            }
        }

        /// <summary>
        /// A live play registered on a login, with the player that started it, so Logout can tell
        /// whose plays still use the login.
        /// </summary>
        private class PlayedItem
        {
            public uint PlayId;
            public RealPlayerBase Player;
        }
        /// <summary>
        /// SDKHandle is always the shared mcuHandle at the time of login; PlayedList holds the live
        /// plays made while this IP is the login of their player.
        /// </summary>
        private class LoginedItem
        {
            public string Ip;
            public IntPtr SDKHandle;
            public List<PlayedItem> PlayedList;
        }
        public override bool Login(string ip, int port, string userName, string userPwd)
        {
            // A login already made for this IP by any player is reused as it is; username,
            // password and port are not compared.
            var li = LoginedList.Find(ee => ee.Ip == ip);
            if (li == null)
            {
                int retryCount = 0;
                uint ret;
                do
                {
                    uint errorCode = 0;
                    // With port 0 only the IP is sent; otherwise the port is appended, e.g. host h
                    // and port 80 give "h:80".
                    string url = port == 0 ? ip : (ip + ":" + port);
                    ret = PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_Login(mcuHandle, userName, userPwd, url, "windows", ref errorCode);
                    if (ret != 0) break;
                    // Error code 10026 is retried: retryCount 1 and 2 loop again, and on the third
                    // such error the method fails, so at most three login calls are made. Any
                    // other error fails at once.
                    if (errorCode == 10026)
                    {
                        retryCount++;
                        if (retryCount <= 2) continue;
                    }
                    LastErrorCode = Convert.ToInt32(errorCode);
                    return false;
                } while (true);
                // LoginHandle is set only when a new SDK login is made; a player that reuses an
                // existing login keeps its earlier value.
                LoginHandle = ++_LoginId;
                li = new LoginedItem();
                li.Ip = ip;
                li.SDKHandle = mcuHandle;
                li.PlayedList = new List<PlayedItem>();
                LoginedList.Add(li);
                _loginIp = ip;
                // Any nonzero ret leaves the loop and records the login, but only ret 1 is
                // reported as success.
                return ret == 1;
            }
            else
            {
                // Remembering the IP is what binds this player to the shared login for Play, Stop
                // and Logout.
                _loginIp = ip;
                return true;
            }
        }
        public override void Logout()
        {
            var li = LoginedList.Find(ee => ee.Ip == _loginIp);
            if (li != null)
            {
                // The SDK logout is done only when the login has no registered plays, or its
                // single play belongs to this player; otherwise the method returns and the login
                // stays for the other players.
                switch (li.PlayedList.Count)
                {
                    case 0: break;
                    case 1:
                        if (li.PlayedList[0].Player != this) return;
                        break;
                    default: return;
                }
                uint errorCode = 0;
                try
                {
                    // Logout is called on the shared handle; the entry is dropped from LoginedList
                    // only when the call returns 1.
                    var ret= PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_Logout(mcuHandle, ref errorCode);
                    if (ret == 1)
                    {
                        LoginedList.Remove(li);
                    }
                    else
                    {
                        LastErrorCode = Convert.ToInt32(errorCode);
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Returns a zero-filled buffer of exactly size bytes holding the UTF-8 text at its start;
        /// text whose UTF-8 form is longer than size makes Array.Copy throw ArgumentException.
        /// </summary>
        private static byte[] stringToBytes(string str,uint size)
        {
            byte[] by = Encoding.UTF8.GetBytes(str);
            byte[] data = new byte[size];
            Array.Copy(by, 0, data, 0, by.Length);
            return data;
        }
        /// <summary>
        /// Decodes the whole array, so zero padding left by stringToBytes comes back as '\0'
        /// characters.
        /// </summary>
        private static string bytesToString(byte[] data)
        {
            return System.Text.Encoding.UTF8.GetString(data);
        }
        public override bool Play(object playProperty, IntPtr hWnd, bool isMainStream)
        {
            // The login is looked up before the play starts; the check of its result comes after
            // the play loop.
            var li = LoginedList.Find(ee => ee.Ip == _loginIp);
            // playProperty must read "deviceId|channel", e.g. "abc|2" gives device "abc" and
            // channel 2; fewer than two parts fail with -1000, and a channel that is not a ushort
            // makes ushort.Parse throw.
            string[] ar = playProperty.ToString().Split('|');
            if (ar.Length < 2)
            {
                LastErrorCode = -1000;
                return false;
            }
            ushort chn = ushort.Parse(ar[1]);
            DEVCHN channel = new DEVCHN();
            channel.deviceID = new IDs();
            // The same padded id buffer is used as both device id and domain id.
            var idBytes = stringToBytes(ar[0], 129);
            channel.deviceID.szID = idBytes;
            channel.domainID = new IDs();
            channel.domainID.szID = idBytes;
            channel.nChn = chn;
            // The channel number is used as both channel and source, here and in playChannel.
            channel.nSrc = chn;
            SPARAM sparam = new SPARAM();
            sparam.m_pDrawWnd = hWnd;
            // The main stream maps to high definition 1, the sub stream to 0.
            sparam.m_wHighDefinition = Convert.ToUInt32(isMainStream ? 1 : 0);
            CB_SDKMEDIA fSDKMediaDataCBProc = new CB_SDKMEDIA();
            fSDKMediaDataCBProc.m_dwSDKUserData = 0;
            int retryCount = 0;
            uint errorCode = 0;
            uint playId;
            // The first attempt uses TCP. On error code 61600 or 60005 the pattern is switched to
            // UDP for the next attempts. After five such errors the method gives up; any other
            // error stops it at once.
            PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_SetStreamPattern(mcuHandle, PlayerSDKLib.SDKWrapper.EStreamFlowPattern.emStreamPatenTCP, ref errorCode);
            while (true)
            {
                errorCode = 0;
                playId = PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_StartRealPlay(mcuHandle, channel, sparam, fSDKMediaDataCBProc, ref errorCode);
                // RealHandle is updated on every attempt, so after a failure it holds the id
                // returned by the last failed call.
                RealHandle = Convert.ToInt32(playId);
                if (errorCode == 0) break;
                LastErrorCode = Convert.ToInt32(errorCode);
                if (errorCode == 61600 || errorCode == 60005)
                {
                    if (++retryCount >= 5) return false;
                    uint udpErrorCode = 0;
                    PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_SetStreamPattern(mcuHandle, PlayerSDKLib.SDKWrapper.EStreamFlowPattern.emStreamPatenUDP, ref udpErrorCode);
                }
                else
                {
                    return false;
                }
            }
            if (li == null)
            {
                // This player has no login of its own: the play ran on another login, so it is
                // stopped again.
                PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_StopRealPlay(mcuHandle, playId, ref errorCode);
                return false;
            }
            // Saved only after a successful, registered play; PTZ and the device setters build
            // their channel from it.
            _playChannel = channel;
            PlayedItem pi = new PlayedItem();
            pi.PlayId = playId;
            pi.Player = this;
            li.PlayedList.Add(pi);
            return true;
        }
        public override bool Stop()
        {
            uint errorCode = 0;
            // RealHandle is the play id from the last Play call of this player.
            uint ret = PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_StopRealPlay(mcuHandle, Convert.ToUInt32(RealHandle), ref errorCode);
            if (ret == 1)
            {
                LoginedItem li = LoginedList.Find(ee => ee.Ip == _loginIp);
                // The entry is found by matching the handle of its player object, so a registered
                // play whose player now holds a different RealHandle is not removed. A player whose
                // login entry is gone has none to remove.
                PlayedItem pi = li?.PlayedList.Find(ee => ee.Player.RealHandle == RealHandle);
                if (pi != null)
                {
                    li.PlayedList.Remove(pi);
                }
                // OnPlayStoped is raised only when the SDK stop succeeds, with this player as
                // sender.
                if (OnPlayStoped != null) OnPlayStoped(this, null);
            }
            return ret == 1;
        }
        public override bool CaptureImage(string fileName)
        {
            // Snapshots use the live play id, so they need a running Play, and are saved as JPEG
            // at emJpeg_100 whatever the file extension.
            var by = stringToBytes(fileName, 257);
            uint ret = PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_SaveSnapshot(mcuHandle, Convert.ToUInt32(RealHandle),by
                , (uint)EPictureType.emJpeg_100);
            return ret == 1;
        }
        public override bool OpenSound()
        {
            // Unlike CloseSound, exceptions from this call are not caught.
            return PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_SetAudioEnable(mcuHandle, Convert.ToUInt32(RealHandle));
        }
        public override bool CloseSound()
        {
            try
            {
                return PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_SetAudioDisable(mcuHandle, Convert.ToUInt32(RealHandle));
            }
            catch (Exception)
            {
                return false;
            }
        }

        //录像回放
        public override ICollection<string> QueryFile(object playProperty, DateTime startTime, DateTime endTime)
        {
            // Clearing first means keys from an earlier query stop working, even if this query
            // finds nothing.
            fileList.Clear();

            // playProperty uses the same "deviceId|channel" form as Play.
            string[] ar = playProperty.ToString().Split('|');
            ushort chn = ushort.Parse(ar[1]);
            DEVCHN channel = new DEVCHN();
            channel.deviceID = new IDs();
            byte[] by = stringToBytes(ar[0], 129);
            channel.deviceID.szID = by;
            channel.domainID = new IDs();
            channel.domainID.szID = by;
            channel.nChn = chn;
            channel.nSrc = chn;
            uint errorCode = 0;
            // The record task id is kept in g_dwRecTaskID and reused by PlayBackByRecordFile,
            // PlayBackByTime and DownloadByRecordFile until the next QueryFile.
            g_dwRecTaskID = PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_CreateRecordTask(mcuHandle, channel, ref errorCode);
            TPeriod period = new TPeriod();
            period.m_dwStartTime = KedaComSDK.DateTimeConvetToMktime(startTime);
            period.m_dwEndTime = KedaComSDK.DateTimeConvetToMktime(endTime);
            LastErrorCode = 0;
            eRecordType recordFileType = eRecordType.emIpcRecord;
            uint result = KedaComSDK.Kdm_PreLoadRecord(mcuHandle, g_dwRecTaskID, period, recordFileType, ref errorCode);
            if (result == 1)
            {
                uint nextStartTime = period.m_dwStartTime;
                TRecordInfo onceRecordInfo = new TRecordInfo();
                LastErrorCode = 0;
                int count = 0;
                int trycount = 0;
                uint nextResult = KedaComSDK.Kdm_GetRecordNext(mcuHandle, g_dwRecTaskID, nextStartTime, ref onceRecordInfo, ref errorCode);
                // Polls until the first record arrives: the first call plus up to ten retries,
                // each after a 500 ms sleep, so about five seconds at most before returning the
                // still empty key list.
                while (nextResult != 1)
                {
                    trycount++;
                    if (trycount > 10) return fileList.Keys;
                    System.Threading.Thread.Sleep(500);
                    nextResult = KedaComSDK.Kdm_GetRecordNext(mcuHandle, g_dwRecTaskID, nextStartTime, ref onceRecordInfo, ref errorCode);
                }
                while (nextResult == 1)
                {
                    DateTime tmpStartTime = KedaComSDK.MktimeConvetToDateTime(onceRecordInfo.m_tRecPeriod.m_dwStartTime);
                    DateTime tmpEndTime = KedaComSDK.MktimeConvetToDateTime(onceRecordInfo.m_tRecPeriod.m_dwEndTime);
                    // The running count keeps keys unique when two records share times, e.g. the
                    // first record gives a key starting "0," followed by both times as "yyyy-MM-dd
                    // HH:mm:ss".
                    string strKey = count + "," + tmpStartTime.ToString("yyyy-MM-dd HH:mm:ss") + "," + tmpEndTime.ToString("yyyy-MM-dd HH:mm:ss");
                    fileList.Add(strKey, onceRecordInfo);
                    count += 1;

                    // Each next query starts at the end time of the record just read, so records
                    // are read in time order until GetRecordNext stops returning 1.
                    nextStartTime = onceRecordInfo.m_tRecPeriod.m_dwEndTime;
                    LastErrorCode = 0;
                    nextResult = KedaComSDK.Kdm_GetRecordNext(mcuHandle, g_dwRecTaskID, nextStartTime, ref onceRecordInfo, ref errorCode);
                }
            }
            // Dictionary.Keys is a live view, so later QueryFile calls change what the caller
            // holds.
            return fileList.Keys;
        }
        uint g_dwRecTaskID = 0;
        uint recordPlayId = 0;
        PlayerSDKLib.SDKWrapper.TRecordInfo _recordInfo;
        bool _isBackPlay = false;
        /// <summary>
        /// Speed step sent with CTRL_SCALE: FastPlayBack adds 1, SlowPlayBack subtracts 1,
        /// NormalPlayBack resets it to 0, e.g. two fast calls and one slow call send 1.
        /// </summary>
        int _backPlayScale = 0;

        public override bool PlayBackByRecordFile(string recordFileInfoKey, IntPtr hWnd)
        {
            // The key must come from the last QueryFile of this player; any other key makes the
            // indexer throw KeyNotFoundException.
            TRecordInfo recordInfo = fileList[recordFileInfoKey];
            // Kept so the position and time getters measure against this record's period.
            _recordInfo = recordInfo;
            _isBackPlay = true;
            var sparam = new SPARAM();
            sparam.m_wHighDefinition = 1;
            sparam.m_byRecordType = Convert.ToUInt32(eRecordType.emIpcRecord);
            sparam.m_pDrawWnd = hWnd;
            CB_SDKMEDIA sdkmediaCBProc = new CB_SDKMEDIA();
            sdkmediaCBProc.m_dwSDKUserData = 0;
            uint errorCode = 0;
            // Playback starts at the record's start time on the task of the last QueryFile;
            // success is judged by errorCode, not by the returned id.
            recordPlayId = KedaComSDK.Kdm_StartRecordPlay(mcuHandle, g_dwRecTaskID, recordInfo.m_tRecPeriod.m_dwStartTime,
                sparam, sdkmediaCBProc, ref errorCode);
            if (errorCode == 0) return true;
            LastErrorCode = Convert.ToInt32(errorCode);
            return false;
        }

        public override bool StopPlayBack()
        {
            uint errorCode = 0;
            uint ret = KedaComSDK.Kdm_StopRecordPlay(mcuHandle, recordPlayId, ref errorCode);
            // recordPlayId is cleared only when the stop succeeds. After a failed stop it still
            // holds the id, so the stop can be tried again.
            if (ret != 1)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
            }
            else
            {
                recordPlayId = 0;
            }
            return ret == 1;
        }
        public override bool PausePlayBack(bool isPause)
        {
            uint errorCode = 0;
            TREPCTLINFO playInfo = new TREPCTLINFO();
            // Resuming is sent as CTRL_PLAY; this control, like the others below, treats only a
            // return of 0 as failure.
            playInfo.m_byCtrlType = isPause ? (byte)RecordPlayCtrlType.CTRL_PAUSE : (byte)RecordPlayCtrlType.CTRL_PLAY;
            playInfo.m_dwPlayId = recordPlayId;
            playInfo.m_dwRange = 0;


            UInt32 ret = KedaComSDK.Kdm_RecordPlayCtrl(mcuHandle, playInfo, ref errorCode);
            if (ret == 0)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
                return false;
            }
            return true;
        }

        public override bool SeekPlayBack(UInt32 offsettime, UInt32 offsetbyte)
        {
            uint errorCode = 0;
            TREPCTLINFO playInfo = new TREPCTLINFO();
            playInfo.m_byCtrlType = (byte)RecordPlayCtrlType.CTRL_SEEK;
            playInfo.m_dwPlayId = recordPlayId;
            // offsettime is passed on as the seek range; offsetbyte is not sent.
            playInfo.m_dwRange = (int)offsettime;


            UInt32 ret = KedaComSDK.Kdm_RecordPlayCtrl(mcuHandle, playInfo, ref errorCode);
            if (ret == 0)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
                return false;
            }
            return true;
        }
        public override bool FastPlayBack()
        {
            // The step changes before the call, so a failed call still leaves the new value for
            // the next speed change.
            _backPlayScale++;
            uint errorCode = 0;
            TREPCTLINFO playInfo = new TREPCTLINFO();
            playInfo.m_byCtrlType = (byte)RecordPlayCtrlType.CTRL_SCALE;
            playInfo.m_dwPlayId = recordPlayId;
            playInfo.m_dwRange = _backPlayScale;


            UInt32 ret = KedaComSDK.Kdm_RecordPlayCtrl(mcuHandle, playInfo, ref errorCode);
            if (ret == 0)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
                return false;
            }
            return true;
        }
        public override bool SlowPlayBack()
        {
            _backPlayScale--;
            uint errorCode = 0;
            TREPCTLINFO playInfo = new TREPCTLINFO();
            playInfo.m_byCtrlType = (byte)RecordPlayCtrlType.CTRL_SCALE;
            playInfo.m_dwPlayId = recordPlayId;
            playInfo.m_dwRange = _backPlayScale;


            UInt32 ret = KedaComSDK.Kdm_RecordPlayCtrl(mcuHandle, playInfo, ref errorCode);
            if (ret == 0)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
                return false;
            }
            return true;
        }
        public override bool NormalPlayBack()
        {
            _backPlayScale = 0;
            uint errorCode = 0;
            TREPCTLINFO playInfo = new TREPCTLINFO();
            playInfo.m_byCtrlType = (byte)RecordPlayCtrlType.CTRL_SCALE;
            playInfo.m_dwPlayId = recordPlayId;
            playInfo.m_dwRange = _backPlayScale;


            UInt32 ret = KedaComSDK.Kdm_RecordPlayCtrl(mcuHandle, playInfo, ref errorCode);
            if (ret == 0)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
                return false;
            }
            return true;
        }
        public override bool RealCapturePicture(string sPicFileName)
        {
            // The check is case-sensitive and looks anywhere in the name, so a name without one of
            // these extensions gets a 14-digit local timestamp and "KedaCom.jpeg" appended, e.g.
            // "snap_" becomes "snap_" plus the timestamp plus "KedaCom.jpeg".
            if (!sPicFileName.Contains(".jpg") && !sPicFileName.Contains(".jpeg") && !sPicFileName.Contains(".bmp"))
            {
                sPicFileName = sPicFileName + DateTime.Now.ToString("yyyyMMddHHmmss") + "KedaCom.jpeg";
            }
            var by = stringToBytes(sPicFileName, 257);
            uint ret = PlayerSDKLib.SDKWrapper.KedaComSDK.Kdm_SaveSnapshot(mcuHandle, Convert.ToUInt32(RealHandle), by
                , (uint)EPictureType.emJpeg_100);
            return ret == 1;
        }

        public override bool SetPlayFilePos(float pos)
        {
            // pos is a fraction of the record: with start 1000, end 1600 and pos 0.5, posTime is
            // 600, posPer 300 and time 1300.
            uint posTime = _recordInfo.m_tRecPeriod.m_dwEndTime - _recordInfo.m_tRecPeriod.m_dwStartTime;
            float posPer = posTime * pos;
            int time = Convert.ToInt32(_recordInfo.m_tRecPeriod.m_dwStartTime + Convert.ToInt32(posPer));
            // The target is kept strictly inside the record: pos 0 gives 1001 and pos 1 gives 1599
            // for the same record.
            if (time <= _recordInfo.m_tRecPeriod.m_dwStartTime) time = Convert.ToInt32(_recordInfo.m_tRecPeriod.m_dwStartTime) + 1;
            else if (time >= _recordInfo.m_tRecPeriod.m_dwEndTime) time = Convert.ToInt32(_recordInfo.m_tRecPeriod.m_dwEndTime) - 1;

            uint errorCode = 0;
            TREPCTLINFO playInfo = new TREPCTLINFO();
            playInfo.m_byCtrlType = (byte)RecordPlayCtrlType.CTRL_SEEK;
            playInfo.m_dwPlayId = recordPlayId;
            playInfo.m_dwRange = time;
            int tryCount = 0;
            // The seek is tried up to three times, and LastErrorCode keeps the error of the last
            // failed try.
            do
            {
                tryCount++;
                uint ret = KedaComSDK.Kdm_RecordPlayCtrl(mcuHandle, playInfo, ref errorCode);
                if (ret != 0) break;
                LastErrorCode = Convert.ToInt32(errorCode);
                if (tryCount >= 3) { 
                    return false;
                }
            } while (true);
            return true;
        }

        /// <summary>
        /// Plays beg..end from the recordings of the channel of the last QueryFile, on its record
        /// task; the platform names a device by its id, which channel does not give.
        /// </summary>
        public override bool PlayBackByTime(int channel, DateTime beg, DateTime end, IntPtr hWnd)
        {
            TRecordInfo recordInfo = new TRecordInfo();
            // The period built here takes the place of a queried record, so the position getters
            // measure against beg..end.
            recordInfo.m_tRecPeriod.m_dwStartTime = KedaComSDK.DateTimeConvetToMktime(beg);
            recordInfo.m_tRecPeriod.m_dwEndTime = KedaComSDK.DateTimeConvetToMktime(end);
            _recordInfo = recordInfo;
            _isBackPlay = true;
            var sparam = new SPARAM();
            sparam.m_wHighDefinition = 1;
            sparam.m_byRecordType = Convert.ToUInt32(eRecordType.emIpcRecord);
            sparam.m_pDrawWnd = hWnd;
            // The start time goes both into sparam and as the play start argument of the call.
            sparam.m_startTime = recordInfo.m_tRecPeriod.m_dwStartTime;
            sparam.m_endTime = recordInfo.m_tRecPeriod.m_dwEndTime;
            CB_SDKMEDIA sdkmediaCBProc = new CB_SDKMEDIA();
            sdkmediaCBProc.m_dwSDKUserData = 0;
            uint errorCode = 0;
            recordPlayId = KedaComSDK.Kdm_StartRecordPlay(mcuHandle, g_dwRecTaskID, sparam.m_startTime,
                sparam, sdkmediaCBProc, ref errorCode);
            if (errorCode == 0) return true;
            LastErrorCode = Convert.ToInt32(errorCode);
            return false;
        }

        /// <summary>
        /// The platform SDK plays recordings of the platform only; it has no local file player.
        /// </summary>
        public override bool PlayBackByLocalFile(string filePath, IntPtr hWnd)
        {
            return false;
        }

        /// <summary>
        /// The record play control has no single frame step (see RecordPlayCtrlType).
        /// </summary>
        public override bool StepPlayBack(bool IsStop)
        {
            return false;
        }

        /// <summary>
        /// The time the record play shows, or 0 when it can't be got.
        /// </summary>
        private uint recordPlayTime()
        {
            // recordPlayTime returns 0 on failure, which callers read as no time.
            uint errorCode = 0;
            uint time = 0;
            uint ret = KedaComSDK.Kdm_GetRecordPlayTime(mcuHandle, recordPlayId, ref time, ref errorCode);
            if (ret != 1)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
                return 0;
            }
            return time;
        }

        public override DateTime GetPlayBackOsdTime()
        {
            uint time = recordPlayTime();
            // The 0 from a failed read becomes DateTime.MinValue rather than the time 0 converts
            // to.
            if (time == 0) return DateTime.MinValue;
            return KedaComSDK.MktimeConvetToDateTime(time);
        }

        /// <summary>
        /// Length of the record being played, in seconds.
        /// </summary>
        public override int GetPlayFileTotalTime()
        {
            // Measured on the period from the last playback start, e.g. start 1000 and end 1600
            // give 600.
            return (int)(_recordInfo.m_tRecPeriod.m_dwEndTime - _recordInfo.m_tRecPeriod.m_dwStartTime);
        }

        /// <summary>
        /// Seconds played from the start of the record.
        /// </summary>
        public override int GetPlayFileCurrentTime()
        {
            uint time = recordPlayTime();
            // A failed read returns 0, which is below any start time, so it also gives 0.
            if (time < _recordInfo.m_tRecPeriod.m_dwStartTime) return 0;
            return (int)(time - _recordInfo.m_tRecPeriod.m_dwStartTime);
        }

        /// <summary>
        /// Position in percent of the record, as SetPlayFilePos takes it as a fraction.
        /// </summary>
        public override int GetPlayFilePos()
        {
            int total = GetPlayFileTotalTime();
            if (total <= 0) return 0;
            // The 100L keeps the product in long arithmetic; with 150 played of 600 the result is
            // 25.
            return (int)(GetPlayFileCurrentTime() * 100L / total);
        }

        /// <summary>
        /// Saves a record found by the last QueryFile into fileName.
        /// </summary>
        public override bool DownloadByRecordFile(string recordFileInfoKey, string fileName)
        {
            TRecordInfo recordInfo = fileList[recordFileInfoKey];
            var sparam = new SPARAM();
            sparam.m_byRecordType = Convert.ToUInt32(eRecordType.emIpcRecord);
            // The download covers the whole record period and starts from its start time.
            sparam.m_dwDownloadStartTime = recordInfo.m_tRecPeriod.m_dwStartTime;
            sparam.m_dwDownloadEndTime = recordInfo.m_tRecPeriod.m_dwEndTime;
            sparam.m_dwDownloadFirstPlayTime = recordInfo.m_tRecPeriod.m_dwStartTime;
            var by = stringToBytes(fileName, 257);
            uint errorCode = 0;
            // Downloads use the record task of the last QueryFile, so fileName padding follows
            // stringToBytes and a name longer than its buffer throws.
            uint downloadId = KedaComSDK.Kdm_StartRecordDownload(mcuHandle, g_dwRecTaskID, sparam, by, ref errorCode);
            if (errorCode == 0)
            {
                // DownloadHandle changes only on success; StopDownload stops whichever download it
                // holds.
                DownloadHandle = Convert.ToInt32(downloadId);
                return true;
            }
            LastErrorCode = Convert.ToInt32(errorCode);
            return false;
        }

        public override bool StopDownload()
        {
            uint errorCode = 0;
            uint ret = KedaComSDK.Kdm_StopRecordDownload(mcuHandle, Convert.ToUInt32(DownloadHandle), ref errorCode);
            if (ret != 1)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
            }
            return ret == 1;
        }

        /// <summary>
        /// The channel and the device of the last live play; PTZ and the device settings go to it.
        /// </summary>
        DEVCHN _playChannel;

        /// <summary>
        /// Channel number channel of the device of the last live play (the platform names a device by
        /// its id, which only Play receives).
        /// </summary>
        private DEVCHN playChannel(int channel)
        {
            // The device and domain ids come from the last successful Play; only the channel and
            // source numbers change.
            DEVCHN devChn = _playChannel;
            devChn.nChn = (ushort)channel;
            devChn.nSrc = (ushort)channel;
            return devChn;
        }

        public override bool PTZControl(int channel, PTZCommand command, int speed, bool isStop)
        {
            uint errorCode = 0;
            // command and speed are cast straight to uint, and isStop becomes 1 for stop and 0 for
            // start.
            uint ret = KedaComSDK.Kdm_PtzControl(mcuHandle, playChannel(channel), (uint)command, (uint)speed,
                isStop ? 1u : 0u, ref errorCode);
            if (ret != 1)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
            }
            return ret == 1;
        }

        public override bool PTZPreset(int channel, PresetCommand preset, int presetIndex)
        {
            uint errorCode = 0;
            uint ret = KedaComSDK.Kdm_PtzPreset(mcuHandle, playChannel(channel), (uint)preset, (uint)presetIndex, ref errorCode);
            if (ret != 1)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
            }
            return ret == 1;
        }

        /// <summary>
        /// Sets the clock of the device of the last live play.
        /// </summary>
        public override bool SetDvrTime(DateTime time)
        {
            uint errorCode = 0;
            // The time is converted with the same DateTimeConvetToMktime used for record periods.
            uint ret = KedaComSDK.Kdm_SetDeviceTime(mcuHandle, _playChannel.deviceID, KedaComSDK.DateTimeConvetToMktime(time), ref errorCode);
            if (ret != 1)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
            }
            return ret == 1;
        }

        public override bool SetChannelName(int channel, string channelName)
        {
            // The name is padded into a 257-byte buffer, and a longer UTF-8 name makes
            // stringToBytes throw.
            var by = stringToBytes(channelName, 257);
            uint errorCode = 0;
            uint ret = KedaComSDK.Kdm_SetChannelName(mcuHandle, playChannel(channel), by, ref errorCode);
            if (ret != 1)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
            }
            return ret == 1;
        }

        public override bool SetVideoEffect(int channel, int bright, int contrast, int saturation, int hue)
        {
            uint errorCode = 0;
            uint ret = KedaComSDK.Kdm_SetVideoEffect(mcuHandle, playChannel(channel), bright, contrast, saturation, hue, ref errorCode);
            if (ret != 1)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
            }
            return ret == 1;
        }

        public override bool GetVideoEffect(int channel, out int bright, out int contrast, out int saturation, out int hue)
        {
            // The out values are zeroed first, as C# requires them assigned, so they read 0 after
            // a failure unless the call wrote them.
            bright = contrast = saturation = hue = 0;
            uint errorCode = 0;
            uint ret = KedaComSDK.Kdm_GetVideoEffect(mcuHandle, playChannel(channel), ref bright, ref contrast, ref saturation, ref hue, ref errorCode);
            if (ret != 1)
            {
                LastErrorCode = Convert.ToInt32(errorCode);
            }
            return ret == 1;
        }

        /// <summary>
        /// The SDK has no sound mode to set (sound is switched per play); the mode is only kept.
        /// </summary>
        public override bool SetAudioMode(SoundMode mode)
        {
            // The value is only stored in AudioSoundMode, so it always returns true.
            AudioSoundMode = mode;
            return true;
        }

    }
}
