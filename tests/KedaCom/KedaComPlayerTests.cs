/*
 * Runs KedaComPlayer against a platform on loopback addresses, one per test, using credentials
 * from two environment variables when they are set and not empty. Login must come first, and a
 * play property names a device and channel. Record search returns "index,start,end" keys, which
 * playback and download then take. Failures are checked through the code left by GetLastError.
 */
using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.KedaCom
{
    /// <summary>
    /// The jobs of KedaComPlayer on the platform stand-in. Each test logs in to its own platform
    /// address; a play property is "deviceId|channel".
    /// </summary>
    public class KedaComPlayerTests
    {
        const int Port = 5510;
        /// <summary>
        /// The pattern treats an unset and an empty variable alike and falls back to the built-in
        /// value.
        /// </summary>
        static readonly string User = Environment.GetEnvironmentVariable("STANDIN_USER") is { Length: > 0 } u ? u : "admin";
        static readonly string Password = Environment.GetEnvironmentVariable("STANDIN_PASSWORD") is { Length: > 0 } p ? p : "admin123";
        /// <summary>
        /// Day the platform's records are searched on; hours are added to it for windows and
        /// expected times.
        /// </summary>
        static readonly DateTime Day = new DateTime(2030, 1, 2);

        static KedaComPlayer LoggedIn(string ip)
        {
            var player = new KedaComPlayer();
            Assert.True(player.Login(ip, Port, User, Password));
            return player;
        }

        static string TempPath(string name)
        {
            // A GUID-named directory for each call keeps every test's files apart.
            string dir = Path.Combine(Path.GetTempPath(), "keda-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        [Fact]
        public void LoginWrongPasswordAndLogout()
        {
            var player = new KedaComPlayer();
            Assert.False(player.Login("127.0.21.1", Port, User, "wrong"));
            // A wrong password leaves error 3; after Logout, Play fails and leaves error 2.
            Assert.Equal(3, player.GetLastError());
            Assert.True(player.Login("127.0.21.1", Port, User, Password));
            player.Logout();
            Assert.False(player.Play("dev1|1", IntPtr.Zero, true));
            Assert.Equal(2, player.GetLastError());
        }

        /// <summary>
        /// A play goes through a login of the player's own: not through another player's, and not
        /// through one kept from before CleanSDK.
        /// </summary>
        [Fact]
        public void PlayNeedsALoginOfItsOwn()
        {
            var player = LoggedIn("127.0.21.7");
            var stranger = new KedaComPlayer();
            Assert.False(stranger.Login("127.0.21.8", Port, User, "wrong"));
            // The stranger has no session of its own and cannot play through the first player's
            // session either.
            Assert.False(stranger.Play("dev7|1", IntPtr.Zero, true));
            player.CleanSDK();
            player = LoggedIn("127.0.21.7");
            Assert.True(player.Play("dev7|1", IntPtr.Zero, true));
        }

        [Fact]
        public void LivePreviewWithSnapshot()
        {
            var player = LoggedIn("127.0.21.2");
            // A property without "|channel" is refused with error -1000.
            Assert.False(player.Play("dev2", IntPtr.Zero, true));
            Assert.Equal(-1000, player.GetLastError());
            Assert.True(player.Play("dev2|1", IntPtr.Zero, true));
            string file = TempPath("live.jpg");
            Assert.True(player.CaptureImage(file));
            // The snapshot text names the device and channel joined by a dash.
            Assert.StartsWith("stand-in snapshot dev2-1 ", File.ReadAllText(file));
            // The argument works as a name prefix: the file written starts with it and ends in
            // "KedaCom.jpeg".
            Assert.True(player.RealCapturePicture(Path.Combine(Path.GetDirectoryName(file), "cap")));
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(file), "cap*KedaCom.jpeg"));
            Assert.True(player.OpenSound());
            Assert.True(player.CloseSound());
            Assert.True(player.Stop());
            // After Stop there is no picture left to capture.
            Assert.False(player.CaptureImage(file));
        }

        [Fact]
        public void RecordSearchAndPlaybackWithItsControls()
        {
            var player = LoggedIn("127.0.21.3");
            // The 8:00 to 10:30 window yields one key per hour, the last cut to 10:30, with
            // zero-padded dates.
            var keys = player.QueryFile("dev3|1", Day.AddHours(8), Day.AddHours(10.5)).ToList();
            Assert.Equal(new[]
            {
                "0,2030-01-02 08:00:00,2030-01-02 09:00:00",
                "1,2030-01-02 09:00:00,2030-01-02 10:00:00",
                "2,2030-01-02 10:00:00,2030-01-02 10:30:00",
            }, keys);

            Assert.True(player.PlayBackByRecordFile(keys[1], IntPtr.Zero));
            Assert.True(player.PausePlayBack(true));
            // Half way through the 9:00 to 10:00 record: the time shows 9:30, 1800 of 3600
            // seconds, and GetPlayFilePos gives the position in percent, 50.
            Assert.True(player.SetPlayFilePos(0.5f));
            Assert.Equal(Day.AddHours(9.5), player.GetPlayBackOsdTime());
            Assert.Equal(1800, player.GetPlayFileCurrentTime());
            Assert.Equal(3600, player.GetPlayFileTotalTime());
            Assert.Equal(50, player.GetPlayFilePos());
            Assert.True(player.FastPlayBack());
            Assert.True(player.SlowPlayBack());
            Assert.True(player.NormalPlayBack());
            Assert.True(player.PausePlayBack(false));
            Assert.True(player.StopPlayBack());
            // After StopPlayBack there is no playback left to pause.
            Assert.False(player.PausePlayBack(true));

            // Playback by time takes a channel number, not a property; its total time is the
            // window itself, 8:15 to 8:45, so 1800 seconds.
            Assert.True(player.PlayBackByTime(1, Day.AddHours(8.25), Day.AddHours(8.75), IntPtr.Zero));
            Assert.True(player.PausePlayBack(true));
            Assert.Equal(Day.AddHours(8.25), player.GetPlayBackOsdTime());
            Assert.Equal(1800, player.GetPlayFileTotalTime());
        }

        [Fact]
        public void DownloadOfARecord()
        {
            var player = LoggedIn("127.0.21.4");
            string key = player.QueryFile("dev4|1", Day.AddHours(8), Day.AddHours(8.5)).Single();
            string file = TempPath("record.dav");
            Assert.True(player.DownloadByRecordFile(key, file));
            // 30 recorded minutes: 30 frames of 512 bytes, then the file is closed.
            for (int i = 0; i < 100 && new FileInfo(file).Length != 30 * 512; i++)
            {
                Thread.Sleep(50);
            }
            // 30 × 512 = 15360 bytes; the loop polls up to 100 times at 50 ms, 5 seconds in all.
            Assert.Equal(30 * 512, new FileInfo(file).Length);
            Assert.True(player.StopDownload());
            // Once stopped, no download remains, so a second StopDownload fails.
            Assert.False(player.StopDownload());
        }

        [Fact]
        public void PtzAndAPreset()
        {
            var player = LoggedIn("127.0.21.5");
            Assert.True(player.Play("dev5|1", IntPtr.Zero, true));
            Assert.True(player.PTZControl(1, PTZCommand.Left, 3, false));
            // The same move is sent with the last argument false and then true, and both are
            // accepted.
            Assert.True(player.PTZControl(1, PTZCommand.Left, 3, true));
            Assert.False(player.PTZPreset(1, PresetCommand.GotoPreset, 5));
            // Going to preset 5 before it is set fails with error 6; after SetPreset the same
            // go-to succeeds.
            Assert.Equal(6, player.GetLastError());
            Assert.True(player.PTZPreset(1, PresetCommand.SetPreset, 5));
            Assert.True(player.PTZPreset(1, PresetCommand.GotoPreset, 5));
        }

        [Fact]
        public void DeviceTimeChannelNameAndVideoEffect()
        {
            var player = LoggedIn("127.0.21.6");
            Assert.True(player.Play("dev6|2", IntPtr.Zero, true));
            Assert.True(player.SetDvrTime(new DateTime(2030, 1, 2, 3, 4, 5)));
            Assert.True(player.SetChannelName(2, "Gate"));
            Assert.True(player.SetVideoEffect(2, 10, 20, 30, 40));
            Assert.True(player.GetVideoEffect(2, out int bright, out int contrast, out int saturation, out int hue));
            Assert.Equal((10, 20, 30, 40), (bright, contrast, saturation, hue));
            // The snapshot shows the channel name and the device's clock on its picture.
            string file = TempPath("osd.jpg");
            Assert.True(player.CaptureImage(file));
            // Only hours and minutes are matched, since the device clock runs on after SetDvrTime.
            Assert.StartsWith("stand-in snapshot Gate 2030-01-02 03:04:", File.ReadAllText(file));
        }
    }
}
