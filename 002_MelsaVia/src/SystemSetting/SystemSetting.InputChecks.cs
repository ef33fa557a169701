/*
 * Handles user input on the system settings page. Lost-focus and drop-down-closed handlers check
 * what was typed or picked and send valid values to the camera through SetCMDValue,
 * SetCommboxValue or SetRtsp. Several invalid text entries are replaced by the current value read
 * back from the matching read-only ID. The AF/WDR and heat-haze choices also lock or unlock
 * dependent combos; their names sit in changeComboxList only while one of those updates runs.
 */
using MelsaVia.PlayerController;
using Player = PlayerSDKLib.Player;
using System;
using System.Windows;
using System.Windows.Controls;
using ComboBox = System.Windows.Controls.ComboBox;
using Page = System.Windows.Controls.Page;
using TextBox = System.Windows.Controls.TextBox;


namespace MelsaVia.SystemSetting
{
    public partial class SystemSetting : Page
    {
        // 保存 NTP 变动
        private void Txt_NTPServerAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            // Address and port both go through SaveNtp, so leaving either field saves the NTP
            // settings as a pair.
            SaveNtp();
        }

        // 端口修改
        private void Txt_NTPPort_LostFocus(object sender, RoutedEventArgs e)
        {
            SaveNtp();
        }

        /// <summary>
        /// 系统设置界面的宽度设置
        /// </summary>
        /// <param name="width">当前页面的宽度</param>
        /// <param name="height">当前页面的高度</param>
        public void ReSize(double width, double height)
        {
            // Only the width is used, with a fixed 500 taken off; for example, a width of 1400
            // gives a scroll area 900 wide.
            ScrollViewer.Width = width - 500;
        }

        /// <summary>
        /// 检查IP，掩码，网关的是否可用
        /// </summary>
        private bool CheckIPMaskGateway(string mask, string gateway, string ip)
        {
            var maskArr = mask.Split('.');
            var gatewayArr = gateway.Split('.');
            var ipArr = ip.Split('.');
            for (int i = 0; i < maskArr.Length; i++)
            {
                if ((int.Parse(gatewayArr[i]) & int.Parse(maskArr[i])) != (int.Parse(ipArr[i]) & int.Parse(maskArr[i])))
                {
                    return false;
                }
            }
            return true;
        }
        private void Drop_AFWDR_DropDownClosed(object sender, EventArgs e)
        {
            LoadAFWDR();
        }

        /// <summary>
        /// 改变AF/WDR，及其对应的改变背光选项和雾霭对焦选项
        /// </summary>
        public void LoadAFWDR()
        {
            // An index of -1 means nothing is selected, so nothing is sent and the dependent
            // combos stay as they are.
            if (drop_AFWDR.SelectedIndex == -1)
                return;
            // These two names stay in changeComboxList until the Clear at the end, so they are
            // present during the set and get calls below.
            changeComboxList.Add("drop_BACKLIGHTCORRECTION");
            changeComboxList.Add("drop_FOGREDUCTION");
            string value = LanguageHelper.GetValueStrByIndex("drop_AFWDR", drop_AFWDR.SelectedIndex);
            // Compares the value string looked up for the selected index rather than the raw
            // index.
            if (value == "OFF")
            {
                // With AF/WDR off, the selection is sent first. The dependent combos are then
                // enabled and refreshed from the camera's current state.
                SetCommboxValue("drop_AFWDR", drop_AFWDR.SelectedIndex);
                drop_BACKLIGHTCORRECTION.IsEnabled = true;
                drop_FOGREDUCTION.IsEnabled = true;
                drop_BACKLIGHTCORRECTION.Opacity = 1;
                drop_FOGREDUCTION.Opacity = 1;
                GetCommboxValue(Player.kxIDD.MVIDD_CAMERA_BACKLIGHTCOMPENSATION_STATE, "drop_BACKLIGHTCORRECTION");
                GetCommboxValue(Player.kxIDD.MVIDD_CAMERA_VIDEO_FOGREDUCTION_STATE, "drop_FOGREDUCTION");
            }
            else
            {
                // Any other AF/WDR value forces backlight to index 0 and fog reduction to index 3.
                // Both combos are greyed out at 0.1 opacity and disabled before AF/WDR itself is
                // sent.
                drop_BACKLIGHTCORRECTION.SelectedIndex = 0;
                drop_FOGREDUCTION.SelectedIndex = 3;
                drop_BACKLIGHTCORRECTION.Opacity = 0.1;
                drop_BACKLIGHTCORRECTION.IsEnabled = false;
                drop_FOGREDUCTION.Opacity = 0.1;
                drop_FOGREDUCTION.IsEnabled = false;
                SetCommboxValue("drop_AFWDR", drop_AFWDR.SelectedIndex);
            }
            changeComboxList.Clear();
        }

