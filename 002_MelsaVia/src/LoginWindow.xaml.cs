/*
 * Runs the camera login window. Once the window renders, an IP dialog reports an address and a
 * status, and the status decides whether the login grid or the password grid is shown. Status 0
 * sets a first password and logs in with it. Status 1 either logs in directly or checks the old
 * password before changing it. Each successful path copies the address, port, user and password
 * into PlayerHelper, then opens Main and closes this window. One player instance makes every SDK
 * login for both grids.
 */
using MelsaVia.Business;
using MelsaVia.PlayerController;
using PlayerSDKLib.Player;
using PlayerSDKLib.SDKWrapper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaVia
{
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Set only when the IP dialog reports back, so it stays null until then; the login button
        /// sends whatever it holds.
        /// </summary>
        private string CameraIP;
        /// <summary>
        /// 0 means the password grid sets a first password with a confirmation; 1 means it takes
        /// the existing password and then a new one.
        /// </summary>
        private int CameraStatus;
        /// <summary>
        /// Shared by the login and password-change handlers; the change call uses this instance's
        /// LoginHandle after its own login succeeds.
        /// </summary>
        private HowellPlayer player = new HowellPlayer();
        private LocalDataBusiness business = new LocalDataBusiness();
        private PlayerController.SystemInfo SystemInfo = new PlayerController.SystemInfo();
        /// <summary>
        /// Ten messages: index 0 is the generic failure, indexes 1 to 8 count down the remaining
        /// tries, and index 9 reports the device lock.
        /// </summary>
        private List<string> loginErrorMsg = new List<string>();
        int loginErrorCount = 0;
        public LoginWindow()
        {
            this.InitializeComponent();
            this.txtUserName.Focus();
            SystemInfo = business.GetSystemInfo();
            loginErrorMsg.Add("Incorrect user name or password");
            loginErrorMsg.Add("You have eight more opportunities to enter your password");
            loginErrorMsg.Add("You have seven more opportunities to enter your password");
            loginErrorMsg.Add("You have six more opportunities to enter your password");
            loginErrorMsg.Add("You have five more opportunities to enter your password");
            loginErrorMsg.Add("You have four more opportunities to enter your password");
            loginErrorMsg.Add("You have three more opportunities to enter your password");
            loginErrorMsg.Add("You have two more opportunities to enter your password");
            loginErrorMsg.Add("You have another chance to enter your password");
            loginErrorMsg.Add("Device lock");
            // Applies the currently selected language to this window's texts.
            LanguageHelper.SetLanguegePage(this, null);
        }
        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            // Rejects typed input holding any character other than digits, dots or hyphens, so "a"
            // is refused and "1" or "." is accepted.
            var regex = new Regex(@"[^0-9.-]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string userName = this.txtUserName.Text.Trim();
                string password = this.PwdPwd.Password.Trim();
                // The login grid has its own show-password checkbox; when it is ticked the visible
                // text box holds the current password.
                if ((bool)ck_ShowPassword.IsChecked)
                {
                    password = txtPwd.Text;
                }
                // The SDK port, also hard-coded in the password-change handler.
                int pot = 5198;

                if (string.IsNullOrWhiteSpace(userName))
                {
                    this.loginMsg.Text = "Input user name";
                    return;
                }
                if (string.IsNullOrWhiteSpace(password))
                {
                    this.loginMsg.Text = " Input a password";
                    return;
                }
                HowellSDK._kx_tLogin logininfo = new HowellSDK._kx_tLogin();
                logininfo.logName = userName;
                logininfo.ntype = 0;
                logininfo.logPassword = password;
                // A non-negative result means the login succeeded; a negative one encodes the
                // failure and is mapped to a message below.
                int result = player.HW_NET_LoginEx(CameraIP, pot, ref logininfo);
                //如果为负数,返回具体异常信息
                if (result >= 0)
                {
                    // The connection details go into static PlayerHelper fields, which outlive
                    // this window.
                    PlayerHelper.IpAddress = CameraIP;
                    PlayerHelper.port = pot;
                    PlayerHelper.UserName = userName;
                    PlayerHelper.password = password;
                    Main main = new Main();
                    // Main becomes the application's main window before this window closes, so
                    // MainWindow does not keep pointing at the closed login window.
                    Application.Current.MainWindow = main;
                    this.Close();
                    main.Show();
                }
                else
                {
                    // Turns the negative result into an index, for example -3 gives 2 and shows
                    // loginErrorMsg[1], the eight-tries message. Any result of -11 or lower gives
                    // 10 or more and shows the device-lock message.
                    int logErrorNo = Math.Abs(result) - 1;
                    if (logErrorNo >= 10)
                    {
                        loginMsg.Text = loginErrorMsg[9];
                    }
                    else
                    {
                        // Results -1 and -2 both show the generic message at index 0, because 0 is
                        // used as it is and 1 is reduced to 0.
                        if (logErrorNo == 0)
                        {
                            loginMsg.Text = loginErrorMsg[logErrorNo];
                        }
                        else
                        {
                            loginMsg.Text = loginErrorMsg[logErrorNo - 1];
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down through WPF, so the application's normal exit handling runs; the other
            // exit button ends the process at once instead.
            Application.Current.Shutdown();
        }

        private void TextBlock_KeyUp(object sender, KeyEventArgs e)
        {

        }

        private void Tbl_ChangePassword_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clears all four password fields so nothing typed earlier carries over into the
            // change-password grid.
            this.txt_NewPassword.Text = "";
            this.txt_Password.Text = "";
            this.Pwd_NewPassword.Password = "";
            this.Pwd_Password.Password = "";
            Grid_login.Visibility = Visibility.Collapsed;
            Grid_ChangePassword.Visibility = Visibility.Visible;

        }
        //切换语言
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = e.AddedItems;
            // The selected item's text chooses the language; text that matches no case leaves the
            // language unchanged.
            var item = (System.Windows.Controls.ComboBoxItem)list[0];
            if (item.Content != null)
            {
                switch (item.Content.ToString())
                {
                    case "ENGLISH":
                        LanguageHelper.enumLanguage = EnumLanguage.ENGLISH;
                        // Each case stores the new language globally and then re-applies it to
                        // this window.
                        LanguageHelper.SetLanguegePage(this, null);
                        break;
                    case "FRANCAIS":
                        LanguageHelper.enumLanguage = EnumLanguage.FRANCAIS;
                        LanguageHelper.SetLanguegePage(this, null);
                        break;
                    case "日本語":
                        LanguageHelper.enumLanguage = EnumLanguage.日本語;
                        LanguageHelper.SetLanguegePage(this, null);
                        break;
                    case "中文简体":
                        LanguageHelper.enumLanguage = EnumLanguage.中文简体;
                        LanguageHelper.SetLanguegePage(this, null);
                        break;
                }

            }

        }
        private void But_Exit_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The IP dialog is modal and owned by this window, so the login window stays unusable
            // until it returns; its event delivers the status and address.
            ChangePassword.InputIPWindow inputIPWindow = new ChangePassword.InputIPWindow();
            inputIPWindow.EventIpVerifyDispalyContent += InputIPWindow_EventIpVerifyDispalyContent;
            inputIPWindow.ShowInTaskbar = false;
            inputIPWindow.Owner = this;
            inputIPWindow.Topmost = true;
            inputIPWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            inputIPWindow.ShowDialog();
        }

        /// <summary>
        /// 从第一个网蜗进来的页面接收参数
        /// </summary>
        /// <param name="status"></param>
        /// <param name="ip"></param>
        private void InputIPWindow_EventIpVerifyDispalyContent(int status, string ip)
        {
            // The text box and CameraIP get the same address; the password handler connects to the
            // text box while PlayerHelper is given CameraIP.
            this.txt_IpAddress.Text = ip;
            CameraIP = ip;
            CameraStatus = status;
            // Status 0 opens only the password grid with confirm labels. Status 1 opens the login
            // grid and relabels the password grid for a change of password.
            if (status == 0)
            {
                Grid_ChangePassword.Visibility = Visibility.Visible;
                lab_Password1.Text = "PASSWORD:";
                lab_Password2.Text = "CONFIRM PASSWOD:";
            }
            if (status == 1)
            {
                Grid_login.Visibility = Visibility.Visible;
                lab_Password1.Text = "EXISTING PASSWORD:";
                
                lab_Password2.Text = "NEW PASSWORD:";
            }
        }

        private void But_PasswordBack_Click(object sender, RoutedEventArgs e)
        {
            // With status 0 there is no login grid to return to, so going back reopens the IP
            // dialog, with the handler attached to the new instance.
            if (CameraStatus == 0)
            {
                Grid_ChangePassword.Visibility = Visibility.Collapsed;
                ChangePassword.InputIPWindow inputIPWindow = new ChangePassword.InputIPWindow();
                inputIPWindow.EventIpVerifyDispalyContent += InputIPWindow_EventIpVerifyDispalyContent;
                inputIPWindow.ShowInTaskbar = false;
                inputIPWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                inputIPWindow.ShowDialog();
            }
            else
            {
                Grid_ChangePassword.Visibility = Visibility.Collapsed;
                Grid_login.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Each toggle copies the hidden box's value into the box being shown, so whichever pair is
        /// visible holds the current text; the OK handler reads from the pair this checkbox
        /// selects.
        /// </summary>
        private void Ck_ShowPassWord_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)ck_ShowPassWord.IsChecked)
            {
                txt_Password.Visibility = Visibility.Visible;
                Pwd_Password.Visibility = Visibility.Collapsed;
                txt_Password.Text = Pwd_Password.Password;
                txt_NewPassword.Visibility = Visibility.Visible;
                Pwd_NewPassword.Visibility = Visibility.Collapsed;
                txt_NewPassword.Text = Pwd_NewPassword.Password;
            }
            else
            {
                txt_Password.Visibility = Visibility.Collapsed;
                Pwd_Password.Visibility = Visibility.Visible;
                Pwd_Password.Password = txt_Password.Text;

                txt_NewPassword.Visibility = Visibility.Collapsed;
                Pwd_NewPassword.Visibility = Visibility.Visible;
                Pwd_NewPassword.Password = txt_NewPassword.Text;
            }

        }
        /// <summary>
        /// Keeps the login grid's password box and text box in step, the same way the password
        /// grid's checkbox does.
        /// </summary>
        private void Ck_ShowPassword_Click_1(object sender, RoutedEventArgs e)
        {
            if (ck_ShowPassword.IsChecked == true)
            {
                txtPwd.Visibility = Visibility.Visible;
                PwdPwd.Visibility = Visibility.Collapsed;
                txtPwd.Text = PwdPwd.Password;
            }
            else
            {
                txtPwd.Visibility = Visibility.Collapsed;
                PwdPwd.Visibility = Visibility.Visible;
                PwdPwd.Password = txtPwd.Text;
            }

        }

        private void But_PasswordOK_Click(object sender, RoutedEventArgs e)
        {
            // Clears the previous message so a stale error does not stay on screen.
            txt_PassWordTip.Text = "";

            string password, newPassword;
            // Read from the password grid's own user-name box, not the login grid's.
            string userName = this.UserName.Text;
            if (string.IsNullOrWhiteSpace(userName))
            {
                txt_PassWordTip.Text = "User name cannot be empty !";
                return;
            }
            if ((bool)ck_ShowPassWord.IsChecked)
            {
                password = txt_Password.Text;
                newPassword = txt_NewPassword.Text;
            }
            else
            {
                password = Pwd_Password.Password;
                newPassword = Pwd_NewPassword.Password;
            }
            // Only status 0 compares the two fields, because there they are a password and its
            // confirmation; under status 1 they hold the old and new passwords.
            if (CameraStatus == 0)
            {
                if (password != newPassword)
                {
                    txt_PassWordTip.Text = "Two passwords don't match!";
                    return;
                }
            }
            // The new password needs 8 to 15 characters from letters, digits and the listed
            // symbols, with at least one letter and one digit. For example "abc12345" passes,
            // while "abcdefgh" fails because it has no digit.
            string compareString = "^(?=.*([a-zA-Z].*))(?=.*[0-9].*)[a-zA-Z0-9-*/+.~!@#$%^&*()]{8,15}$";
            if (!Regex.IsMatch(newPassword, compareString))
            {
                txt_PassWordTip.Text = "Please set a password of 8 to 15 half width characters!";
                return;
            }
            if (CameraStatus == 0)
            {
                HowellSDK._kx_tLogin logininfo = new HowellSDK._kx_tLogin();
                logininfo.logName = userName;
                // Type 1 with the new password is the activation login used for status 0; type 0
                // is the ordinary login.
                logininfo.ntype = 1;
                logininfo.logPassword = newPassword;//此处是新密码

                int result = player.HW_NET_LoginEx(txt_IpAddress.Text, 5198, ref logininfo);
                // Any negative result is a failure, as in the login handler.
                if (result >= 0)
                {
                    PlayerHelper.IpAddress = CameraIP;
                    PlayerHelper.port = 5198;
                    PlayerHelper.UserName = userName;
                    PlayerHelper.password = newPassword;
                    Main main = new Main();
                    Application.Current.MainWindow = main;
                    this.Close();
                    main.Show();

                }
                else
                {
                    txt_PassWordTip.Text = "Activation failed";
                }
            }
            else if (CameraStatus == 1)
            {
                // Logs in with the existing password first; the change call afterwards needs
                // player.LoginHandle, so a failed login stops here.
                HowellSDK._kx_tLogin logininfo = new HowellSDK._kx_tLogin();
                logininfo.logName = userName;
                logininfo.ntype = 0;
                logininfo.logPassword = password;
                int result = player.HW_NET_LoginEx(txt_IpAddress.Text, 5198, ref logininfo);
                if (result < 0)
                {
                    txt_PassWordTip.Text = "Incorrect password";
                    return;
                }
                //将修改的参数放到结构体中用于传入函数
                HowellSDK._kx_tUser user = new HowellSDK._kx_tUser();
                user.logName = logininfo.logName;
                user.logPassword = password;
                user.logNewPwd = newPassword;
                // The structure carries the user name, the old password and the new one.
                // PlayerHelper receives the new password only when the change succeeds.
                if (player.HW_NET_CHANGE_PWD(player.LoginHandle, ref user))
                {
                    PlayerHelper.IpAddress = CameraIP;
                    PlayerHelper.port = 5198;
                    PlayerHelper.UserName = userName;
                    PlayerHelper.password = newPassword;
                    Main main = new Main();
                    Application.Current.MainWindow = main;
                    this.Close();
                    main.Show();
                }
                else
                {
                    txt_PassWordTip.Text = "Modification failed";
                }
            }




        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }
    }
}
