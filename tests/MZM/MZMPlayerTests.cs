using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.MZM
{
    /// <summary>
    /// The jobs of MZMPlayer on the stand-ins of NSDEVNET.dll and VSK_OvPlayLib.dll. Each test
    /// logs in to its own device address. MZMPlayer and ShenGuangPlayer both count their decoder
    /// ports from 1 on the same decoder, so their tests share one collection and never run at once.
    /// </summary>
    [Collection("OV_Play decoder ports")]
    public class MZMPlayerTests
    {
        const int Port = 6000;

        static MZMPlayer LoggedIn(string ip)
        {
            var player = new MZMPlayer();
            Assert.True(player.Login(ip, Port, "admin", "admin123"));
            return player;
        }

        [Fact]
        public void LoginSharesOneSessionPerAddressAndRefusesAWrongPassword()
        {
            var first = LoggedIn("127.0.19.1");
            Assert.Equal(PlayerBrand.MZM, first.PlayerBrand);
            Assert.True(first.LoginHandle > 0);
            var second = LoggedIn("127.0.19.1");
            Assert.Equal(first.LoginHandle, second.LoginHandle);
            // The session stays open while another player is logged in on it.
            first.Logout();
            Assert.True(second.Play(0, IntPtr.Zero, true));
            Assert.True(second.Stop());

            var wrong = new MZMPlayer();
            Assert.False(wrong.Login("127.0.19.2", Port, "admin", "wrong"));
            Assert.Equal(2102, wrong.GetLastError());
        }

        [Fact]
        public void LivePreviewWithASnapshot()
        {
            var player = LoggedIn("127.0.19.3");
            string file = Path.Combine(Path.GetTempPath(), "mzm-live-" + Guid.NewGuid() + ".bmp");
            Assert.True(player.Play(0, IntPtr.Zero, true));
            Assert.True(SpinWait.SpinUntil(() => player.RealCapturePicture(file), 5000));
            Assert.True(File.Exists(file));
            Assert.True(player.OpenSound());
            Assert.True(player.CloseSound());
            Assert.True(player.Stop());
            Assert.False(player.CaptureImage(file));
            File.Delete(file);
        }

        [Fact]
        public void RecordSearchAndPlaybackWithItsControls()
        {
            var player = LoggedIn("127.0.19.4");
            var keys = player.QueryFile(0, new DateTime(2024, 5, 1, 10, 0, 0), new DateTime(2024, 5, 1, 12, 30, 0)).ToList();
            Assert.Equal(new[] { "0,2024-05-01 10:00:00,2024-05-01 11:00:00", "1,2024-05-01 11:00:00,2024-05-01 12:00:00",
                "2,2024-05-01 12:00:00,2024-05-01 12:30:00" }, keys);

            Assert.True(player.PlayBackByRecordFile(keys[0], IntPtr.Zero));
            Assert.True(SpinWait.SpinUntil(() => player.GetPlayFileTotalTime() == 3600, 5000));
            Assert.True(player.PausePlayBack(true));
            Assert.True(player.StepPlayBack(false));
            Assert.True(player.PausePlayBack(false));
            Assert.True(player.FastPlayBack());
            Assert.True(player.SlowPlayBack());
            Assert.True(player.NormalPlayBack());
            Assert.True(player.SetPlayFilePos(50));
            Assert.True(SpinWait.SpinUntil(() => player.GetPlayFilePos() == 50, 5000));
            Assert.Equal(1800, player.GetPlayFileCurrentTime());
            Assert.True(player.StopPlayBack());
            Assert.False(player.StopPlayBack());
        }

        [Fact]
        public void PlayAnotherChannelThenALocalFileThenStopAndLogout()
        {
            PlayAnotherChannelThenALocalFileThenStopAndLogoutOn(LoggedIn, "127.0.19.6");
        }

        /// <summary>
        /// Also run by ShenGuangPlayerTests: both players share the network SDK and the decoder.
        /// </summary>
        internal static void PlayAnotherChannelThenALocalFileThenStopAndLogoutOn(Func<string, RealPlayerBase> loggedIn, string ip)
        {
            var player = loggedIn(ip);
            string file = Path.Combine(Path.GetTempPath(), "local-" + Guid.NewGuid() + ".mp4");
            File.WriteAllBytes(file, new byte[25 * 512]);
            Assert.True(player.Play(0, IntPtr.Zero, true));
            Assert.True(player.Play(1, IntPtr.Zero, true));
            // The decoder port turns to the file while live data still comes in.
            Assert.True(player.PlayBackByLocalFile(file, IntPtr.Zero));
            var stop = Task.Run(player.Stop);
            Assert.True(stop.Wait(5000) && stop.Result);
            // With no stream left the session is closed, so the next login opens a new one.
            player.Logout();
            Assert.NotEqual(player.LoginHandle, loggedIn(ip).LoginHandle);
            File.Delete(file);
        }

        [Fact]
        public void DownloadARecordingAndPlayTheFile()
        {
            var player = LoggedIn("127.0.19.5");
            string key = player.QueryFile(1, new DateTime(2024, 5, 2, 8, 0, 0), new DateTime(2024, 5, 2, 9, 0, 0)).Single();
            string file = Path.Combine(Path.GetTempPath(), "mzm-download-" + Guid.NewGuid() + ".mp4");
            Assert.True(player.DownloadByRecordFile(key, file));
            // One second of video: 25 frames of 512 bytes.
            Assert.True(SpinWait.SpinUntil(() => new FileInfo(file).Length == 25 * 512, 5000));
            Assert.True(player.StopDownload());

            Assert.True(player.PlayBackByLocalFile(file, IntPtr.Zero));
            Assert.Equal(1, player.GetPlayFileTotalTime());
            Assert.False(player.PlayBackByLocalFile(file + ".missing", IntPtr.Zero));
            File.Delete(file);
        }
    }
}
