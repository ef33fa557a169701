/*
 * Exercises HowellPlayer's device jobs against loopback devices, each test on its own address. The
 * helpers share one pattern. Login checks that HW_NET_LoginEx stores its handle in LoginHandle.
 * TempFile gives each file a new temporary directory. WaitFor polls a condition every 20 ms for up
 * to 10 seconds. CurrentFrame reads the frame counter of m_p_handle. Recorded and downloaded data
 * are checked as fixed 512-byte frames, each carrying an increasing Int32 frame number at byte 4.
 * Playback position and timing are checked through the on-screen time from hwplay_get_osd.
 */
using System.Text;
using PlayerSDKLib.Player;
using PlayerSDKLib.SDKWrapper;
using Xunit;

namespace MelsaVia.Tests.Howell
{
    /// <summary>
    /// The device jobs of the SX801 through HowellPlayer, on the stand-in: live preview, PC
    /// recording, record search, playback, download, local files, snapshot and settings. Each
    /// test logs in like the program (HW_NET_LoginEx) on its own device address.
    /// </summary>
    public class HowellPlayerTests
    {
        const int Port = 5198;
        /// <summary>
        /// Size in bytes of every frame the device sends, so file lengths and frame offsets in
        /// these tests are multiples of it.
        /// </summary>
        const int FrameLen = 512;
        /// <summary>
        /// Day the device's records are searched on; search windows and expected on-screen times
        /// are built by adding hours to it.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 5, 6);

        /// <summary>
        /// type is passed as ntype; the default 1 is the activating login, which also succeeds on
        /// an already activated device with the same password.
        /// </summary>
        static HowellPlayer Login(string ip, int type = 1)
        {
            var player = new HowellPlayer();
            var login = new HowellSDK._kx_tLogin { logName = "admin", logPassword = "abc12345", ntype = type };
            int handle = player.HW_NET_LoginEx(ip, Port, ref login);
            Assert.True(handle >= 0);
            // The handle must also be kept in LoginHandle, which the settings tests pass to the
            // HW_NET_SET_* calls.
            Assert.Equal(handle, player.LoginHandle);
            return player;
        }

        /// <summary>
        /// Each call makes a new directory, so files from different tests never meet.
        /// </summary>
        static string TempFile(string name) => Path.Combine(Directory.CreateTempSubdirectory("howell").FullName, name);

        static void WaitFor(Func<bool> done)
        {
            var until = DateTime.Now.AddSeconds(10);
            while (!done())
            {
                // Fails the test instead of hanging when the condition is still false after 10
                // seconds.
                Assert.True(DateTime.Now < until, "timed out");
                Thread.Sleep(20);
            }
        }

        static int CurrentFrame(HowellPlayer player)
        {
            int frame = 0;
            // The call's result is ignored, so a failed read reports frame 0.
            player.hwplay_get_current_frame(player.m_p_handle, ref frame);
            return frame;
        }

        /// <summary>Live preview of channel 0 written to path by PC recording.</summary>
        static void Record(HowellPlayer player, string path)
        {
            Assert.True(player.Play(0, IntPtr.Zero, true));
            player.SavingFileFullPath = path;
            // StartPcRecord writes to SavingFileFullPath, so the path is set first; the 600 ms
            // sleep lets live frames build up before the preview is stopped.
            Assert.True(player.StartPcRecord());
            Thread.Sleep(600);
            player.Stop();
            // StopPcRecord must still succeed after the live preview itself has been stopped.
            Assert.True(player.StopPcRecord());
        }

        [Fact]
        public void LivePreview()
        {
            var player = Login("127.0.11.1");
            Assert.True(player.Play(0, IntPtr.Zero, true));
            WaitFor(() => CurrentFrame(player) >= 5);
            // The on-screen time must fall within the last few seconds, as for a live picture.
            Assert.InRange(player.hwplay_get_osd(), DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(1));

            int playHandle = player.m_p_handle;
            Assert.True(player.CloseVideo());
            int frame = 0;
            // After CloseVideo the old play handle is no longer valid, so reading its frame fails.
            Assert.False(player.hwplay_get_current_frame(playHandle, ref frame));
        }

