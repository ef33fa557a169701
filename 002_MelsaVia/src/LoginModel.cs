/*
 * Holds a user name and a password as two settable strings.
 */
namespace MelsaVia
{
    public class LoginModel
    {
        public string txtUserName { get; set; }
        public string txtPassword { get; set; }
    }
}
