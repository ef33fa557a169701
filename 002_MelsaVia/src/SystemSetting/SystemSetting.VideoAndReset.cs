/*
 * Reads and writes a camera's encoder, image, language and reset settings through the player SDK,
 * and keeps this settings page's dropdowns in step with them. The shared `encode` struct is the
 * centre of the file. LoadVideo fills it from the device and copies it into the plain and `_PAL`
 * dropdowns, and SetMaLiu rebuilds it from one of those sets and sends it back. The `isClick` and
 * `isComboxLoad` flags stop selection events from writing to the device while the page fills its
 * own controls. The reset and reboot handlers run their work while a modal ThreadLoadingWindow is
 * shown, and every device write goes through `player.LoginHandle`.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MelsaVia.PlayerController;
using MelsaVia.SystemSetting;
using Newtonsoft.Json;
using NPOI.HSSF.Model;
using NPOI.HSSF.UserModel;
using PlayerSDKLib;
using PlayerSDKLib.Player;
using PlayerSDKLib.SDKWrapper;
using WpfResourceToolkit.Windows;
using Point = System.Windows.Point;
using Timer = System.Timers.Timer;

#endregion
namespace MelsaVia.SystemSetting
{
    public partial class SystemSetting : Page
    {




        /// <summary>
        /// Asks the device for its encoder settings and overwrites the shared `encode` field. Only
        /// on success does it move any dropdown. Each index is found by looking up the device's
        /// number, as a string, in the LanguageHelper value list kept under that dropdown's name.
        /// ReloadVideo_Click wraps this call in `isClick` so the selection changes made here do not
        /// trigger SetMaLiu.
        /// </summary>
        public void LoadVideo()
        {


            if (player.HW_NET_SET_GetEncodeInfoNew(player.LoginHandle, ref encode))
            {
                drop_Stream1.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_Stream1.Name, encode.resolution0.ToString());
                drop_Stream1_PAL.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_Stream1_PAL.Name, encode.resolution0.ToString());
                drop_Stream2.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_Stream2.Name, encode.resolution1.ToString());
                drop_Stream2_PAL.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_Stream2_PAL.Name, encode.resolution1.ToString());
                drop_Stream3.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_Stream3.Name, encode.resolution2.ToString());
                drop_Stream3_PAL.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_Stream3_PAL.Name, encode.resolution2.ToString());
                drop_Bit.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_Bit.Name, encode.bitratectrl.ToString());
                drop_VideoQuality.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_VideoQuality.Name, encode.qualitylev.ToString());
                drop_Code.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_Code.Name, encode.encodetype.ToString());
                // Encode type at list index 0 gets the full frame-rate list and free choice for
                // streams 2 and 3. Any other type gets a rate list built with the limit 15, and
                // those two streams are pinned to fixed indexes and disabled.
                if (drop_Code.SelectedIndex == 0)
                {
                    LanguageHelper.GetDrop_Rate(drop_Rate);
                    LanguageHelper.GetDrop_Rate(drop_Rate_PAL);
                    drop_Stream3.IsEnabled = true;
                    drop_Stream3_PAL.IsEnabled = true;
                    drop_Stream2.IsEnabled = true;
                    drop_Stream2_PAL.IsEnabled = true;
                }
                else
                {
                    LanguageHelper.GetDrop_Rate(drop_Rate, 15);
                    LanguageHelper.GetDrop_Rate(drop_Rate_PAL, 15);
                    // This clamps the shared struct as well as the display. For example, a device
                    // framerate of 30 becomes 15 before the lookup below.
                    encode.framerate = encode.framerate > 15 ? 15 : encode.framerate;
                    drop_Stream3.SelectedIndex = 1;
                    drop_Stream3_PAL.SelectedIndex = 1;
                    drop_Stream2.SelectedIndex = 2;
                    drop_Stream2_PAL.SelectedIndex = 2;

                    drop_Stream3.IsEnabled = false;
                    drop_Stream3_PAL.IsEnabled = false;
                    drop_Stream2.IsEnabled = false;
                    drop_Stream2_PAL.IsEnabled = false;

                }
                // The index found in `drop_Rate`'s list is reused for the `_PAL` list, capped at
                // 24. For example, index 29 gives 29 on `drop_Rate` but 24 on `drop_Rate_PAL`, and
                // index 10 gives 10 on both. An index of -1 (value not found) passes through
                // unchanged.
                var rateIndex = LanguageHelper.GetValueIndexByStr(drop_Rate.Name, encode.framerate.ToString());
                drop_Rate.SelectedIndex = rateIndex;
                if (rateIndex >= 25)
                {
                    drop_Rate_PAL.SelectedIndex = 24;
                }
                else
                {
                    drop_Rate_PAL.SelectedIndex = rateIndex;
                }
                drop_RateInterval.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_RateInterval.Name, encode.intervaliframe.ToString());
                drop_RateInterval_PAL.SelectedIndex = LanguageHelper.GetValueIndexByStr(drop_RateInterval_PAL.Name, encode.intervaliframe.ToString());

            }
        }

        /// <summary>
        /// Builds `encode` from the dropdowns of the chosen video system: index 0 reads the plain
        /// set, any other index reads the `_PAL` set. It pushes the struct to the device, restarts
        /// the preview, re-sends iris and AF, and re-sends the names in the background. It returns
        /// false on every path. Any exception, such as a failed int.Parse, is swallowed, and
        /// nothing after the failing step is sent.
        /// </summary>
        private bool SetMaLiu(int index)
        {
            try
            {
                encode.encodetype = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Code.Name, drop_Code.SelectedIndex));
                if (index == 0)
                {
                    encode.resolution0 = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Stream1.Name, drop_Stream1.SelectedIndex));
                    encode.resolution1 = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Stream2.Name, drop_Stream2.SelectedIndex));
                    encode.resolution2 = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Stream3.Name, drop_Stream3.SelectedIndex));
                    encode.intervaliframe = int.Parse(LanguageHelper.GetValueStrByIndex(drop_RateInterval.Name, drop_RateInterval.SelectedIndex));


                    // The selected index is saved because GetDrop_Rate rebuilds the list. The
                    // saved index is applied again after the rebuild, and for a non-zero encode
                    // type it is clamped to 14. For example, index 20 becomes 14 and index 9 stays
                    // 9.
                    var rateIndex = drop_Rate.SelectedIndex;
                    if (drop_Code.SelectedIndex == 0)
                    {
                        LanguageHelper.GetDrop_Rate(drop_Rate);
                        drop_Rate.SelectedIndex = rateIndex;
                        drop_Stream3.IsEnabled = true;
                        drop_Stream3_PAL.IsEnabled = true;
                        drop_Stream2.IsEnabled = true;
                        drop_Stream2_PAL.IsEnabled = true;
                    }
                    else
                    {
                        LanguageHelper.GetDrop_Rate(drop_Rate, 15);
                        drop_Rate.SelectedIndex = rateIndex > 14 ? 14 : rateIndex;
                        drop_Stream3.SelectedIndex = 1;
                        drop_Stream3_PAL.SelectedIndex = 1;
                        drop_Stream2.SelectedIndex = 2;
                        drop_Stream2_PAL.SelectedIndex = 2;

                        drop_Stream3.IsEnabled = false;
                        drop_Stream3_PAL.IsEnabled = false;
                        drop_Stream2.IsEnabled = false;
                        drop_Stream2_PAL.IsEnabled = false;

                    }
                    // Framerate is read only after the list rebuild and clamp, so the device
                    // receives the value actually shown.
                    encode.framerate = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Rate.Name, drop_Rate.SelectedIndex));
                }
                else
                {

                    // Same steps as the index-0 branch, but reading and rebuilding the `_PAL`
                    // dropdowns. The enable/disable and pinning still touch both sets.
                    encode.resolution0 = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Stream1_PAL.Name, drop_Stream1_PAL.SelectedIndex));
                    encode.resolution1 = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Stream2_PAL.Name, drop_Stream2_PAL.SelectedIndex));
                    encode.resolution2 = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Stream3_PAL.Name, drop_Stream3_PAL.SelectedIndex));
                    encode.intervaliframe = int.Parse(LanguageHelper.GetValueStrByIndex(drop_RateInterval_PAL.Name, drop_RateInterval_PAL.SelectedIndex));

                    var rateIndex = drop_Rate_PAL.SelectedIndex;
                    if (drop_Code.SelectedIndex == 0)
                    {
                        LanguageHelper.GetDrop_Rate(drop_Rate_PAL);
                        drop_Rate_PAL.SelectedIndex = rateIndex;
                        drop_Stream3.IsEnabled = true;
                        drop_Stream3_PAL.IsEnabled = true;
                        drop_Stream2.IsEnabled = true;
                        drop_Stream2_PAL.IsEnabled = true;
                    }
                    else
                    {
                        LanguageHelper.GetDrop_Rate(drop_Rate_PAL, 15);
                        drop_Rate_PAL.SelectedIndex = rateIndex > 14 ? 14 : rateIndex;
                        drop_Stream3.SelectedIndex = 1;
                        drop_Stream3_PAL.SelectedIndex = 1;
                        drop_Stream2.SelectedIndex = 2;
                        drop_Stream2_PAL.SelectedIndex = 2;

                        drop_Stream3.IsEnabled = false;
                        drop_Stream3_PAL.IsEnabled = false;
                        drop_Stream2.IsEnabled = false;
                        drop_Stream2_PAL.IsEnabled = false;

                    }
                    encode.framerate = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Rate_PAL.Name, drop_Rate_PAL.SelectedIndex));


                }
                // Bitrate mode and quality come from dropdowns shared by both video systems.
                encode.bitratectrl = int.Parse(LanguageHelper.GetValueStrByIndex(drop_Bit.Name, drop_Bit.SelectedIndex));
                encode.qualitylev = int.Parse(LanguageHelper.GetValueStrByIndex(drop_VideoQuality.Name, drop_VideoQuality.SelectedIndex));
                // The result of the set call is not checked. The preview is closed and reopened on
                // `btn_SetVideo`'s handle right after sending.
                player.HW_NET_SET_SetEncodeInfoNew(player.LoginHandle, ref encode);
                player.ClosePlay();
                player.Play(0, btn_SetVideo.Handle, true);
                // The current iris and AF selections are written again after the encoder change.
                SetCommboxValue(drop_CameraSetting_IRIS.Name, drop_CameraSetting_IRIS.SelectedIndex);
                SetCommboxValue(cmb_CameraSet_AFSETTING.Name, cmb_CameraSet_AFSETTING.SelectedIndex);
                // The name text is read here, on the UI thread, because the background task below
                // must not touch WPF controls.
                var cameraName = txt_CameraName.Text;
                var channelName = txt_ChnnelName.Text;
                // Channel and camera names are sent twice, each pass 500 ms after the last step.
                // Because of the `||`, the camera name is skipped in a pass where the channel name
                // fails. The results are not acted on.
                Task.Run(() =>
                     {
                         Thread.Sleep(500);
                         if (!SetCMDValue(kxIDD.kxIDD_CHANNELNAMEPPT, channelName) ||
                             !SetCMDValue(kxIDD.kxIDD_CAMERANAMEPPT, cameraName))
                         {
                         }
                         Thread.Sleep(500);

                         if (!SetCMDValue(kxIDD.kxIDD_CHANNELNAMEPPT, channelName) ||
                             !SetCMDValue(kxIDD.kxIDD_CAMERANAMEPPT, cameraName))
                         {
                         }

                     });

            }
            catch (Exception e)
            {
            }
            return false;
        }
        /// <summary>
        /// Writes to the device only on a real change. RemovedItems must be non-empty, a selection
        /// must exist, and neither a reload (`isClick`) nor a combobox load (`isComboxLoad`) may be
        /// in progress. The video system index decides which dropdown set SetMaLiu reads.
        /// </summary>
        private void Drop_Stream1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            var drop = (ComboBox)sender;
            if (e.RemovedItems.Count > 0)
            {
                if (drop.SelectedIndex != -1)
                {

                    if (!isClick && !isComboxLoad)
                    {
                        SetMaLiu(drop_VideoSystem.SelectedIndex);
                    }
                }

            }
        }

        /// <summary>
        /// The flag is raised around LoadVideo so the dropdown changes it makes are ignored by
        /// Drop_Stream1_SelectionChanged.
        /// </summary>
        private void ReloadVideo_Click(object sender, RoutedEventArgs e)
        {
            isClick = true;
            LoadVideo();
            isClick = false;
        }

        /// <summary>
        /// Writes the AF setting, then re-enables and reloads the focus-area dropdown, which may
        /// depend on it.
        /// </summary>
        private void Cmb_CameraSet_AFSETTING_DropDownClosed(object sender, EventArgs e)
        {
            var cmb = (ComboBox)sender;
            if (cmb.SelectedIndex != -1)
            {
                SetCommboxValue(cmb.Name, cmb.SelectedIndex);
                Set_FocusareaIsEnabe();
            }
        }
        /// <summary>
        /// 设置焦点区域是否启用
        /// </summary>
        public void Set_FocusareaIsEnabe()
        {
            // Resets both enabled state and opacity, so a control that was dimmed earlier shows as
            // active again.
            drop_CameraSetting_FOCUSAREA.IsEnabled = true;
            drop_CameraSetting_FOCUSAREA.Opacity = 1;
            load_drop_CameraSetting_FOCUSAREA();
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        public void ChangLangua()
        {
            // Maps the selected item's display text to a language enum and a two-letter tag. Any
            // other text leaves the ENGLISH/"EN" defaults. Nothing happens unless the language
            // differs from LanguageHelper's current one. In that case the event is raised, the
            // date control's tag is updated, and the tag is sent to the camera, with an error box
            // if that send fails.
            if (drop_language.SelectedIndex != -1)
            {
                var languageName = drop_language.SelectedItem.ToString();
                var langTag = "EN";
                var language = EnumLanguage.ENGLISH;
                switch (languageName)
                {
                    case "ENGLISH":
                        language = EnumLanguage.ENGLISH;
                        langTag = "EN";
                        break;
                    case "FRANCAIS":
                        language = EnumLanguage.FRANCAIS;
                        langTag = "FR";
                        break;
                    case "日本語":
                        language = EnumLanguage.日本語;
                        langTag = "JP";
                        break;
                    case "中文简体":
                        language = EnumLanguage.中文简体;
                        langTag = "CN";
                        break;
                }
                if (language != LanguageHelper.enumLanguage)
                {
                    LanguaEvent.Invoke(language);
                    endDateTime.LangTag = langTag;
                    if (!SetCMDValue(kxIDD.kxIDD_SETLANGUAGE, langTag))
                    {
                        MessageBox.Show(LanguageHelper.GetMsgTip("Error")
                            );
                    }
                }
            }
        }
        private void Drop_language_DropDownClosed(object sender, EventArgs e)
        {
            // Runs on every close of the dropdown; ChangLangua itself ignores an unchanged
            // language.
            ChangLangua();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the AF and iris comboboxes from the camera's values when the page loads.
            GetCommboxValue(kxIDD.kxIDD_AFOPERATIONS, cmb_CameraSet_AFSETTING.Name);
            GetCommboxValue(kxIDD.kxIDD_IRIS, drop_CameraSetting_IRIS.Name);
        }

        private void But_RESTARTPREVIEW_Click(object sender, RoutedEventArgs e)
        {
            // Restarts the preview on the same handle SetMaLiu uses, without closing it first.
            player.Play(0, btn_SetVideo.Handle, true);
        }

        private void Drop_Stream1_PAL_DropDownClosed(object sender, EventArgs e)
        {
            // Closing any stream dropdown writes the full encoder set for the current video
            // system.
            SetMaLiu(drop_VideoSystem.SelectedIndex);
        }

        private void Drop_CameraSetting_SHUTTERSPEED_DropDownClosed(object sender, EventArgs e)
        {
            // Refreshes the shutter-speed controls for the chosen auto or manual mode.
            LoadSHUTTERSPEEDAutoOrMANUAL();
        }

        private void Drop_CameraSetting_SHUTTERSPEED_Auto_DropDownClosed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 恢复默认设置
        /// </summary>
        private void Drop_RESETSETTINGS_DropDownClosed(object sender, EventArgs e)
        {
            // Only list index 1 starts a reset; any other choice does nothing.
            if (drop_RESETSETTINGS.SelectedIndex != 1)
            {

            }
            else
            {

                // The thread only queues the reset onto the UI thread with BeginInvoke, so the
                // work itself runs on the UI thread. That is why the Thread.Sleep calls inside
                // pause the interface. ShowDialog's message loop below is where the queued work
                // gets to run.
                var t1 = new Thread(() =>
               {

                   Dispatcher.BeginInvoke(new Action(() =>
                    {

                        // `IsReset` stays true for the whole sequence and is cleared only after
                        // the preview restarts.
                        IsReset = true;
                        var dic = new Dictionary<string, string>();
                        // The default command table depends on the current language: Chinese uses
                        // `dicCAMDefault`, and every other language uses `dicCAMDefault_WW`. The
                        // empty dictionary created above is always replaced.
                        if (LanguageHelper.enumLanguage == EnumLanguage.中文简体)
                        {
                            dic = LanguageHelper.dicCAMDefault;
                        }
                        else
                        {
                            dic = LanguageHelper.dicCAMDefault_WW;
                        }
                        // Local recording options are restored, with both recording flags on and
                        // all three paths null, and saved through `business`.
                        SystemInfo.SDRecrodIsOpen = true;
                        SystemInfo.PCRecordIsOpen = true;
                        SystemInfo.PCRecordPatch = null;
                        SystemInfo.CatchPicPatch_RealPlay = null;
                        SystemInfo.CatchPicPatch_BackPlay = null;
                        business.SaveSystemInfo(SystemInfo);

                        // The exposure-priority value sent depends on the current use-setting
                        // selection.
                        if (drop_USESETTING.SelectedIndex == 0)
                        {

                            SetCMDValue(kxIDD.kxIDD_EXPOSUREPRIORITY, "4");
                        }
                        else
                        {
                            SetCMDValue(kxIDD.kxIDD_EXPOSUREPRIORITY, "2");
                        }


                        SetCMDValue(kxIDD.kxIDD_VIDEO_DEFSETTING, "7");

                        // Each default entry whose key appears in `commandToApi` is sent as a raw
                        // KX command. The command text comes from the mapping, the value comes
                        // from the table, and each length field is the matching string's length.
                        // Keys missing from the mapping are skipped.
                        foreach (var item in dic)
                        {
                            if (commandToApi.Keys.Contains(item.Key))
                            {
                                if (!string.IsNullOrWhiteSpace(item.Key))
                                {
                                    var cmd_info = new PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo();
                                    cmd_info.cmd = commandToApi[item.Key].ToString();
                                    cmd_info.cmdlen = commandToApi[item.Key].ToString().Length;
                                    cmd_info.str = item.Value;
                                    cmd_info.strlen = cmd_info.str.Length;
                                    player.HW_NET_KX_Command(player.LoginHandle, ref cmd_info);
                                }
                            }
                        }

                        // The video system goes back to index 0 before the fixed encoder defaults
                        // are sent. Framerate is 25 for Chinese and 30 for every other language.
                        drop_VideoSystem.SelectedIndex = 0;


                        encode.resolution0 = 0;
                        encode.resolution1 = 2;
                        encode.resolution2 = 1;
                        if (LanguageHelper.enumLanguage == EnumLanguage.中文简体)
                        {
                            encode.framerate = 25;
                        }
                        else
                        {
                            encode.framerate = 30;
                        }

                        encode.encodetype = 0;
                        encode.bitratectrl = 0;
                        encode.intervaliframe = 0;
                        encode.qualitylev = 0;
                        player.HW_NET_SET_SetEncodeInfoNew(player.LoginHandle, ref encode);

                        // Pauses the UI thread briefly after the encoder change, before the date
                        // and time-zone commands.
                        Thread.Sleep(100);
                        // Date format and time zone follow the language. The non-Chinese branch
                        // also sets the language dropdown to index 0 and runs ChangLangua, which
                        // sends a new language only if it differs from the current one.
                        if (LanguageHelper.enumLanguage == EnumLanguage.中文简体)
                        {
                            SetCMDValue(kxIDD.kxIDD_DATEFORMAT, "YYYY-MM-DD");
                            SetCMDValue(kxIDD.kxIDD_DATEDISPLAY, "UL");
                            var localTimeZone = new HowellSDK.KXTimeZone();
                            localTimeZone.tz = "GMT-08:00";
                            player.HW_NET_SET_SetTimeZone(player.LoginHandle, localTimeZone);
                        }
                        else
                        {

                            var localTimeZone = new HowellSDK.KXTimeZone();
                            localTimeZone.tz = "GMT-09:00";
                            player.HW_NET_SET_SetTimeZone(player.LoginHandle, localTimeZone);

                            SetCMDValue(kxIDD.kxIDD_DATEFORMAT, "MM-DD-YYYY");
                            SetCMDValue(kxIDD.kxIDD_DATEDISPLAY, "UL");

                            drop_language.SelectedIndex = 0;
                            ChangLangua();
                        }
                        // Names are cleared on screen and on the camera, then sent again after 500
                        // ms, as SetMaLiu does.
                        txt_CameraName.Text = "";
                        txt_ChnnelName.Text = "";
                        SetCMDValue(kxIDD.kxIDD_CHANNELNAMEPPT, "");
                        SetCMDValue(kxIDD.kxIDD_CAMERANAMEPPT, "");
                        Thread.Sleep(500);
                        SetCMDValue(kxIDD.kxIDD_CHANNELNAMEPPT, "");
                        SetCMDValue(kxIDD.kxIDD_CAMERANAMEPPT, "");
                        SaveDefaultNtp();
                        SetDeDefaultGB28181();
                        SetDefaultUSESETTING();
                        SetDefaultShtterspeed();
                        // Power-frequency and IR values are sent as fixed strings; their meaning
                        // lies in the device's command set.
                        SetCMDValue(kxIDD.kxIDD_POWERFREQ_THRROW, "70");
                        SetCMDValue(kxIDD.kxIDD_POWERFREQ_THRROW_DAY, "130");
                        SetCMDValue(kxIDD.kxIDD_POWERFREQ_THRROW_TIMER, "7");
                        SetCMDValue(kxIDD.kxIDD_POWERFREQ_THRROW_TIMER_START, "07:00");
                        SetCMDValue(kxIDD.kxIDD_POWERFREQ_THRROW_TIMER_END, "17:00");
                        SetCMDValue(kxIDD.kxIDD_IRCONTROL, "OFF");
                        SetCMDValue(kxIDD.kxIDD_IRRECMODE, "ON");
                        SetCMDValue(kxIDD.kxIDD_IRRECPERIOD, "300");
                        // Date layout and the time-display tag are sent again per language after
                        // the helpers above; the tag is "Off" for Chinese and "On" otherwise.
                        if (LanguageHelper.enumLanguage == EnumLanguage.中文简体)
                        {
                            SetCMDValue(kxIDD.kxIDD_VIDEO_DATETIME_UP_DOWN, "UL");
                            SetCMDValue(kxIDD.kxIDD_DATEFORMAT, "YYYY-MM-DD");
                            SetCMDValue(kxIDD.kxIDD_VIDEO_TIMEDISPLAY_TAG, "Off");
                        }
                        else
                        {
                            SetCMDValue(kxIDD.kxIDD_DATEFORMAT, "MM-DD-YYYY");
                            SetCMDValue(kxIDD.kxIDD_VIDEO_DATETIME_UP_DOWN, "UL");
                            SetCMDValue(kxIDD.kxIDD_VIDEO_TIMEDISPLAY_TAG, "On");

                        }
                        // The ports are read first, so only the ONVIF port changes and the other
                        // fields are written back with the device's own values.
                        var appport = new HowellSDK._kx_tAppPorts();
                        player.HW_NET_SET_GetAppPorts(player.LoginHandle, ref appport);
                        appport.onvif_svr_port = 8080;

                        player.HW_NET_SET_SetAppPorts(player.LoginHandle, ref appport);
                        // After all device writes, the page's own controls are reset and the
                        // preview is reopened.
                        CloseRocedEvent();
                        InnerDrop();
                        player.ClosePlay();
                        player.Play(0, btn_SetVideo.Handle, true);
                        IsReset = false;
                        

                    }), null);
               });

                // The modal loading window is owned by `mWin` and is shown only after the thread
                // starts. Unlike reboot, cancel is not disabled here.
                var threadWindow = new ThreadLoadingWindow();
                threadWindow.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
                threadWindow.ThreadHost = t1;
                threadWindow.Owner = mWin;

                t1.Start();
                threadWindow.ShowDialog();
            }
        }
        /// <summary>
        /// Switches white balance to ColorTemp, then sets the given temperature, zeroing both
        /// shifts through SetWebMode.
        /// </summary>
        private void setColorWebMode(string val)
        {
            SetCMDValue(kxIDD.kxIDD_AUTOWBMODE, "ColorTemp");
            SetWebMode(kxIDD.kxIDD_COLORTEMP, val);
        }
        /// <summary>
        /// Every call sends three commands: the given setting, then R and B shift set to "0".
        /// </summary>
        private void SetWebMode(kxIDD kx, string val)
        {
            SetCMDValue(kx, val);
            SetCMDValue(kxIDD.kxIDD_WBSHIFTR, "0");
            SetCMDValue(kxIDD.kxIDD_WBSHIFTB, "0");
        }
        /// <summary>
        /// Reads `kxIDD_DYNVIDEOMODE` once, before any change. It then runs two passes, first with
        /// VIDEOMODE "2" and sharpness 20, then with VIDEOMODE "1" and sharpness 80. Each pass
        /// resets the picture values and walks through the white-balance modes with the shifts
        /// zeroed. It ends on WhitePriority when that first reading is "6", "17" or "18", and on
        /// Auto otherwise. Both passes use the same first reading.
        /// </summary>
        private void SetDefaultUSESETTING()
        {
            var script = GetCMDValue(kxIDD.kxIDD_DYNVIDEOMODE);
            SetCMDValue(kxIDD.kxIDD_VIDEOMODE, "2");
            SetCMDValue(kxIDD.kxIDD_BRIGHTNESS, "50");
            SetCMDValue(kxIDD.kxIDD_CONTRAST, "50");
            SetCMDValue(kxIDD.kxIDD_SATURATION, "50");
            SetCMDValue(kxIDD.kxIDD_SHARPNESS, "20");
            SetCMDValue(kxIDD.kxIDD_AUTOWBMODE, "ColorTemp");
            SetCMDValue(kxIDD.kxIDD_COLORTEMP, "5000K");
            SetCMDValue(kxIDD.kxIDD_WBSHIFTB, "0");
            SetCMDValue(kxIDD.kxIDD_WBSHIFTR, "0");

            // Each preset mode is selected in turn so its shifts are zeroed while it is active.
            SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Custom1");
            SetWebMode(kxIDD.kxIDD_WBSHIFTB, "0");
            SetWebMode(kxIDD.kxIDD_WBSHIFTR, "0");
            SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Custom2");
            SetWebMode(kxIDD.kxIDD_WBSHIFTB, "0");
            SetWebMode(kxIDD.kxIDD_WBSHIFTR, "0");
            SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Sunny");
            SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Cloudy");
            // Temperatures are visited in this order so the camera is left on 5000K.
            setColorWebMode("3000K");
            setColorWebMode("4000K");
            setColorWebMode("9000K");
            setColorWebMode("5000K");

            if (script == "6" || script == "17" || script == "18")
            {

                SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "WhitePriority");
            }
            else
            {
                SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Auto");
            }

            // Waits 500 ms before the second pass.
            Thread.Sleep(500);
            var bit = GetCMDValue(kxIDD.kxIDD_DYNVIDEOMODE2);


            SetCMDValue(kxIDD.kxIDD_VIDEOMODE, "1");
            SetCMDValue(kxIDD.kxIDD_BRIGHTNESS, "50");
            SetCMDValue(kxIDD.kxIDD_CONTRAST, "50");
            SetCMDValue(kxIDD.kxIDD_SATURATION, "50");
            SetCMDValue(kxIDD.kxIDD_SHARPNESS, "80");
            SetCMDValue(kxIDD.kxIDD_AUTOWBMODE, "ColorTemp");
            SetCMDValue(kxIDD.kxIDD_COLORTEMP, "5000K");
            SetCMDValue(kxIDD.kxIDD_WBSHIFTB, "0");
            SetCMDValue(kxIDD.kxIDD_WBSHIFTR, "0");
            SetCMDValue(kxIDD.kxIDD_COLORTEMP, "5000K");
            SetCMDValue(kxIDD.kxIDD_VIDEOMODE, "1");
            SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Custom1");
            SetWebMode(kxIDD.kxIDD_WBSHIFTB, "0");
            SetWebMode(kxIDD.kxIDD_WBSHIFTR, "0");
            SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Custom2");
            SetWebMode(kxIDD.kxIDD_WBSHIFTB, "0");
            SetWebMode(kxIDD.kxIDD_WBSHIFTR, "0");
            SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Sunny");
            SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Cloudy");
            setColorWebMode("3000K");
            setColorWebMode("4000K");
            setColorWebMode("9000K");
            setColorWebMode("5000K");
            // WhitePriority is set unconditionally here, then overwritten by the branch below
            // whenever the reading is not "6", "17" or "18".
            SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "WhitePriority");
            if (script == "6" || script == "17" || script == "18")
            {

                SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "WhitePriority");
            }
            else
            {
                SetWebMode(kxIDD.kxIDD_AUTOWBMODE, "Auto");
            }

            // The handler is called directly with null arguments; it reads only named controls, so
            // sender and args are not used.
            drop_USESETTING.SelectedIndex = 0;
            Drop_USESETTING_DropDownClosed(null, null);
        }
        private void SetDefaultShtterspeed()
        {
            // Both the auto upper limit and the manual shutter speed are set to the same value,
            // "30".
            SetCMDValue(kxIDD.kxIDD_ELECSHUTTERSPEED_ATUO_HIGH, "30");
            SetCMDValue(kxIDD.kxIDD_SHUTTERSPEED_MANUAL, "30");
        }
        private void Drop_USESETTING_DropDownClosed(object sender, EventArgs e)
        {
            // Writes the use-setting choice, then reloads the sliders and white-balance controls
            // from the `1`-suffixed command ids so they show that setting's values.
            SetCommboxValue(drop_USESETTING.Name, drop_USESETTING.SelectedIndex);
            LoadSlider(kxIDD.kxIDD_BRIGHTNESS1, "Slider_BRIGHTNESS");
            LoadSlider(kxIDD.kxIDD_CONTRAST1, "Slider_CONTRAST");
            LoadSlider(kxIDD.kxIDD_SATURATION1, "Slider_SATURATION");
            LoadSlider(kxIDD.kxIDD_SHARPNESS1, "Slider_SHARPNESS");
            GetCommboxValue(kxIDD.kxIDD_COLORTEMP1, drop_WHITEBALANCE_chlider2.Name);
            LoadWb();
            GetCommboxValue(kxIDD.kxIDD_WBSHIFTB1, drop_WBShiftB.Name);
            GetCommboxValue(kxIDD.kxIDD_WBSHIFTR1, drop_WBShiftR.Name);
        }

        private void Drop_WBShift_DropDownClosed(object sender, EventArgs e)
        {
            var cmb = (ComboBox)sender;
            // The combobox's Name selects which value SetCommboxValue writes.
            SetCommboxValue(cmb.Name, cmb.SelectedIndex);
        }

        private void Drop_WHITEBALANCE_chlider2_DropDownClosed(object sender, EventArgs e)
        {
            var cmb = (ComboBox)sender;
            // After a colour temperature change, both shift boxes are read back from the camera.
            SetCommboxValue(cmb.Name, cmb.SelectedIndex);
            GetCommboxValue(kxIDD.kxIDD_WBSHIFTB1, drop_WBShiftB.Name);
            GetCommboxValue(kxIDD.kxIDD_WBSHIFTR1, drop_WBShiftR.Name);
        }

        private void Drop_WHITEBALANCE_DropDownClosed(object sender, EventArgs e)
        {
            // All three sub-controls are hidden first, then at most one is shown. Index 1 shows
            // the first button, 2 the second button, and 5 the temperature dropdown; any other
            // index leaves all hidden.
            but_WHITEBALANCE_chlider1.Visibility = Visibility.Hidden;
            but_WHITEBALANCE_chlider2.Visibility = Visibility.Hidden;
            drop_WHITEBALANCE_chlider2.Visibility = Visibility.Hidden;
            if (drop_WHITEBALANCE.SelectedIndex == 1)
            {
                but_WHITEBALANCE_chlider1.Visibility = Visibility.Visible;
            }

            if (drop_WHITEBALANCE.SelectedIndex == 2)
            {
                but_WHITEBALANCE_chlider2.Visibility = Visibility.Visible;
            }

            if (drop_WHITEBALANCE.SelectedIndex == 5)
            {
                drop_WHITEBALANCE_chlider2.Visibility = Visibility.Visible;
            }
            // The mode is written after the visibility change, and the shift boxes are then
            // reloaded to match it.
            SetCommboxValue(drop_WHITEBALANCE.Name, drop_WHITEBALANCE.SelectedIndex);
            GetCommboxValue(kxIDD.kxIDD_WBSHIFTB1, drop_WBShiftB.Name);
            GetCommboxValue(kxIDD.kxIDD_WBSHIFTR1, drop_WBShiftR.Name);
        }

        private void Drop_REBOOT_DropDownClosed(object sender, EventArgs e)
        {
            // Only list index 1 reboots.
            if (drop_REBOOT.SelectedIndex == 1)
            {
                // The thread sends the reboot command, calls the SDK reboot, and then stays alive
                // for 20 seconds.
                var t1 = new Thread(() =>
                   {
                       SetCMDValue(kxIDD.kxIDD_REBOOT, "");
                       player.HW_NET_Reboot(player.LoginHandle);
                       Thread.Sleep(20000);
                   });

                var threadWindow = new ThreadLoadingWindow();
                threadWindow.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
                threadWindow.ThreadHost = t1;
                // Cancel is disabled, so the dialog cannot be closed by the user while the reboot
                // thread runs.
                threadWindow.IsEnableCancel = false;
                threadWindow.Owner = mWin;
                t1.Start();
                threadWindow.ShowDialog();
                // Once the dialog returns, a new process is started by the current process name,
                // and this one shuts down.
                System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                Application.Current.Shutdown();


            }
        }

        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
           
            // Fixed margins are subtracted, falling back to the full size when the result would be
            // zero or less. For example, height 1000 gives MenuScroll 657, and height 300 gives
            // 300.
            MenuScroll.Height = e.NewSize.Height - 343 <= 0 ? e.NewSize.Height : e.NewSize.Height - 343;
            ScrollViewer.Width = e.NewSize.Width - 412 <= 0 ? e.NewSize.Width : e.NewSize.Width - 412;

            // The check uses 43 but the subtraction uses 30. Height 40 gives 40 (40 − 43 ≤ 0), and
            // height 100 gives 70.
            ScrollViewer.Height = e.NewSize.Height - 43 <= 0 ? e.NewSize.Height : e.NewSize.Height - 30;
        }

        private void Drop_CameraTimeSeting_DropDownClosed(object sender, EventArgs e)
        {
            // Closing the time-setting dropdown saves the NTP configuration.
            SaveNtp();

        }
    }
}
