/*
 * Drives TiandyPlayer through login and logout, live preview with snapshots, record search and
 * playback controls, download with local playback, PTZ and presets, and device settings, each test
 * on its own address. The login name and password come from two environment variables when they
 * are set and not empty, and from fixed fallbacks otherwise. Every file the tests write goes into
 * a new folder from TempDir, so the file counts stay unaffected by other runs. Each test asserts
 * results in the order the calls are made, so moving a call changes what is being checked.
 */
using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.Tiandy
{
    /// <summary>
    /// The jobs of TiandyPlayer on its stand-in, each test on its own device address.
    /// </summary>
    public class TiandyPlayerTests
    {
        const int Port = 3000;
        /// <summary>
        /// The pattern { Length: &gt; 0 } treats an empty variable the same as an unset one, so the
        /// fallback is used for both.
        /// </summary>
        static readonly string User = Environment.GetEnvironmentVariable("STANDIN_USER") is { Length: > 0 } u ? u : "admin";
        static readonly string Password = Environment.GetEnvironmentVariable("STANDIN_PASSWORD") is { Length: > 0 } p ? p : "admin123";
        static readonly DateTime Day = new DateTime(2030, 1, 2);

        static TiandyPlayer LoggedIn(string ip)
        {
            var player = new TiandyPlayer();
            Assert.True(player.Login(ip, Port, User, Password));
            return player;
        }

        static string TempDir()
        {
            // The "N" format writes the Guid as 32 hex digits without hyphens, so each call gets a
            // fresh folder name.
            string dir = Path.Combine(Path.GetTempPath(), "tiandy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void LoginWrongPasswordAndLogout()
        {
            var player = new TiandyPlayer();
            Assert.False(player.Login("127.0.15.1", Port, User, "wrong"));
            // A refused password does not block a correct login on the same player; after Logout,
            // Play fails.
            Assert.True(player.Login("127.0.15.1", Port, User, Password));
            player.Logout();
            Assert.False(player.Play(0, IntPtr.Zero, true));
        }

        [Fact]
        public void LivePreviewWithSnapshot()
        {
            var player = LoggedIn("127.0.15.2");
            // Play refuses channel 16 and accepts channel 3 with false as its last argument.
            Assert.False(player.Play(16, IntPtr.Zero, true));
            Assert.True(player.Play(3, IntPtr.Zero, false));
            string dir = TempDir();
            string file = Path.Combine(dir, "live.bmp");
            Assert.True(player.CaptureImage(file));
            // Channel 3 carries the default name Camera 04 in the snapshot text.
            Assert.StartsWith("stand-in snapshot 127.0.15.2 channel 3 Camera 04 ", File.ReadAllText(file));
            Assert.True(player.RealCapturePicture(dir + Path.DirectorySeparatorChar));
            // The folder also holds live.bmp, which does not match Tiandy_*.bmp, so only the
            // player's own named file is counted.
            Assert.Single(Directory.GetFiles(dir, "Tiandy_*.bmp"));
            Assert.True(player.Stop());
            // A second Stop returns false because nothing is playing.
            Assert.False(player.Stop());
            Assert.False(player.CaptureImage(file));
        }

        [Fact]
        public void RecordSearchAndPlaybackWithItsControls()
        {
            var player = LoggedIn("127.0.15.3");
            // On channel 2, the 8:00 to 10:30 window comes back as two whole-hour records and one
            // half-hour record.
            var keys = player.QueryFile(2, Day.AddHours(8), Day.AddHours(10.5)).ToList();
            Assert.Equal(new[]
            {
                "0,2030-01-02 08:00:00,2030-01-02 09:00:00",
                "1,2030-01-02 09:00:00,2030-01-02 10:00:00",
                "2,2030-01-02 10:00:00,2030-01-02 10:30:00",
            }, keys);

            // Plays the 9:00 to 10:00 record, paused. 50 percent of 3600 s is 1800 s, so the clock
            // reads 9:30.
            Assert.True(player.PlayBackByRecordFile(keys[1], IntPtr.Zero));
            Assert.True(player.PausePlayBack(true));
            Assert.True(player.SetPlayFilePos(50));
            Assert.Equal(50, player.GetPlayFilePos());
            Assert.Equal(1800, player.GetPlayFileCurrentTime());
            Assert.Equal(3600, player.GetPlayFileTotalTime());
            Assert.Equal(Day.AddHours(9.5), player.GetPlayBackOsdTime());
            // A 600 s seek puts the clock at 9:10, and a step while paused still reads 9:10.
            Assert.True(player.SeekPlayBack(600, 0));
            Assert.True(player.StepPlayBack(false));
            Assert.Equal(Day.AddHours(9).AddMinutes(10), player.GetPlayBackOsdTime());
            // Three speed-ups in a row are all accepted before a slow-down. After resuming, the
            // current time must pass 600 s within 5 s.
            Assert.True(player.FastPlayBack());
            Assert.True(player.FastPlayBack());
            Assert.True(player.FastPlayBack());
            Assert.True(player.SlowPlayBack());
            Assert.True(player.PausePlayBack(false));
            Assert.True(SpinWait.SpinUntil(() => player.GetPlayFileCurrentTime() > 600, 5000));
            Assert.True(player.NormalPlayBack());
            Assert.True(player.StopPlayBack());
            // Once playback is stopped, pausing fails.
            Assert.False(player.PausePlayBack(true));

            // The 8:00 to 8:15 window plays 900 s in total.
            Assert.True(player.PlayBackByTime(2, Day.AddHours(8), Day.AddHours(8.25), IntPtr.Zero));
            Assert.Equal(900, player.GetPlayFileTotalTime());
            // A reversed search window gives null rather than an empty list.
            Assert.Null(player.QueryFile(2, Day.AddHours(9), Day.AddHours(8)));
        }

        [Fact]
        public void DownloadThenPlayTheLocalFile()
        {
            var player = LoggedIn("127.0.15.4");
            string key = player.QueryFile(1, Day.AddHours(8), Day.AddHours(9)).Single();
            string file = Path.Combine(TempDir(), "record.sdv");
            Assert.True(player.DownloadByRecordFile(key, file));
            // Polls until the file holds one second of recording, 25 × 512 = 12800 bytes; a second
            // StopDownload returns false.
            Assert.True(SpinWait.SpinUntil(() => new FileInfo(file).Length == 25 * 512, 5000));
            Assert.True(player.StopDownload());
            Assert.False(player.StopDownload());

            Assert.True(player.PlayBackByLocalFile(file, IntPtr.Zero));
            // The file plays back as one second, and its clock reads DateTime.MinValue.
            Assert.Equal(1, player.GetPlayFileTotalTime());
            Assert.Equal(DateTime.MinValue, player.GetPlayBackOsdTime());
            Assert.False(player.PlayBackByLocalFile(file + ".missing", IntPtr.Zero));
        }

        [Fact]
        public void PtzAndPreset()
        {
            var player = LoggedIn("127.0.15.5");
            // RightDown starts at speed 3 and stops at speed 0; ZoomIn at speed 0 is refused.
            Assert.True(player.PTZControl(1, PTZCommand.RightDown, 3, false));
            Assert.True(player.PTZControl(1, PTZCommand.RightDown, 0, true));
            Assert.False(player.PTZControl(1, PTZCommand.ZoomIn, 0, false));
            // Preset 7 cannot be reached until it has been set on the same channel.
            Assert.False(player.PTZPreset(1, PresetCommand.GotoPreset, 7));
            Assert.True(player.PTZPreset(1, PresetCommand.SetPreset, 7));
            Assert.True(player.PTZPreset(1, PresetCommand.GotoPreset, 7));
        }

        /// <summary>
        /// The device prints its channel name and clock on a picture, so a snapshot shows both.
        /// </summary>
        [Fact]
        public void DeviceTimeChannelNameAndVideoEffect()
        {
            var player = LoggedIn("127.0.15.6");
            Assert.True(player.SetDvrTime(new DateTime(2031, 5, 6, 7, 8, 0)));
            Assert.True(player.SetChannelName(1, "Gate"));
            Assert.True(player.Play(1, IntPtr.Zero, true));
            string file = Path.Combine(TempDir(), "osd.bmp");
            Assert.True(player.CaptureImage(file));
            // The expected text stops at the tens digit of the seconds, so it still matches while
            // the newly set clock runs.
            Assert.StartsWith("stand-in snapshot 127.0.15.6 channel 1 Gate 2031-05-06 07:08:0", File.ReadAllText(file));

            // Brightness, contrast, saturation and hue read back in the order they were set; a
            // brightness of 300 is refused.
            Assert.True(player.SetVideoEffect(1, 10, 20, 30, 40));
            Assert.True(player.GetVideoEffect(1, out int bright, out int contrast, out int saturation, out int hue));
            Assert.Equal((10, 20, 30, 40), (bright, contrast, saturation, hue));
            Assert.False(player.SetVideoEffect(1, 300, 20, 30, 40));
        }
    }
}