        [Fact]
        public void PcRecordingWritesTheLiveFrames()
        {
            var player = Login("127.0.11.2");
            // The name is a yyyyMMddHHmmss time plus "_1", the same pattern the local-file test
            // uses for its start time.
            string path = TempFile(DateTime.Now.ToString("yyyyMMddHHmmss") + "_1.hwp");
            // A playback by time, once stopped, sends nothing more.
            Assert.True(player.PlayBackByTime(0, Day.AddHours(10), Day.AddHours(11), IntPtr.Zero));
            Assert.True(player.StopPlayBack());
            Record(player, path);

            byte[] data = File.ReadAllBytes(path);
            // At least five frames, and a whole number of frames, so no frame is cut short.
            Assert.True(data.Length >= 5 * FrameLen);
            Assert.Equal(0, data.Length % FrameLen);
            // The first frame's number is read from bytes 4 to 7; each later frame must be exactly
            // one higher, so no frame is lost or repeated.
            int first = BitConverter.ToInt32(data, 4);
            for (int i = 0; i < data.Length / FrameLen; i++)
            {
                // The four-byte tag of every frame ends in "FRM", such as "IFRM".
                Assert.EndsWith("FRM", Encoding.ASCII.GetString(data, i * FrameLen, 4));
                Assert.Equal(first + i, BitConverter.ToInt32(data, i * FrameLen + 4));
            }
        }

        [Fact]
        public void RecordSearchFindsOneRecordingPerHourOfTheWindow()
        {
            var player = Login("127.0.11.3");
            // The 10:30 to 13:00 window yields one key per hour, the first cut to start at 10:30.
            // Each key is "index,start,end", with date and time fields not zero-padded.
            var keys = player.QueryFile(0, Day.AddHours(10.5), Day.AddHours(13));
            Assert.Equal(new[]
            {
                "0,2024/5/6 10:30:0,2024/5/6 11:0:0",
                "1,2024/5/6 11:0:0,2024/5/6 12:0:0",
                "2,2024/5/6 12:0:0,2024/5/6 13:0:0",
            }, keys);
            // A window that ends before it begins cannot be searched: the last keys stay.
            Assert.Equal(keys, player.QueryFile(0, Day.AddHours(13), Day.AddHours(10)));
        }

        [Fact]
        public void PlaybackOfAFoundRecord()
        {
            var player = Login("127.0.11.4");
            // A one-hour window holds exactly one record, and Single fails the test otherwise.
            string key = player.QueryFile(0, Day.AddHours(10), Day.AddHours(11)).Single();
            Assert.True(player.PlayBackByRecordFile(key, IntPtr.Zero));
            // Stopping a PC recording leaves the playback's download alone.
            player.SavingFileFullPath = TempFile("pc.hwp");
            Assert.True(player.StartPcRecord());
            Assert.True(player.StopPcRecord());
            WaitFor(() => CurrentFrame(player) >= 3);
            Assert.InRange(player.hwplay_get_osd(), Day.AddHours(10), Day.AddHours(11));

            Assert.True(player.PausePlayBack(true));
            int frame = CurrentFrame(player);
            DateTime osd = player.hwplay_get_osd();
            Thread.Sleep(150);
            // While paused, the frame stays put for 150 ms; one step then moves it on by exactly
            // one and moves the on-screen time forward.
            Assert.Equal(frame, CurrentFrame(player));
            Assert.True(player.StepPlayBack(true));
            Assert.Equal(frame + 1, CurrentFrame(player));
            Assert.True(player.hwplay_get_osd() > osd);

            // The hour comes as 50 frames, the last at its end, where the playback page moves on.
            WaitFor(() => player.hwplay_is_idx_end(player.m_p_handle));
            Assert.True(player.hwplay_set_frame(50));
            // Frame 50 of the hour carries 11:00, the end of the record.
            Assert.Equal(Day.AddHours(11), player.hwplay_get_osd());

            // Once the whole record is in, eight times the speed plays 20 frames in 100 ms.
            Assert.True(player.FastPlayBack(8f));
            Assert.True(player.hwplay_set_frame(1));
            Assert.True(player.PausePlayBack(false));
            Thread.Sleep(100);
            Assert.True(player.PausePlayBack(true));
            // Playback starts from frame 1, so twenty more frames in 100 ms give at least 21.
            Assert.True(CurrentFrame(player) >= 21);
            Assert.True(player.StopPlayBack());

            var from = new HowellSDK.SYSTEMTIME { wYear = 2024, wMonth = 5, wDay = 6, wHour = 10, wMinute = 30 };
            // Starting at 10:30 inside the record's hour, frame 1 shows 10:30 rather than the
            // start of the hour.
            Assert.True(player.PlayBackByRecordFileAndPos(key, IntPtr.Zero, from));
            WaitFor(() => CurrentFrame(player) >= 1);
            Assert.True(player.hwplay_set_frame(1));
            Assert.Equal(Day.AddHours(10.5), player.hwplay_get_osd());
            Assert.True(player.StopPlayBack());
        }

