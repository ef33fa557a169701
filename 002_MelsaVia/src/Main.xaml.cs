/*
 * Logs into the device once with the stored user name, password, address and port, reads the
 * device model to pick the interface language, and then builds the real-time, playback and
 * settings pages, which all share one player and its login handle. The pages are kept in a
 * dictionary keyed by menu button names. A menu click swaps the frame content, stops the page
 * being left through ClosePlay and starts the new one through play. CurrentButName tracks which
 * page is active. A language change sent from the settings page is applied again to the window and
 * every page. Both exit paths close recording and then kill the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using PlayerSDKLib.Player;
using PlayerSDKLib.SDKWrapper;
using MelsaVia.Business;
using MelsaVia.PlayerController;

namespace MelsaVia
{
    /// <summary>
    /// Main.xaml 的交互逻辑
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Single player instance handed to every page; after login its LoginHandle is what
        /// GetCMDValue sends device commands through.
        /// </summary>
        HowellPlayer player = new HowellPlayer();

        //回看
        BackPlay.PlayBack playBack = null;
        //实时
        RealPlay.RealPlay realPlay = null;
        //系统设置
        MelsaVia.SystemSetting.SystemSetting systemSetting = null;
        //本地数据操作
        LocalDataBusiness localDataBusiness = new LocalDataBusiness();
        SystemInfo systemInfo = null;

        /// <summary>
        /// Name of the menu button whose page is shown; set to "but_Real" at startup and used as
        /// the key when leaving a page and when resizing.
        /// </summary>
        private string CurrentButName;

        /// <summary>
        /// 页面集合
        /// </summary>
        Dictionary<string, Page> PageDic = new Dictionary<string, Page>();

        public Main()
        {
            // If any setup step throws, the message is shown and construction ends there, so pages
            // created after the failing step stay null.
            try
            {
                InitializeComponent();

                //登录
                HowellSDK._kx_tLogin login = new HowellSDK._kx_tLogin();
                login.logName = PlayerHelper.UserName;
                login.ntype = 0;
                login.logPassword = PlayerHelper.password;
                // Login has to come before the GetCMDValue calls below, because they use
                // player.LoginHandle.
                player.HW_NET_LoginEx(PlayerHelper.IpAddress, PlayerHelper.port, ref login);

                //获取系统参数
                 systemInfo = localDataBusiness.GetSystemInfo();

                // Each navigation removes the back entry, so the frame keeps no history of earlier
                // pages.
                MianFrame.Navigated += MianFrame_Navigated;

                ////获取机型（SX801或SX801C）
                deviceModel.Text = GetCMDValue(kxIDD.KXID_GET_DEVICE_VERSION);

                // English is the default. On an SX801 the device's language switch value picks
                // Japanese, French or English, and any other value keeps English. An SX801C gets
                // simplified Chinese. A failed command returns null, which matches no model and so
                // leaves English.
                EnumLanguage enumLanguage=EnumLanguage.ENGLISH;
                if (deviceModel.Text == "SX801")
                {
                    string LanID = GetCMDValue(kxIDD.KXID_GET_LAN_SWITCH);
                    if (LanID == "JP")
                    {
                        enumLanguage = EnumLanguage.日本語;
                    }
                    else if (LanID == "FR")
                    {
                        enumLanguage = EnumLanguage.FRANCAIS;
                    }
                    else if (LanID == "EN")
                    {
                        enumLanguage = EnumLanguage.ENGLISH;
                    }
                }
                else if (deviceModel.Text == "SX801C")
                {
                    enumLanguage = EnumLanguage.中文简体;
                }
                else { enumLanguage = EnumLanguage.ENGLISH; }


                // The static language must be set before the pages are translated and before
                // InnerDrop, which reads the localized exit text.
                LanguageHelper.enumLanguage = enumLanguage;
                LanguageHelper.SetLanguegePage(this, null);

                InnerDrop();

                //实时
                realPlay = new RealPlay.RealPlay(player);
                // The real-time page draws into btnVideo's handle. Its onPlayingStart callback
                // enables the settings button again after play("but_Real") has disabled it.
                realPlay.backHead = btnVideo.Handle;
                realPlay.onPlayingStart = () =>
                {
                    but_SysSet.IsEnabled = true;
                };

                LanguageHelper.SetLanguegePage(null, realPlay);
               
                //回放
                playBack = new BackPlay.PlayBack(player);
                LanguageHelper.SetLanguegePage(null, playBack);

                //系统设置
                systemSetting = new MelsaVia.SystemSetting.SystemSetting(player);
                LanguageHelper.SetLanguegePage(null, systemSetting);
                systemSetting.LanguaEvent += SystemSetting_LanguaEvent;
                systemSetting.CloseRocedEvent += SystemSetting_CloseRocedEvent;

                // Must run after all three pages exist, because it stores references to them;
                // calling it a second time would throw, since Dictionary.Add rejects keys that
                // already exist.
                InnerMenu();

                // The real-time page is shown first by setting CurrentButName directly, without
                // going through play.
                MianFrame.Content = PageDic["but_Real"];
                CurrentButName = "but_Real";
                but_Real.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#13ad67"));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 移除导航的后退记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MianFrame_Navigated(object sender, NavigationEventArgs e)
        {
            MianFrame.NavigationService.RemoveBackEntry();
        }

        private void SystemSetting_CloseRocedEvent()
        {
            // Lets the settings page stop an active recording on the real-time page.
            realPlay.CloseRecord();
        }

        private void SystemSetting_LanguaEvent(EnumLanguage enumLanguage)
        {
            // Updates the shared language, applies it again to the window and to each page, then
            // lets each page refresh its own language-dependent content. InnerDrop then rebuilds
            // the drop-down so that the exit entry uses the new text.
            LanguageHelper.enumLanguage = enumLanguage;
            LanguageHelper.SetLanguegePage(this, null);
            LanguageHelper.SetLanguegePage(null, systemSetting);
            LanguageHelper.SetLanguegePage(null, realPlay);
            LanguageHelper.SetLanguegePage(null, playBack);

            playBack.ChangeLanguge();
            systemSetting.innerSDK();

            realPlay.ChangLuanger();

            InnerDrop();

        }

        /// <summary>
        /// Rebuilds the drop-down with exactly two entries: index 0 is the user name and index 1 is
        /// the exit text, which Drop_LoginOut_DropDownClosed treats as the exit choice.
        /// </summary>
        private void InnerDrop()
        {
            //删除掉集合中之前的子项
            if (drop_LoginOut.Items.Count != 0)
            {
                drop_LoginOut.Items.Clear();
            }
            drop_LoginOut.Items.Add(PlayerHelper.UserName);
            drop_LoginOut.Items.Add(LanguageHelper.GetMsgTip("EXITTIPS"));
            drop_LoginOut.SelectedIndex = 0;
        }
        #region 加载页面

        /// <summary>
        /// 初始化菜单栏，将页面加入集合
        /// </summary>
        public void InnerMenu()
        {
          
            PageDic.Add("but_Real", realPlay);
            PageDic.Add("but_BackPlay", playBack);
            PageDic.Add("but_SysSet", systemSetting);
            // Gives the settings and playback pages a reference back to this window.
            systemSetting.mWin = this;
            playBack.mWin = this;
        }

        /// <summary>
        /// 获取机器的cmd命令
        /// </summary>
        /// <returns></returns>
        private string GetCMDValue(kxIDD kxIDD)
        {
            HowellSDK.KXCmdInfo info = new HowellSDK.KXCmdInfo();
            // The command text is the enum member's name; for KXID_GET_DEVICE_VERSION that is 23
            // characters, so cmdlen is 23.
            info.cmd = kxIDD.ToString();
            info.cmdlen = info.cmd.Length;

            // Returns the device's reply string on success and null when the command fails.
            if (player.HW_NET_KX_Command(player.LoginHandle, ref info))
            {
                return info.str;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region 各功能区模块进入控制

        public void play(string type)
        {
            // Cleared on every page switch. Entering the real-time page disables the settings
            // button until playing starts, entering settings starts that page, and entering
            // playback needs no start step.
            realPlay.isPlayingStart = false;
            switch (type)
            {
                case "but_BackPlay":
                    break;
                case "but_Real":
                    but_SysSet.IsEnabled = false;
                    break;
                case "but_SysSet":
                    systemSetting.play();
                    break;
            }
        }

        public void ClosePlay(string type)
        {
            // Stops whichever page is being left; an unknown name does nothing.
            switch (type)
            {
                case "but_BackPlay":
                    playBack.StopPlay();
                    break;
                case "but_Real":
                    realPlay.StopPlay();
                    break;
                case "but_SysSet":
                    systemSetting.StopPlay();
                    break;

            }
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            var name = ((Button)sender).Name;

            // Only buttons registered in PageDic with a non-null page switch the frame.
            if (PageDic.Keys.Contains(name) && PageDic[name] != null)
            {
                MianFrame.Content = PageDic[name];
                ChangeButBackGround(name);
            }
        }

        /// <summary>
        /// 改变按钮背景颜色
        /// </summary>
        private void ChangeButBackGround(string name)
        {
            // Clicking the active button again does nothing, so its page is not stopped and
            // restarted.
            if (name == CurrentButName)
            {
                return;
            }
            else
            {
                List<Button> buttons = new List<Button>() { but_BackPlay, but_Real, but_SysSet };
                foreach (Button item in buttons)
                {
                    if (item.Name == name)
                    {
                        item.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#13ad67"));
                    }
                    else
                    {
                        item.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006934"));
                    }
                }

                // The old page is stopped before the new one starts. CurrentButName is updated
                // last because ClosePlay needs the previous name.
                ClosePlay(CurrentButName);
                play(name);
                CurrentButName = name;
            }
        }
        #endregion

        #region 退出系统

        /// <summary>
        /// 退出系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Drop_LoginOut_DropDownClosed(object sender, EventArgs e)
        {
            var combox = sender as ComboBox;

            // No selection does nothing, index 0 (the user name) does nothing, and index 1 (exit)
            // closes recording and then kills the process.
            if (combox.SelectedIndex == -1) { return; }
            if (combox.SelectedIndex == 1)
            {
                realPlay.CloseRecord();

                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// 窗口退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing the window takes the same exit path as the drop-down: recording is closed
            // first, then the process is killed.
            realPlay.CloseRecord();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        public void CloseSystem()
        {
           
        }
        #endregion           

        #region 窗体大小改变

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the playback page is told about the new window size.
            switch (CurrentButName)
            {
                case "but_BackPlay":
                    playBack.ReSize(this.Width, this.Height);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
