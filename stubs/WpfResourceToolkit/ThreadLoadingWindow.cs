// Stand-in for the ThreadLoadingWindow of an outside WPF toolkit that is not available here:
// a small modal window that shows a tip while a worker thread runs and closes when it ends.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WpfResourceToolkit.Windows
{
    public class ThreadLoadingWindow : Window
    {
        private readonly TextBlock tips = new TextBlock { Margin = new Thickness(20), TextWrapping = TextWrapping.Wrap, MaxWidth = 360 };
        private readonly Button cancel = new Button { Content = "Cancel", Width = 80, Margin = new Thickness(0, 0, 0, 12), IsEnabled = false };
        private readonly DispatcherTimer watch = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };

        public ThreadLoadingWindow()
        {
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            StackPanel panel = new StackPanel { MinWidth = 240 };
            panel.Children.Add(tips);
            panel.Children.Add(cancel);
            Content = panel;
            cancel.Click += (s, e) => Close();
            watch.Tick += (s, e) =>
            {
                if (ThreadHost == null || !ThreadHost.IsAlive)
                {
                    Close();
                }
            };
            Loaded += (s, e) =>
            {
                // Callers usually start the thread themselves before ShowDialog.
                if (ThreadHost != null && (ThreadHost.ThreadState & ThreadState.Unstarted) != 0)
                {
                    ThreadHost.Start();
                }
                watch.Start();
            };
            Closed += (s, e) => watch.Stop();
        }

        /// <summary>
        /// The work the window waits for; it is started when the window shows if it is not yet
        /// running, and the window closes when it has ended.
        /// </summary>
        public Thread ThreadHost { get; set; }

        /// <summary>
        /// The text shown while waiting; may be set from any thread.
        /// </summary>
        public string ShowTips
        {
            get { return Dispatcher.Invoke(() => tips.Text); }
            set { Dispatcher.Invoke(() => tips.Text = value); }
        }

        /// <summary>
        /// Whether the Cancel button, which closes the window and leaves the thread running, can be
        /// clicked; may be set from any thread.
        /// </summary>
        public bool IsEnableCancel
        {
            get { return Dispatcher.Invoke(() => cancel.IsEnabled); }
            set { Dispatcher.Invoke(() => cancel.IsEnabled = value); }
        }
    }
}
