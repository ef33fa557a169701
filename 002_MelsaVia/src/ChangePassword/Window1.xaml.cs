using System.Windows;
using System.Windows.Controls;
using PlayerSDKLib.DeviceConfig;
using PlayerSDKLib.Environment;
using MelsaVia.MsgProcess;

namespace MelsaVia.ChangePassword
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        { 
            // Loads the XAML layout; must run before elements are touched.
            InitializeComponent();
        }
    }
}
