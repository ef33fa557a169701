/*
 * Carries the brand, address, port and credentials for one device login as plain properties with
 * no checks; RealPlayerBase exposes one through LoginInfo.
 */
namespace PlayerSDKLib.Player
{
    public class LoginModel
    {
        public PlayerBrand DeviceBrand
        {
            get;
            set;
        }

        public string Ip
        {
            get;
            set;
        }
        public int Port
        {
            get;
            set;
        }
        public string UserName
        {
            get;
            set;
        }
        public string UserPwd
        {
            get;
            set;
        }

    }
}
