using System.Windows;

namespace MelsaVia
{
    /// <summary>
    /// Stands in for the main window (Main.xaml, MainWindow.xaml.cs) that LoginWindow opens,
    /// until issue [E] brings those into the build; delete this file then.
    /// </summary>
    public partial class Main : Window
    {
    }
}
