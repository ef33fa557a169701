// Stand-in for the ThreadLoadingWindow2 of an outside WPF toolkit that is not available here:
// the loading window of the firmware upgrade, which changes its tip and Cancel button from the
// worker thread; it behaves as ThreadLoadingWindow.
namespace WpfResourceToolkit.Windows
{
    public class ThreadLoadingWindow2 : ThreadLoadingWindow
    {
    }
}
