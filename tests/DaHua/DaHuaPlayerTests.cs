/*
 * Holds the helpers shared by both DaHua test classes and the tests for DaHuaPlayer. StandIn
 * supplies the login account, read from STANDIN_USER and STANDIN_PASSWORD with built-in fallbacks,
 * a fresh temp folder on each call, and the record keys expected for the search window. Its
 * PlaybackControls takes a record playback that is already open through pause, seek, single steps,
 * position, the three speeds and stop, and measures speed by sampling the on-screen time.
 * DaHuaPlayerTests logs in one player per test and checks live preview, search and playback,
 * download, PTZ with presets, and device settings, including that a call after logout fails.
 */
using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.DaHua
{
    /// <summary>
    /// What the DaHua tests share: the stand-ins' account, a scratch folder, the playback checks.
    /// </summary>
    static class StandIn
    {
        /// <summary>
        /// One port serves every test device; only the address tells them apart.
        /// </summary>
        public const int Port = 9000;
        public static string User => Env("STANDIN_USER", "admin");
        public static string Password => Env("STANDIN_PASSWORD", "admin123");

        /// <summary>
        /// An unset variable and an empty one both fall back, so a blank value never becomes the
        /// user name or password.
        /// </summary>
        static string Env(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static string NewFolder()
        {
            // A GUID without dashes gives each call its own folder, so tests do not see each
            // other's files; the tests delete their folders when done.
            var dir = Path.Combine(Path.GetTempPath(), "dahua-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The keys QueryFile gives for 2024-05-01 10:30 to 13:00: one record per hour.</summary>
        public static readonly DateTime From = new DateTime(2024, 5, 1, 10, 30, 0), To = new DateTime(2024, 5, 1, 13, 0, 0);
        /// <summary>
        /// Each key is the record index, its start and its end joined by commas; the first is cut
        /// at the 10:30 search start, so it covers half an hour.
        /// </summary>
        public static readonly string[] Keys =
        {
            "0,2024-05-01 10:30:00,2024-05-01 11:00:00",
            "1,2024-05-01 11:00:00,2024-05-01 12:00:00",
            "2,2024-05-01 12:00:00,2024-05-01 13:00:00",
        };

        /// <summary>
        /// Returns how far the on-screen playback time moved while the thread slept in real time:
        /// zero when paused, and about eight times the sleep at 8x.
        /// </summary>
        static TimeSpan Played(RealPlayerBase player, int milliseconds)
        {
            var before = player.GetPlayBackOsdTime();
            Thread.Sleep(milliseconds);
            return player.GetPlayBackOsdTime() - before;
        }

        /// <summary>
        /// Pause, seek, step, position, fast, normal and slow on a playback of the hour from start,
        /// then its stop.
        /// </summary>
        public static void PlaybackControls(RealPlayerBase player, DateTime start)
        {
            // Pausing first makes every position read below exact, since the time cannot move
            // between a call and its check.
            Assert.True(player.PausePlayBack(true));
            Assert.InRange(player.GetPlayBackOsdTime(), start, start.AddSeconds(2));
            // 300 ms of real time with no on-screen movement shows that the pause holds.
            Assert.Equal(TimeSpan.Zero, Played(player, 300));

            // Seek counts seconds from the record's start: from 11:00, 600 gives 11:10:00.
            Assert.True(player.SeekPlayBack(600, 0));
            Assert.Equal(start.AddSeconds(600), player.GetPlayBackOsdTime());
            for (int i = 0; i < 25; i++)
            {
                Assert.True(player.StepPlayBack(false)); // one frame of 25 per second
            }
            // 25 steps at 25 frames per second add exactly one second, from 600 to 601 seconds
            // past the start.
            Assert.Equal(start.AddSeconds(601), player.GetPlayBackOsdTime());
            // The record is one hour, 3600 seconds; current time counts whole seconds from its
            // start, so it agrees with the 601 reached by stepping.
            Assert.Equal(3600, player.GetPlayFileTotalTime());
            Assert.Equal(601, player.GetPlayFileCurrentTime());
            // Position is a percentage of the total: 50 of 3600 seconds is 1800, so the on-screen
            // time lands 30 minutes in.
            Assert.True(player.SetPlayFilePos(50));
            Assert.Equal(50, player.GetPlayFilePos());
            Assert.Equal(start.AddSeconds(1800), player.GetPlayBackOsdTime());

            Assert.True(player.PausePlayBack(false));
            // Three fast calls from normal speed give 8x, so 500 ms of real time covers 4 seconds
            // of playback; the check below asks for at least 3.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(player.FastPlayBack());
            }
            Assert.True(Played(player, 500) >= TimeSpan.FromSeconds(3)); // 8 x
            Assert.True(player.NormalPlayBack());
            // At normal speed, one real second must show between one and three seconds of
            // playback.
            Assert.InRange(Played(player, 1000), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3));
            // Three slow calls from normal give 1/8x, so one real second may show at most one
            // second.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(player.SlowPlayBack());
            }
            Assert.True(Played(player, 1000) <= TimeSpan.FromSeconds(1)); // 1/8 x

            Assert.True(player.StopPlayBack());
            // With no playback open, the on-screen time reads DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, player.GetPlayBackOsdTime());
        }

        /// <summary>Waits until the file has its length, for at most five seconds.</summary>
        public static bool WaitForLength(string file, long length)
        {
            // The Exists check comes before Length because FileInfo.Length throws on a file that
            // does not exist yet.
            for (int i = 0; i < 100 && !(File.Exists(file) && new FileInfo(file).Length == length); i++)
            {
                Thread.Sleep(50);
            }
            return new FileInfo(file).Length == length;
        }
    }

    /// <summary>
    /// DaHuaPlayer's jobs on the dhnetsdk stand-in; each test on its own recorder, 127.0.12.x.
    /// </summary>
    public class DaHuaPlayerTests
    {
        /// <summary>
        /// Returns a player that is already logged in, or fails the test at once if the login is
        /// refused.
        /// </summary>
        static DaHuaPlayer LoggedIn(string ip)
        {
            var player = new DaHuaPlayer();
            Assert.True(player.Login(ip, StandIn.Port, StandIn.User, StandIn.Password));
            return player;
        }

        [Fact]
        public void LoginAndWrongPassword()
        {
            // A successful login leaves a nonzero LoginHandle, while a refused login on a fresh
            // player leaves a nonzero last error.
            Assert.NotEqual(0, LoggedIn("127.0.12.1").LoginHandle);
            var player = new DaHuaPlayer();
            Assert.False(player.Login("127.0.12.1", StandIn.Port, StandIn.User, "wrong"));
            Assert.NotEqual(0, player.GetLastError());
        }

        [Fact]
        public void LivePreviewWithSnapshot()
        {
            var player = LoggedIn("127.0.12.2");
            var dir = StandIn.NewFolder();
            // Sound and CaptureImage follow Play on the live channel, and the same capture fails
            // once Stop has run.
            Assert.True(player.Play(1, IntPtr.Zero, true));
            Assert.True(player.OpenSound());
            Assert.True(player.CloseSound());
            Assert.True(player.CaptureImage(Path.Combine(dir, "a.bmp")));
            Assert.StartsWith("stand-in DaHua picture, channel 1", File.ReadAllText(Path.Combine(dir, "a.bmp")));
            // RealCapturePicture gets only the folder and chooses a DaHua_ name itself, while
            // CaptureImage takes the full file path.
            Assert.True(player.RealCapturePicture(dir + Path.DirectorySeparatorChar));
            Assert.Single(Directory.GetFiles(dir, "DaHua_*.bmp"));
            Assert.True(player.Stop());
            Assert.False(player.CaptureImage(Path.Combine(dir, "b.bmp")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SearchAndPlayBackARecord()
        {
            var player = LoggedIn("127.0.12.3");
            // Channel 1 over the shared window must give the same three keys that DaHuaDSSPlayer
            // returns.
            var keys = player.QueryFile(1, StandIn.From, StandIn.To).ToList();
            Assert.Equal(StandIn.Keys, keys);
            Assert.True(player.PlayBackByRecordFile(keys[1], IntPtr.Zero));
            StandIn.PlaybackControls(player, new DateTime(2024, 5, 1, 11, 0, 0));

            var from = new DateTime(2024, 5, 1, 8, 0, 0);
            // The first on-screen reading must fall within two seconds of the requested 08:00
            // start.
            Assert.True(player.PlayBackByTime(1, from, from.AddHours(1), IntPtr.Zero));
            Assert.InRange(player.GetPlayBackOsdTime(), from, from.AddSeconds(2));
            Assert.True(player.StopPlayBack());
        }

        [Fact]
        public void DownloadToAFileAndPlayIt()
        {
            var player = LoggedIn("127.0.12.4");
            var dir = StandIn.NewFolder();
            var file = Path.Combine(dir, "record.bin");
            // This search uses channel 0, and only its first key is downloaded.
            var key = player.QueryFile(0, StandIn.From, StandIn.To).First();
            Assert.True(player.DownloadByRecordFile(key, file));
            Assert.True(StandIn.WaitForLength(file, 25 * 512)); // 25 frames of 512 bytes
            Assert.True(player.StopDownload());
            // The downloaded file must begin with the four ASCII bytes IFRM.
            Assert.Equal("IFRM", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 4));

            Assert.True(player.PlayBackByLocalFile(file, IntPtr.Zero));
            Assert.Equal(1, player.GetPlayFileTotalTime()); // 25 frames: one second
            Assert.True(player.StopPlayBack());
            // A file that does not exist fails to open and makes the call return false.
            Assert.False(player.PlayBackByLocalFile(Path.Combine(dir, "missing.bin"), IntPtr.Zero));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PtzAndPreset()
        {
            var player = LoggedIn("127.0.12.5");
            Assert.True(player.PTZControl(0, PTZCommand.Left, 4, false));
            // The same Left command is sent twice, with only the last flag changed, and both calls
            // must succeed.
            Assert.True(player.PTZControl(0, PTZCommand.Left, 4, true));
            Assert.True(player.PTZControl(0, PTZCommand.RightDown, 4, false));
            // Going to preset 5 fails until SetPreset has stored it, so the set must come before
            // the go.
            Assert.False(player.PTZPreset(0, PresetCommand.GotoPreset, 5));
            Assert.True(player.PTZPreset(0, PresetCommand.SetPreset, 5));
            Assert.True(player.PTZPreset(0, PresetCommand.GotoPreset, 5));
        }

        [Fact]
        public void DeviceTimeChannelNameAndVideoEffect()
        {
            var player = LoggedIn("127.0.12.6");
            // Device time and channel name need only the login; once Logout has run, the device
            // time call must fail.
            Assert.True(player.SetDvrTime(new DateTime(2024, 5, 1, 12, 0, 0)));
            Assert.True(player.SetChannelName(0, "Gate"));
            Assert.True(player.Play(0, IntPtr.Zero, true));
            // Values written to channel 0 must read back unchanged, in the order bright, contrast,
            // saturation, hue.
            Assert.True(player.SetVideoEffect(0, 10, 20, 30, 40));
            Assert.True(player.GetVideoEffect(0, out int bright, out int contrast, out int saturation, out int hue));
            Assert.Equal((10, 20, 30, 40), (bright, contrast, saturation, hue));
            player.Logout();
            Assert.False(player.SetDvrTime(new DateTime(2024, 5, 1, 12, 0, 0)));
        }
    }
}
