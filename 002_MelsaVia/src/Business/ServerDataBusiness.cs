/*
 * Reuses local settings storage unchanged and defines a login success flag.
 */
using MelsaVia.PlayerController;

namespace MelsaVia.Business
{
    public class ServerDataBusiness : LocalDataBusiness
    {
    }
    public class LoginResult 
    {
        public bool success { get; set; }
    }
}