        [Fact]
        public void DownloadOfARecordToAFile()
        {
            var player = Login("127.0.11.5");
            string key = player.QueryFile(0, Day.AddHours(10), Day.AddHours(10).AddSeconds(1)).Single();
            string path = TempFile("download.hwp");
            // Fills the path with 30 frames after a 40-byte header; the final length of 25 frames
            // shows the old content does not survive.
            File.WriteAllBytes(path, new byte[40 + 30 * FrameLen]); // an older, longer download
            Assert.True(player.DownloadByRecordFile(key, path));
            Assert.True(player.IsDownloading());
            // One second of recording is 25 frames; the file is written through a 4 KB buffer.
            WaitFor(() => new FileInfo(path).Length > 40 + 16 * FrameLen);
            // Waits a further second so all 25 frames are written before the download is stopped.
            Thread.Sleep(1000);
            Assert.True(player.StopDownload());
            Assert.False(player.IsDownloading());

            byte[] data = File.ReadAllBytes(path);
            // A 40-byte header and then 25 frames: 40 + 25 × 512 = 12840 bytes. The frames are
            // numbered from 0, so the last one carries 24.
            Assert.Equal(40 + 25 * FrameLen, data.Length);
            Assert.Equal("IFRM", Encoding.ASCII.GetString(data, 40, 4));
            Assert.Equal(24, BitConverter.ToInt32(data, 40 + 24 * FrameLen + 4));
        }

        [Fact]
        public void PlaybackOfALocalFileMadeByPcRecording()
        {
            var player = Login("127.0.11.6");
            var start = new DateTime(2024, 5, 6, 9, 15, 0);
            string path = TempFile("20240506091500_1.hwp");
            Record(player, path);
            // The frame count comes from the file size, since every frame is 512 bytes.
            int frames = (int)(new FileInfo(path).Length / FrameLen);

            Assert.True(player.PlayBackByLocalFile(path, IntPtr.Zero));
            // The local file is fully indexed as soon as it is opened.
            Assert.True(player.hwplay_is_idx_end(player.m_p_handle));
            int total = 0;
            Assert.True(player.hwplay_get_total_frame(ref total));
            Assert.Equal(frames, total);
            Assert.True(player.PausePlayBack(true));
            Assert.True(player.hwplay_set_frame(total));
            // Frames are 40 ms apart, and integer division drops part seconds. For example, 30
            // frames give 29 × 40 = 1160 ms, which is 1 second after 09:15:00.
            Assert.Equal(start.AddSeconds((total - 1) * 40 / 1000), player.hwplay_get_osd());
            Assert.True(player.SeekPlayBack(0, 0));
            // Seeking to 0 brings back 09:15:00, the time carried in the file name, not the time
            // of recording.
            Assert.Equal(start, player.GetPlayBackOsdTime());
            Assert.True(player.HWStopPlayBackLocalFile());
        }

