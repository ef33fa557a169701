/*
 * Runs ShenGuangPlayer through the same jobs as MZMPlayerTests: a login shared per address, live
 * preview with a snapshot and sound, record search with playback controls, download, and playback
 * of a local file. Each test uses an address of its own, so sessions do not carry between tests.
 * Results that arrive after a call (snapshot, total time, position, file length) are polled with
 * SpinWait.SpinUntil for up to 5 s instead of being read once.
 */
using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.ShenGuang
{
    /// <summary>
    /// The jobs of ShenGuangPlayer on the stand-ins of NSDEVNET.dll and VSK_OvPlayLib.dll. Each
    /// test logs in to its own device address. Shares MZMPlayerTests' collection (decoder ports).
    /// </summary>
    [Collection("OV_Play decoder ports")]
    public class ShenGuangPlayerTests
    {
        const int Port = 6000;

        static ShenGuangPlayer LoggedIn(string ip)
        {
            var player = new ShenGuangPlayer();
            Assert.True(player.Login(ip, Port, "admin", "admin123"));
            return player;
        }

        [Fact]
        public void LoginSharesOneSessionPerAddressAndRefusesAWrongPassword()
        {
            var first = LoggedIn("127.0.20.1");
            Assert.Equal(PlayerBrand.ShenGuang, first.PlayerBrand);
            // A successful login gives a positive handle; the second player on the same address
            // gets the same handle.
            Assert.True(first.LoginHandle > 0);
            var second = LoggedIn("127.0.20.1");
            Assert.Equal(first.LoginHandle, second.LoginHandle);
            // The session stays open while another player is logged in on it.
            first.Logout();
            Assert.True(second.Play(0, IntPtr.Zero, true));
            Assert.True(second.Stop());

            var wrong = new ShenGuangPlayer();
            Assert.False(wrong.Login("127.0.20.2", Port, "admin", "wrong"));
            // The refused login's error code stays readable on the same player through
            // GetLastError.
            Assert.Equal(2102, wrong.GetLastError());
        }

        [Fact]
        public void LivePreviewWithASnapshot()
        {
            var player = LoggedIn("127.0.20.3");
            // The snapshot takes a folder and names its file itself.
            string folder = Directory.CreateTempSubdirectory("shenguang-live-").FullName + "/";
            Assert.True(player.Play(0, IntPtr.Zero, true));
            // RealCapturePicture is retried until it returns true or 5 s pass, so an early false
            // does not fail the test.
            Assert.True(SpinWait.SpinUntil(() => player.RealCapturePicture(folder), 5000));
            // The folder receives exactly one file, named by the player with an MZM_ prefix and
            // fourteen digits.
            Assert.Matches(@"MZM_\d{14}\.bmp$", Directory.GetFiles(folder).Single());
            Assert.True(player.OpenSound());
            Assert.True(player.CloseSound());
            Assert.True(player.Stop());
            // Once the live stream is stopped, a capture fails.
            Assert.False(player.CaptureImage(folder + "after-stop.bmp"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RecordSearchAndPlaybackWithItsControls()
        {
            var player = LoggedIn("127.0.20.4");
            var keys = player.QueryFile(0, new DateTime(2024, 5, 1, 10, 0, 0), new DateTime(2024, 5, 1, 12, 30, 0)).ToList();
            Assert.Equal(new[] { "0,2024-05-01 10:00:00,2024-05-01 11:00:00", "1,2024-05-01 11:00:00,2024-05-01 12:00:00",
                "2,2024-05-01 12:00:00,2024-05-01 12:30:00" }, keys);

            Assert.True(player.PlayBackByRecordFile(keys[0], IntPtr.Zero));
            // The first key is the 10:00 to 11:00 record, so its total time settles at 3600 s.
            Assert.True(SpinWait.SpinUntil(() => player.GetPlayFileTotalTime() == 3600, 5000));
            Assert.True(player.PausePlayBack(true));
            Assert.True(player.StepPlayBack(false));
            Assert.True(player.PausePlayBack(false));
            Assert.True(player.FastPlayBack());
            Assert.True(player.SlowPlayBack());
            Assert.True(player.NormalPlayBack());
            Assert.True(player.SetPlayFilePos(50));
            // 50 percent of 3600 s is 1800 s, which the current time reads once the position has
            // settled.
            Assert.True(SpinWait.SpinUntil(() => player.GetPlayFilePos() == 50, 5000));
            Assert.Equal(1800, player.GetPlayFileCurrentTime());
            Assert.True(player.StopPlayBack());
            // With playback already stopped, a second stop returns false.
            Assert.False(player.StopPlayBack());
        }

        [Fact]
        public void PlayAnotherChannelThenALocalFileThenStopAndLogout()
        {
            // Runs the helper in MZMPlayerTests with this class's LoggedIn, so the same steps are
            // checked on ShenGuangPlayer.
            MZM.MZMPlayerTests.PlayAnotherChannelThenALocalFileThenStopAndLogoutOn(LoggedIn, "127.0.20.6");
        }

        [Fact]
        public void DownloadARecordingAndPlayTheFile()
        {
            var player = LoggedIn("127.0.20.5");
            string key = player.QueryFile(1, new DateTime(2024, 5, 2, 8, 0, 0), new DateTime(2024, 5, 2, 9, 0, 0)).Single();
            string file = Path.Combine(Path.GetTempPath(), "shenguang-download-" + Guid.NewGuid() + ".mp4");
            Assert.True(player.DownloadByRecordFile(key, file));
            // One second of video: 25 frames of 512 bytes.
            Assert.True(SpinWait.SpinUntil(() => new FileInfo(file).Length == 25 * 512, 5000));
            Assert.True(player.StopDownload());

            Assert.True(player.PlayBackByLocalFile(file, IntPtr.Zero));
            // The downloaded 12800 bytes play back as one second in total; a path that does not
            // exist is refused.
            Assert.Equal(1, player.GetPlayFileTotalTime());
            Assert.False(player.PlayBackByLocalFile(file + ".missing", IntPtr.Zero));
            File.Delete(file);
        }
    }
}
