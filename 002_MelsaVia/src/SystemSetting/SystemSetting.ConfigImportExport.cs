/*
 * Pushes settings from this page to the connected camera through the player object's SDK calls,
 * and exports or imports the camera's whole configuration as two JSON files. Single settings go
 * either as typed SDK structures or as named command strings, sent directly through
 * HW_NET_KX_Command or through the SetCMDValue and GetCMDValue helpers. Export builds an ordered
 * list of setter commands by reading each value through its getter. On the way it switches the
 * live camera's recording config and white balance modes to reach per-mode values, then restores
 * them. Import replays that list in the same order after the structured settings, saves, reboots
 * the camera, waits, and applies the network settings last. Export and import run on a worker
 * thread behind a modal loading window, and the import reaches controls through the dispatcher.
 */
using MelsaVia.PlayerController;
using Newtonsoft.Json;
using PlayerSDKLib;
using PlayerSDKLib.Player;
using static PlayerSDKLib.SDKWrapper.HowellSDK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WpfResourceToolkit.Windows;
using MelsaVia.SystemConfig;
using MelsaVia.SystemSetting.SysSetting;

namespace MelsaVia.SystemSetting
{
    /// <summary>
    /// SystemSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetting : Page
    {
        private void Txt_RS485ID_LostFocus(object sender, RoutedEventArgs e)
        {
            // The pattern matches any character that is not a digit, dot or minus, so a match
            // means the text holds a foreign character. "abc" is rejected here. "1.5" passes the
            // pattern but fails int.TryParse below.
            Regex reg = new Regex("[^0-9.-]+");
            string messageBoxContent = "Input Error";
            if (!reg.IsMatch(txt_RS485ID.Text))
            {
                e.Handled = true;
                int dwValueTemp;
                // Only whole numbers from 1 to 31 are sent. For example, "12" parses to 12, is
                // within range, and is written as the text "12".
                if (int.TryParse(txt_RS485ID.Text, out dwValueTemp) && dwValueTemp >= 1 && dwValueTemp <= 31)
                {
                    KXCmdInfo kXCmdInfo = default(KXCmdInfo);
                    // The command name is the enum member's name, and cmdlen and strlen carry the
                    // string lengths alongside the strings.
                    kXCmdInfo.cmd = kxIDD.kx_id_rs485_address.ToString();
                    kXCmdInfo.cmdlen = kxIDD.kx_id_rs485_address.ToString().Length;
                    kXCmdInfo.str = txt_RS485ID.Text;
                    kXCmdInfo.strlen = kXCmdInfo.str.Length;
                    bool result = player.HW_NET_KX_Command(player.LoginHandle, ref kXCmdInfo);
                    if (result)
                    {
                        MessageBox.Show(LanguageHelper.GetMsgTip("SaveImagSuccess"));
                    }
                    else
                    {
                        MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                    }
                }
                else
                {
                    MessageBox.Show(messageBoxContent);
                }
            }
            else
            {
                MessageBox.Show(messageBoxContent);
            }

        }


        private void SaveNetWork_Click(object sender, RoutedEventArgs e)
        {
            // The struct is cleared and then filled from the device first, so fields this form
            // does not edit keep the device's current values when the struct is written back.
            tNetworkSetInfo = default(tNetworkSetInfo);
            bool queryFlag = player.HW_NET_SET_GetNetworkSetting(player.LoginHandle, ref tNetworkSetInfo);
            tNetworkSetInfo.sDvrIp = txt_IPv4ADDRESS.Text;
            tNetworkSetInfo.sDvrMaskIp = txt_IPv4SUBNETMASK.Text;
            tNetworkSetInfo.gateway = txt_IPv4DEFAULTGATEWAY.Text;
            tNetworkSetInfo.sMultiCastIP = txt_sMultiCastIP.Text;
            // A port that is not an integer stops the save before anything is validated or
            // written.
            if (!int.TryParse(txt_Port.Text, out tNetworkSetInfo.port))
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                return;
            }
            tNetworkSetInfo.dns = txt_DNS.Text;
            // need_reboot is sent as 0, and is_dhcp takes the dropdown index, so item order in
            // drop_DHCP decides the flag value.
            tNetworkSetInfo.need_reboot = 0;
            tNetworkSetInfo.is_dhcp = drop_DHCP.SelectedIndex;
            // Mask, gateway and address are checked together before any write. A failed check
            // leaves the device unchanged.
            if (!CheckIPMaskGateway(tNetworkSetInfo.sDvrMaskIp, txt_IPv4DEFAULTGATEWAY.Text, tNetworkSetInfo.sDvrIp))
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("NetWorkError"));
                return;
            }

            queryFlag = player.HW_NET_SET_SetNetworkSetting(player.LoginHandle, ref tNetworkSetInfo);
            if (!queryFlag)
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                return;
            }
            // Process.Start launches a new instance by process name, and this instance shuts down.
            MessageBox.Show(txt_IPv4ADDRESS.Text + LanguageHelper.GetMsgTip("SetNetWorkSucess"));
            System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().ProcessName);
            Application.Current.Shutdown();
        }
        private void But_SaveDispaly_Click(object sender, RoutedEventArgs e)
        {
            var cameraname = txt_CameraName.Text;
            var chnname = txt_ChnnelName.Text;
            // Each name may be at most 32 characters. A 33-character camera name rejects the whole
            // save, and neither name is sent.
            if (cameraname.Length > 32 || chnname.Length > 32)
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("SettingFail"));
                return;
            }
            // The channel name is written first. Because || short-circuits, a failed channel-name
            // write skips the camera-name write.
            if (!SetCMDValue(kxIDD.kx_id_camera_channel_name_setting, chnname) || !SetCMDValue(kxIDD.kx_id_camera_disp_name_setting, cameraname))
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("SettingFail"));
            }
        }
        private void Drop_TIMEZONE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is empty when the list gets its first selection, so only a change from
            // an earlier choice is sent. Index -1 (selection cleared) is also skipped.
            if (e.RemovedItems.Count > 0 && drop_TIMEZONE.SelectedIndex != -1)
            {
                KXTimeZone tZoneInfo = default(KXTimeZone);
                // The time zone string is looked up by the dropdown's control name and selected
                // index, so the list's order must match that lookup table.
                tZoneInfo.tz = LanguageHelper.GetValueStrByIndex(drop_TIMEZONE.Name, drop_TIMEZONE.SelectedIndex);
                bool queryFlag = player.HW_NET_SET_SetTimeZone(player.LoginHandle, tZoneInfo);
                if (!queryFlag)
                {
                    MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                }
            }
        }

        private void But_SETCAMERATIME_Click(object sender, RoutedEventArgs e)
        {
            var endTime = endDateTime.DateTime;
            // Each part of the picker's DateTime is cast to ushort to fill the SDK's SYSTEMTIME
            // fields one by one.
            var systemTime = new SYSTEMTIME()
            {
                wYear = (ushort)endTime.Year,
                wMonth = (ushort)endTime.Month,
                wDay = (ushort)endTime.Day,
                wHour = (ushort)endTime.Hour,
                wMinute = (ushort)endTime.Minute,
                wSecond = (ushort)endTime.Second,
                wMilliseconds = (ushort)endTime.Millisecond
            };

            var queryFlag = player.HW_NET_SET_SetSystime(player.LoginHandle, ref systemTime);
            if (!queryFlag)
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
            }
        }

        private void But_CAMERADEFAULTS_Click(object sender, RoutedEventArgs e)
        {
            // Each default entry whose key has a command in commandToApi is sent under that
            // command's name. Keys without a mapping are skipped, and the per-command results are
            // not checked.
            Dictionary<string, string> dicCAMDefault = LanguageHelper.dicCAMDefault;
            foreach (var item in dicCAMDefault)
            {
                if (commandToApi.Keys.Contains(item.Key))
                {
                    KXCmdInfo kXCmdInfo = default(KXCmdInfo);
                    kXCmdInfo.cmd = commandToApi[item.Key].ToString();
                    kXCmdInfo.cmdlen = commandToApi[item.Key].ToString().Length;
                    kXCmdInfo.str = item.Value;
                    kXCmdInfo.strlen = kXCmdInfo.str.Length;
                    bool result = player.HW_NET_KX_Command(player.LoginHandle, ref kXCmdInfo);
                }
            }
            // After the defaults are sent, the application restarts itself through the Windows
            // Forms restart call and then shuts down the WPF application.
            System.Windows.Forms.Application.Restart();
            Application.Current.Shutdown();
        }
        /// <summary>
        /// 设备报告
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void But_ABOUTDEVICE_Click(object sender, RoutedEventArgs e)
        {
            About about = new About();
            about.Show();
        }
        /// <summary>
        /// Import Configuration File  导入配置文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void But_IMPORTCONFIGURATIONFILE_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Multiselect = false;//该值确定是否可以选择多个文件
            // The filter allows only a file with that exact name. The companion JSON must sit
            // beside it under its own fixed name.
            dialog.Filter = "brilanixCamera.config|brilanixCamera.config";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var pacth = dialog.FileName;
                // The JSON path is derived by swapping the file name in the chosen path. If that
                // file is missing, import stops before anything is sent.
                var howellPacth = pacth.Replace("brilanixCamera.config", "brilanixCameraMore.json");
                if (!System.IO.File.Exists(howellPacth))
                {
                    MessageBox.Show(LanguageHelper.GetMsgTip("MissUploadFile"));
                    return;
                }
                ThreadLoadingWindow loading = new ThreadLoadingWindow();
                Thread thread = new Thread(() =>
                {
                    // All the steps below, including the sleeps, run on this worker thread, so the
                    // loading window stays up until they end. Controls are reached through the
                    // dispatcher.
                    try
                    {
                        // Import builds a new threadInfo, while export reuses the existing g_info
                        // object, and both raise isDoing before the work starts.
                        g_info = new threadInfo();
                        g_info.ncmdtype = 2;
                        g_info.cmd = "UploadSetting";
                        g_info.memmaxlen = KX_MEM_MAX_LEN;
                        isDoing = true;

                        var file2Json = File.ReadAllText(howellPacth);
                        // The companion JSON carries the structured SDK settings (NTP, GB, system,
                        // ONVIF, ports, video, OSD and network). Each block is written back in the
                        // order below.
                        HowellConfig howellConfig = JsonConvert.DeserializeObject<HowellConfig>(file2Json);

                        //NTP 设置
                        ntp_Info_T.port = howellConfig.DEVICEINTO.port;
                        // The NTP fields are copied into the shared ntp_Info_T before it is passed
                        // by reference. The SDK call's result is not checked here or in the calls
                        // that follow.
                        ntp_Info_T.svrip = howellConfig.DEVICEINTO.svrip;
                        ntp_Info_T.cycletime = howellConfig.DEVICEINTO.cycletime;
                        ntp_Info_T.benable = howellConfig.DEVICEINTO.benable;
                        player.HW_NET_SET_SetNTPInfo(player.LoginHandle, ref ntp_Info_T);

                        //gb模式
                        gbModel = howellConfig.GB2881;
                        player.HW_NET_SET_SetGB(player.LoginHandle, ref gbModel);

                        //系统参数
                        business.SaveSystemInfo(howellConfig.IMAGESETING);

                        vifModel = howellConfig.ONVIF;
                        player.HW_NET_SET_SetOnvif(player.LoginHandle, ref vifModel);

                        _kx_tAppPorts _Kx_TAppPorts = howellConfig._Kx_TAppPorts;
                        player.HW_NET_SET_SetAppPorts(player.LoginHandle, ref _Kx_TAppPorts);

                        encode = howellConfig.VIDEO;
                        player.HW_NET_SET_SetEncodeInfoNew(player.LoginHandle, ref encode);
                        // After new encode settings are written, the preview is closed and
                        // reopened on the UI thread so it plays the stream with the new encoding.
                        player.ClosePlay();
                        Dispatcher.Invoke(new Action(() =>
                        {
                            player.Play(0, btn_SetVideo.Handle, true);
                        }));

                        var cameraname = Dispatcher.Invoke(() => txt_CameraName.Text);
                        var chnname = Dispatcher.Invoke(() => txt_ChnnelName.Text);
                        // The OSD items are written 500 ms later on a pool thread. The import
                        // waits for them before the steps below.
                        Task.Run(() =>
                        {
                            // The OSD entries are name/value command pairs and are replayed in
                            // list order. Any exception they raise comes back through Wait as an
                            // AggregateException, which the outer catch handles.
                            Thread.Sleep(500);
                            List<HowellConfigItem> listOSD = howellConfig.OSD;
                            foreach (HowellConfigItem item in listOSD)
                            {
                                SetCMDValue(item.Name, item.Value);
                            }
                        }).Wait();

                        var file = File.ReadAllText(pacth);
                        // The command-list file is replayed after the structured settings, so its
                        // values are the last word for any setting that both files touch.
                        SetDorleroConfig(file);

                        // The parameters are saved before the reboot so the replayed values
                        // survive it. The thread then waits 20 seconds for the camera to restart.
                        SetCMDValue(kxIDD.kx_id_save_param, "");
                        player.HW_NET_Reboot(player.LoginHandle);
                        Thread.Sleep(20000);

                        //以太网配置
                        tNetworkSetInfo = howellConfig.NETWORK;
                        // The network setting is written last, after the reboot wait. On success
                        // the dialog shows the address still in the form's text box, and the
                        // application relaunches itself by process name.
                        bool result = player.HW_NET_SET_SetNetworkSetting(player.LoginHandle, ref tNetworkSetInfo);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            // A rejected network setting is reported, and the program keeps running.
                            if (!result)
                            {
                                MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                                return;
                            }
                            MessageBox.Show(txt_IPv4ADDRESS.Text + LanguageHelper.GetMsgTip("SetNetWorkSucess"));
                            System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                            Application.Current.Shutdown();
                        }));
                    }
                    catch (Exception)
                    {
                        // Any exception ends the import at that step. Settings already sent stay
                        // on the camera, and isDoing is cleared so other work can proceed.
                        isDoing = false;
                        Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                        }));
                    }
                });
                // The loading window receives the thread before it starts. ShowDialog then blocks
                // this handler while the import runs.
                loading.ThreadHost = thread;
                loading.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
                loading.Owner = mWin;
                thread.Start();
                loading.ShowDialog();
            }
        }
        public void InputHowellConfig(string pacth)
        {
        }

        /// <summary>
        /// 导出配置文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void But_EXPORTTOCONFIGURATIONFILE_Click(object sender, RoutedEventArgs e)
        {
            var folder = new System.Windows.Forms.FolderBrowserDialog();
            folder.ShowDialog();
            // The dialog's result is not read, so a cancelled dialog is detected by an empty
            // SelectedPath instead.
            if (!string.IsNullOrWhiteSpace(folder.SelectedPath))
            {
                // Both files are written side by side under fixed names that the import dialog
                // filter and its path derivation expect.
                var pacth = folder.SelectedPath + @"\brilanixCamera.config";
                var howellPatch = folder.SelectedPath + @"\brilanixCameraMore.json";
                ThreadLoadingWindow loading = new ThreadLoadingWindow();
                but_EXPORTTOCONFIGURATIONFILE.IsEnabled = false;
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        g_info.ncmdtype = 3;
                        g_info.cmd = "DownloadSetting";
                        g_info.memmaxlen = KX_MEM_MAX_LEN;
                        isDoing = true;
                        // Reading the command list changes the camera's recording config and white
                        // balance mode during the read and restores them afterwards, so export
                        // alters live settings while it runs.
                        var file = GetDorleroConfig();
                        File.WriteAllText(pacth, file);

                        // The second file holds the structured settings that GetHowellConfigs
                        // gathers, serialized with Json.NET.
                        string jsonAlldata = JsonConvert.SerializeObject(GetHowellConfigs());
                        File.WriteAllText(howellPatch, jsonAlldata);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(LanguageHelper.GetMsgTip("SaveTo") + pacth);
                        }));
                    }
                    catch (Exception)
                    {
                        // A failure in either read or write shows an error. A command-list file
                        // written before the failure is left on disk.
                        isDoing = false;
                        Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                        }));
                    }
                });
                loading.ThreadHost = thread;
                loading.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
                loading.Owner = mWin;
                thread.Start();
                loading.ShowDialog();
                // The export button is turned back on 30 seconds after the loading window closes.
                // A pool thread waits, then returns to the UI thread to change the control.
                Task.Run(() =>
                {
                    Thread.Sleep(30000);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        but_EXPORTTOCONFIGURATIONFILE.IsEnabled = true;

                    }));
                });
            }
            else
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("selectFileMsg"));
            }
        }
        public string GetDorleroConfig()
        {
            // The export file holds the ordered command list plus the camera's time zone, read
            // separately through the SDK.
            DorleroConfig dorleroConfig = new DorleroConfig();
            dorleroConfig.CmdList = GetCmdList();
            KXTimeZone tZoneInfo = default(KXTimeZone);
            bool result = player.HW_NET_SET_GetTimeZone(player.LoginHandle, ref tZoneInfo);
            dorleroConfig.TimeZone = tZoneInfo;
            return JsonConvert.SerializeObject(dorleroConfig);
        }


        public void SetDorleroConfig(string json)
        {
            DorleroConfig dorleroConfig = JsonConvert.DeserializeObject<DorleroConfig>(json);
            // Entries are replayed in file order, and entries without a setter name are skipped.
            // The file packet time entry is exported with a null setter, so it is never replayed.
            foreach (DorleroConfigCmd cmd in dorleroConfig.CmdList)
            {
                if (cmd.CmdName.HasValue)
                {
                    var result = SetCMDValue(cmd.CmdName.Value, cmd.Value);
                }
            }
            // The time zone is set one second after the command replay, outside the command list.
            Thread.Sleep(1000);
            player.HW_NET_SET_SetTimeZone(player.LoginHandle, dorleroConfig.TimeZone);

        }
        public List<DorleroConfigCmd> GetCmdList()
        {
            List<DorleroConfigCmd> listData = new List<DorleroConfigCmd>();
            // One entry is added only when the product name reply equals a particular model
            // string.
            if (GetCMDValue(kxIDD.kx_id_product_name) == "SX801")
            {
                listData.Add(GetDorleroValue(kxIDD.kx_id_del_all_pre_alarm, kxIDD.kx_id_set_del_all_pre_alarm));
            }
            // Each entry reads a value with its first id and stores it under the second id, so
            // import can replay the value as a set command. List order is replay order.
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_auto_focus_flag, kxIDD.kx_id_auto_focus_flag));
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_ir, kxIDD.kx_id_get_ir));
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_auto_ir_flag, kxIDD.kx_id_get_auto_ir_flag));
            listData.Add(GetDorleroValue(kxIDD.kx_id_file_max_packet_size, kxIDD.kx_id_set_file_max_packet_size));
            listData.Add(GetDorleroValue(kxIDD.kx_id_file_max_packet_time, null));
            listData.Add(GetDorleroValue(kxIDD.kx_id_file_max_packet_frames, kxIDD.kx_id_set_file_max_packet_frames));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_exposure_time, kxIDD.kx_id_camera_set_exposure_time));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_gain, kxIDD.kx_id_camera_set_gain));
            var wdr = GetCMDValue(kxIDD.kx_id_camera_high_light_suppress);
            // The wide-dynamic value is exported only when the high-light-suppress reply is not
            // "Manual". Otherwise import leaves that setting as it is.
            if (wdr != "Manual")
            {
                listData.Add(GetDorleroValue(kxIDD.kx_id_camera_wide_dynamic, kxIDD.kx_id_camera_set_wide_dynamic));
            }
            listData.Add(GetDorleroValue(kxIDD.kx_id_enable_camera_color_mode, kxIDD.kx_id_set_camera_color_mode));
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_camera_sharpness, kxIDD.kx_id_camera_sharpness));
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_camera_aperture_mode, kxIDD.kx_id_camera_set_aperture_mode));
            listData.Add(GetDorleroValue(kxIDD.kx_id_enable_camera_denoiser, kxIDD.kx_id_set_camera_denoiser));
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_dis, kxIDD.kx_id_get_dis));
            listData.Add(GetDorleroValue(kxIDD.kx_id_sdheader, kxIDD.kx_id_set_sdheader));
            listData.Add(GetDorleroValue(kxIDD.kx_id_dis, kxIDD.kx_id_setdis));
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_flip, kxIDD.kx_id_flip));
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_mirror, kxIDD.kx_id_mirror));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_vieo_timestamp_enable, kxIDD.kx_id_camera_vieo_timestamp_enable1));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_vieo_timestamp_mode, kxIDD.kx_id_camera_vieo_timestamp_bexpand));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_vieo_timestamp_fontsize, kxIDD.kx_id_camera_vieo_timestamp_align));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_vieo_timestamp_position, kxIDD.kx_id_camera_vieo_timestamp_alpha));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_rs485_address, kxIDD.kx_id_rs485_address));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_vieo_timestamp_combine, kxIDD.kx_id_camera_vieo_timestamp_combine2));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_vieo_timestamp_contrascolorMode, kxIDD.kx_id_camera_vieo_timestamp_contrascolorMode2));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_vieo_timestamp_bApplyAll, kxIDD.kx_id_camera_vieo_timestamp_bApplyAll2));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_vieo_timestamp_dositiondis, kxIDD.kx_id_camera_vieo_timestamp_dosition_dis2));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_disp_name_position, kxIDD.kx_id_camera_set_disp_name_position));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_channel_name_enable, kxIDD.kx_id_camera_set_channel_name_enable));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_channel_name_position, kxIDD.kx_id_camera_set_channel_name_position));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_disp_name_enable, kxIDD.kx_id_camera_set_disp_name_enable));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_disp_name_fontsize, kxIDD.kx_id_camera_set_disp_name_fontsize));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_disp_name_alpha, kxIDD.kx_id_camera_set_disp_name_alpha));
            listData.Add(GetDorleroValue(kxIDD.kx_id_file_max_packet_count, kxIDD.kx_id_set_file_max_packet_count));
            listData.Add(GetDorleroValue(kxIDD.kx_id_recording_mode, kxIDD.kx_id_set_recording_mode));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_channel_name_fontsize, kxIDD.kx_id_camera_set_channel_name_fontsize));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_channel_name, kxIDD.kx_id_camera_channel_name_setting));
            listData.Add(GetDorleroValue(kxIDD.kx_id_camera_disp_name, kxIDD.kx_id_camera_disp_name_setting));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_value, kxIDD.kx_id_set_value));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_value_READ, kxIDD.kx_id_set_value_Epaper));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_device_enable, kxIDD.kx_id_set_device_enable));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_device_volume, kxIDD.kx_id_set_device_volume));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_device_vbat_volume, kxIDD.kx_id_set_device_vbat_volume));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_WvID_time, kxIDD.kx_id_set_WvID_time));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_CountDown_Time, kxIDD.kx_id_set_CountDown_Time));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_device_volume, kxIDD.kx_id_set_device_volume));
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_pre_alarm_switch, kxIDD.kx_id_get_pre_alarm_switch));
            listData.Add(GetDorleroValue(kxIDD.kx_id_set_pre_alarm_time, kxIDD.kx_id_get_pre_alarm_time));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_post_alarm_time, kxIDD.kx_id_set_post_alarm_time));
            listData.Add(GetDorleroValue(kxIDD.kx_id_get_post_alarm_switch, kxIDD.kx_id_set_post_alarm_switch));
            // The current recording config is read before GetRecModeList switches it to 1 and then
            // 2, and is set again afterwards. Appending it last makes replay end in the mode that
            // was active. int.Parse throws if the reply is not a number.
            int valueData = int.Parse(GetCMDValue(kxIDD.kx_id_query_recording_config));
            // Entries for config 1 come before those for config 2. Each block starts by selecting
            // its config, so the gains that follow land under the right config on import.
            listData.AddRange(GetRecModeList(1));
            listData.AddRange(GetRecModeList(2));
            SetCMDValue(kxIDD.kx_id_set_recording_config, valueData.ToString());
            listData.Add(new DorleroConfigCmd() { CmdName = kxIDD.kx_id_set_recording_config, Value = valueData.ToString() });
            return listData;
        }
        /// <summary>
        /// Switches the camera to recording config v, then reads the gains under it. The leading
        /// entry re-selects v on import before those gains are written. This changes the live
        /// camera setting during export; the caller sets the recording config back.
        /// </summary>
        public List<DorleroConfigCmd> GetRecModeList(int v)
        {

            List<DorleroConfigCmd> listData2 = new List<DorleroConfigCmd>();
            // The camera is switched to config v before anything is read, so every gain below is
            // the value stored under v.
            SetCMDValue(kxIDD.kx_id_set_recording_config, v.ToString());

            // The active white balance mode is read before the loop below switches through the
            // modes. It is set again and appended last, so on export and on import the camera ends
            // in this mode.
            var wb = GetCMDValue(kxIDD.kx_id_camera_bet);
            listData2.Add(new DorleroConfigCmd() { CmdName = kxIDD.kx_id_set_recording_config, Value = v.ToString() });
            // These four gains are read under the current white balance mode, before the loop
            // through the modes starts.
            listData2.Add(GetDorleroValue(kxIDD.kx_id_camera_rgain, kxIDD.kx_id_camera_rgain2));
            listData2.Add(GetDorleroValue(kxIDD.kx_id_camera_ggain, kxIDD.kx_id_camera_ggain2));
            listData2.Add(GetDorleroValue(kxIDD.kx_id_camera_bgain, kxIDD.kx_id_camera_bgain2));
            listData2.Add(GetDorleroValue(kxIDD.kx_id_camera_hal_comp_gain, kxIDD.kx_id_camera_hal_comp_gain2));
            // Each mode adds three entries: select the mode, then its red and blue gains. For v =
            // 2 the list has 1 + 4 + 3 + 3 + 1 = 12 entries.
            listData2.AddRange(GetDorleroValue_WBModel("Custom1"));
            listData2.AddRange(GetDorleroValue_WBModel("Custom2"));
            // Only config 1 also exports the four fixed modes and the colour-temperature presets.
            if (v == 1)
            {
                listData2.AddRange(GetDorleroValue_WBModel("Auto"));
                listData2.AddRange(GetDorleroValue_WBModel("Sunny"));
                listData2.AddRange(GetDorleroValue_WBModel("Cloudy"));
                listData2.AddRange(GetDorleroValue_WBModel("WhitePriority"));
                // The camera is put into colour-temperature mode, and a matching select entry is
                // recorded, so the three presets that follow read and replay under that mode.
                SetCMDValue(kxIDD.kx_id_camera_set_bet, "ColorTemp");
                listData2.Add(new DorleroConfigCmd() { CmdName = kxIDD.kx_id_camera_set_bet, Value = "ColorTemp" });
                listData2.AddRange(GetDorleroValue_WBColorTemp("3000K"));
                listData2.AddRange(GetDorleroValue_WBColorTemp("5000K"));
                listData2.AddRange(GetDorleroValue_WBColorTemp("9000K"));
            }
            // The mode read at the start is restored on the camera now and recorded as the block's
            // last entry, so import ends in the same mode.
            SetCMDValue(kxIDD.kx_id_camera_set_bet, wb);
            listData2.Add(new DorleroConfigCmd() { CmdName = kxIDD.kx_id_camera_set_bet, Value = wb });
            return listData2;
        }

        public DorleroConfigCmd GetDorleroValue(kxIDD getkx, kxIDD? setKx)
        {
            KXCmdInfo kXCmdInfo = default(KXCmdInfo);
            // A get command is sent with only the command name. The reply text comes back in
            // kXCmdInfo.str through the ref struct.
            kXCmdInfo.cmd = getkx.ToString();
            kXCmdInfo.cmdlen = kXCmdInfo.cmd.Length;
            bool result = player.HW_NET_KX_Command(player.LoginHandle, ref kXCmdInfo);

            // The entry keeps the reply text under the setter id, which may be null. If str comes
            // back null, calling ToString throws, and the export's catch reports an error.
            return new DorleroConfigCmd() { CmdName = setKx, Value = kXCmdInfo.str.ToString() };
        }
        public List<DorleroConfigCmd> GetDorleroValue_WBModel(string model)
        {
            List<DorleroConfigCmd> list = new List<DorleroConfigCmd>();
            // The mode's select entry is placed ahead of its gains, and the camera is switched to
            // that mode before reading, so the gains belong to that mode on both export and
            // import.
            list.Add(new DorleroConfigCmd() { CmdName = kxIDD.kx_id_camera_set_bet, Value = model });
            SetCMDValue(kxIDD.kx_id_camera_set_bet, model);
            // Red and blue gains are read through the custom gain getters and stored under the
            // matching compensation setter ids.
            list.Add(GetDorleroValue(kxIDD.kx_id_camera_custom_rgain, kxIDD.kx_id_camera_custom_hal_comp_rgain));
            list.Add(GetDorleroValue(kxIDD.kx_id_camera_custom_bgain, kxIDD.kx_id_camera_custom_hal_comp_bgain));
            return list;

        }
    }
}