        private void Drop_HEATHAZEREDUCTION_DropDownClosed(object sender, EventArgs e)
        {
            LoadHEATHAZEREDUCTION();
        }

        /// <summary>
        /// 热雾减除
        /// </summary>
        private void LoadHEATHAZEREDUCTION()
        {
            if (drop_HEATHAZEREDUCTION.SelectedIndex == -1)
                return;
            string value = LanguageHelper.GetValueStrByIndex("drop_HEATHAZEREDUCTION", drop_HEATHAZEREDUCTION.SelectedIndex);
            // Same pattern as AF/WDR, with noise reduction as the single dependent combo.
            changeComboxList.Add("drop_NOISEREDUCTION");
            if (value == "Off")
            {
                SetCommboxValue("drop_HEATHAZEREDUCTION", drop_HEATHAZEREDUCTION.SelectedIndex);
                drop_NOISEREDUCTION.IsEnabled = true;
                drop_NOISEREDUCTION.Opacity = 1;
                GetCommboxValue(Player.kxIDD.MVIDD_CAMERA_VIDEO_NOISEREDUCTION_STATE, "drop_NOISEREDUCTION");
            }
            else
            {
                // When heat-haze reduction is on, noise reduction is fixed at index 2 and locked.
                drop_NOISEREDUCTION.SelectedIndex = 2;
                drop_NOISEREDUCTION.IsEnabled = false;
                drop_NOISEREDUCTION.Opacity = 0.1;
                SetCommboxValue("drop_HEATHAZEREDUCTION", drop_HEATHAZEREDUCTION.SelectedIndex);
            }
            changeComboxList.Clear();
        }

        private void Drop_DHCP_DropDownClosed(object sender, EventArgs e)
        {
            // Index 0 makes the manual IPv4 fields editable; any other index disables them.
            if (drop_DHCP.SelectedIndex == 0)
            {
                SetNetWorkIsEnable(true);
            }
            else
            {
                SetNetWorkIsEnable(false);
            }
        }

        private void SetNetWorkIsEnable(bool isEnable)
        {
            txt_IPv4ADDRESS.IsEnabled = isEnable;
            txt_IPv4SUBNETMASK.IsEnabled = isEnable;
            txt_IPv4DEFAULTGATEWAY.IsEnabled = isEnable;
        }

