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
            Assert.False(new SamsungPlayer().Login("127.0.17.2", Port, "admin", "wrong"));
            Assert.True(new SamsungPlayer().Login("127.0.17.2", Port, "admin", "admin123"));
        }

        [Fact]
        public void LivePreviewWithSnapshot()
        {
            var player = LoggedIn("127.0.17.3");
            var dir = Directory.CreateTempSubdirectory("ss").FullName;
            Assert.True(player.Play(0, IntPtr.Zero, true));
            Assert.True(player.OpenSound());
            Assert.True(player.CaptureImage(Path.Combine(dir, "shot.bmp")));
            Assert.True(File.Exists(Path.Combine(dir, "shot.bmp")));
            Assert.True(player.RealCapturePicture(dir + "/"));
            Assert.Single(Directory.GetFiles(dir, "SS_*.bmp"));
            Assert.True(player.CloseSound());
            Assert.True(player.Stop());
            Assert.False(player.CaptureImage(Path.Combine(dir, "late.bmp")));
        }

        [Fact]
        public void SearchAndPlaybackWithControls()
        {
            var player = LoggedIn("127.0.17.4");
            Assert.Null(player.QueryFile(7, Day, Day.AddHours(1)));
            var keys = player.QueryFile(0, Day.AddHours(10), Day.AddHours(12.5)).ToList();
            Assert.Equal(new[] { "0,2024-05-02 10:00:00,2024-05-02 11:00:00", "1,2024-05-02 11:00:00,2024-05-02 12:00:00",
                "2,2024-05-02 12:00:00,2024-05-02 12:30:00" }, keys);

            Assert.True(player.PlayBackByRecordFile(keys[1], IntPtr.Zero));
            Thread.Sleep(100);
            Assert.True(player.PausePlayBack(true));
            Assert.True(player.StepPlayBack(false));
            Assert.True(player.FastPlayBack());
            Assert.True(player.SlowPlayBack());
            Assert.True(player.NormalPlayBack());
            Assert.True(player.SetPlayFilePos(50));
            Assert.False(player.SetPlayFilePos(150));
            Assert.True(player.StopPlayBack());
            Assert.False(player.FastPlayBack());

            Assert.True(player.PlayBackByTime(0, Day.AddHours(10.25), Day.AddHours(10.75), IntPtr.Zero));
            Assert.True(player.StopPlayBack());
            Assert.False(player.PlayBackByTime(0, Day.AddHours(11), Day.AddHours(10), IntPtr.Zero));
        }

        [Fact]
        public void DownloadOfARecording()
        {
            var player = LoggedIn("127.0.17.5");
            var key = player.QueryFile(1, Day.AddHours(8), Day.AddHours(9)).Single();
            var file = Path.Combine(Directory.CreateTempSubdirectory("ss").FullName, "rec.sec");
            Assert.True(player.DownloadByRecordFile(key, file));
            for (int i = 0; i < 50 && new FileInfo(file).Length < 25 * 512; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(player.StopDownload());
            Assert.Equal(25 * 512, new FileInfo(file).Length);
        }
    }
}