        [Fact]
        public void SnapshotOfTheLivePicture()
        {
            var player = Login("127.0.11.7");
            string path = TempFile("snapshot.jpg");
            // Before Play there is no live picture, so the snapshot fails.
            Assert.False(player.CaptureImage(path));
            Assert.True(player.Play(0, IntPtr.Zero, true));
            Assert.True(player.CaptureImage(path));
            Assert.True(new FileInfo(path).Length > 0);
            Assert.True(player.Stop());
        }

        [Fact]
        public void DeviceTimeChannelNameAndVideoEffect()
        {
            var player = Login("127.0.11.8");
            var time = new DateTime(2030, 1, 2, 3, 4, 5);
            Assert.True(player.SetDvrTime(time));
            // The device clock keeps running, so the time read back may be up to two seconds past
            // the time set.
            Assert.InRange(player.HW_NET_SET_GetSystime(player.LoginHandle), time, time.AddSeconds(2));

            Assert.True(player.SetChannelName(0, "Gate"));
            var channel = new HowellSDK.tOsdChannel { slot = 0 };
            Assert.True(player.HW_NET_SET_GetChannelName(player.LoginHandle, ref channel));
            Assert.Equal("Gate", channel.name);

            Assert.True(player.Play(0, IntPtr.Zero, true));
            // The live picture shows the device clock, so its year is the one just set.
            Assert.Equal(2030, player.hwplay_get_osd().Year);
            Assert.True(player.SetVideoEffect(0, 10, 20, 30, 40));
            Assert.True(player.GetVideoEffect(0, out int bright, out int contrast, out int saturation, out int hue));
            Assert.Equal((10, 20, 30, 40), (bright, contrast, saturation, hue));
            Assert.True(player.Stop());
        }

        [Fact]
        public void SettingsAreReadBackAsSet()
        {
            var player = Login("127.0.11.9");
            int handle = player.LoginHandle;
            // Every field is filled so that a whole-struct Equal proves the read returns all of
            // them.
            var gb = new HowellSDK.TGBInfo { enable = 1, server_id = "34020000002000000001", server_ip = "127.0.11.200", server_port = 5060, password = "gb-secret", expires = 3600, heartbeat = 60, channel_id = "34020000001320000001" };
            Assert.True(player.HW_NET_SET_SetGB(handle, ref gb));
            var read = new HowellSDK.TGBInfo();
            Assert.True(player.HW_NET_SET_GetGB(handle, ref read));
            Assert.Equal(gb, read);

            // The main and the sub stream keep their own channel set.
            var main = new HowellSDK.tSubChannelSet { video_standard = 1, resolution = 3 };
            var sub = new HowellSDK.tSubChannelSet { video_standard = 1, resolution = 7 };
            Assert.True(player.HW_NET_SET_SetSubChannelSet(handle, ref main));
            Assert.True(player.HW_NET_SET_SetSSubChannelSet(handle, ref sub));
            // One struct takes both reads, and each Equal holds only if its read fills it
            // completely.
            var set = new HowellSDK.tSubChannelSet();
            Assert.True(player.HW_NET_SET_GetSubChannelSet(handle, ref set));
            Assert.Equal(main, set);
            Assert.True(player.HW_NET_SET_GetSSubChannelSet(handle, ref set));
            Assert.Equal(sub, set);
        }

        [Fact]
        public void RebootKeepsTheSession()
        {
            var player = Login("127.0.11.10");
            int handle = player.LoginHandle;
            Assert.True(player.HW_NET_Reboot(handle));
            var time = new HowellSDK.SYSTEMTIME();
            // After the reboot the same handle still works for a settings read.
            Assert.True(player.HW_NET_SET_GetSystime(handle, ref time));
        }
    }
}
