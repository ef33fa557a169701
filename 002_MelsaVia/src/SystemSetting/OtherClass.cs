/*
 * Adds a visual-tree helper that walks up from an element to its nearest ancestor of a requested
 * type. Also keeps a static registry of open windows keyed by title: creating a window whose title
 * is already registered activates the existing one instead of showing a second. Each registered
 * window removes itself from the list when it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelsaVia.SystemSetting
{
    #region 辅助函数
    public static class FramewrokElementExtensions
    {
        public static T FindParent<T>(this DependencyObject element)
            where T : DependencyObject
        {
            // Checks the direct parent first, then recurses upward; null is returned once the top
            // of the visual tree is reached without a match.
            DependencyObject parent = VisualTreeHelper.GetParent(element);

            if (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }
                else
                {
                    parent = FindParent<T>(parent);
                    if (parent != null && parent is T)
                    {
                        return (T)parent;
                    }
                }
            }
            return null;
        }
    }
    #endregion
}

namespace MelsaVia
{
    public static class WindowController
    {
        /// <summary>
        /// Shared by all callers; titles act as the key, so at most one registered window per title
        /// is expected.
        /// </summary>
        public static List<Window> windowList = new List<Window>();

        public static Window GetWindow(string title)
        {
            return windowList.FirstOrDefault(ee => ee.Title == title);
        }

        public static void CreatWindow(Window win)
        {
            // A window whose title is already registered is not shown. The existing one is brought
            // forward if it is not already active.
            var existed = windowList.FirstOrDefault(ee => ee.Title == win.Title);

            if (existed == null)
            {
                // Unregisters the window on close, so the same title can be created again later.
                win.Closed += delegate (object sender2, EventArgs e2)
                {
                    windowList.Remove(sender2 as Window);
                };
                windowList.Add(win);
                win.Show();
            }
            else
            {
                if (!existed.IsActive) { existed.Activate(); }
            }
        }

        public static   bool  ShowWindow(string title)
        {
            // Returns false when no open window has this title; otherwise activates it if needed
            // and returns true.
            var existed = GetWindow(title);
            if (existed == null) return false;
            if (!existed.IsActive) { existed.Activate(); }
            return true;
        }

    }

}
