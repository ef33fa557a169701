/*
 * WPF window code-behind that only loads its XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelsaVia.ChangePassword
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        { 
            // Controls declared in the XAML exist only after this call.
            InitializeComponent();
        }
    }
}
