/*
 * Drives a password-change window: a checkbox switches the three password boxes between two
 * styles, the two new-password boxes are checked for format and for matching when they lose focus,
 * and Save repeats that check. Results show by toggling the visibility of MsgExp and MsgExp2.
 */
using MelsaVia.Business;
using MelsaVia.PlayerController;
using System.Windows;
using System.Windows.Controls;

namespace MelsaVia.ChangePassword
{
    /// <summary>
    /// ChangePassword.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePassword : Window
    {
        private LocalDataBusiness _Business = new LocalDataBusiness();
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChangePassword()
        {
            InitializeComponent();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void Check_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// SetResourceReference looks the style up by key and follows later changes to that
        /// resource; checked gives "txtBox", unchecked gives "TxtPwd".
        /// </summary>
        public void SetStyle(TextBox box,bool isCheack)
        {
            if (isCheack)
            {
                box.SetResourceReference(StyleProperty, "txtBox");
            }
            else
            {
                box.SetResourceReference(StyleProperty, "TxtPwd");
            }
        }

        private void ShowPassWord_Click(object sender, RoutedEventArgs e)
        {
            SetStyle(OldPassWord, ShowPassWord.IsChecked.Value);
            SetStyle(NewPassWord1, ShowPassWord.IsChecked.Value);
            SetStyle(NewPassWord2, ShowPassWord.IsChecked.Value);

        }

        private void UserName_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void NewPassWord1_LostFocus(object sender, RoutedEventArgs e)
        {
            RegexPassword(NewPassWord1);
        }

        private void NewPassWord2_LostFocus(object sender, RoutedEventArgs e)
        {
            RegexPassword(NewPassWord2);
        }

        /// <summary>
        /// Checks the format of the given box, but the match test always compares NewPassWord1 with
        /// NewPassWord2, whichever box is passed. Returns true only if both pass; a format failure
        /// returns first, leaving MsgExp2 as it was.
        /// </summary>
        public bool RegexPassword(TextBox box)
        {
            // Lookaheads require a digit, a lowercase and an uppercase letter, and ^.{8,15}$ needs
            // 8 to 15 characters, so a 20-character "Abcdefgh1..." fails.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^(?=.*[0-9])(?=.*[a-z])(?=.*[A-Z]).{8,15}$");
            bool isValid = regex.IsMatch(box.Text);

            if (!isValid)
            {
                MsgExp.SetValue(VisibilityProperty, Visibility.Visible);

                return false;
            }
            else
            {
                MsgExp.SetValue(VisibilityProperty, Visibility.Hidden);
                if (NewPassWord1.Text != NewPassWord2.Text)
                {
                    MsgExp2.SetValue(VisibilityProperty, Visibility.Visible);
                    return false;
                }
                else
                {
                    MsgExp2.SetValue(VisibilityProperty, Visibility.Hidden);
                    return true;
                }
            }
        }

        /// <summary>
        /// Kill ends the whole process at once, so no window closing or application exit handlers
        /// run.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Validating NewPassWord2 also covers the match with NewPassWord1. On failure two message
        /// boxes appear, one through App.InvokeUI and one directly. A valid entry leads to no
        /// further step here.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (!RegexPassword(NewPassWord2))
            {
                App.InvokeUI(() =>
                {
                    WpfResourceToolkit.Windows.MessageBoxController.Show("保存失败", false);
                });
                WpfResourceToolkit.Windows.MessageBoxController.Show("密码填写错误！", false);
                return;
            }
        }


    }
}
