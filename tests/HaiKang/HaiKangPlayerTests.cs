/*
 * Tests HaiKangPlayer on port 8000, with the account read from STANDIN_USER and STANDIN_PASSWORD
 * or built-in fallbacks. Each test logs in through LoggedIn and checks one job: error codes and
 * logout, live preview with snapshots and the stop event, record search and playback controls,
 * download and local playback, PTZ with presets, video effect, and alarm messages. Two tests run
 * two players at once to check that one player's playback handle or alarm subscription does not
 * act on the other player. The class belongs to the HaiKang collection, so xUnit does not run its
 * tests at the same time as other tests in that collection.
 */
using System.Collections.Concurrent;
using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.HaiKang
{
    /// <summary>
    /// The jobs of HaiKangPlayer on its stand-in, each test on its own device address. The device
    /// message callback is one for the whole process; it hands each alarm to the players armed on
    /// that device.
    /// </summary>
    [Collection("HaiKang")]
    public class HaiKangPlayerTests
    {
        const int Port = 8000;
        /// <summary>
        /// The pattern with Length &gt; 0 treats an unset variable and an empty one alike, falling
        /// back to the built-in account.
        /// </summary>
        static readonly string User = Environment.GetEnvironmentVariable("STANDIN_USER") is { Length: > 0 } u ? u : "admin";
        static readonly string Password = Environment.GetEnvironmentVariable("STANDIN_PASSWORD") is { Length: > 0 } p ? p : "admin123";
        static readonly DateTime Day = new DateTime(2030, 1, 2);

        static HaiKangPlayer LoggedIn(string ip)
        {
            var player = new HaiKangPlayer();
            Assert.True(player.Login(ip, Port, User, Password));
            return player;
        }

        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "haikang-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void LoginWrongPasswordAndLogout()
        {
            var player = new HaiKangPlayer();
            Assert.False(player.Login("127.0.14.1", Port, User, "wrong"));
            // The exact error codes are checked: 1 after the refused password, and 18 for a Play
            // after logout.
            Assert.Equal(1, player.GetLastError());
            Assert.True(player.Login("127.0.14.1", Port, User, Password));
            // LoginInfo keeps the address of the last successful login.
            Assert.Equal("127.0.14.1", player.LoginInfo.Ip);
            player.Logout();
            Assert.False(player.Play(0, IntPtr.Zero, true));
            Assert.Equal(18, player.GetLastError());
        }

        [Fact]
        public void LivePreviewWithSnapshot()
        {
            var player = LoggedIn("127.0.14.2");
            bool stopped = false;
            // The flag shows that Stop raises OnPlayStoped before it returns.
            player.OnPlayStoped += (s, e) => stopped = true;
            // Channel 16 is refused, while channel 3 plays.
            Assert.False(player.Play(16, IntPtr.Zero, true));
            Assert.True(player.Play(3, IntPtr.Zero, false));
            string dir = TempDir();
            string file = Path.Combine(dir, "live.bmp");
            Assert.True(player.CaptureImage(file));
            // The whole text is compared, including the device address, the channel and the
            // trailing newline.
            Assert.Equal("stand-in snapshot 127.0.14.2 channel 3\n", File.ReadAllText(file));
            Assert.True(player.RealCapturePicture(dir + Path.DirectorySeparatorChar));
            Assert.Single(Directory.GetFiles(dir, "HIK_*.bmp"));
            Assert.True(player.Stop());
            Assert.True(stopped);
            Assert.False(player.CaptureImage(file));
        }

        [Fact]
        public void RecordSearchAndPlaybackWithItsControls()
        {
            var player = LoggedIn("127.0.14.3");
            // Channel 2 from 08:00 to 10:30 gives two whole hours and a half hour cut at the 10:30
            // end.
            var keys = player.QueryFile(2, Day.AddHours(8), Day.AddHours(10.5)).ToList();
            Assert.Equal(new[]
            {
                "0,2030-01-02 08:00:00,2030-01-02 09:00:00",
                "1,2030-01-02 09:00:00,2030-01-02 10:00:00",
                "2,2030-01-02 10:00:00,2030-01-02 10:30:00",
            }, keys);

            Assert.True(player.PlayBackByRecordFile(keys[1], IntPtr.Zero));
            Assert.True(player.PausePlayBack(true));
            // keys[1] runs from 09:00 to 10:00, so 50 percent is 1800 of 3600 seconds and 09:30 on
            // screen.
            Assert.True(player.SetPlayFilePos(50));
            Assert.Equal(50, player.GetPlayFilePos());
            Assert.Equal(1800, player.GetPlayFileCurrentTime());
            Assert.Equal(3600, player.GetPlayFileTotalTime());
            Assert.Equal(Day.AddHours(9.5), player.GetPlayBackOsdTime());
            Assert.True(player.SeekPlayBack(600, 0));
            // After one step from the 600-second seek, the on-screen time still reads exactly
            // 09:10:00.
            Assert.True(player.StepPlayBack(false));
            Assert.Equal(Day.AddHours(9).AddMinutes(10), player.GetPlayBackOsdTime());
            Assert.True(player.FastPlayBack());
            Assert.True(player.FastPlayBack());
            Assert.True(player.FastPlayBack());
            Assert.True(player.SlowPlayBack());
            // After the speed calls the playback is unpaused, and its current time must pass 600
            // within five seconds of real time.
            Assert.True(player.PausePlayBack(false));
            Assert.True(SpinWait.SpinUntil(() => player.GetPlayFileCurrentTime() > 600, 5000));
            Assert.True(player.NormalPlayBack());
            Assert.True(player.StopPlayBack());
            // Once playback has stopped, total time reads 0, the last error is 18, and pause
            // fails.
            Assert.Equal(0, player.GetPlayFileTotalTime());
            Assert.Equal(18, player.GetLastError());
            Assert.False(player.PausePlayBack(true));

            Assert.True(player.PlayBackByTime(2, Day.AddHours(8), Day.AddHours(8.25), IntPtr.Zero));
            // 08:00 to 08:15 is 900 seconds.
            Assert.Equal(900, player.GetPlayFileTotalTime());
            // Subtracting the current seconds from the on-screen time gives back the requested
            // 08:00 start, which ties the two readings together.
            Assert.Equal(Day.AddHours(8), player.GetPlayBackOsdTime().AddSeconds(-player.GetPlayFileCurrentTime()));
        }

        /// <summary>
        /// A new playback stops the player's own, not one another player has since opened under the
        /// handle its stopped playback had.
        /// </summary>
        [Fact]
        public void PlayingAgainStopsOnlyThePlayersOwnPlayback()
        {
            var player = LoggedIn("127.0.14.9");
            // Both players log in to the same device, and each plays its own hour: player plays
            // 08:00 and other plays 09:00.
            var other = LoggedIn("127.0.14.9");
            Assert.True(player.Play(0, IntPtr.Zero, true));
            string key = player.QueryFile(0, Day.AddHours(8), Day.AddHours(9)).Single();
            string otherKey = other.QueryFile(0, Day.AddHours(9), Day.AddHours(10)).Single();
            Assert.True(player.PlayBackByRecordFile(key, IntPtr.Zero));
            Assert.True(player.StopPlayBack());
            Assert.True(other.PlayBackByRecordFile(otherKey, IntPtr.Zero));
            // Opening a new playback must stop only player's own, already stopped playback;
            // stopping the old handle instead would end other's playback, and the pause below
            // would fail.
            Assert.True(player.PlayBackByRecordFile(key, IntPtr.Zero));
            Assert.True(other.PausePlayBack(true));
            Assert.Equal(9, other.GetPlayBackOsdTime().Hour);
        }

        [Fact]
        public void DownloadThenPlayTheLocalFile()
        {
            var player = LoggedIn("127.0.14.4");
            string key = player.QueryFile(1, Day.AddHours(8), Day.AddHours(9)).Single();
            string file = Path.Combine(TempDir(), "record.dat");
            Assert.True(player.DownloadByRecordFile(key, file));
            // Waits up to five seconds for 12800 bytes, 25 * 512; the second StopDownload fails
            // because the first has already ended the download.
            Assert.True(SpinWait.SpinUntil(() => new FileInfo(file).Length == 25 * 512, 5000));
            Assert.True(player.StopDownload());
            Assert.False(player.StopDownload());

            Assert.True(player.PlayBackByLocalFile(file, IntPtr.Zero));
            Assert.Equal(1, player.GetPlayFileTotalTime());
            // A local file gives a total of 1 second but no on-screen time, so MinValue comes
            // back.
            Assert.Equal(DateTime.MinValue, player.GetPlayBackOsdTime());
            Assert.False(player.PlayBackByLocalFile(file + ".missing", IntPtr.Zero));
        }

        [Fact]
        public void PtzAndPreset()
        {
            var player = LoggedIn("127.0.14.5");
            // PTZ is refused until Play has opened the channel, and is accepted after that.
            Assert.False(player.PTZControl(0, PTZCommand.Left, 4, false));
            Assert.True(player.Play(0, IntPtr.Zero, true));
            Assert.True(player.PTZControl(0, PTZCommand.LeftUp, 4, false));
            Assert.True(player.PTZControl(0, PTZCommand.LeftUp, 4, true));
            // ZoomIn at speed 9 is refused, while speed 4 works for LeftUp.
            Assert.False(player.PTZControl(0, PTZCommand.ZoomIn, 9, false));
            // Going to preset 5 fails until SetPreset has stored it.
            Assert.False(player.PTZPreset(0, PresetCommand.GotoPreset, 5));
            Assert.True(player.PTZPreset(0, PresetCommand.SetPreset, 5));
            Assert.True(player.PTZPreset(0, PresetCommand.GotoPreset, 5));
        }

        /// <summary>
        /// HaiKangPlayer does not set the device time or a channel name (both report false).
        /// </summary>
        [Fact]
        public void VideoEffectIsReadBack()
        {
            var player = LoggedIn("127.0.14.6");
            Assert.True(player.SetVideoEffect(2, 10, 20, 30, 40));
            Assert.True(player.GetVideoEffect(2, out int bright, out int contrast, out int saturation, out int hue));
            Assert.Equal((10, 20, 30, 40), (bright, contrast, saturation, hue));
            // Channel 16 fails, and bright is left at 0 after the failure.
            Assert.False(player.GetVideoEffect(16, out bright, out contrast, out saturation, out hue));
            Assert.Equal(0, bright);
        }

        [Fact]
        public void DeviceMessageReachesOnMessageCallBack()
        {
            var player = LoggedIn("127.0.14.7");
            var messages = new ConcurrentQueue<DeviceMessageInfo>();
            // A ConcurrentQueue lets the callback add messages while the test thread counts them.
            player.OnMessageCallBack += (s, m) => messages.Enqueue(m);
            // A player on another device, made later, gets none of them.
            var other = LoggedIn("127.0.14.8");
            var otherMessages = new ConcurrentQueue<DeviceMessageInfo>();
            other.OnMessageCallBack += (s, m) => otherMessages.Enqueue(m);
            // Only the first player arms its alarm channel; two messages must reach it within five
            // seconds before it is closed, and none may reach the player on the other device.
            Assert.True(player.SetupAlarmChan());
            Assert.True(SpinWait.SpinUntil(() => messages.Count == 2, 5000));
            Assert.True(player.CloseAlarmChan());
            Assert.Empty(otherMessages);
            // Each message must have the one type this test expects and the first device's name,
            // address and port.
            Assert.All(messages, m =>
            {
                Assert.Equal(DeviceMessageType.可视对讲按钮按下报警, m.MessageType);
                Assert.Equal("HaiKang stand-in", m.DeviceName);
                Assert.Equal("127.0.14.7", m.DeviceIp);
                Assert.Equal(Port, m.DevicePort);
            });
        }
    }
}
