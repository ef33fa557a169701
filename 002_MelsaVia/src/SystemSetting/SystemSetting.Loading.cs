/*
 * Builds the camera settings page. On construction it loads the locally stored system settings,
 * registers the table that maps control names to SET commands, and sets up the language-dependent
 * controls. On the first Loaded event it runs InnerDrop behind a modal loading window. InnerDrop
 * reads camera settings through player and shows them in the matching combo boxes, text boxes and
 * sliders, with isComboxLoad raised so those writes are not sent back to the camera. After that, a
 * combo selection change is turned into a camera value through LanguageHelper and sent with the
 * SET command found in commandToApi. A one-second timer, running between play() and StopPlay(),
 * stops live video while the screen is locked and restarts it on unlock.
 */
using MelsaVia.Business;
using MelsaVia.PlayerController;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using PlayerSDKLib;
using PlayerSDKLib.Player;
using static PlayerSDKLib.SDKWrapper.HowellSDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WpfResourceToolkit.Windows;

namespace MelsaVia.SystemSetting
{
    /// <summary>
    /// SystemSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetting : Page
    {
        public event CloseRoced CloseRocedEvent;
        public event ChangeLangua LanguaEvent;

        ///  
        ///各种设置的界面
        ///  
        Dictionary<string, UserControl> PageDic = new Dictionary<string, UserControl>();
        /// <summary>
        /// Maps a control's Name to the SET command that writes its value to the camera.
        /// InnerCommandToApi fills it once and the combo selection handler reads it. Reads use
        /// separate getter IDs, so a new setting needs both an entry here and a GetCommboxValue
        /// call in InnerDrop.
        /// </summary>
        Dictionary<string, kxIDD> commandToApi = new Dictionary<string, kxIDD>();

        /// <summary>
        /// Set to true on the first Loaded event, so innerSDK and its full InnerDrop read run once
        /// per page instance; later Loaded events refresh only a few combos.
        /// </summary>
        private bool isLoad = false;
        /// <summary>
        /// 升级的最大超时时长
        /// </summary>
        private int HowellUplodeTimeOut = 6 * 100;

        /// <summary>
        /// Combo names in this list are ignored by Cmb_CameraSet_AFSETTING_SelectionChanged4, so
        /// their selection changes are never sent through commandToApi.
        /// </summary>
        List<string> changeComboxList = new List<string>();
        LocalDataBusiness business = new LocalDataBusiness();
        /// <summary>
        /// Replaced in the constructor by the stored settings from business; InnerDrop checks it
        /// for null before reading the PC and SD record options and paths.
        /// </summary>
        PlayerController.SystemInfo SystemInfo = new PlayerController.SystemInfo();
        public SystemSetting(HowellPlayer player)
        {
            // Assigned first because the timer handler, play, StopPlay and every camera read and
            // write in this page go through player.
            this.player = player;
            InitializeComponent();
            SystemInfo = business.GetSystemInfo();
            // ChangeLanguage and the table setup touch named XAML controls and event lookups, so
            // they must follow InitializeComponent; commandToApi is complete before any
            // selection-change event can consult it.
            InnerCommandToApi();
            ChangeLanguage();

            // WPF can raise Loaded more than once for the same page, which is why
            // SystemSetting_Loaded guards the full load with isLoad.
            this.Loaded += SystemSetting_Loaded;
            // The timer runs only while the page plays: play() starts it and StopPlay() stops it.
            aTimer = new System.Timers.Timer();
            // Polls the lock state once per second.
            aTimer.Interval = 1 * 1000;
            aTimer.Elapsed += ScreenLockTimer_Elapsed;
        }

        System.Timers.Timer aTimer;
        Screen screen = new Screen();
        private void ScreenLockTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Acts only when the lock state differs from the last one recorded in
            // screen.LockStatus, so repeated ticks in the same state do not call Stop or Play
            // every second.
            bool isLock = screen.IsLock();
            if (isLock != screen.LockStatus)
            {
                screen.LockStatus = isLock;
                if (isLock)
                {
                    player.Stop();
                }
                else
                {
                    // Unlike play(), this restart passes true as the third argument and reports
                    // nothing if it fails.
                    player.Play(0, btn_SetVideo.Handle, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the language drop-down and shows or hides region-specific controls. Simplified
        /// Chinese gets a single entry; any other language gets English, French and Japanese at
        /// indexes 0, 1 and 2. The resulting langTag is handed to the date-time picker.
        /// </summary>
        public void ChangeLanguage()
        {
            // Stays zh when the current language is neither Chinese nor one of the three listed
            // languages; in that case SelectedIndex is left unset after the items are rebuilt.
            string langTag = "zh";
            if (LanguageHelper.enumLanguage == EnumLanguage.中文简体)
            {
                // ItemsSource is cleared first because WPF does not allow editing Items while a
                // source is bound.
                drop_language.ItemsSource = null;
                drop_language.Items.Clear();
                drop_language.Items.Add(EnumLanguage.中文简体.ToString());
                drop_language.SelectedIndex = 0;
                C47.Visibility = Visibility.Hidden;
                C47_T.Visibility = Visibility.Hidden;
                Pelco.Visibility = Visibility.Hidden;
                C47_s.Visibility = Visibility.Hidden;
                DIGITALZOOM_m.Visibility = Visibility.Hidden;
                DIGITALZOOM.Visibility = Visibility.Hidden;
                langTag = "zh";
            }
            else
            {
                C47.Visibility = Visibility.Visible;
                C47_T.Visibility = Visibility.Visible;
                C47_s.Visibility = Visibility.Visible;
                Spl_GB28181.Visibility = Visibility.Hidden;
                C5.Visibility = Visibility.Hidden;
                Pelco.Visibility = Visibility.Hidden;
                drop_language.ItemsSource = null;
                drop_language.Items.Clear();
                drop_language.Items.Add(EnumLanguage.ENGLISH.ToString());
                drop_language.Items.Add(EnumLanguage.FRANCAIS.ToString());
                drop_language.Items.Add(EnumLanguage.日本語.ToString());
                if (LanguageHelper.enumLanguage == EnumLanguage.ENGLISH)
                {
                    drop_language.SelectedIndex = 0;
                    langTag = "en";
                }
                else if (LanguageHelper.enumLanguage == EnumLanguage.FRANCAIS)
                {
                    drop_language.SelectedIndex = 1;
                    langTag = "fr";

                }
                else if (LanguageHelper.enumLanguage == EnumLanguage.日本語)
                {
                    drop_language.SelectedIndex = 2;
                    langTag = "jp";
                }
            }
            // The picker's captions and LangTag are set only while its Time text is null, so once
            // Time holds a string, later calls with another language leave the picker unchanged.
            if (endDateTime.Time == null)
            {
                endDateTime.Title = LanguageHelper.GetMsgTip("Title");
                endDateTime.Time = LanguageHelper.GetMsgTip("Time");
                endDateTime.Butnow = LanguageHelper.GetMsgTip("Butnow");
                endDateTime.Butok = LanguageHelper.GetMsgTip("Butok");
                endDateTime.Hour = LanguageHelper.GetMsgTip("Hour");
                endDateTime.Minute = LanguageHelper.GetMsgTip("Minute");
                endDateTime.Second = LanguageHelper.GetMsgTip("Second");
                endDateTime.LangTag = langTag;
            }
        }
        /// <summary>
        /// Paints txt_Diagram{index} gray and the other boxes from txt_Diagram1 to txt_Diagram9
        /// #424242. For example, 4 highlights txt_Diagram4, while an index outside 1..9, such as 0,
        /// leaves all nine dark.
        /// </summary>
        private void txt_DiagramLightGray(int index)
        {
            for (int i = 1; i <= 9; i++)
            {
                TextBox txt = (TextBox)this.FindName("txt_Diagram" + i);
                if (index == i)
                {
                    txt.Background = new SolidColorBrush(Colors.Gray);
                }
                else
                {
                    Color backgroundColor = (Color)ColorConverter.ConvertFromString("#424242");
                    txt.Background = new SolidColorBrush(backgroundColor);
                }
            }
        }
        /// <summary>
        /// Shared by LoadNtp, SaveNtp and SaveDefaultNtp and passed by ref, so a save sends back
        /// any field that the last read filled but the form does not edit.
        /// </summary>
        ntp_info_t ntp_Info_T;
        /// <summary>
        /// 获取ntp
        /// </summary>
        public void LoadNtp()
        {
            // If the read fails, the form keeps whatever values it showed before.
            bool bResult = player.HW_NET_SET_GetNTPInfo(player.LoginHandle, ref ntp_Info_T);
            if (bResult)
            {
                txt_NTPPort.Text = ntp_Info_T.port.ToString();
                txt_NTPServerAddress.Text = ntp_Info_T.svrip;
                // The numeric cycletime and benable values are converted to strings and looked up
                // in LanguageHelper's value lists for these drop-downs to find the index to
                // select.
                drop_CheackNetWork.SelectedIndex = LanguageHelper.GetValueIndexByStr("drop_CheackNetWork", ntp_Info_T.cycletime.ToString());
                drop_CameraTimeSeting.SelectedIndex = LanguageHelper.GetValueIndexByStr("drop_CameraTimeSeting", ntp_Info_T.benable.ToString());
            }
        }
        /// <summary>
        /// 保存ntp
        /// </summary>
        public void SaveNtp()
        {
            try
            {
                // Any parse failure jumps to the catch, and then nothing is sent and no message
                // appears. Examples are an empty or non-numeric port, a value outside the uint
                // range, or a drop-down index with no mapped value.
                ntp_Info_T.port = uint.Parse(txt_NTPPort.Text);
                ntp_Info_T.svrip = txt_NTPServerAddress.Text;
                // Maps the selected index back to its camera value string, the reverse of the
                // lookup in LoadNtp.
                ntp_Info_T.cycletime = uint.Parse(LanguageHelper.GetValueStrByIndex("drop_CheackNetWork", drop_CheackNetWork.SelectedIndex));
                ntp_Info_T.benable = int.Parse(LanguageHelper.GetValueStrByIndex("drop_CameraTimeSeting", drop_CameraTimeSeting.SelectedIndex));
                bool bResult = player.HW_NET_SET_SetNTPInfo(player.LoginHandle, ref ntp_Info_T);
                if (!bResult)
                {
                    MessageBox.Show(LanguageHelper.GetMsgTip("SaveError"));
                }
            }
            catch (Exception er)
            { }
        }
        /// <summary>
        /// 保存ntp
        /// </summary>
        public void SaveDefaultNtp()
        {
            // Writes fixed values: port 123 (the standard NTP port), an empty server address,
            // cycletime 3600 and benable 0. The result of the SDK call is not checked.
            ntp_Info_T.port = 123;
            ntp_Info_T.svrip = "";
            ntp_Info_T.cycletime = 3600;
            ntp_Info_T.benable = 0;
            player.HW_NET_SET_SetNTPInfo(player.LoginHandle, ref ntp_Info_T);
        }

        /// <summary>
        /// True while InnerDrop fills the controls, so setting SelectedIndex there does not make
        /// the selection handler send the same value back to the camera.
        /// </summary>
        private bool isComboxLoad = false;
        threadInfo g_info;
        private bool isDoing = false;
        private bool isUpdating = true;
        private bool isUpgrading = false;

        private void SystemSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // The first Loaded event runs innerSDK for the full read; every Loaded event then
            // re-reads the seven combos below from the camera.
            if (!isLoad)
            {
                isLoad = true;
                innerSDK();
            }
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_LDCMODE, "drop_CameraSetting_IMAGESTABILIZATION");
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_OSDWDR, "drop_FOGREDUCTION");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_APERTURE, "drop_CameraSetting_IRIS");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_DAYNIGHTSWITCH, "drop_CameraSetting_DAYNIGHT");
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_WDRLEVELMODE, "drop_OPTICALFILTER");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_DAYICRMODE, "drop_OPTICALFILTERDAY");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_NIGHTICRMODE, "drop_OPTICALFILTERNIGHT");
            // Reset after the refresh so later user changes are sent to the camera again.
            isComboxLoad = false;
        }
        public void play()
        {
            // Starts live video of channel 0 into btn_SetVideo and then starts the lock-polling
            // timer; the timer starts even when Play fails.
            bool bResult = player.Play(0, btn_SetVideo.Handle, false);
            if (!bResult)
            {
                MessageBox.Show(@"Playback failed !!! ");
            }
            aTimer.Start();
        }

        public void StopPlay()
        {
            // Stopping the timer before the player prevents a later tick that sees an unlock from
            // calling Play again after this stop.
            aTimer.Stop();
            player.Stop();
        }
        public void InnerCommandToApi()
        {
            // Dictionary.Add throws on a repeated key, so this must run only once per instance, as
            // the constructor does, and each control name may appear only once.
            commandToApi.Add("cmb_CameraSet_AFSETTING", kxIDD.SET_CAMERASETTING_FOCUSMODE);
            commandToApi.Add("drop_CameraSetting_FOCUSAREA", kxIDD.SET_FOCUSAREA);
            commandToApi.Add("drop_CameraSetting_FOCUSAREA_Chlid", kxIDD.SET_CAMERASETTINGBASIS_FOCUSAREASELECT);
            commandToApi.Add("drop_CameraSetting_SENSITIVITY", kxIDD.SET_CAMERASETTINGBASIS_SENSITIVITY);
            commandToApi.Add("drop_CameraSetting_SHUTTERSPEED_Auto", kxIDD.SET_CAMERASETTINGBASIS_SHUTTERSPEEDRANGE);
            commandToApi.Add("drop_CameraSetting_SHUTTERSPEED_MANUAL", kxIDD.SET_CAMERASETTINGBASIS_SHUTTERSPEEDCUSTOMVALUE);
            commandToApi.Add("drop_CameraSetting_GAIN", kxIDD.SET_CAMERASETTINGBASIS_GAINCONTROLMODE);
            commandToApi.Add("drop_CameraSetting_GAIN_MANUAL", kxIDD.SET_CAMERASETTINGBASIS_GAINCUSTOMVALUE);
            commandToApi.Add("drop_CameraSetting_DAYNIGHT", kxIDD.SET_CAMERASETTINGBASIS_DAYNIGHTSWITCH);
            commandToApi.Add("drop_CameraSetting_EXTERNALTRIGGER", kxIDD.SET_CAMERASETTINGBASIS_EXTERNALTRIGGER);
            commandToApi.Add("drop_CameraSetting_IRWAVELENGTH", kxIDD.SET_CAMERASETTINGBASIS_IRMATCHMODE);
            commandToApi.Add("drop_CameraSetting_IMAGESTABILIZATION", kxIDD.SET_CAMERASETTINGBASIS_LDCMODE);
            commandToApi.Add("drop_OPTICALFILTER", kxIDD.SET_CAMERASETTINGENHANCEMENT_WDRLEVELMODE);
            commandToApi.Add("drop_AFWDR", kxIDD.SET_CAMERASETTINGENHANCEMENT_AFAWDRMODE);
            commandToApi.Add("drop_BACKLIGHTCORRECTION", kxIDD.SET_CAMERASETTINGENHANCEMENT_BACKLIGHT);
            commandToApi.Add("drop_HEATHAZEREDUCTION", kxIDD.SET_CAMERASETTINGENHANCEMENT_DEFOG);
            commandToApi.Add("drop_FOGREDUCTION", kxIDD.SET_CAMERASETTINGENHANCEMENT_OSDWDR);
            commandToApi.Add("drop_NOISEREDUCTION", kxIDD.SET_CAMERASETTINGENHANCEMENT_DAYNORISEMODE);
            commandToApi.Add("drop_DIGITALZOOM", kxIDD.SET_CAMERASETTINGENHANCEMENT_DIGITALZOOMMODE);
            commandToApi.Add("Slider_BRIGHTNESS", kxIDD.SET_CAMERASETTINGREGULAR_LEVELSETACT);//增益
            commandToApi.Add("Slider_CONTRAST", kxIDD.SET_CAMERASETTINGREGULAR_LEVELSETCONT);//对比度
            commandToApi.Add("Slider_SATURATION", kxIDD.SET_CAMERASETTINGREGULAR_LEVELSETCOLOR);//饱和度
            commandToApi.Add("Slider_SHARPNESS", kxIDD.SET_CAMERASETTINGREGULAR_LEVELSETBW);
            commandToApi.Add("drop_WHITEBALANCE_chlider2", kxIDD.SET_CAMERASETTINGREGULAR_WBMODE22);
            commandToApi.Add("drop_WHITEBALANCE", kxIDD.SET_CAMERASETTINGREGULAR_WBMODE2);
            commandToApi.Add("drop_RS485BAUDRATE", kxIDD.SET_CONTROLSETTING_SERIALBAUD);
            commandToApi.Add("drop_RS485TERMINATION", kxIDD.SET_CONTROLSETTING_SERIALPASSAGEWAY);
            commandToApi.Add("drop_PelcoPPelcoD", kxIDD.SET_CONTROLSETTING_SERIALMODE);
            commandToApi.Add("drop_USESETTING", kxIDD.SET_CONTROLSETTING_DEFAULTOPERATION);
            commandToApi.Add("drop_SDFULL", kxIDD.SET_CONTROLSETTING_SDDATA);
            commandToApi.Add("drop_CameraNameDisPaly", kxIDD.SET_OSDSETTING_DIPLAYNAMESTATUS);
            commandToApi.Add("drop_CameraChnnelDisPaly", kxIDD.SET_OSDSETTING_DIPLAYPALSTATUS);
            commandToApi.Add("drop_CameraDateDisPaly", kxIDD.SET_OSDSETTING_DIPLAYDATESTATUS);
            commandToApi.Add("drop_WeekDisPaly", kxIDD.SET_OSDSETTING_DIPLAYWEEKSTATUS);
            commandToApi.Add("drop_CameraTimeFormatDisPaly", kxIDD.SET_OSDSETTING_DIPLAYTIMEFORMAT);
            commandToApi.Add("drop_CameraDateFormatDisPaly", kxIDD.SET_OSDSETTING_DIPLAYDATEFORMAT);
            commandToApi.Add("drop_OPTICALFILTERDAY", kxIDD.SET_CAMERASETTINGBASIS_DAYICRMODE);
            commandToApi.Add("drop_OPTICALFILTERNIGHT", kxIDD.SET_CAMERASETTINGBASIS_NIGHTICRMODE);
            commandToApi.Add("drop_CameraSetting_IRIS", kxIDD.SET_CAMERASETTINGBASIS_APERTURE);//光圈
            commandToApi.Add("drop_VideoSystem", kxIDD.SET_VIDEOCONFIGPAL);//视频制式
            commandToApi.Add("drop_VideoSize", kxIDD.SET_VIDEOCONFIGMIRRORFLIP);//图像显示翻转
            commandToApi.Add("drop_PanTitle", kxIDD.SET_VIDEOCONFIGPANANDTILT);//水平、垂直画面翻转
            commandToApi.Add("drop_WBShiftB", kxIDD.SET_CAMERASETTINGREGULAR_WBSHIFTB);
            commandToApi.Add("drop_WBShiftR", kxIDD.SET_CAMERASETTINGREGULAR_WBSHIFTR);
            commandToApi.Add("drop_DIGITALZOOMRATIO", kxIDD.SET_CAMERASETTINGENHANCEMENT_DIGITALELECTRONENLAGEMENT);//数字放大倍数
        }
        public void InnerDrop()
        {
            isComboxLoad = true;
            if (SystemInfo != null)
            {
                // A null PCRecordIsOpen or SDRecrodIsOpen selects index 0, the same as true, and
                // false selects 1; missing paths show the text Select.
                drop_VideoSavePath_PC.SelectedIndex = SystemInfo.PCRecordIsOpen.HasValue ? (SystemInfo.PCRecordIsOpen == true ? 0 : 1) : 0;
                drop_VideoSavePath_SD.SelectedIndex = SystemInfo.SDRecrodIsOpen.HasValue ? (SystemInfo.SDRecrodIsOpen == true ? 0 : 1) : 0;
                video.Text = SystemInfo.PCRecordPatch == null ? "Select" : SystemInfo.PCRecordPatch;
                Video_SavePatch.Text = SystemInfo.CatchPicPatch_BackPlay == null ? "Select" : SystemInfo.CatchPicPatch_BackPlay;
                Video_SavePatch_Real.Text = SystemInfo.CatchPicPatch_RealPlay == null ? "Select" : SystemInfo.CatchPicPatch_RealPlay;

            }

            LoadOnvif();
            LoadGB();
            GetCommboxValue(kxIDD.CAMERASETTING_FOCUSMODE, "cmb_CameraSet_AFSETTING");
            GetCommboxValue(kxIDD.FOCUSAREA, "drop_CameraSetting_FOCUSAREA");
            Set_FocusareaIsEnabe();
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_FOCUSAREASELECT, "drop_CameraSetting_FOCUSAREA_Chlid");
            // The focus-area select value is read again as text and converted to an int to choose
            // the highlighted diagram box. For example, "4" highlights txt_Diagram4, and a null
            // reply skips the highlight.
            var value = GetCMDValue(kxIDD.CAMERASETTINGBASIS_FOCUSAREASELECT);
            if (value != null)
            {
                txt_DiagramLightGray(Convert.ToInt32(value));
            }
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_SENSITIVITY, "drop_CameraSetting_SENSITIVITY");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_SHUTTERSPEED, "drop_CameraSetting_SHUTTERSPEED");//快门
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_SHUTTERSPEEDRANGE, "drop_CameraSetting_SHUTTERSPEED_Auto");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_SHUTTERSPEEDCUSTOMVALUE, "drop_CameraSetting_SHUTTERSPEED_MANUAL");
            LoadGainManual();
            DisPlayGainManual();
            LoadSHUTTERSPEEDAutoOrMANUAL1();
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_DAYNIGHTMODE, "drop_CameraSetting_DAYNIGHT");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_DAYNIGHTTHRESHOLD, "drop_CameraSetting_DAYNIGHT_chlid");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_EXTERNALTRIGGER, "drop_CameraSetting_EXTERNALTRIGGER");//外部触发输出模式
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_IRMATCHMODE, "drop_CameraSetting_IRWAVELENGTH");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_LDCMODE, "drop_CameraSetting_IMAGESTABILIZATION");//电子防抖
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_WDRLEVELMODE, "drop_OPTICALFILTER");
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_AFAWDRMODE, "drop_AFWDR");
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_BACKLIGHT, "drop_BACKLIGHTCORRECTION");
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_DEFOG, "drop_HEATHAZEREDUCTION");
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_OSDWDR, "drop_FOGREDUCTION");
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_DAYNORISEMODE, "drop_NOISEREDUCTION");
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_DIGITALZOOMMODE, "drop_DIGITALZOOM");//数字变倍控制
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_DIGITALELECTRONENLAGEMENT, "drop_DIGITALZOOMRATIO");//数字放大倍数
            GetCommboxValue(kxIDD.CONTROLSETTING_DEFAULTOPERATION, "drop_USESETTING");

            GetCommboxValue(kxIDD.OSDSETTING_OSDFONTSIZE, "drop_FontSize");//OSD大小
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_NIGHTICRMODE, "drop_OPTICALFILTERNIGHT");
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_DAYICRMODE, "drop_OPTICALFILTERDAY");
            // These threshold, delay and start-time boxes show the raw reply string with no
            // LanguageHelper mapping.
            txt_DAYTONIGHTTHRESHOLD.Text = GetCMDValue(kxIDD.CAMERASETTINGBASIS_DAYTONIGHTTHRESHOLD);//日转夜亮度门限值
            txt_NIGHTTODAYTHRESHOLD.Text = GetCMDValue(kxIDD.CAMERASETTINGBASIS_NIGHTTODAYTHRESHOLD);//夜转日亮度门限值
            txt_AUTODELAY.Text = GetCMDValue(kxIDD.CAMERASETTINGBASIS_AUTODELAY);//自动模式下的延时
            txt_DAYSTARTTIME.Text = GetCMDValue(kxIDD.CAMERASETTINGBASIS_DAYMODESTARTTIME);//白天开始时间
            txt_NIGHTSTARTTIME.Text = GetCMDValue(kxIDD.CAMERASETTINGBASIS_NIGHTMODESTARTTIME);//黑天开始时间


            LoadSlider(kxIDD.CAMERASETTINGREGULAR_LEVELSETACT, "Slider_BRIGHTNESS");
            LoadSlider(kxIDD.CAMERASETTINGREGULAR_LEVELSETCONT, "Slider_CONTRAST");
            LoadSlider(kxIDD.CAMERASETTINGREGULAR_LEVELSETCOLOR, "Slider_SATURATION");
            LoadSlider(kxIDD.CAMERASETTINGREGULAR_LEVELSETBW, "Slider_SHARPNESS");
            GetCommboxValue(kxIDD.CAMERASETTINGREGULAR_WBMODE22, "drop_WHITEBALANCE_chlider2");
            LoadWb();

            tbl_MODELNAME_VALUE.Text = GetCMDValue(kxIDD.DEVICEINFORMATION_PRODUCTMODEL);
            var SerialNumber = GetCMDValue1(kxIDD.DEVICEINFORMATION_PRODUCTSN);
            // Shows only the last eight characters of the serial number, so ABCDEFGH1234 becomes
            // EFGH1234; shorter values are shown whole and null shows --.
            tbl_SERIALNO_Value.Text = SerialNumber == null ? "--" : SerialNumber.Length < 8 ? SerialNumber : SerialNumber.Substring(SerialNumber.Length - 8, 8);
            tbl_FWVER_Value.Text = GetCMDValue(kxIDD.DEVICEINFORMATION_SOFTVERSION);
            PlayerSDKLib.SDKWrapper.HowellSDK.tDevConfig devConfig = new tDevConfig();
            // The hardware version is the part of devConfig.reserve before the first underscore,
            // so V2_01 gives V2, and a string without an underscore is shown whole. If the call
            // fails or reserve is null, the text is left unchanged.
            if (player.HW_NET_SET_GetDevConfig(player.LoginHandle, ref devConfig))
            {
                if (devConfig.reserve != null)
                {
                    string[] curVer = devConfig.reserve.Split(new char[] { '_' });
                    tbl_HWVER_Value.Text = curVer[0];
                }
            }

            // The application version is a fixed string, not read from the camera.
            tbl_APPLICATIONVER_Value.Text = "1.079";
            GetCommboxValue(kxIDD.CONTROLSETTING_SERIALBAUD, "drop_RS485BAUDRATE");
            GetCommboxValue(kxIDD.CONTROLSETTING_SERIALPASSAGEWAY, "drop_RS485TERMINATION");
            GetCommboxValue(kxIDD.CONTROLSETTING_SERIALMODE, "drop_PelcoPPelcoD");
            txt_RS485ID.Text = GetCMDValue(kxIDD.CONTROLSETTING_PELCOADDRESS);
            GetCommboxValue(kxIDD.CONTROLSETTING_SERIALMODE, "drop_PelcoPPelcoD");
            GetCommboxValue(kxIDD.CONTROLSETTING_SERIALMODE, "drop_PelcoPPelcoD");

            GetCommboxValue(kxIDD.CONTROLSETTING_SDDATA, "drop_SDFULL");
            GetCommboxValue(kxIDD.OSDSETTING_DIPLAYNAMESTATUS, "drop_CameraNameDisPaly");//通道名称是否显示
            GetCommboxValue(kxIDD.OSDSETTING_DIPLAYPALSTATUS, "drop_CameraChnnelDisPaly");//通道是否显示
            GetCommboxValue(kxIDD.OSDSETTING_DIPLAYDATESTATUS, "drop_CameraDateDisPaly");//日期是否显示
            GetCommboxValue(kxIDD.OSDSETTING_DIPLAYWEEKSTATUS, "drop_WeekDisPaly");//星期是否显示
            GetCommboxValue(kxIDD.OSDSETTING_DIPLAYTIMEFORMAT, "drop_CameraTimeFormatDisPaly");//时间格式
            GetCommboxValue(kxIDD.OSDSETTING_DIPLAYDATEFORMAT, "drop_CameraDateFormatDisPaly");//日期格式
            GetCommboxValue(kxIDD.CAMERASETTINGBASIS_APERTURE, "drop_CameraSetting_IRIS");//光圈
            GetCommboxValue(kxIDD.VIDEOCONFIGPANANDTILT, "drop_PanTitle");//水平、垂直画面翻转

            GetCommboxValue(kxIDD.CAMERASETTINGREGULAR_WBSHIFTB, "drop_WBShiftB");//偏移B
            GetCommboxValue(kxIDD.CAMERASETTINGREGULAR_WBSHIFTR, "drop_WBShiftR");//偏移R
            GetCommboxValue(kxIDD.VIDEOCONFIGPANANDTILT, "drop_PanTitle");
            GetCommboxValue(kxIDD.CAMERASETTINGENHANCEMENT_DIGITALELECTRONENLAGEMENT, "drop_DIGITALZOOMRATIO");//数字放大倍数
            LoadRtspAuth();
            txt_PanCmd.Text = GetCMDValue(kxIDD.CONTROLSETTING_PELCOGINEDTITLECMD);
            // These drop-downs start at their first entry on every load instead of taking a camera
            // value.
            drop_REBOOT.SelectedIndex = 0;
            drop_RESETSETTINGS.SelectedIndex = 0;
            loadNetWork();
            LoadDisplay();
            loadTimeZone();
            loadCameraTime();
            drop_SDFormat.SelectedIndex = 0;
            GetCommboxValue(kxIDD.VIDEOCONFIGPAL, "drop_VideoSystem");//视频制式
            GetCommboxValue(kxIDD.VIDEOCONFIGMIRRORFLIP, "drop_VideoSize");//图像显示翻转
            LoadVideo();
            var videoSystem = GetCMDValue(kxIDD.VIDEOCONFIGPAL);
            // Any reply other than NTSC, including null, is treated as index 1.
            var videoSystemIndex = videoSystem == "NTSC" ? 0 : 1;
            DisplayVideoDrop(videoSystemIndex);
            LoadNtp();
            LoadAFWDR();
            LoadHEATHAZEREDUCTION();
            // Lowered before the digital-zoom check; from this point on, combo changes are sent to
            // the camera again.
            isComboxLoad = false;
            var type = GetCMDValue(kxIDD.CAMERASETTINGENHANCEMENT_DIGITALZOOMTYPE);
            // For digital-zoom type 6, 17 or 18 the zoom-ratio row is hidden; the reply is
            // compared as a string.
            if (type == "6" || type == "17" || type == "18")
            {
                DIGITALZOOMRATIO.Visibility = Visibility.Hidden;
                DIGITALZOOMRATIO_m.Visibility = Visibility.Hidden;
            }
        }
        public void LoadRtspAuth()
        {
            string str = GetCMDValue1(kxIDD.DEVICEINFORMATION_RTSPAUTHMODE);
            SetComBoxRtsp(str);
        }
        /// <summary>
        /// 改变combox的事件 
        /// </summary>
        private void Cmb_CameraSet_AFSETTING_SelectionChanged4(object sender, SelectionChangedEventArgs e)
        {
            // Returns without sending when the page is loading, nothing is selected, the combo is
            // in changeComboxList, LanguageHelper has no value for the index, or the name has no
            // entry in commandToApi.
            if (isComboxLoad)
            {
                return;
            }
            ComboBox combox = (ComboBox)sender;
            if (combox.SelectedIndex == -1)
            {
                return;
            }
            if (changeComboxList.Contains(combox.Name))
            {
                return;
            }
            // Converts the selected index into the string the camera expects for this control; the
            // message text on failure is fixed and does not follow the current language.
            string value = LanguageHelper.GetValueStrByIndex(combox.Name, combox.SelectedIndex);//得到发给相机的值
            if (value != null)
            {
                if (!commandToApi.Keys.Contains(combox.Name))
                {
                    return;
                }
                bool bResult = SetCMDValue(commandToApi[combox.Name], value);//调用底层sdk方法
                if (!bResult)
                {
                    MessageBox.Show("设置失败");
                }
            }
        }
        private void SetComBoxRtsp(string str)
        {
            // Disable maps to index 0 and Basic to index 1, and both lock the algorithm combo at
            // index 0 with 0.1 opacity. Any other value, null included, selects index 2 and
            // enables the algorithm combo, with Digest-MD5 at 0 and Digest-SHA256 at 1. An
            // unrecognised string leaves the algorithm index where it was.
            if (str == "Disable" || str == "Basic")
            {
                if (str == "Disable")
                {
                    cmb_RTSPCertification.SelectedIndex = 0;
                }
                else if (str == "Basic")
                {
                    cmb_RTSPCertification.SelectedIndex = 1;
                }
                cmb_RTSPFun.IsEnabled = false;
                cmb_RTSPFun.Opacity = 0.1;
                cmb_RTSPFun.SelectedIndex = 0;
            }
            else
            {
                cmb_RTSPCertification.SelectedIndex = 2;
                cmb_RTSPFun.IsEnabled = true;
                cmb_RTSPFun.Opacity = 1;
                if (str == "Digest-MD5")
                {
                    cmb_RTSPFun.SelectedIndex = 0;
                }
                else if (str == "Digest-SHA256")
                {
                    cmb_RTSPFun.SelectedIndex = 1;
                }
            }
        }
        public void SetRtsp(string str)
        {
            // The UI follows str whether or not the camera accepted it, since the SetCMDValue
            // result is ignored.
            SetCMDValue(kxIDD.SET_DEVICEINFORMATION_RTSPAUTHMODE, str);
            SetComBoxRtsp(str);
        }
        public void innerSDK()
        {
            // The worker thread only queues InnerDrop onto the UI dispatcher, so every camera read
            // in InnerDrop runs on the UI thread. The dispatcher still processes that work while
            // ShowDialog runs the modal window's own message loop.
            Thread thread = new Thread(() =>
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    InnerDrop();
                }));
            });
            ThreadLoadingWindow threadLoadingWindow = new ThreadLoadingWindow();
            threadLoadingWindow.ThreadHost = thread;
            threadLoadingWindow.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
            threadLoadingWindow.Owner = mWin;
            thread.Start();
            threadLoadingWindow.ShowDialog();
            try
            {
                // After the dialog returns, the picker's time is taken from the player's OSD time;
                // if that call throws, the local clock is used instead.
                endDateTime.DateTime = player.hwplay_get_osd();
            }
            catch (System.Exception ex)
            {
                endDateTime.DateTime = DateTime.Now;
            }
        }
        public void LoadDisplay()
        {
            // Both OSD name strings are shown exactly as read, without mapping.
            txt_CameraName.Text = GetCMDValue(kxIDD.OSDSETTING_DIPLAYNAMESTRING);
            txt_ChnnelName.Text = GetCMDValue(kxIDD.OSDSETTING_DISPLAYNAMESTRING);

        }

        /// <summary>
        /// 通过相机返回的值，显示到combox
        /// </summary>
        /// <param name="kxIDD"></param>
        /// <param name="commboxName"></param>
        public void GetCommboxValue(kxIDD kxIDD, string commboxName)
        {
            ComboBox combox = (ComboBox)this.FindName(commboxName);
            if (combox != null)
            {
                KXCmdInfo cmdInfo = new KXCmdInfo();
                // The kxIDD member name itself is sent as the command text, with its length in
                // cmdlen, so renaming an enum member changes what the camera receives.
                cmdInfo.cmd = kxIDD.ToString();
                cmdInfo.cmdlen = cmdInfo.cmd.Length;
                bool bResult = player.HW_NET_KX_Command(player.LoginHandle, ref cmdInfo);
                if (bResult)
                {
                    // The camera's reply in cmdInfo.str is mapped to an index through
                    // LanguageHelper; a missing combo, a failed call or an unknown reply (-1)
                    // leaves the selection untouched.
                    var index = LanguageHelper.GetValueIndexByStr(commboxName, cmdInfo.str);
                    if (index != -1)
                    {
                        // Dispatcher.Invoke runs the assignment on the combo's thread and waits
                        // for it; when the caller is already on that thread it runs directly.
                        combox.Dispatcher.Invoke(
                            new Action(() =>
                            {
                                combox.SelectedIndex = LanguageHelper.GetValueIndexByStr(commboxName, cmdInfo.str);
                            })
                            );

                    }
                }
            }
        }

        StreamModel sm = new StreamModel();
        encode_video_t videoc;
        h264_t video_arg;
        tEncodeInfo encode;


        bool isClick = false;
        private bool IsReset = false;
    }
}
