/*
 * Asks the user for a device IP address, pre-filled from the saved system settings, and checks it
 * with the player library before accepting it. A successful check raises
 * EventIpVerifyDispalyContent with status 0 or 1, saves the address into the shared settings
 * object and closes the window. isClose decides whether closing the window kills the whole
 * process. It stays true unless an address was accepted, so dismissing the window any other way
 * ends the program.
 */
using MelsaVia.Business;
using MelsaVia.PlayerController;
using PlayerSDKLib.Player;
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;

namespace MelsaVia.ChangePassword
{
    /// <summary>
    /// InputIPWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InputIPWindow : Window
    {
        private MainWindowViewModel IpAddress = new MainWindowViewModel();
        private LocalDataBusiness business = new LocalDataBusiness();
        private SystemInfo systemInfo;
        public bool isClose = true;//Check whether to turn off the program after closing the window
        HowellPlayer player = new HowellPlayer();
        public delegate void IpVerifyDisplayContent(int status,string ip); //0:success;1:old device
        public event IpVerifyDisplayContent EventIpVerifyDispalyContent;
        /// <summary>
        /// 回显字段赋值
        /// </summary>
        public InputIPWindow()
        {
            InitializeComponent();
            

            DataContext = IpAddress;
            IpAddress.IpAddressViewModel1.IsPart1Focused = true;

            // 回显IP信息
            systemInfo = business.GetSystemInfo();
            if (systemInfo != null && systemInfo.IPaddress != null)
            {
                // Indexes parts 0 to 3, so the stored address needs at least four dot-separated
                // segments to fill the four input boxes.
                string[] ipaddress = systemInfo.IPaddress.Split('.');
                IpAddress.IpAddressViewModel1.Part1 = ipaddress[0];
                IpAddress.IpAddressViewModel1.Part2 = ipaddress[1];
                IpAddress.IpAddressViewModel1.Part3 = ipaddress[2];
                IpAddress.IpAddressViewModel1.Part4 = ipaddress[3];
            }
            

        }
 
     

        /// <summary>
        ///     关闭窗口时根据 isClose 结束程序
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
           if(isClose==true)
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
      

        private void Ck_Connect_Click(object sender, RoutedEventArgs e)
        {
            

            System.Net.IPAddress IP;
            if (!System.Net.IPAddress.TryParse(IpAddress.IpAddressViewModel1.AddressText, out IP))
            {
                IpVerifyTip.Visibility = System.Windows.Visibility.Visible;
                IpVerifyTip.Text = "Illegal ip should be reported when the number exceeds 255";
                // The button stays disabled until the address is edited.
                ck_Connect.IsEnabled = false;
                return;
            }

          
            IpVerifyTip.Visibility = System.Windows.Visibility.Hidden;
          
           //r_state: 0 success, 1 old device, -1 error
            int r_state = player.HW_NET_Get_Activation(IpAddress.IpAddressViewModel1.AddressText,5198);
            //failure
            if(r_state==-1)
            {
                // On -1 the window stays open for another try and shows the tip with whatever text
                // it last held; results other than -1, 0 and 1 change nothing.
                isClose = true;
                IpVerifyTip.Visibility = System.Windows.Visibility.Visible;//Display error message
               
            }
            //success
            if (r_state==0)
            {
                //Invoke the event when the ip address was successfully set
                EventIpVerifyDispalyContent(0, IpAddress.IpAddressViewModel1.AddressText);
                // Cleared before Close so Window_Closed does not kill the process. systemInfo is
                // the cached object from GetSystemInfo, so the new address is visible to other
                // readers even before the encoded save.
                isClose = false;
                systemInfo.IPaddress = IpAddress.IpAddressViewModel1.AddressText;
                business.SaveSystemInfo(systemInfo);
                Close();
            }
            //1 old devices
            if (r_state==1)
            {
                //Invoke the event when the ip address was successfully set
                EventIpVerifyDispalyContent(1, IpAddress.IpAddressViewModel1.AddressText);
                // Same as status 0, except the event reports 1.
                isClose = false;
                systemInfo.IPaddress = IpAddress.IpAddressViewModel1.AddressText;
                business.SaveSystemInfo(systemInfo);
                Close();
            }

          
        }

        private void Txt_IPAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit counts, even one that leaves the address invalid; the next click parses it
            // again.
            ck_Connect.IsEnabled = true;
        }
    }

}
