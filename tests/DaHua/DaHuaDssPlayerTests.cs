/*
 * Exercises DaHuaDSSPlayer through its public calls. Each test logs in with LoggedIn at an address
 * no other test uses, then checks one job: login, live preview with snapshot, record search and
 * playback, download and local playback, or channel and picture settings. The playback timing
 * checks come from StandIn.PlaybackControls, so this player and DaHuaPlayer are held to the same
 * numbers. The last two tests force garbage collection around creating and cleaning players, to
 * check that dropping or cleaning one player leaves another player's callbacks and login working.
 */
using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.DaHua
{
    /// <summary>
    /// DaHuaDSSPlayer's jobs on the platform stand-in; each test on its own server, 127.0.13.x.
    /// Cameras are named by id. PTZ, device time, CaptureImage and OpenSound throw in this player.
    /// </summary>
    public class DaHuaDssPlayerTests
    {
        /// <summary>
        /// Play and QueryFile take the camera id as a string here, where DaHuaPlayer takes an
        /// integer channel.
        /// </summary>
        const string Camera = "cam1";

        /// <summary>
        /// IsInited is asserted right after construction, so a failed SDK start shows up here and
        /// not as a refused login.
        /// </summary>
        static DaHuaDSSPlayer LoggedIn(string ip)
        {
            var player = new DaHuaDSSPlayer();
            Assert.True(player.IsInited);
            Assert.True(player.Login(ip, StandIn.Port, StandIn.User, StandIn.Password));
            return player;
        }

        [Fact]
        public void LoginAndWrongPassword()
        {
            // The first login to the same address succeeds, so the false below comes from the
            // password alone.
            LoggedIn("127.0.13.1");
            Assert.False(new DaHuaDSSPlayer().Login("127.0.13.1", StandIn.Port, StandIn.User, "wrong"));
        }

        [Fact]
        public void LivePreviewWithSnapshot()
        {
            var player = LoggedIn("127.0.13.2");
            var dir = StandIn.NewFolder();
            Assert.True(player.Play(Camera, IntPtr.Zero, true));
            // The argument is the folder with a trailing separator; the call picks the file name,
            // which is found by the DaHua_*.bmp pattern.
            Assert.True(player.RealCapturePicture(dir + Path.DirectorySeparatorChar));
            var picture = Assert.Single(Directory.GetFiles(dir, "DaHua_*.bmp"));
            Assert.StartsWith("stand-in DSS picture, camera cam1", File.ReadAllText(picture));
            Assert.True(player.Stop());
            // With the live stream stopped, a snapshot must fail.
            Assert.False(player.RealCapturePicture(dir + Path.DirectorySeparatorChar));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SearchAndPlayBackARecord()
        {
            var player = LoggedIn("127.0.13.3");
            var keys = player.QueryFile(Camera, StandIn.From, StandIn.To).ToList();
            // The search starts at 10:30, mid-hour, so the first key covers only 10:30 to 11:00
            // and the other two cover whole hours.
            Assert.Equal(StandIn.Keys, keys);
            Assert.True(player.PlayBackByRecordFile(keys[1], IntPtr.Zero));
            // keys[1] runs from 11:00, the start that the shared checks compute every expected
            // time from.
            StandIn.PlaybackControls(player, new DateTime(2024, 5, 1, 11, 0, 0));

            var from = new DateTime(2024, 5, 1, 8, 0, 0);
            // Playback by time takes an integer channel, 7, not the camera id, and its first
            // on-screen reading must fall within two seconds of the requested start.
            Assert.True(player.PlayBackByTime(7, from, from.AddHours(1), IntPtr.Zero));
            Assert.InRange(player.GetPlayBackOsdTime(), from, from.AddSeconds(2));
            Assert.True(player.StopPlayBack());
        }

        [Fact]
        public void DownloadToAFileAndPlayIt()
        {
            var player = LoggedIn("127.0.13.4");
            var dir = StandIn.NewFolder();
            var file = Path.Combine(dir, "record.bin");
            var key = player.QueryFile(Camera, StandIn.From, StandIn.To).First();
            Assert.True(player.DownloadByRecordFile(key, file));
            // 25 * 512 is 12800 bytes; the download is stopped only after the file has reached
            // exactly that size.
            Assert.True(StandIn.WaitForLength(file, 25 * 512));
            Assert.True(player.StopDownload());
            Assert.Equal("IFRM", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 4));

            Assert.True(player.PlayBackByLocalFile(file, IntPtr.Zero));
            // Total time is in whole seconds, so the 25 frames come to 1.
            Assert.Equal(1, player.GetPlayFileTotalTime());
            Assert.True(player.StopPlayBack());
            Assert.False(player.PlayBackByLocalFile(Path.Combine(dir, "missing.bin"), IntPtr.Zero));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ChannelNameAndVideoEffect()
        {
            var player = LoggedIn("127.0.13.5");
            // SetChannelName needs only the login: it succeeds before any Play and fails once
            // Logout has run.
            Assert.True(player.SetChannelName(0, "Gate"));
            Assert.True(player.Play(Camera, IntPtr.Zero, true));
            Assert.True(player.SetVideoEffect(0, 10, 20, 30, 40));
            Assert.True(player.GetVideoEffect(0, out int bright, out int contrast, out int saturation, out int hue));
            Assert.Equal((10, 20, 30, 40), (bright, contrast, saturation, hue));
            player.Logout();
            Assert.False(player.SetChannelName(0, "Gate"));
        }

        [Fact]
        public void SecondPlayerLeavesTheFirstOnesCallbacks()
        {
            var player = LoggedIn("127.0.13.6");
            // This second player is never stored, so the forced collection below is free to
            // finalise it; the first player's download must still run afterwards.
            LoggedIn("127.0.13.7");
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var dir = StandIn.NewFolder();
            var file = Path.Combine(dir, "record.bin");
            Assert.True(player.DownloadByRecordFile(player.QueryFile(Camera, StandIn.From, StandIn.To).First(), file));
            Assert.True(StandIn.WaitForLength(file, 25 * 512)); // the download reports to the callbacks
            Assert.True(player.StopDownload());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CleanedPlayerLeavesALaterOneAlone()
        {
            // Collecting first runs the finalisers left over from earlier tests, so the next
            // collection deals only with the players made here.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            CleanedPlayer();
            var player = new DaHuaDSSPlayer(); // may get the handle the cleaned one freed
            // This collection can finalise the cleaned player after the new one exists, so the
            // login below fails if that finaliser tears down something the new player uses.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.True(player.Login("127.0.13.8", StandIn.Port, StandIn.User, StandIn.Password));
        }

        /// <summary>
        /// NoInlining keeps the cleaned player's only reference in this method's own frame, so
        /// nothing in the test holds it once the call returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void CleanedPlayer() => new DaHuaDSSPlayer().CleanSDK();
    }
}
