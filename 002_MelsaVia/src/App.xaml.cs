using System;
using System.IO;
using System.Windows;

namespace MelsaVia
{
    /// <summary>
    /// The program's start; StartupUri opens LoginWindow.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The program's folder, with a trailing separator.
        /// </summary>
        public static string _AppPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Name of the update list looked for in the program's folder; the update files it names
        /// lie beside it.
        /// </summary>
        private const string UpdateListName = "UpdateList.xml";

        /// <summary>
        /// Runs the action on the UI thread.
        /// </summary>
        public static void InvokeUI(Action action)
        {
            Current.Dispatcher.Invoke(action);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // luangue.xlsx is opened relative to the current directory.
            Environment.CurrentDirectory = _AppPath;
            string updateList = _AppPath + UpdateListName;
            if (File.Exists(updateList))
            {
                try
                {
                    UpdateVersionInfo info = AutoUpdate.CheckUpdateVesionInfoByXml(updateList);
                    if (info != null)
                    {
                        AutoUpdate.StartUpdateVesion(info, _AppPath);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
