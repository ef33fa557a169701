/*
 * Drives SamsungPlayer through login, live preview with snapshots and sound, record search,
 * playback and its controls, download, local-file playback, PTZ and presets, and device settings.
 * Each test uses an address no other test uses, so the login the player shares per address cannot
 * carry over between tests. LoggedIn asserts the login, so a refused login fails the test there
 * and not at a later call. After each control call the test reads position, times or the on-screen
 * clock back, so the order of calls inside a test is part of what it checks.
 */
using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.Samsung
{
    /// <summary>
    /// The jobs of SamsungPlayer on the SSNetSDK stand-in, each test on its own device address
    /// (the player keeps one login per address for all its instances).
    /// </summary>
    public class SamsungPlayerTests
    {
        const int Port = 4520;
        /// <summary>
        /// Search and playback times are hour offsets from this midnight: Day.AddHours(12.5) is
        /// 12:30, and result keys carry the day as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 5, 2);

        static SamsungPlayer LoggedIn(string ip)
        {
            var player = new SamsungPlayer();
            Assert.True(player.Login(ip, Port, "admin", "admin123"));
            return player;
        }

        [Fact]
        public void LoginAndWrongPassword()
        {
            var player = LoggedIn("127.0.17.1");
            Assert.NotEqual(0, player.LoginHandle);
            // A refused password on one address is followed by a successful login there from a new
            // player, so a failed attempt does not block the next login.
            Assert.False(new SamsungPlayer().Login("127.0.17.2", Port, "admin", "wrong"));
            Assert.True(new SamsungPlayer().Login("127.0.17.2", Port, "admin", "admin123"));
        }

        [Fact]
        public void LivePreviewWithSnapshot()
        {
            var player = LoggedIn("127.0.17.3");
            var dir = Directory.CreateTempSubdirectory("ss").FullName;
            // Play returns false for channel 7 and true for channel 0.
            Assert.False(player.Play(7, IntPtr.Zero, true));
            Assert.True(player.Play(0, IntPtr.Zero, true));
            Assert.True(player.OpenSound());
            Assert.True(player.CaptureImage(Path.Combine(dir, "shot.bmp")));
            Assert.True(File.Exists(Path.Combine(dir, "shot.bmp")));
            // CaptureImage takes a full file path, while RealCapturePicture takes a folder ending
            // in a separator and names the file itself with an SS_ prefix; shot.bmp does not match
            // SS_*.bmp, so exactly one file is counted.
            Assert.True(player.RealCapturePicture(dir + "/"));
            Assert.Single(Directory.GetFiles(dir, "SS_*.bmp"));
            Assert.True(player.CloseSound());
            Assert.True(player.Stop());
            // With the live stream stopped, a capture fails.
            Assert.False(player.CaptureImage(Path.Combine(dir, "late.bmp")));
        }

        [Fact]
        public void SearchAndPlaybackWithControls()
        {
            var player = LoggedIn("127.0.17.4");
            // An unusable channel gives null rather than an empty list, so callers must check
            // before enumerating.
            Assert.Null(player.QueryFile(7, Day, Day.AddHours(1)));
            // The 10:00 to 12:30 window comes back cut at each hour into two whole-hour records
            // and one half-hour record; each key is "index,start,end", with the index counting
            // from 0 within this search.
            var keys = player.QueryFile(0, Day.AddHours(10), Day.AddHours(12.5)).ToList();
            Assert.Equal(new[] { "0,2024-05-02 10:00:00,2024-05-02 11:00:00", "1,2024-05-02 11:00:00,2024-05-02 12:00:00",
                "2,2024-05-02 12:00:00,2024-05-02 12:30:00" }, keys);

            // Plays the second record, 11:00 to 12:00, and gives it 100 ms to start before the
            // first control call.
            Assert.True(player.PlayBackByRecordFile(keys[1], IntPtr.Zero));
            Thread.Sleep(100);
            Assert.True(player.PausePlayBack(true));
            Assert.True(player.StepPlayBack(false));
            Assert.True(player.FastPlayBack());
            Assert.True(player.SlowPlayBack());
            Assert.True(player.NormalPlayBack());
            // Pauses again after NormalPlayBack, so the position and time reads below are not
            // moved by running playback.
            Assert.True(player.PausePlayBack(true));
            // The position is a percentage: 50 of the 3600 s record is 1800 s, so the clock reads
            // 11:00 + 30 min = 11:30. A value of 150 is refused.
            Assert.True(player.SetPlayFilePos(50));
            Assert.False(player.SetPlayFilePos(150));
            Assert.Equal(Day.AddHours(11.5), player.GetPlayBackOsdTime());
            Assert.Equal(1800, player.GetPlayFileCurrentTime());
            Assert.Equal(3600, player.GetPlayFileTotalTime());
            Assert.Equal(50, player.GetPlayFilePos());
            // Seeks 600 s from the record's start, so the clock reads 11:10.
            Assert.True(player.SeekPlayBack(600, 0));
            Assert.Equal(Day.AddHours(11).AddMinutes(10), player.GetPlayBackOsdTime());
            Assert.True(player.PausePlayBack(false));
            // Resumes playback and polls for up to 50 × 100 ms until the clock moves past 11:10.
            for (int i = 0; i < 50 && player.GetPlayBackOsdTime() == Day.AddHours(11).AddMinutes(10); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(player.GetPlayBackOsdTime() > Day.AddHours(11).AddMinutes(10));
            // After StopPlayBack, controls fail, the clock reads DateTime.MinValue and the total
            // time reads 0.
            Assert.True(player.StopPlayBack());
            Assert.False(player.FastPlayBack());
            Assert.Equal(DateTime.MinValue, player.GetPlayBackOsdTime());
            Assert.Equal(0, player.GetPlayFileTotalTime());

            // Plays a time window instead of a record: 10:15 to 10:45 gives a total of 1800 s. A
            // reversed window (11:00 to 10:00) is refused below.
            Assert.True(player.PlayBackByTime(0, Day.AddHours(10.25), Day.AddHours(10.75), IntPtr.Zero));
            Assert.Equal(1800, player.GetPlayFileTotalTime());
            Assert.True(player.StopPlayBack());
            Assert.False(player.PlayBackByTime(0, Day.AddHours(11), Day.AddHours(10), IntPtr.Zero));
        }

        /// <summary>
        /// The device sends one result per 100 ms, so twelve take longer than a second; each player
        /// gets its own results, and the keys it returned stay as they were.
        /// </summary>
        [Fact]
        public void SearchOfSeveralPlayers()
        {
            var player = LoggedIn("127.0.17.8");
            var later = LoggedIn("127.0.17.9");
            // The 8:00 to 20:00 window holds twelve one-hour records, so at 100 ms per result this
            // search alone takes over a second.
            var keys = player.QueryFile(0, Day.AddHours(8), Day.AddHours(20));
            Assert.Equal(12, keys.Count);
            Assert.Single(later.QueryFile(1, Day, Day.AddHours(1)));
            Assert.Single(player.QueryFile(0, Day, Day.AddHours(1)));
            Assert.Equal(12, keys.Count);
        }

        /// <summary>
        /// Two players of one address share its login; it is logged out with the last of them.
        /// </summary>
        [Fact]
        public void LogoutOfASharedLogin()
        {
            var first = LoggedIn("127.0.17.10");
            var second = LoggedIn("127.0.17.10");
            first.Logout();
            Assert.True(second.SetChannelName(0, "Gate"));
            second.Logout();
            // Once the last player on the address logs out, its calls fail; a fresh login on the
            // same address makes them work again.
            Assert.False(second.SetChannelName(0, "Gate"));
            Assert.True(LoggedIn("127.0.17.10").SetChannelName(0, "Gate"));
        }

        [Fact]
        public void DownloadOfARecording()
        {
            var player = LoggedIn("127.0.17.5");
            var key = player.QueryFile(1, Day.AddHours(8), Day.AddHours(9)).Single();
            var file = Path.Combine(Directory.CreateTempSubdirectory("ss").FullName, "rec.sec");
            Assert.True(player.DownloadByRecordFile(key, file));
            // Polls for up to 5 s until the file holds one second of recording, 25 × 512 = 12800
            // bytes. The check after StopDownload then expects exactly that length.
            for (int i = 0; i < 50 && new FileInfo(file).Length < 25 * 512; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(player.StopDownload());
            Assert.Equal(25 * 512, new FileInfo(file).Length);
        }

        [Fact]
        public void LocalFilePlayback()
        {
            // 3 × 25 × 512 = 38400 bytes is read as three seconds of recording. The file's last
            // write time becomes the clock base, so a 2 s seek reads 08:00:02. No login is made,
            // because local playback needs none.
            var file = Path.Combine(Directory.CreateTempSubdirectory("ss").FullName, "local.sec");
            File.WriteAllBytes(file, new byte[3 * 25 * 512]);
            File.SetLastWriteTime(file, Day.AddHours(8));
            var player = new SamsungPlayer();
            Assert.True(player.PlayBackByLocalFile(file, IntPtr.Zero));
            Assert.True(player.PausePlayBack(true));
            Assert.Equal(3, player.GetPlayFileTotalTime());
            Assert.True(player.SeekPlayBack(2, 0));
            Assert.Equal(Day.AddHours(8).AddSeconds(2), player.GetPlayBackOsdTime());
            Assert.Equal(2, player.GetPlayFileCurrentTime());
            // Two of three seconds is 66.7 percent, which reads back as 66.
            Assert.Equal(66, player.GetPlayFilePos());
            Assert.True(player.StopPlayBack());
            Assert.False(player.PlayBackByLocalFile(file + ".missing", IntPtr.Zero));
        }

        [Fact]
        public void PtzAndPreset()
        {
            var player = LoggedIn("127.0.17.6");
            Assert.True(player.PTZControl(1, PTZCommand.RightDown, 4, false));
            Assert.True(player.PTZControl(1, PTZCommand.RightDown, 4, true));
            // The same channel accepts RightDown at speed 4 to start and to stop, but refuses
            // FocusFar at speed 0.
            Assert.False(player.PTZControl(1, PTZCommand.FocusFar, 0, false));
            // Preset 5 cannot be reached until it is set on channel 1; channel 2 still refuses it,
            // so presets are kept per channel.
            Assert.False(player.PTZPreset(1, PresetCommand.GotoPreset, 5));
            Assert.True(player.PTZPreset(1, PresetCommand.SetPreset, 5));
            Assert.True(player.PTZPreset(1, PresetCommand.GotoPreset, 5));
            Assert.False(player.PTZPreset(2, PresetCommand.GotoPreset, 5));
        }

        /// <summary>
        /// The device prints its channel name and clock on a picture, so a snapshot shows both.
        /// </summary>
        [Fact]
        public void DeviceTimeChannelNameAndVideoEffect()
        {
            var player = LoggedIn("127.0.17.7");
            Assert.True(player.SetDvrTime(new DateTime(2031, 5, 6, 7, 8, 0)));
            Assert.True(player.SetChannelName(2, "Yard"));
            Assert.True(player.Play(2, IntPtr.Zero, true));
            var file = Path.Combine(Directory.CreateTempSubdirectory("ss").FullName, "osd.bmp");
            Assert.True(player.CaptureImage(file));
            // The expected text stops at the tens digit of the seconds, so the check still matches
            // while the newly set clock runs through its first ten seconds.
            Assert.StartsWith("stand-in Samsung snapshot 127.0.17.7 channel 2 Yard 2031-05-06 07:08:0", File.ReadAllText(file));

            // Brightness, contrast, saturation and hue read back in the order they were set; a
            // brightness of 300 is refused.
            Assert.True(player.SetVideoEffect(2, 10, 20, 30, 40));
            Assert.True(player.GetVideoEffect(2, out int bright, out int contrast, out int saturation, out int hue));
            Assert.Equal((10, 20, 30, 40), (bright, contrast, saturation, hue));
            Assert.False(player.SetVideoEffect(2, 300, 20, 30, 40));
        }
    }
}
