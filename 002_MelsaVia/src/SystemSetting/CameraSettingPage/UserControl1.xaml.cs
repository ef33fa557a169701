/*
 * Code-behind for a WPF user control; it only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelsaVia.SystemSetting.CameraSettingPage
{
    /// <summary>
    /// UserControl1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        public UserControl1()
        {
            // Builds the XAML-declared content, so any code that uses named elements must run
            // after this call.
            InitializeComponent();
        }
    }
}
