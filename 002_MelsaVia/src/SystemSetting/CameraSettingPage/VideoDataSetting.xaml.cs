/*
 * Code-behind for a WPF user control that adds no behavior beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelsaVia.SystemSetting.CameraSettingPage
{
    /// <summary>
    /// VideoDataSetting.xaml 的互動邏輯
    /// </summary>
    public partial class VideoDataSetting : UserControl
    {
        public VideoDataSetting()
        {
            // Loads the XAML-declared content, and named elements stay unset until this call
            // returns.
            InitializeComponent();
        }
    }
}
