/*
 * Code-behind for a page whose constructor only loads the content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelsaVia.ChangePassword
{
    /// <summary>
    /// Page1.xaml 的交互逻辑
    /// </summary>
    public partial class Page1 : Page
    {
        public Page1()
        {
            InitializeComponent();
        }
    }
}