        #region 间隔时间
        /// <summary>
        /// 设置间隔时间
        /// </summary>
        private void Txt_PanCmd_LostFocus(object sender, RoutedEventArgs e)
        {
            // Both failure paths show the same message and restore the camera's current interval.
            // Only whole numbers from 10 to 300 inclusive are sent; for example, 5 is rejected and
            // 10 is sent as "10".
            int timeValue = -1;
            if (!int.TryParse(txt_PanCmd.Text, out timeValue))
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("PanTiltCmdIntervalTimeError"),"",MessageBoxButton.OK);
                txt_PanCmd.Text = GetCMDValue(Player.kxIDD.MVIDD_CTRL_PTZ_CMD_INTERVAL_READONLY);
            }
            else if (timeValue < 10 || timeValue > 300)
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("PanTiltCmdIntervalTimeError"), "", MessageBoxButton.OK);
                txt_PanCmd.Text = GetCMDValue(Player.kxIDD.MVIDD_CTRL_PTZ_CMD_INTERVAL_READONLY);
            }
            else
                SetCMDValue(Player.kxIDD.MVIDD_CTRL_PTZ_CMD_INTERVAL, timeValue.ToString());
        }

        /// <summary>
        /// Returns the parsed number when it lies in [minV, maxV]. Otherwise it shows a message
        /// with {min} and {max} filled in and returns -1. That return can only be told apart from a
        /// real value when minV is 0 or more.
        /// </summary>
        private int verifyNumberValue(string value, int minV, int maxV)
        {
            int number = 0;
            if (int.TryParse(value, out number))
            {
                if (minV <= number && number <= maxV)
                {
                    return number;
                }
                else
                {
                    string msg = LanguageHelper.GetMsgTip("crooderMsg").Replace("{min}", minV + "").Replace("{max}", maxV + "");
                    MessageBox.Show(msg);
                    return -1;
                }
            }
            else
            {
                string msg = LanguageHelper.GetMsgTip("crooderMsg").Replace("{min}", minV + "").Replace("{max}", maxV + "");
                MessageBox.Show(msg);
                return -1;
            }
        }

        #endregion


        #region 自动切换

        //日间至夜间阀值
        private void Txt_DAYTONIGHTTHRESHOLD_LostFocus(object sender, RoutedEventArgs e)
        {
            int value = 0;
            // Accepts 0–255 inclusive. Bad input is silently replaced by the camera's current
            // threshold, with no message shown.
            if (!int.TryParse(txt_DAYTONIGHTTHRESHOLD.Text, out value) || value > 255 || value < 0)
            {
                txt_DAYTONIGHTTHRESHOLD.Text = GetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_THRESHOLD_READONLY);
                return;
            }
            // The text is sent as typed once it has passed the range check; a rejected set only
            // shows a message and keeps the typed text.
            if (!SetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_THRESHOLD, txt_DAYTONIGHTTHRESHOLD.Text))
                MessageBox.Show("设置失败");
        }

        //夜间至日间阀值
        private void Txt_NIGHTTODAYTHRESHOLD_LostFocus(object sender, RoutedEventArgs e)
        {
            int value = 0;
            // Same 0–255 check and read-back as the day-to-night threshold, using the night IDs.
            if (!int.TryParse(txt_NIGHTTODAYTHRESHOLD.Text, out value) || value > 255 || value < 0)
            {
                txt_NIGHTTODAYTHRESHOLD.Text = GetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_NIGHT_THRESHOLD_READONLY);
                return;
            }

            if (!SetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_NIGHT_THRESHOLD, txt_NIGHTTODAYTHRESHOLD.Text))
                MessageBox.Show("设置失败");
        }
        //切换延时
        private void Txt_AUTODELAY_LostFocus(object sender, RoutedEventArgs e)
        {
            int value = 0;
            // The delay range is 0–60 inclusive, and invalid input is replaced by the current
            // hysteresis value.
            if (!int.TryParse(txt_AUTODELAY.Text, out value) || value > 60 || value < 0)
            {
                txt_AUTODELAY.Text = GetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_HYSTERESIS_READONLY);
                return;
            }

            if (!SetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_HYSTERESIS, txt_AUTODELAY.Text))
                MessageBox.Show("设置失败");
        }
        //日间切换时间
        private void Txt_DAYSTARTTIME_LostFocus(object sender, RoutedEventArgs e)
        {
            string time = txt_DAYSTARTTIME.Text;
            // A valid time is sent exactly as typed; an invalid one is replaced by the camera's
            // current start time.
            if (VerifyTime(time))
            {
                if (!SetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_DAY_STARTTIME, time))
                    MessageBox.Show("设置失败");
            }
            else
            {
                txt_DAYSTARTTIME.Text = GetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_DAY_STARTTIME_READONLY);
            }
        }
        //夜间切换时间
        private void Txt_NIGHTSTARTTIME_LostFocus(object sender, RoutedEventArgs e)
        {
            string time = txt_NIGHTSTARTTIME.Text;
            // Same handling as the day start time, using the night start-time IDs.
            if (VerifyTime(time))
            {
                if (!SetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_NIGHT_STARTTIME, time))
                    MessageBox.Show("设置失败");
            }
            else
            {
                txt_NIGHTSTARTTIME.Text = GetCMDValue(Player.kxIDD.MVIDD_CAMERA_CTRL_NIGHT_STARTTIME_READONLY);
            }
        }

        public bool VerifyTime(string timeStr)
        {
            // The text needs exactly one colon, with hour 0–23 and minute 0–59. Leading zeros are
            // not required. For example, "7:05" passes, "24:00" fails on the hour and "12:30:00"
            // fails because it splits into three parts.
            var times = timeStr.Split(':');
            if (times.Length == 2)
            {
                int value = 0;
                if (int.TryParse(times[0], out value) && value >= 0 && value <= 23)
                {
                }
                else
                {
                    return false;
                }

                if (int.TryParse(times[1], out value) && value >= 0 && value <= 59)
                {
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion

        #region RTSP设置

        private void Cmb_RTSPCertification_DropDownClosed(object sender, EventArgs e)
        {
            // The combo's own Name is the lookup key, so this handler resolves the value for
            // whichever combo raised the event. It then passes that value string to SetRtsp.
            ComboBox sendObj = (ComboBox)sender;
            string value = LanguageHelper.GetValueStrByIndex(sendObj.Name, sendObj.SelectedIndex);
            SetRtsp(value);
        }
        #endregion
    }
}
