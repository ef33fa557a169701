/*
 * Drives HengShiPlayer through login, live view, snapshots, sound mode and SDK reset against
 * devices on loopback addresses. Each test uses its own address, so no session or error state
 * carries from one test to the next. LoggedIn is the common entry point: it returns a player only
 * after a successful login, so every later step runs on a live session.
 */
using PlayerSDKLib.Player;
using Xunit;

namespace MelsaVia.Tests.HengShi
{
    /// <summary>
    /// The jobs of HengShiPlayer on the AntsNetSDK stand-in (login, live view, snapshot, sound),
    /// each test on its own device address.
    /// </summary>
    public class HengShiPlayerTests
    {
        const int Port = 8000;

        /// <summary>
        /// Fails the test at once if the login is refused, so no later assertion runs on a player
        /// without a session.
        /// </summary>
        static HengShiPlayer LoggedIn(string ip)
        {
            var player = new HengShiPlayer();
            Assert.True(player.Login(ip, Port, "admin", "admin123"));
            return player;
        }

        [Fact]
        public void LoginAndWrongPassword()
        {
            var player = LoggedIn("127.0.18.1");
            Assert.NotEqual(-1, player.LoginHandle);
            // A refused login on an already logged-in player must still fail and leave a nonzero
            // last error.
            Assert.False(player.Login("127.0.18.1", Port, "admin", "wrong"));
            Assert.NotEqual(0, player.GetLastError());
        }

        [Fact]
        public void LivePreviewWithSnapshotAndSound()
        {
            var player = LoggedIn("127.0.18.2");
            var dir = Directory.CreateTempSubdirectory("hs").FullName;
            Assert.True(player.Play(0, IntPtr.Zero, false));
            Assert.True(player.CaptureImage(Path.Combine(dir, "shot.bmp")));
            Assert.True(File.Exists(Path.Combine(dir, "shot.bmp")));
            Assert.True(player.RealCapturePicture(dir + "/"));
            Assert.Single(Directory.GetFiles(dir, "HS_*.bmp"));

            Assert.True(player.SetAudioMode(SoundMode.Share));
            Assert.Equal(SoundMode.Share, player.AudioSoundMode);
            // An out-of-range SoundMode must be refused, and the mode set before it must stay in
            // place.
            Assert.False(player.SetAudioMode((SoundMode)5));
            Assert.Equal(SoundMode.Share, player.AudioSoundMode);
            Assert.True(player.OpenSound());
            Assert.True(player.CloseSound());
            // CloseSound reports success only while sound is open, so a second close in a row
            // fails.
            Assert.False(player.CloseSound());

            Assert.True(player.Stop());
            // After Stop, a snapshot fails, and a Play of channel 9 is refused as well.
            Assert.False(player.CaptureImage(Path.Combine(dir, "late.bmp")));
            Assert.False(player.Play(9, IntPtr.Zero, true));
        }

        [Fact]
        public void CleanedUpSdkIsSetUpAgain()
        {
            var player = new HengShiPlayer();
            // CleanSDK on a new player leaves IsInited false, and InitSDK must succeed again
            // before a login is tried.
            player.CleanSDK();
            Assert.False(player.IsInited);
            Assert.True(player.InitSDK());
            Assert.True(player.Login("127.0.18.3", Port, "admin", "admin123"));
        }
    }
}
