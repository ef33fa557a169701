/*
 * Checks activation and login rules of the device through HowellPlayer.HW_NET_LoginEx, which
 * returns a handle of zero or more on success and a negative code on failure. The first login,
 * with ntype 1, activates the device and fixes its password; later logins use ntype 0. Wrong
 * passwords drive the code down one step per try, a correct login resets it, and at -11 the device
 * is locked. Private SET_/get commands and factory values are checked on the same session.
 */
using PlayerSDKLib.Player;
using PlayerSDKLib.SDKWrapper;
using Xunit;

namespace MelsaVia.Tests.Howell
{
    /// <summary>
    /// Activation, login and private commands of the SX801 through HowellPlayer, on the stand-in.
    /// Each test uses its own device address.
    /// </summary>
    public class HowellLoginTests
    {
        const int Port = 5198;

        /// <summary>
        /// Packs user, password and ntype into the login struct so each test passes plain values
        /// and gets back the handle or a negative code.
        /// </summary>
        static int LoginEx(HowellPlayer player, string ip, string user, string password, int type)
        {
            var login = new HowellSDK._kx_tLogin { logName = user, logPassword = password, ntype = type };
            return player.HW_NET_LoginEx(ip, Port, ref login);
        }

        [Fact]
        public void NewDeviceIsActivatedOnce()
        {
            var player = new HowellPlayer();
            // Activation reads 0 before the first login, 1 after it, and -1 for an address that
            // cannot be parsed.
            Assert.Equal(0, player.HW_NET_Get_Activation("127.0.10.1", Port));
            Assert.True(LoginEx(player, "127.0.10.1", "admin", "abc12345", 1) >= 0);
            Assert.Equal(1, player.HW_NET_Get_Activation("127.0.10.1", Port));
            // Once the device is activated, an activating login with a different password is
            // refused with -1.
            Assert.Equal(-1, LoginEx(player, "127.0.10.1", "admin", "other123", 1));
            Assert.Equal(-1, player.HW_NET_Get_Activation("not an address", Port));
        }

        [Fact]
        public void LoginWithTheActivatedPassword()
        {
            var player = new HowellPlayer();
            LoginEx(player, "127.0.10.2", "admin", "abc12345", 1);
            Assert.True(LoginEx(player, "127.0.10.2", "admin", "abc12345", 0) >= 0);
        }

        [Fact]
        public void WrongPasswordsCountUpAndLockTheDevice()
        {
            var player = new HowellPlayer();
            LoginEx(player, "127.0.10.3", "admin", "abc12345", 1);
            // Each wrong password lowers the code by one: -2 for the first, -3 for the second.
            Assert.Equal(-2, LoginEx(player, "127.0.10.3", "admin", "wrong", 0));
            Assert.Equal(-3, LoginEx(player, "127.0.10.3", "admin", "wrong", 0));
            // A correct login resets the count, so the nine wrong tries run from -2 down to -10
            // and the tenth returns -11.
            Assert.True(LoginEx(player, "127.0.10.3", "admin", "abc12345", 0) >= 0);
            for (int i = 0; i < 9; i++)
            {
                LoginEx(player, "127.0.10.3", "admin", "wrong", 0);
            }
            Assert.Equal(-11, LoginEx(player, "127.0.10.3", "admin", "wrong", 0));
            // At -11 the device is locked, and even the right password gets -11.
            Assert.Equal(-11, LoginEx(player, "127.0.10.3", "admin", "abc12345", 0));
        }

        [Fact]
        public void ChangePassword()
        {
            var player = new HowellPlayer();
            int handle = LoginEx(player, "127.0.10.4", "admin", "abc12345", 1);
            var user = new HowellSDK._kx_tUser { logName = "admin", logPassword = "abc12345", logNewPwd = "xyz98765" };
            Assert.True(player.HW_NET_CHANGE_PWD(handle, ref user));
            // The change takes effect at once, so the old password now counts as a first wrong try
            // and returns -2.
            Assert.Equal(-2, LoginEx(player, "127.0.10.4", "admin", "abc12345", 0));
            Assert.True(LoginEx(player, "127.0.10.4", "admin", "xyz98765", 0) >= 0);
            // With a current password that does not match, the change is refused.
            user.logPassword = "wrong";
            Assert.False(player.HW_NET_CHANGE_PWD(handle, ref user));
        }

        [Fact]
        public void KxSetCommandIsReadBackByItsGet()
        {
            var player = new HowellPlayer();
            int handle = LoginEx(player, "127.0.10.5", "admin", "abc12345", 1);
            var set = new HowellSDK.KXCmdInfo { cmd = "SET_CAMERASETTINGBASIS_APERTURE", str = "F2.0" };
            // cmdlen and strlen are filled by hand from the string lengths, since the command is
            // sent with these counts.
            set.cmdlen = set.cmd.Length;
            set.strlen = set.str.Length;
            Assert.True(player.HW_NET_KX_Command(handle, ref set));

            // The read form of a command is its name without the SET_ prefix, and the device fills
            // str with the stored value.
            var get = new HowellSDK.KXCmdInfo { cmd = "CAMERASETTINGBASIS_APERTURE" };
            get.cmdlen = get.cmd.Length;
            Assert.True(player.HW_NET_KX_Command(handle, ref get));
            Assert.Equal("F2.0", get.str);

            // Never set: the device's default, or a failure when it has none.
            Assert.Equal("WW", player.GetCommboxValue(kxIDD.GetFactoryCodeInfo, handle));
            Assert.Equal(40, player.GetZooM(handle));
            Assert.Null(player.GetCommboxValue(kxIDD.GetZoomControl, handle));
        }
    }
}
