/*
 * Holds a WPF settings page's state: SDK configuration records created with the page, plus the
 * main window, a player, an upload start time and a prior version string.
 */
using static PlayerSDKLib.SDKWrapper.HowellSDK;
using System;
using System.IO.Ports;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using PlayerSDKLib.Player;
using System.Windows.Interop;

namespace MelsaVia.SystemSetting
{
    /// <summary>
    /// SystemSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetting : System.Windows.Controls.Page
    {
        /// <summary>
        /// ONVIF配置信息
        /// </summary>
        private TonvifInfo vifModel = new TonvifInfo();

        /// <summary>
        /// Like the ONVIF record, each of these records is created with the page, so none is null
        /// at construction.
        /// </summary>
        private TGBInfo gbModel = new TGBInfo();
        private KXCmdInfo kXCmdInfo = new KXCmdInfo();
        private tNetworkSetInfo tNetworkSetInfo=new tNetworkSetInfo();
        private tOsdDate tOsdDate = new tOsdDate();
        private tOsdChannel tOsdChannel = new tOsdChannel();

      
        public Window mWin; // 主界面指针
        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        private HowellPlayer player;
        /// <summary>
        /// Holds DateTime.MinValue until set.
        /// </summary>
        public DateTime UpLoadStartTime;
        public string oldVerson;

 
    }
}
