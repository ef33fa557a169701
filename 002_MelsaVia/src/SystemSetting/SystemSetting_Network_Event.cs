/*
 * Loads camera image, network, ONVIF, GB and clock settings from the logged-in device into WPF
 * controls, and writes user changes back. Single values go through the player's command calls,
 * which are keyed by the kxIDD enum name as text; grouped settings use typed getters and setters
 * that fill structs passed by ref, always with player.LoginHandle. For combo boxes, LanguageHelper
 * converts between selected index and device string, keyed by control name, and commandToApi picks
 * the command sent for a control when its value changes. The fields tNetworkSetInfo, vifModel and
 * gbModel hold device structs between loading and saving. Reflection helpers copy struct members
 * to and from controls named by a prefix plus the member name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MelsaVia.PlayerController;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Player = PlayerSDKLib.Player;
using PlayerSDKLib.Player;
using static PlayerSDKLib.SDKWrapper.HowellSDK;

namespace MelsaVia.SystemSetting
{
    public partial class SystemSetting : Page
    {
        #region CameraSetting Event

        /// <summary>
        /// Queries the area mode by sending the SET_AREAMODE command name with no value, then
        /// selects the matching item. Index 0 or 2 hides the child box and AreaImag, and any other
        /// matched index shows them.
        /// </summary>
        public void load_drop_CameraSetting_FOCUSAREA()
        {
            PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo kxCmd = new PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo();
            kxCmd.cmd = PlayerSDKLib.Player.kxIDD.kxIDD_CAMERA_ID_SET_AREAMODE.ToString();
            kxCmd.cmdlen = kxCmd.cmd.Length;
            // If the command fails, the combo box and both child controls are left exactly as they
            // were.
            bool isSuccess = player.HW_NET_KX_Command(this.player.LoginHandle, ref kxCmd);
            if (isSuccess)
            {
                int focusIndex = PlayerController.LanguageHelper
                    .GetValueIndexByStr(drop_CameraSetting_FOCUSAREA.Name, kxCmd.str);
                // -1 means the returned string is not among this box's values, so the selection is
                // left unchanged.
                if (focusIndex != -1)
                {
                    drop_CameraSetting_FOCUSAREA.SelectedIndex = PlayerController.LanguageHelper
                        .GetValueIndexByStr(drop_CameraSetting_FOCUSAREA.Name, kxCmd.str);
                    if (drop_CameraSetting_FOCUSAREA.SelectedIndex == 0 || drop_CameraSetting_FOCUSAREA.SelectedIndex == 2)
                    {
                        drop_CameraSetting_FOCUSAREA_Chlid.Visibility = Visibility.Collapsed;
                        AreaImag.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        drop_CameraSetting_FOCUSAREA_Chlid.Visibility = Visibility.Visible;
                        AreaImag.Visibility = Visibility.Visible;
                    }
                }

            }
        }

        /// <summary>
        /// 加载
        /// </summary>

        public void LoadSHUTTERSPEEDAutoOrMANUAL()
        {
            // Treats index 0 of the mode box as automatic. It reads the current speed from the
            // device into the matching box, then writes that box's index straight back, so the
            // device is sent the value just read, or whatever the box already held if the read
            // failed.
            if (drop_CameraSetting_SHUTTERSPEED.SelectedIndex == 0)
            {
                // When the label control is still null, neither branch does anything: no
                // visibility change and no device call.
                if (tbl_CameraSetting_SHUTTERSPEED_LOWESTSHUTTERSPEED!=null)
                {
                    tbl_CameraSetting_SHUTTERSPEED_LOWESTSHUTTERSPEED.Visibility = Visibility.Visible;
                    drop_CameraSetting_SHUTTERSPEED_Auto.Visibility = Visibility.Visible;
                    drop_CameraSetting_SHUTTERSPEED_MANUAL.Visibility = Visibility.Collapsed;
                    GetCommboxValue(Player.kxIDD.kxIDD_CAMERA_ID_GET_AISHUTTERSPEED, "drop_CameraSetting_SHUTTERSPEED_Auto");
                    SetCommboxValue("drop_CameraSetting_SHUTTERSPEED_Auto", drop_CameraSetting_SHUTTERSPEED_Auto.SelectedIndex);
                }                 
            }
            else
            {
                if (tbl_CameraSetting_SHUTTERSPEED_LOWESTSHUTTERSPEED != null)
                {
                    tbl_CameraSetting_SHUTTERSPEED_LOWESTSHUTTERSPEED.Visibility = Visibility.Collapsed;
                    drop_CameraSetting_SHUTTERSPEED_Auto.Visibility = Visibility.Collapsed;
                    drop_CameraSetting_SHUTTERSPEED_MANUAL.Visibility = Visibility.Visible;
                    GetCommboxValue(Player.kxIDD.kxIDD_CAMERA_ID_GET_SHUTTERSPEED, "drop_CameraSetting_SHUTTERSPEED_MANUAL");
                    SetCommboxValue("drop_CameraSetting_SHUTTERSPEED_MANUAL", drop_CameraSetting_SHUTTERSPEED_MANUAL.SelectedIndex);
                }
            }
        }
        /// <summary>
        /// Chooses the branch from the device's shutter mode string instead of the box index, and
        /// only reads values without writing any back. Any reply other than exactly "Auto",
        /// including null from a failed read, takes the manual branch.
        /// </summary>
        public void LoadSHUTTERSPEEDAutoOrMANUAL1()
        {
            string  value = GetCMDValue(Player.kxIDD.kxIDD_CAMERA_ID_GET_SHUTTEMODE);
            if (value == "Auto")
            {
                if (tbl_CameraSetting_SHUTTERSPEED_LOWESTSHUTTERSPEED != null)
                {
                    tbl_CameraSetting_SHUTTERSPEED_LOWESTSHUTTERSPEED.Visibility = Visibility.Visible;
                    drop_CameraSetting_SHUTTERSPEED_Auto.Visibility = Visibility.Visible;
                    drop_CameraSetting_SHUTTERSPEED_MANUAL.Visibility = Visibility.Collapsed;
                    GetCommboxValue(Player.kxIDD.kxIDD_CAMERA_ID_GET_AISHUTTERSPEED, "drop_CameraSetting_SHUTTERSPEED_Auto");
                }
            }
            else
            {
                if (tbl_CameraSetting_SHUTTERSPEED_LOWESTSHUTTERSPEED != null)
                {
                    tbl_CameraSetting_SHUTTERSPEED_LOWESTSHUTTERSPEED.Visibility = Visibility.Collapsed;
                    drop_CameraSetting_SHUTTERSPEED_Auto.Visibility = Visibility.Collapsed;
                    drop_CameraSetting_SHUTTERSPEED_MANUAL.Visibility = Visibility.Visible;
                    GetCommboxValue(Player.kxIDD.kxIDD_CAMERA_ID_GET_SHUTTERSPEED, "drop_CameraSetting_SHUTTERSPEED_MANUAL");
                }
            }
        }

        /// <summary>
        /// All three child controls are collapsed first, and then at most one is shown for the
        /// matched index: 1 shows the first button, 2 the second button, and 5 the second dropdown.
        /// A null or unmatched reply leaves them all collapsed and the selection unchanged.
        /// </summary>
        public void LoadWb()
        {
            string value = this.GetCMDValue(Player.kxIDD.kxIDD_CAMERA_ID_GET_ISWABALANCE);
            if (value != null)
            {    
                but_WHITEBALANCE_chlider1.Visibility = Visibility.Collapsed;
                but_WHITEBALANCE_chlider2.Visibility = Visibility.Collapsed;
                drop_WHITEBALANCE_chlider2.Visibility = Visibility.Collapsed;
                int fromIndex = PlayerController.LanguageHelper.GetValueIndexByStr("drop_WHITEBALANCE", value);                
                if (fromIndex != -1)
                {                    
                    drop_WHITEBALANCE.SelectedIndex=fromIndex;                    
                    if (drop_WHITEBALANCE.SelectedIndex == 1)
                    {
                        but_WHITEBALANCE_chlider1.Visibility = Visibility.Visible;
                    }
                    if (drop_WHITEBALANCE.SelectedIndex ==2)
                    {
                        but_WHITEBALANCE_chlider2.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (drop_WHITEBALANCE.SelectedIndex == 5) 
                        {
                            drop_WHITEBALANCE_chlider2.Visibility = Visibility.Visible;                            
                        }
                        else
                        {
                            drop_WHITEBALANCE_chlider2.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Afpiont更改 
        /// </summary>
        private void Drop_CameraSetting_FOCUSAREA_Chlid_DropDownClosed(object sender, EventArgs e)
        {
            // Sends the chosen point, then passes the index plus one to txt_DiagramLightGray. For
            // example, choosing the first item (index 0) passes 1.
            int tmp = drop_CameraSetting_FOCUSAREA_Chlid.SelectedIndex;
            SetCommboxValue(drop_CameraSetting_FOCUSAREA_Chlid.Name, tmp);
            tmp++;
            txt_DiagramLightGray(tmp);
        }
        #endregion

        #region Network Event

        /// <summary>
        /// Fills the shared tNetworkSetInfo from the device and copies each member into its field
        /// on the page. If the read fails, SaveNetWork is hidden and the fields keep their previous
        /// text.
        /// </summary>
        public void loadNetWork()
        {
            tNetworkSetInfo = new PlayerSDKLib.SDKWrapper.HowellSDK.tNetworkSetInfo();
            bool isSuccess = this.player.HW_NET_SET_GetNetworkSetting(this.player.LoginHandle, ref tNetworkSetInfo);
            if (isSuccess)
            {
                txt_IPv4ADDRESS.Text = tNetworkSetInfo.sDvrIp;
                txt_IPv4SUBNETMASK.Text = tNetworkSetInfo.sDvrMaskIp;
                txt_IPv4DEFAULTGATEWAY.Text = tNetworkSetInfo.gateway;
                txt_sMultiCastIP.Text = tNetworkSetInfo.sMultiCastIP;
                txt_Port.Text = tNetworkSetInfo.port + "";
                txt_DNS.Text = tNetworkSetInfo.dns;
                // is_dhcp is used directly as the item index. Index 0 enables the address fields
                // through SetNetWorkIsEnable(true), and any other value disables them.
                drop_DHCP.SelectedIndex = tNetworkSetInfo.is_dhcp;
                if(drop_DHCP.SelectedIndex==0){
                    this.SetNetWorkIsEnable(true);
                }else{
                    this.SetNetWorkIsEnable(false);
                }
                List<String> macAddr = new List<string>();
                // Each byte becomes lower-case hex with no zero padding, and the parts are joined
                // with '-'. For example, bytes 0, 26, 255 give "0-1a-ff".
                foreach (int macByte in tNetworkSetInfo.byMACAddr)
                {
                    macAddr.Add(Convert.ToString(macByte, 16));
                }
                tbl_MACADDRESSV.Text = String.Join("-",macAddr);
            }
            else
            {
                SaveNetWork.Visibility = System.Windows.Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Sends only the command name through the KXCmdInfo1 variant of the command call. It
        /// returns the reply text, or null when the call reports failure; callers treat null as "no
        /// value".
        /// </summary>
        private string GetCMDValue(PlayerSDKLib.Player.kxIDD kxIDD)
        {
            KXCmdInfo1 kxCmd = new KXCmdInfo1();
            kxCmd.cmd = kxIDD.ToString();
            kxCmd.cmdlen = kxCmd.cmd.Length;
            bool isSuccess = this.player.HW_NET_KX_Command1(this.player.LoginHandle, ref kxCmd);
            if (isSuccess)
            {
                return kxCmd.str;
            }
            return null;
        }
        private string GetCMDValue1(PlayerSDKLib.Player.kxIDD kxIDD)
        {
            KXCmdInfo1 kxCmd = new KXCmdInfo1();
            kxCmd.cmd = kxIDD.ToString();
            kxCmd.cmdlen = kxCmd.cmd.Length;
            bool isSuccess = this.player.HW_NET_KX_Command1(this.player.LoginHandle, ref kxCmd);
            if (isSuccess)
            {
                return kxCmd.str;
            }
            return null;
        }
        /// <summary>
        /// value must not be null, because its Length is read before the call. The method returns
        /// the success flag from the command call.
        /// </summary>
        private bool SetCMDValue(PlayerSDKLib.Player.kxIDD kxIDD,string value)
        {
            KXCmdInfo1 kxCmd = new KXCmdInfo1();
            kxCmd.cmd = kxIDD.ToString();
            kxCmd.cmdlen = kxCmd.cmd.Length;
            kxCmd.str = value;
            kxCmd.strlen = value.Length;
            bool isSuccess = this.player.HW_NET_KX_Command1(this.player.LoginHandle, ref kxCmd);
            return isSuccess;
        }
        /// <summary>
        /// A gain reply of "Manual" selects index 0 and loads the manual gain value into its box.
        /// Any other reply triggers a second query for the gain mode: "AGC" selects index 1 and
        /// every other string selects 2. If that second query fails, the box keeps its selection.
        /// </summary>
        public void LoadGainManual()
        {
            PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo kxCmd = new PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo();
            kxCmd.cmd = PlayerSDKLib.Player.kxIDD.kxIDD_CAMERA_ID_GET_GAIN.ToString();
            kxCmd.cmdlen = kxCmd.cmd.Length;
            bool isSuccess = this.player.HW_NET_KX_Command(this.player.LoginHandle, ref kxCmd);
            if (isSuccess)
            {
                if (kxCmd.str != "Manual") 
                {
                    kxCmd = new PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo();
                    kxCmd.cmd = PlayerSDKLib.Player.kxIDD.kxIDD_CAMERA_ID_GET_GAINMODE.ToString();
                    kxCmd.cmdlen = kxCmd.cmd.Length;
                    isSuccess = this.player.HW_NET_KX_Command(this.player.LoginHandle, ref kxCmd);
                    if (isSuccess)
                    {                        
                        if (kxCmd.str=="AGC")
                        {
                            drop_CameraSetting_GAIN.SelectedIndex = 1;
                        }
                        else
                        {
                            drop_CameraSetting_GAIN.SelectedIndex = 2;
                        }
                    }                    
                }
                else
                {
                    drop_CameraSetting_GAIN.SelectedIndex = 0;
                    // The manual gain value is read using the SET_INFOEDBACK_MANUAL command name.
                    // DisPlayGainManual reads it the same way.
                    GetCommboxValue(Player.kxIDD.kxIDD_CAMERA_ID_SET_INFOEDBACK_MANUAL, "drop_CameraSetting_GAIN_MANUAL");
                    
                }
            }
            
        }

        /// <summary>
        /// Index 0 shows the manual gain box, refreshes it from the device and writes its index
        /// back. Any other index only hides it. The null checks make the call do nothing while the
        /// manual box does not exist yet.
        /// </summary>
        public void DisPlayGainManual()
        {
            if (drop_CameraSetting_GAIN.SelectedIndex == 0)
            {
                if (drop_CameraSetting_GAIN_MANUAL != null)
                {
                    this.drop_CameraSetting_GAIN_MANUAL.Visibility = Visibility.Visible;
                    GetCommboxValue(Player.kxIDD.kxIDD_CAMERA_ID_SET_INFOEDBACK_MANUAL, "drop_CameraSetting_GAIN_MANUAL");
                    SetCommboxValue(this.drop_CameraSetting_GAIN_MANUAL.Name, this.drop_CameraSetting_GAIN_MANUAL.SelectedIndex);
                }
            }
            else
            {
                if (drop_CameraSetting_GAIN_MANUAL != null)
                {
                    this.drop_CameraSetting_GAIN_MANUAL.Visibility = Visibility.Collapsed;
                }                
            }
        }
        /// <summary>
        /// 设置下拉框的值
        /// </summary>
        /// <param name="commboxName"></param>
        /// <param name="index"></param>
        public void SetCommboxValue(string commboxName, int index)
        {
            // Converts the index to the device string for this box. For example, index 2 becomes
            // the third value listed for the box's name, and it is sent under the command that
            // commandToApi holds for that name. A null string or a name missing from commandToApi
            // sends nothing and reports nothing; only a failed call shows the "error" box.
            string value = PlayerController.LanguageHelper.GetValueStrByIndex(commboxName, index);
            if (value != null)
            {
                if (!commandToApi.Keys.Contains(commboxName))
                {
                    return;
                }
                PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo kxCmd = new PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo();
                kxCmd.cmd = commandToApi[commboxName].ToString();
                kxCmd.cmdlen = commandToApi[commboxName].ToString().Length;
                kxCmd.str = value;
                kxCmd.strlen = kxCmd.str.Length;
                bool isSuccess = this.player.HW_NET_KX_Command(this.player.LoginHandle, ref kxCmd);
                if (isSuccess)
                {
                }
                else
                {
                    MessageBox.Show("error");
                }
            }
        }

        /// <summary>
        /// 选中更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Drop_SendToCamera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shared handler for boxes that send their value as soon as it changes. Nothing is
            // sent while isComboxLoad is set or when the box's name is in changeComboxList.
            if (isComboxLoad)
            {
                return;
            }
            ComboBox curBox = (ComboBox)sender;
            if (changeComboxList.Contains(curBox.Name)) { return; };
            // RemovedItems is empty when a box gets its first selection, so that first selection
            // is never sent. A cleared selection (-1) is not sent either.
            if (e.RemovedItems.Count > 0)
            {
                if (curBox.SelectedIndex != -1)
                {
                    SetCommboxValue(curBox.Name, curBox.SelectedIndex);
                }
            }
        }
        /// <summary>
        /// Unlike load_drop_CameraSetting_FOCUSAREA, this shows the child box and AreaImag for
        /// index 1 only and hides them for every other index. It then sends the new value.
        /// </summary>
        private void drop_CameraSetting_FOCUSAREA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox curBox = (ComboBox)sender;
            if (e.RemovedItems.Count > 0)
            {
                if (curBox.SelectedIndex != -1)
                {
                    if (curBox.SelectedIndex == 1)
                    {
                        drop_CameraSetting_FOCUSAREA_Chlid.Visibility = Visibility.Visible;
                        AreaImag.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        drop_CameraSetting_FOCUSAREA_Chlid.Visibility = Visibility.Collapsed;
                        AreaImag.Visibility = Visibility.Collapsed; ;
                    }
                    SetCommboxValue(curBox.Name, curBox.SelectedIndex);
                }
            }
        }

        private void Cmb_CameraSet_AFSETTING_SelectionChanged1(object sender, SelectionChangedEventArgs e)
        {

        }
        private void Drop_CameraSetting_GAIN_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Visibility is updated on every change, including the first one. For index 0,
            // DisPlayGainManual writes the manual box's value. The gain box's own index is sent
            // only for the other indices.
            this.DisPlayGainManual();
            if (e.RemovedItems.Count > 0)
            {
                if (drop_CameraSetting_GAIN.SelectedIndex != -1 && drop_CameraSetting_GAIN.SelectedIndex != 0)
                {
                    SetCommboxValue(drop_CameraSetting_GAIN.Name, drop_CameraSetting_GAIN.SelectedIndex);
                }
            }
        }
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Fills the shared vifModel. But_ONVIFSAVE_Click later edits it and sends it back whole,
        /// so members not shown on the page keep the values read here. The RTSP port comes from a
        /// separate app-ports struct.
        /// </summary>
        public  void LoadOnvif()
        {
            bool isSuccess = this.player.HW_NET_SET_GetOnvif(player.LoginHandle, ref vifModel);
            // Enable 1 maps to index 0 and anything else to index 1. But_ONVIFSAVE_Click maps back the
            // same way.
            this.cmb_OnvifEeable.SelectedIndex = vifModel.Enable == 1 ? 0 : 1;
            this.txt_OnvifPwd.Text = vifModel.Password;
            this.txt_OnvifUserName.Text = vifModel.Name;
            _kx_tAppPorts _KX_TAPPPORTS = new _kx_tAppPorts();
            isSuccess = this.player.HW_NET_SET_GetAppPorts(player.LoginHandle, ref _KX_TAPPPORTS);
            this.txt_RstpSvrPort.Text = _KX_TAPPPORTS.rstp_svr_port+"";
        }
        /// <summary>
        /// Blocks any typed text that contains a character other than a digit, '.' or '-'. For
        /// example, "7" is accepted and "a" is rejected.
        /// </summary>
        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[^0-9.-]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// 把对象映射到ui
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="from"></param>
        /// <param name="prefix"></param>
        public void setTxtValue<T>(T from, string prefix)
        {
            // Goes through every public field of T and looks for a control named prefix plus field
            // name; a field Name with prefix "txt_gb_" looks for txt_gb_Name. Only TextBox matches
            // are filled, null values become empty text, and other fields are skipped.
            System.Reflection.FieldInfo[] fin = typeof(T).GetFields();
            foreach (System.Reflection.FieldInfo fi in fin)
            {
                string uiName = prefix + fi.Name;
                object uiObj = this.FindName(uiName);
                if (uiObj is TextBox)
                {
                    TextBox objItem = (TextBox)uiObj;
                    var value = fi.GetValue(from);
                    if (value != null)
                    {
                        objItem.Text = value.ToString();
                    }
                    else
                    {
                        objItem.Text = "";
                    }
                }
            }
        }
        /// <summary>
        /// The field's text is parsed as an int and used as the selected index, and a null value
        /// selects index 0. Text that is not an integer throws FormatException.
        /// </summary>
        public void setDropValue<T>(T from, string prefix)
        {
            System.Reflection.FieldInfo[] fin = typeof(T).GetFields();
            foreach (System.Reflection.FieldInfo fi in fin)
            {
                string uiName = prefix + fi.Name;
                object uiObj = this.FindName(uiName);
                if (uiObj is ComboBox)
                {
                    var value = fi.GetValue(from); ;
                    ComboBox objItem = (ComboBox)uiObj;
                    if (value != null)
                    {
                        objItem.SelectedIndex = int.Parse(value.ToString());
                    }
                    else
                    {
                        objItem.SelectedIndex = 0;
                    }
                }
            }
        }


        /// <summary>
        /// 把ui映射到对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="from"></param>
        /// <param name="txtPrefix"></param>
        /// <param name="dropPrefix"></param>
        /// <returns></returns>
        public T getTxtValue<T>(T from, string txtPrefix,string dropPrefix)
        {
            Newtonsoft.Json.Linq.JObject jo =  new JObject();
            System.Reflection.FieldInfo[] lstInfo = from.GetType().GetFields();
            foreach (var fieldInfo in lstInfo)
            {
                string uiName = txtPrefix + fieldInfo.Name;
                object uiObj = this.FindName(uiName);
                if(uiObj==null){
                    uiName = dropPrefix + fieldInfo.Name;
                    uiObj = this.FindName(uiName);
                }
                if (uiObj is TextBox)
                {
                    TextBox objValue = (TextBox)uiObj;
                    if (fieldInfo.GetType().Name == "UInt32")
                    {
                        uint value = uint.Parse(objValue.Text);
                        jo[fieldInfo.Name] = value;
                    }
                    else
                    {
                        jo[fieldInfo.Name] = objValue.Text;
                    }
                }
                else if (uiObj is ComboBox)
                {
                    ComboBox objValue = (ComboBox)uiObj;
                    // A combo box's index is stored as uint. An empty selection (-1) makes
                    // uint.Parse throw OverflowException.
                    uint value = uint.Parse(objValue.SelectedIndex.ToString());
                    jo[fieldInfo.Name] = value;
                }
            }
            string json =  JsonConvert.SerializeObject(jo);
            return JsonConvert.DeserializeObject<T>(json);
        }
        /// <summary>
        /// Works on public properties, not fields. Each property that has a ComboBox named prefix
        /// plus property name gets the box's index as a uint, and from is returned.
        /// </summary>
        public T getDropValue<T>(T from,  string prefix)
        {
            System.Reflection.PropertyInfo[] pinfo = from.GetType().GetProperties();
            foreach (var prop in pinfo)
            {
                string uiName = prefix + prop.Name;
                object uiObj = this.FindName(uiName);
                if (uiObj is ComboBox)
                {

                    ComboBox objValue = (ComboBox)uiObj;
                    uint value = uint.Parse(objValue.SelectedIndex.ToString());
                    prop.SetValue(from, value);
                }
            }
            return from;
        }
        /// <summary>
        /// Reads into a local struct, so gbModel is not changed here.
        /// </summary>
        public void LoadGB()
        {
            PlayerSDKLib.SDKWrapper.HowellSDK.TGBInfo gbInfo = new PlayerSDKLib.SDKWrapper.HowellSDK.TGBInfo();
            bool isSuccess = this.player.HW_NET_SET_GetGB(player.LoginHandle, ref gbInfo);
            if (isSuccess)
            {
                this.setTxtValue(gbInfo,"txt_gb_");
                this.setDropValue(gbInfo, "drop_gb_");
                // setDropValue has already set drop_gb_enable to the raw enable value. This
                // replaces it with the inverted mapping: enable 1 gives index 0, and anything else
                // gives index 1.
                this.drop_gb_enable.SelectedIndex = gbInfo.enable == 1 ? 0 : 1;
            }
        }

        /// <summary>
        /// Builds a DateTime from the year through second fields, leaving out milliseconds and day
        /// of week. A value out of range, such as month 0, makes the constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void loadCameraTime()
        {
            SYSTEMTIME _TIME = new SYSTEMTIME();
            bool isSuccess = this.player.HW_NET_SET_GetSystime(player.LoginHandle, ref _TIME);
            if (isSuccess)
            {
                DateTime cameraTime = new DateTime((int)_TIME.wYear,
                     (int)_TIME.wMonth,
                     (int)_TIME.wDay,
                     (int)_TIME.wHour,
                     (int)_TIME.wMinute,
                     (int)_TIME.wSecond
                    );
                endDateTime.SetDateTime(cameraTime);
            }
        }
        public void loadTimeZone()
        {
            KXTimeZone _ZONE = new KXTimeZone();
            bool isSuccess = this.player.HW_NET_SET_GetTimeZone(player.LoginHandle, ref _ZONE);
            if (isSuccess)
            {
                // The device's zone string is looked up among the box's values. An unmatched
                // string leaves the current selection.
                int index = PlayerController.LanguageHelper
                        .GetValueIndexByStr(drop_TIMEZONE.Name, _ZONE.tz);
                if (index != -1)
                {
                    drop_TIMEZONE.SelectedIndex = index;
                }                
            }
        }

        #endregion

        /// <summary>
        /// vifModel is updated from the fields before the port is checked. A rejected port
        /// therefore leaves the edits in memory without sending them.
        /// </summary>
        private void But_ONVIFSAVE_Click(object sender, RoutedEventArgs e)
        {
            vifModel.Name = txt_OnvifUserName.Text.Trim();
            vifModel.Password = txt_OnvifPwd.Text.Trim();           
            vifModel.Enable = cmb_OnvifEeable.SelectedIndex == 0 ? 1 : 0;
            int rstpSvrPort = 0;
            // Text that is not a number shows the same range message as a number out of range, and
            // focus returns to the port field.
            if (!int.TryParse(txt_RstpSvrPort.Text, out rstpSvrPort))
            {
                string info = string.Format(PlayerController.LanguageHelper.GetMsgTip("MaxAndMin"), 1024, 65534);
                MessageBox.Show(info);
                txt_RstpSvrPort.Focus();
                return ;
            }
            // 554 is always accepted, and every other port must be within 1024 to 65534. For
            // example, 80 is rejected and 8554 is accepted.
            if(rstpSvrPort!=554) {
                if (rstpSvrPort < 1024 || rstpSvrPort > 65534)
                {
                    string info = string.Format(PlayerController.LanguageHelper.GetMsgTip("MaxAndMin"), 1024, 65534);
                    MessageBox.Show(info);
                    txt_RstpSvrPort.Focus();
                    return;
                }
            }
            // A failed ONVIF write shows an error but does not stop the port write that follows.
            bool isSuccess = this.player.HW_NET_SET_SetOnvif(player.LoginHandle, ref vifModel);
            if (isSuccess)
            {
            }
            else
            {
                MessageBox.Show(PlayerController.LanguageHelper.GetMsgTip("Error"));
            }
            _kx_tAppPorts _KX_TAPPPORTS = new _kx_tAppPorts();
            // The current ports are read first, so only rstp_svr_port changes when the struct is
            // written back.
            this.player.HW_NET_SET_GetAppPorts(player.LoginHandle, ref _KX_TAPPPORTS);
            _KX_TAPPPORTS.rstp_svr_port = rstpSvrPort;
            isSuccess = this.player.HW_NET_SET_SetAppPorts(player.LoginHandle, ref _KX_TAPPPORTS);
            if (!isSuccess)
            {
                MessageBox.Show(PlayerController.LanguageHelper.GetMsgTip("Error"));
            }

        }

     
        private void But_GBSAVE_Click(object sender, RoutedEventArgs e)
        {            
            PlayerSDKLib.SDKWrapper.HowellSDK.TGBInfo gbInfo = new PlayerSDKLib.SDKWrapper.HowellSDK.TGBInfo();
            // A fresh struct is filled from the txt_gb_ and drop_gb_ controls. Members with no
            // control come out at their defaults.
            gbInfo = this.getTxtValue(gbInfo, "txt_gb_", "drop_gb_");
            //补全一个之前的字段
            gbInfo.reserved = this.gbModel.reserved;
            // gbModel is replaced before the device call. Even if the write fails,
            // But_GBREVERT_Click will then show these unsent values.
            this.gbModel = gbInfo;

            // getTxtValue took drop_gb_enable's raw index. This reverses it to the device's
            // meaning: index 0 becomes enable 1, and any other index becomes 0.
            this.gbModel.enable = this.drop_gb_enable.SelectedIndex == 0 ? 1 : 0;
            bool isSuccess = this.player.HW_NET_SET_SetGB(player.LoginHandle, ref this.gbModel);
            if (isSuccess)
            {
                MessageBox.Show(PlayerController.LanguageHelper.GetMsgTip("SaveImagSuccess"));
            }
            else
            {
                MessageBox.Show(PlayerController.LanguageHelper.GetMsgTip("Error"));
            }            
        }

        
        /// <summary>
        /// Reads the current GB settings into gbModel, clears only enable, and writes the struct
        /// back, so all other members keep their device values.
        /// </summary>
        public void SetDeDefaultGB28181()
        {
            this.player.HW_NET_SET_GetGB(player.LoginHandle, ref this.gbModel);
            this.gbModel.enable = 0;
            this.player.HW_NET_SET_SetGB(player.LoginHandle, ref this.gbModel);

        }
        /// <summary>
        /// Shows the default member values of a new TGBInfo, with enable 0 selecting index 1.
        /// Nothing is sent until the save button is pressed.
        /// </summary>
        private void But_GBDEFAULT_Click(object sender, RoutedEventArgs e)
        {
            TGBInfo temp = new TGBInfo();
            this.setTxtValue(temp, "txt_gb_");
            this.setDropValue(temp, "drop_gb_");
            this.drop_gb_enable.SelectedIndex = temp.enable == 1 ? 0 : 1;
        }

        /// <summary>
        /// Shows gbModel, which holds the values from the last save or from SetDeDefaultGB28181.
        /// </summary>
        private void But_GBREVERT_Click(object sender, RoutedEventArgs e)
        {
            this.setTxtValue(this.gbModel, "txt_gb_");
            this.setDropValue(this.gbModel, "drop_gb_");
            this.drop_gb_enable.SelectedIndex = this.gbModel.enable == 1 ? 0 : 1;
        }

        /// <summary>
        /// sName is used as a key into commandToApi. The value is sent as decimal text, so 50 is
        /// sent as "50", and a failed call gives no message.
        /// </summary>
        public void SetSlider(string sName, int value)
        {
            PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo kxCmd = new PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo();
            kxCmd.cmd = commandToApi[sName].ToString();
            kxCmd.cmdlen = commandToApi[sName].ToString().Length;
            kxCmd.str = value.ToString();
            kxCmd.strlen = kxCmd.str.Length;
            bool isSuccess = this.player.HW_NET_KX_Command(this.player.LoginHandle, ref kxCmd);
            if (isSuccess)
            {
                
            }
        }
        /// <summary>
        /// sName must name a Slider on this page. A reply that is not an integer leaves the slider
        /// unchanged.
        /// </summary>
        public void LoadSlider(PlayerSDKLib.Player.kxIDD kxIDD, string sName)
        {
            PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo kxCmd = new PlayerSDKLib.SDKWrapper.HowellSDK.KXCmdInfo();
            kxCmd.cmd = kxIDD.ToString();
            kxCmd.cmdlen = kxCmd.cmd.Length;
            bool isSuccess = this.player.HW_NET_KX_Command(this.player.LoginHandle, ref kxCmd);
            if (isSuccess)
            {
                Slider sd = (Slider)this.FindName(sName);
                int value=0;
                if (Int32.TryParse(kxCmd.str,out value))
                {
                    sd.Value = value;
                }
            }
        }

        /// <summary>
        /// At or below Minimum, the slider is clamped and nothing is sent. Otherwise it moves down
        /// one step and the new value is sent.
        /// </summary>
        private void But_BRIGHTNESS1_Click(object sender, RoutedEventArgs e)
        {
            Slider sd = Slider_BRIGHTNESS;
            if (sd.Value <= sd.Minimum)
            {
                sd.Value = sd.Minimum;
            }
            else
            {
                sd.Value--;
                SetSlider("Slider_BRIGHTNESS", int.Parse(sd.Value.ToString()));
            }
        }

        /// <summary>
        /// At or above Maximum, the slider is clamped and nothing is sent. Otherwise it moves up
        /// one step and the new value is sent.
        /// </summary>
        private void But_BRIGHTNESS2_Click(object sender, RoutedEventArgs e)
        {
            Slider sd = Slider_BRIGHTNESS;
            if (sd.Value >= sd.Maximum)
            {
                sd.Value = sd.Maximum;
            }
            else
            {
                sd.Value++;
                SetSlider("Slider_BRIGHTNESS", int.Parse(sd.Value.ToString()));
            }
        }

        private void Slider_CONTRAST_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
           
        }

        private void Slider_BRIGHTNESS_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            
        }

        private void Slider_BRIGHTNESS_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            
        }

        private void Slider_BRIGHTNESS_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
          
        }

        /// <summary>
        /// A change whose previous value is 0 is not sent. So when a slider still at 0 gets its
        /// first value, no command goes to the device.
        /// </summary>
        private void Slider_BRIGHTNESS_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.OldValue == 0)
            {
                return;
            }
          
            Slider slider = (Slider)sender;           
            // The value is parsed from its text form, so only whole numbers work. A value such as
            // 49.5 makes int.Parse throw FormatException.
            int value = int.Parse(slider.Value.ToString());
            this.SetSlider(slider.Name, value);            
        }

        /// <summary>
        /// Unlike the brightness buttons, this sends the value even when the slider is already
        /// clamped at Minimum.
        /// </summary>
        private void But_CONTRAST1_Click(object sender, RoutedEventArgs e)
        {
            Slider sd = Slider_CONTRAST;
            if (sd.Value <= sd.Minimum)
            {
                sd.Value = sd.Minimum;
            }
            else
            {
                sd.Value--;                 
            }
            SetSlider("Slider_CONTRAST", int.Parse(sd.Value.ToString()));
        }

        /// <summary>
        /// Only moves the slider up one step within its range. This method sends no command itself.
        /// </summary>
        private void But_CONTRAST2_Click(object sender, RoutedEventArgs e)
        {
            Slider sd = Slider_CONTRAST;
            if (sd.Value >= sd.Maximum)
            {
                sd.Value = sd.Maximum;
            }
            else
            {
                sd.Value++;               
            }
        }

        /// <summary>
        /// Moves the saturation slider down one step, or clamps it at Minimum. No command is sent
        /// from here.
        /// </summary>
        private void But_SATURATION_Click(object sender, RoutedEventArgs e)
        {
            Slider sd = Slider_SATURATION;
            if (sd.Value <= sd.Minimum)
            {
                sd.Value = sd.Minimum;
            }
            else
            {
                sd.Value--;              
            }
        }

        /// <summary>
        /// Moves the saturation slider up one step, or clamps it at Maximum. No command is sent
        /// from here.
        /// </summary>
        private void But_SATURATION2_Click(object sender, RoutedEventArgs e)
        {
            Slider sd = Slider_SATURATION;
            if (sd.Value >= sd.Maximum)
            {
                sd.Value = sd.Maximum;
            }
            else
            {
                sd.Value++;               
            }
        }

        /// <summary>
        /// Moves the sharpness slider down one step, or clamps it at Minimum. No command is sent
        /// from here.
        /// </summary>
        private void But_SHARPNESS1_Click(object sender, RoutedEventArgs e)
        {
            Slider sd = Slider_SHARPNESS;
            if (sd.Value <= sd.Minimum)
            {
                sd.Value = sd.Minimum;
            }
            else
            {
                sd.Value--;                
            }
        }

        /// <summary>
        /// Moves the sharpness slider up one step, or clamps it at Maximum. No command is sent from
        /// here.
        /// </summary>
        private void But_SHARPNESS2_Click(object sender, RoutedEventArgs e)
        {
            Slider sd = Slider_SHARPNESS;
            if (sd.Value >= sd.Maximum)
            {
                sd.Value = sd.Maximum;
            }
            else
            {
                sd.Value++;                
            }
        }

        /// <summary>
        /// Sends the fixed string "Custom1" through SET_WA. LoadWb shows this button only when
        /// white balance index 1 is selected.
        /// </summary>
        private void But_WHITEBALANCE_chlider1_Click(object sender, RoutedEventArgs e)
        {
            SetCMDValue(Player.kxIDD.kxIDD_CAMERA_ID_SET_WA, "Custom1");           
        }

        /// <summary>
        /// Sends the fixed string "Custom2" through SET_WA. LoadWb shows this button only when
        /// white balance index 2 is selected.
        /// </summary>
        private void But_WHITEBALANCE_chlider2_Click(object sender, RoutedEventArgs e)
        {
            SetCMDValue(Player.kxIDD.kxIDD_CAMERA_ID_SET_WA, "Custom2");
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
