/*
 * Tests GTPlayer, which is internal: the type is loaded from the RealPlayerBase assembly by
 * reflection and used only through RealPlayerBase. Each test logs in at its own address on port
 * 37777 and checks one job: login and its failure, live preview with snapshots, record search and
 * playback controls, download, local file playback, PTZ with presets, and device settings. All
 * expected times are built from the one fixed Day, so record keys and on-screen times can be
 * compared exactly.
 */
using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.GT
{
    /// <summary>
    /// The jobs of GTPlayer on the GTNetSDK stand-in, each test on its own device address.
    /// GTPlayer is internal; PlayerFactory builds it the same way, by its type.
    /// </summary>
    public class GTPlayerTests
    {
        const int Port = 37777;
        static readonly DateTime Day = new DateTime(2024, 5, 1);

        static RealPlayerBase LoggedIn(string ip)
        {
            // If the type is renamed, GetType returns null and Activator.CreateInstance throws,
            // which fails every test at login.
            var type = typeof(RealPlayerBase).Assembly.GetType("PlayerSDKLib.Player.GTPlayer");
            var player = (RealPlayerBase)Activator.CreateInstance(type);
            Assert.True(player.Login(ip, Port, "admin", "admin123"));
            return player;
        }

        [Fact]
        public void LoginAndWrongPassword()
        {
            var player = LoggedIn("127.0.16.1");
            // A player on another device is logged in before the refused attempt, so the end of
            // the test can show that its session still works.
            var other = LoggedIn("127.0.16.8");
            Assert.NotEqual(0, player.LoginHandle);
            // The refused login is tried on a player that is already logged in, and the right
            // password then logs it in again, so a failure does not leave the player unusable.
            Assert.False(player.Login("127.0.16.1", Port, "admin", "wrong"));
            Assert.NotEqual(0, player.GetLastError());
            Assert.True(player.Login("127.0.16.1", Port, "admin", "admin123"));
            // A failed login leaves the other players' sessions as they were.
            Assert.True(other.Play(0, IntPtr.Zero, true));
            Assert.True(other.Stop());
        }

        [Fact]
        public void LivePreviewWithSnapshot()
        {
            var player = LoggedIn("127.0.16.2");
            var dir = Directory.CreateTempSubdirectory("gt").FullName;
            Assert.True(player.Play(0, IntPtr.Zero, true));
            Assert.True(player.CaptureImage(Path.Combine(dir, "shot.bmp")));
            Assert.True(File.Exists(Path.Combine(dir, "shot.bmp")));
            // A forward slash also works as the trailing separator; the single GT_*.bmp match is
            // the file this call adds next to shot.bmp.
            Assert.True(player.RealCapturePicture(dir + "/"));
            Assert.Single(Directory.GetFiles(dir, "GT_*.bmp"));
            Assert.True(player.Stop());
            // After Stop the capture fails, and Play on channel 9 is refused.
            Assert.False(player.CaptureImage(Path.Combine(dir, "late.bmp")));
            Assert.False(player.Play(9, IntPtr.Zero, false));
        }

        [Fact]
        public void SearchAndPlaybackWithControls()
        {
            var player = LoggedIn("127.0.16.3");
            // A search from 10:00 to 12:30 gives two whole hours and a last record cut at the
            // 12:30 end.
            var keys = player.QueryFile(0, Day.AddHours(10), Day.AddHours(12.5)).ToList();
            Assert.Equal(new[] { "0,2024-05-01 10:00:00,2024-05-01 11:00:00", "1,2024-05-01 11:00:00,2024-05-01 12:00:00",
                "2,2024-05-01 12:00:00,2024-05-01 12:30:00" }, keys);

            Assert.True(player.PlayBackByRecordFile(keys[1], IntPtr.Zero));
            Assert.True(player.PausePlayBack(true));
            // keys[1] runs from 11:00 to 12:00, so position 50 is half of 3600 seconds: 1800
            // seconds in, 11:30 on screen.
            Assert.True(player.SetPlayFilePos(50));
            Assert.Equal(Day.AddHours(11.5), player.GetPlayBackOsdTime());
            Assert.Equal(1800, player.GetPlayFileCurrentTime());
            Assert.Equal(3600, player.GetPlayFileTotalTime());
            Assert.Equal(50, player.GetPlayFilePos());
            // Seek counts seconds from the record's start: 600 gives 11:10.
            Assert.True(player.SeekPlayBack(600, 0));
            Assert.Equal(Day.AddHours(11).AddMinutes(10), player.GetPlayBackOsdTime());
            Assert.True(player.StepPlayBack(false));
            Assert.True(player.FastPlayBack());
            Assert.True(player.SlowPlayBack());
            Assert.True(player.NormalPlayBack());
            Assert.True(player.StopPlayBack());
            // Once playback has stopped, pause fails and the on-screen time reads MinValue.
            Assert.False(player.PausePlayBack(true));
            Assert.Equal(DateTime.MinValue, player.GetPlayBackOsdTime());

            // From 10:15 to 10:45, the requested half hour and not the whole record sets the
            // total: 1800 seconds.
            Assert.True(player.PlayBackByTime(0, Day.AddHours(10.25), Day.AddHours(10.75), IntPtr.Zero));
            Assert.True(player.PausePlayBack(true));
            Assert.Equal(1800, player.GetPlayFileTotalTime());
            Assert.True(player.StopPlayBack());
        }

        [Fact]
        public void DownloadOfARecording()
        {
            var player = LoggedIn("127.0.16.4");
            var key = player.QueryFile(1, Day.AddHours(8), Day.AddHours(9)).Single();
            var file = Path.Combine(Directory.CreateTempSubdirectory("gt").FullName, "rec.dav");
            Assert.True(player.DownloadByRecordFile(key, file));
            // Waits at most 50 times 100 ms for 12800 bytes; after the stop the length must be
            // exact, and a second stop fails.
            for (int i = 0; i < 50 && new FileInfo(file).Length < 25 * 512; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(player.StopDownload());
            Assert.Equal(25 * 512, new FileInfo(file).Length);
            Assert.False(player.StopDownload());
        }

        [Fact]
        public void LocalFilePlayback()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("gt").FullName, "local.dav");
            // 3 * 25 * 512 bytes is three seconds of 512-byte frames at 25 per second, and the
            // file's write time becomes the start of its on-screen clock.
            File.WriteAllBytes(file, new byte[3 * 25 * 512]);
            File.SetLastWriteTime(file, Day.AddHours(8));
            var player = LoggedIn("127.0.16.5");
            Assert.True(player.PlayBackByLocalFile(file, IntPtr.Zero));
            Assert.True(player.PausePlayBack(true));
            Assert.Equal(3, player.GetPlayFileTotalTime());
            Assert.True(player.SeekPlayBack(2, 0));
            Assert.Equal(Day.AddHours(8).AddSeconds(2), player.GetPlayBackOsdTime());
            // Two of three seconds is 66.67 percent, reported as 66, so the position is truncated
            // and not rounded.
            Assert.Equal(66, player.GetPlayFilePos());
            // Setting a position on a local file is refused, while seeking by seconds works.
            Assert.False(player.SetPlayFilePos(10));
            Assert.True(player.StopPlayBack());
            Assert.False(player.PlayBackByLocalFile(file + ".missing", IntPtr.Zero));
        }

        [Fact]
        public void PtzAndPreset()
        {
            var player = LoggedIn("127.0.16.6");
            Assert.True(player.PTZControl(1, PTZCommand.LeftUp, 4, false));
            Assert.True(player.PTZControl(1, PTZCommand.LeftUp, 4, true));
            // ZoomIn at speed 0 is refused, while LeftUp at speed 4 is accepted.
            Assert.False(player.PTZControl(1, PTZCommand.ZoomIn, 0, false));
            Assert.False(player.PTZPreset(1, PresetCommand.GotoPreset, 3));
            Assert.True(player.PTZPreset(1, PresetCommand.SetPreset, 3));
            Assert.True(player.PTZPreset(1, PresetCommand.GotoPreset, 3));
            // Presets are kept per channel: preset 3, set on channel 1, is not found on channel 2.
            Assert.False(player.PTZPreset(2, PresetCommand.GotoPreset, 3));
        }

        /// <summary>
        /// The device prints its channel name and clock on a picture, so a snapshot shows both.
        /// </summary>
        [Fact]
        public void DeviceTimeChannelNameAndVideoEffect()
        {
            var player = LoggedIn("127.0.16.7");
            Assert.True(player.SetDvrTime(new DateTime(2031, 5, 6, 7, 8, 0)));
            Assert.True(player.SetChannelName(1, "Gate"));
            Assert.True(player.Play(1, IntPtr.Zero, true));
            var file = Path.Combine(Directory.CreateTempSubdirectory("gt").FullName, "osd.bmp");
            Assert.True(player.CaptureImage(file));
            // The expected text stops at the tens digit of the seconds, so a snapshot taken in the
            // first ten seconds after the set time still matches.
            Assert.StartsWith("stand-in GT snapshot 127.0.16.7 channel 1 Gate 2031-05-06 07:08:0", File.ReadAllText(file));

            Assert.True(player.SetVideoEffect(1, 10, 20, 30, 40));
            Assert.True(player.GetVideoEffect(1, out int bright, out int contrast, out int saturation, out int hue));
            Assert.Equal((10, 20, 30, 40), (bright, contrast, saturation, hue));
            // A brightness of 300 is refused, while the 10 above was accepted.
            Assert.False(player.SetVideoEffect(1, 300, 20, 30, 40));
        }
    }
}
