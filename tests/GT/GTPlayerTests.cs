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
            var type = typeof(RealPlayerBase).Assembly.GetType("PlayerSDKLib.Player.GTPlayer");
            var player = (RealPlayerBase)Activator.CreateInstance(type);
            Assert.True(player.Login(ip, Port, "admin", "admin123"));
            return player;
        }

        [Fact]
        public void LoginAndWrongPassword()
        {
            var player = LoggedIn("127.0.16.1");
            Assert.NotEqual(0, player.LoginHandle);
            Assert.False(player.Login("127.0.16.1", Port, "admin", "wrong"));
            Assert.NotEqual(0, player.GetLastError());
            Assert.True(player.Login("127.0.16.1", Port, "admin", "admin123"));
        }

        [Fact]
        public void LivePreviewWithSnapshot()
        {
            var player = LoggedIn("127.0.16.2");
            var dir = Directory.CreateTempSubdirectory("gt").FullName;
            Assert.True(player.Play(0, IntPtr.Zero, true));
            Assert.True(player.CaptureImage(Path.Combine(dir, "shot.bmp")));
            Assert.True(File.Exists(Path.Combine(dir, "shot.bmp")));
            Assert.True(player.RealCapturePicture(dir + "/"));
            Assert.Single(Directory.GetFiles(dir, "GT_*.bmp"));
            Assert.True(player.Stop());
            Assert.False(player.CaptureImage(Path.Combine(dir, "late.bmp")));
            Assert.False(player.Play(9, IntPtr.Zero, false));
        }

        [Fact]
        public void SearchAndPlaybackWithControls()
        {
            var player = LoggedIn("127.0.16.3");
            var keys = player.QueryFile(0, Day.AddHours(10), Day.AddHours(12.5)).ToList();
            Assert.Equal(new[] { "0,2024-05-01 10:00:00,2024-05-01 11:00:00", "1,2024-05-01 11:00:00,2024-05-01 12:00:00",
                "2,2024-05-01 12:00:00,2024-05-01 12:30:00" }, keys);

            Assert.True(player.PlayBackByRecordFile(keys[1], IntPtr.Zero));
            Assert.True(player.PausePlayBack(true));
            Assert.True(player.SetPlayFilePos(50));
            Assert.Equal(Day.AddHours(11.5), player.GetPlayBackOsdTime());
            Assert.Equal(1800, player.GetPlayFileCurrentTime());
            Assert.Equal(3600, player.GetPlayFileTotalTime());
            Assert.Equal(50, player.GetPlayFilePos());
            Assert.True(player.SeekPlayBack(600, 0));
            Assert.Equal(Day.AddHours(11).AddMinutes(10), player.GetPlayBackOsdTime());
            Assert.True(player.StepPlayBack(false));
            Assert.True(player.FastPlayBack());
            Assert.True(player.SlowPlayBack());
            Assert.True(player.NormalPlayBack());
            Assert.True(player.StopPlayBack());
            Assert.False(player.PausePlayBack(true));
            Assert.Equal(DateTime.MinValue, player.GetPlayBackOsdTime());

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
            for (int i = 0; i < 50 && new FileInfo(file).Length < 25 * 512; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(player.StopDownload());
            Assert.Equal(25 * 512, new FileInfo(file).Length);
            Assert.False(player.StopDownload());
        }
    }
}
