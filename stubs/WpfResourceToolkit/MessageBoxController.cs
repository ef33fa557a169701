// Stand-in for the MessageBoxController of an outside WPF toolkit that is not available here:
// it shows a plain WPF message box.
using System.Windows;

namespace WpfResourceToolkit.Windows
{
    public static class MessageBoxController
    {
        /// <summary>
        /// Shows the text with an OK button; topMost keeps the box above every other window.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, bool topMost)
        {
            return MessageBox.Show(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None,
                MessageBoxResult.OK, topMost ? MessageBoxOptions.DefaultDesktopOnly : MessageBoxOptions.None);
        }

        /// <summary>
        /// Shows the text under the caption with the given buttons and returns the one clicked;
        /// topMost keeps the box above every other window.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, bool topMost)
        {
            return MessageBox.Show(messageBoxText, caption, button, MessageBoxImage.None,
                MessageBoxResult.None, topMost ? MessageBoxOptions.DefaultDesktopOnly : MessageBoxOptions.None);
        }
    }
}
