using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using WpfResourceToolkit.Windows;

namespace MelsaVia
{
    /// <summary>
    /// Static helpers that pick the next pending update from an XML list and hand control to the
    /// external updater.
    /// </summary>
    public static class AutoUpdate
    {
        #region 属性
        /// <summary>
        ///  软件当前版本号
        /// </summary>
        public static Version _AppVersion = Application.ResourceAssembly.GetName().Version;
        /// <summary>
        /// Returns the lowest listed version above the running one, so updates are applied one step
        /// at a time; returns null when nothing is newer. A missing "versions" root or a missing
        /// attribute throws rather than returning null.
        /// </summary>
        public static UpdateVersionInfo CheckUpdateVesionInfoByXml(string xmlPath)
        {
            //加载XML
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlPath);
            List<UpdateVersionInfo> dataList = new List<UpdateVersionInfo>();
            XmlNode versions = doc.SelectSingleNode("versions");
            //遍历所有子节点 
            foreach (XmlNode xnl in versions.ChildNodes)
            {
                UpdateVersionInfo obj = new UpdateVersionInfo();
                // Version parsing throws on text such as "1.2.x", which aborts the whole check.
                obj.VersionNo = new Version(xnl.Attributes["version"].Value);
                //如果当前软件版本小于是最新版，取得相对应属性，   
                if (obj.VersionNo > _AppVersion)
                {
                    obj.UpdateFileName = xnl.Attributes["fileName"].Value;
                    // Only the exact text "true", case-insensitive, sets the flag; anything else
                    // reads as false.
                    obj.IsLastVersion = xnl.Attributes["isLastVersion"].Value.ToLower() == "true";
                    obj.UpdateContent = xnl.InnerText;
                    dataList.Add(obj);
                }
            }
            /*获取下一步更新版本*/
            return dataList.OrderBy(ee => ee.VersionNo).FirstOrDefault();
        }
        /// <summary>
        /// 开始对比版本号，检测版本更新
        /// </summary>
        public static void StartUpdateVesion(UpdateVersionInfo updateVersionInfo, string downloadPath)
        {
            //获取当前程序版本
            if (updateVersionInfo.VersionNo > _AppVersion)
            {
                // The file name is appended straight to the download path, so names with
                // separators are refused, and so are names with spaces; nothing is shown.
                if (!IsPlainFileName(updateVersionInfo.UpdateFileName))
                {
                    return;
                }
                var result = MessageBoxController.Show("新版本号："
                 + updateVersionInfo.VersionNo.ToString()
                 + ",\r\n更新内容：" + updateVersionInfo.UpdateContent
                 + ",\r\n是否更新？", "检测到新版本", MessageBoxButton.YesNo, true);
                if (result == MessageBoxResult.Yes)//如果点击“是”按钮才做操作
                {
                    /*1.关闭程序，	2.釆用文件压缩包下载,	3.启动更新程序
					 4.把文件复制到当前目录，	5.关闭更新程序;*/
                    /*传入旧的版本号，新的版本号，主程序名称，当前项目所在文件夹，下载目录（更新文件存放目录）*/
                    var oldVersion = _AppVersion.ToString();
                    var newVersion = updateVersionInfo.VersionNo.ToString();
                    var appName = Process.GetCurrentProcess().ProcessName;
                    var appPath = AppDomain.CurrentDomain.BaseDirectory;
                    var fullFileName = downloadPath + updateVersionInfo.UpdateFileName;
                    // The updater takes the app folder with its spaces swapped for a marker; for
                    // example "C:\My App\" becomes "C:\My*-kk-*App\". Each value is passed as one
                    // argument, so spaces in the update file's path do not split it.
                    var parameter = new[] { oldVersion, newVersion, appName, appPath.Replace(" ", "*-kk-*"), fullFileName };
                    // Foo.exe [argument(s)]
                    var updateToolPath = App._AppPath + "UpdateTools.exe";
                    Process.Start(updateToolPath, parameter);
                    // The process ends right after launching the updater so it can replace files
                    // that would otherwise be locked.
                    Environment.Exit(0);
                }
            }
        }
        /// <summary>
        /// True only for a non-empty, whitespace-free single name that is neither "." nor "..".
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && !fileName.Any(char.IsWhiteSpace)
                && fileName != "." && fileName != "..";
        }
        #endregion
    }
    /// <summary>
    /// 检查更新版本信息
    /// </summary>
    public class UpdateVersionInfo
    {
        private Version versionNo;
        private string updateFileName;
        private bool isLastVersion;
        private string updateContent;

        public Version VersionNo { get => versionNo; set => versionNo = value; }
        public string UpdateFileName { get => updateFileName; set => updateFileName = value; }
        public bool IsLastVersion { get => isLastVersion; set => isLastVersion = value; }
        public string UpdateContent { get => updateContent; set => updateContent = value; }
    }
}
