using System.Windows;
using System.Windows.Controls;

namespace MelsaVia.PlayerController
{
    /// <summary>
    /// Process-wide connection settings shared through static properties, so every window sees the
    /// same camera at once.
    /// </summary>
    public static class PlayerHelper
    {
        /// <summary>
        /// 设备IP地址
        /// </summary>
        public static string IpAddress { get; set; }

        /// <summary>
        /// 信令端口
        /// </summary>
        public static int port { get; set; }


        /// <summary>
        /// 设备账号
        /// </summary>
        public static string UserName { get; set; }

        /// <summary>
        /// 设备密码
        /// </summary>
        public static string password { get; set; }
    }
}
