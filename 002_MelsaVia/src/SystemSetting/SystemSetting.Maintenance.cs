/*
 * Reads device settings into export objects, moves files to and from the device over the SDK's
 * chunked KX setting exchange, and runs firmware upgrades for two package formats. Process is
 * driven by the g_info fields and the shared isDoing flag: the caller sets both before the call,
 * and each loop in Process watches isDoing and clears it to stop. Both upgrade paths send the
 * package from a worker thread behind a modal ThreadLoadingWindow2, then poll the device and end
 * by restarting the program through GoLogin. The remaining handlers save recording and snapshot
 * folders and on/off choices through business.SaveSystemInfo. They also switch the stream and
 * frame-rate lists between the index-0 set and the PAL set.
 */
using MelsaVia.Business;
using MelsaVia.PlayerController;
using static PlayerSDKLib.SDKWrapper.HowellSDK;
using PlayerSDKLib.Player;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using System.Runtime.InteropServices;
using WpfResourceToolkit.Windows;
using MelsaVia.SystemSetting.SysSetting;
using System.Diagnostics;
using WpfResourceToolkit.Controls;
using System.Windows.Threading;
using System.IO;
using System.Timers;
using System.Threading.Tasks;
using System.IO.Compression;
using Newtonsoft.Json;

namespace MelsaVia.SystemSetting
{
    /// <summary>
    /// SystemSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetting : Page
    {
        #region 获取XACTi类型
        /// <summary>
        /// 获取Xacti的白平衡色温
        /// </summary>
        /// <returns></returns>
        public List<DorleroConfigCmd> GetDorleroValue_WBColorTemp(string model)
        {
            // The first entry holds the given model value under the WBColorTemp ID. SetCMDValue
            // sends that value to the device before the two GetDorleroValue reads run, so the list
            // is always ordered as the sent value first, then the two read results.
            List<DorleroConfigCmd> list = new List<DorleroConfigCmd>();
            list.Add(new DorleroConfigCmd() { CmdName = kxIDD.IDD_Dorlero_3A_WBColorTemp, Value = model });
            SetCMDValue(kxIDD.IDD_Dorlero_3A_WBColorTemp, model);
            list.Add(GetDorleroValue(kxIDD.IDD_Dorlero_ColorAdj_RGain, kxIDD.IDD_Dorlero_ColorAdj_Set));
            list.Add(GetDorleroValue(kxIDD.IDD_Dorlero_ColorAdj_BGain, kxIDD.IDD_Dorlero_ColorAdj_GGain));
            return list;
        }
        #endregion
        #region 获取OSD叠加字符串
        /// <summary>
        /// 获取OSD叠加字符串
        /// </summary>
        /// <returns></returns>
        public List<HowellConfigItem> GetOSDConfig()
        {
            // Builds eight items, each named by an OSD show ID and valued by a live GetCMDValue
            // read of a different ID. Each call therefore makes eight device reads, in this fixed
            // order.
            List<HowellConfigItem> OSDlist = new List<HowellConfigItem>();

            // Unlike the other seven, the title item's value comes from the title text ID and not
            // from an on-flag ID.
            OSDlist.Add(new HowellConfigItem()
            {
                Name = kxIDD.IDD_OSD_Show_Title,
                Value = GetCMDValue(kxIDD.IDD_OSD_Title_Text)
            });

            OSDlist.Add(new HowellConfigItem()
            {
                Name = kxIDD.IDD_OSD_Title_Show_Time
                                                                                                                                                     ,
                Value = GetCMDValue(kxIDD.IDD_OSD_Title_Time_On)
            });

            OSDlist.Add(new HowellConfigItem()
            {
                Name = kxIDD.IDD_OSD_Title_Show_Week,
                Value = GetCMDValue(kxIDD.IDD_OSD_Title_Week_On)
            });

            OSDlist.Add(new HowellConfigItem()
            {
                Name = kxIDD.IDD_OSD_Show_Battery,
                Value = GetCMDValue(kxIDD.IDD_OSD_Battery_On)
            });

            OSDlist.Add(new HowellConfigItem()
            {
                Name = kxIDD.IDD_OSD_Show_Motion,
                Value = GetCMDValue(kxIDD.IDD_OSD_Motion_On)
            });

            OSDlist.Add(new HowellConfigItem()
            {
                Name = kxIDD.IDD_OSD_Show_Timetag,
                Value = GetCMDValue(kxIDD.IDD_OSD_Timetag_On)
            });

            OSDlist.Add(new HowellConfigItem()
            {
                Name = kxIDD.IDD_OSD_Show_SpeedGS,
                Value = GetCMDValue(kxIDD.IDD_OSD_Speed_GPS_On)
            });

            OSDlist.Add(new HowellConfigItem()
            {
                Name = kxIDD.IDD_OSD_Show_SpeedIMU,
                Value = GetCMDValue(kxIDD.IDD_OSD_Speed_IMU_On)
            });


            return OSDlist;
        }
        #endregion

        #region 获取配置器
        /// <summary>
        /// 获取配置器
        /// </summary>
        /// <returns></returns>
        public HowellConfig GetHowellConfigs()
        {
            //NTP信息
            player.HW_NET_SET_GetNTPInfo(player.LoginHandle, ref ntp_Info_T);

            // The NTP, network, ONVIF and encode results are filled by reference into the page
            // fields ntp_Info_T, tNetworkSetInfo, vifModel and encode. Each call overwrites what
            // an earlier call left in those fields before they are copied into howellConfig.
            HowellConfig howellConfig = new HowellConfig();
            TGBInfo GBInfo = new TGBInfo();

            //获取平安城市配置
            bool ret = player.HW_NET_SET_GetGB(player.LoginHandle, ref GBInfo);

            //获取网络配置
            tNetworkSetInfo = new tNetworkSetInfo();
            player.HW_NET_SET_GetNetworkSetting(player.LoginHandle, ref tNetworkSetInfo);

            // 获取多码流配置
            ret = player.HW_NET_SET_GetOnvif(player.LoginHandle, ref vifModel);

            ret = player.HW_NET_SET_GetEncodeInfoNew(player.LoginHandle, ref encode);

            howellConfig.NETWORK = tNetworkSetInfo;

            howellConfig.GB2881 = GBInfo;
            SystemInfo systemInfo = business.GetSystemInfo();
            // IPaddress is set to null on the object returned by GetSystemInfo before it is
            // attached, so the exported IMAGESETING carries no IP address.
            systemInfo.IPaddress = null;
            howellConfig.IMAGESETING = systemInfo;
            howellConfig.ONVIF = vifModel;
            howellConfig.OSD = GetOSDConfig();
            // DEVICEINTO receives the NTP info read at the top of the method.
            howellConfig.DEVICEINTO = ntp_Info_T;
            howellConfig.VIDEO = encode;

            // App ports are read last, into a fresh local struct rather than a page field.
            _kx_tAppPorts appPorts = new _kx_tAppPorts();

            player.HW_NET_SET_GetAppPorts(player.LoginHandle, ref appPorts);

            howellConfig._Kx_TAppPorts = appPorts;

            return howellConfig;
        }
        #endregion

        #region 上传配置文件、下载配置文件

        /// <summary>
        /// 根据传入的路径，生成文件(固件升级)
        /// </summary>
        /// <param name="path"></param>
        /// <returns>true when the transfer ran to its end</returns>
        private bool Process(string path)
        {
            // Needs g_info.ncmdtype, cmd and memmaxlen set and isDoing true. If isDoing is false
            // on a read type, the file at path is still created or emptied and the method returns
            // false.
            g_info.fileinfo = path;

            // Types 3, 4 and 5 read data from the device into the file at path, and type 2 sends
            // the file at path to the device. Any other type only stores the path and returns false.
            if (g_info.ncmdtype == 3 || g_info.ncmdtype == 4 || g_info.ncmdtype == 5)
            {
                // bdirect is 0 on this reading path and 1 on the upload path below. cmd names what
                // to fetch, for example DownloadLog from the log export.
                KXSettingInfo GetConfigInfoCmd = new KXSettingInfo();

                GetConfigInfoCmd.cmd = g_info.cmd;
                GetConfigInfoCmd.cmdlen = GetConfigInfoCmd.cmd.Length;
                GetConfigInfoCmd.bdirect = 0;
                GetConfigInfoCmd.nstatus = DT_Status_E.STATUS_REQUEST;
                if (!player.HW_NET_KX_Setting(player.LoginHandle, ref GetConfigInfoCmd))
                {
                    this.isDoing = false;
                    return false;
                }

                // Handshake: polls once a second with STATUS_PROCESS. TURN, or any status not
                // tested here, keeps polling, DONE moves on to the data phase and ABORT returns
                // false. A failed call clears isDoing, so the data loop is skipped. There is no
                // time limit, so only one of these outcomes ends the loop.
                while (isDoing)
                {
                    Thread.Sleep(1000);
                    GetConfigInfoCmd.nstatus = DT_Status_E.STATUS_PROCESS;
                    // The polling calls go through the statically imported
                    // HowellSDK.HW_NET_KX_Setting instead of through player, with the same login
                    // handle.
                    if (!HW_NET_KX_Setting(player.LoginHandle, ref GetConfigInfoCmd))
                    {
                        this.isDoing = false;
                        break;
                    }
                    if (DT_Status_E.STATUS_TURN == GetConfigInfoCmd.nstatus)
                    {
                        continue;
                    }
                    else if (DT_Status_E.STATUS_DONE == GetConfigInfoCmd.nstatus)
                    {
                        break;
                    }
                    else if (DT_Status_E.STATUS_ABORT == GetConfigInfoCmd.nstatus)
                    {
                        this.isDoing = false;
                        return false;
                    }
                }
                #region 导出xml
                // File.Create empties a file already there. The file is opened even when the
                // handshake above cleared isDoing, and then nothing is written to it.
                FileStream pFile = File.Create(path);
                bool done = false;

                // Data phase: every 300 ms it asks for the next block with STATUS_GETDATA, appends
                // databuf from 0 to strlen to the file, and flushes after each block.
                while (isDoing)
                {
                    Thread.Sleep(300);
                    GetConfigInfoCmd.nstatus = DT_Status_E.STATUS_GETDATA;
                    if (!HW_NET_KX_Setting(player.LoginHandle, ref GetConfigInfoCmd))
                    {
                        this.isDoing = false;
                        break;
                    }
                    pFile.Write(GetConfigInfoCmd.databuf, 0, GetConfigInfoCmd.strlen);
                    pFile.Flush();
                    // The last block is the one whose noffset + strlen equals datalen. For
                    // example, datalen 5000 with a block at noffset 4096 and strlen 904 gives
                    // 5000, which sets done.
                    if (GetConfigInfoCmd.datalen == (GetConfigInfoCmd.noffset + GetConfigInfoCmd.strlen))
                    {
                        this.isDoing = false;
                        done = true;
                        break;
                    }
                }
                #endregion

                // done is true only when the last block arrived. A failed call returns false and
                // leaves the partial file at path.
                pFile.Close();
                return done;
            }



            else if (g_info.ncmdtype == 2)
            {
                // Upload path: sends the file at path to the device under the UploadSetting
                // command.
                FileStream pFile = File.OpenRead(path);

                pFile.Seek(0, SeekOrigin.End); //文件尾
                int datalen = (int)pFile.Length;

                pFile.Seek(0, SeekOrigin.Begin);//文件头

                // Files larger than 768 * 1024 = 786,432 bytes are refused before anything is
                // sent.
                if (datalen > 768 * 1024)
                {
                    this.isDoing = false;
                    return false;
                }

                int nOffset = 0;
                int idx = 0;


                KXSettingInfo PostInfoCmd = new KXSettingInfo();
                PostInfoCmd.cmd = "UploadSetting";
                PostInfoCmd.cmdlen = PostInfoCmd.cmd.Length;
                PostInfoCmd.bdirect = 1;
                PostInfoCmd.nstatus = DT_Status_E.STATUS_REQUEST;
                // datalen gives the device the total file size in the request, before any data is
                // sent.
                PostInfoCmd.datalen = datalen; //数据长度，特别注意

                //请求上传
                if (!HW_NET_KX_Setting(player.LoginHandle, ref PostInfoCmd))
                {
                    this.isDoing = false;
                    return false;
                }

                // Data is sent only if the device answers the request with STATUS_READY. Any other
                // status ends the upload with false.
                if (!(DT_Status_E.STATUS_READY == PostInfoCmd.nstatus))
                {
                    isDoing = false;
                    return false;
                }

                //upload mem maxlen 
                nOffset = 0;
                idx = 0;

                //send data
                while (isDoing)
                {
                    if (pFile.Read(PostInfoCmd.databuf, idx, 1) == 0)
                    {
                        break;
                    }

                    idx++;
                    if (idx == g_info.memmaxlen)
                    {
                        PostInfoCmd.noffset = nOffset;
                        PostInfoCmd.strlen = g_info.memmaxlen;
                        PostInfoCmd.nstatus = DT_Status_E.STATUS_GETDATA;
                        if (!HW_NET_KX_Setting(player.LoginHandle, ref PostInfoCmd))
                        {
                            isDoing = false;
                            break;
                        }

                        idx = 0;
                        nOffset += g_info.memmaxlen;
                    }
                }

                pFile.Close();

                // Sends the partial last block of idx bytes at nOffset, which is 452 bytes at 2048
                // in the example above. It is skipped when the file length is an exact multiple of
                // memmaxlen, because idx is then 0.
                if (isDoing && idx > 0)
                {
                    PostInfoCmd.noffset = nOffset;
                    PostInfoCmd.strlen = idx;
                    PostInfoCmd.nstatus = DT_Status_E.STATUS_GETDATA;
                    if (!HW_NET_KX_Setting(player.LoginHandle, ref PostInfoCmd))
                    {
                        isDoing = false;
                    }

                    nOffset += idx;
                }


                //finish loop
                while (this.isDoing)
                {
                    Thread.Sleep(5000);
                    PostInfoCmd.nstatus = DT_Status_E.STATUS_PROCESS;
                    var ret = HW_NET_KX_Setting(player.LoginHandle, ref PostInfoCmd);

                    if (PostInfoCmd.nstatus == DT_Status_E.STATUS_OK)
                    {
                        isDoing = false;
                    }
                    if (!ret || DT_Status_E.STATUS_ABORT == PostInfoCmd.nstatus)
                    {
                        isDoing = false;
                    }
                    Console.WriteLine(PostInfoCmd.nstatus + ret.ToString() + PostInfoCmd.uuidstr);
                }
                return PostInfoCmd.nstatus == DT_Status_E.STATUS_OK;
            }
            return false;
        }
        #endregion

        #region 固件升级

        #region 业务逻辑
        /// <summary>
        /// 固化升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void But_FWUPDATE_Click(object sender, RoutedEventArgs e)
        {


            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Multiselect = true;
            // The upgrade clock starts before the file dialog opens. Time spent choosing the file
            // therefore counts against HowellUplodeTimeOut and against the 1800 s limit in
            // BrilanixCheack.
            UpLoadStartTime = DateTime.Now;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Multiselect is enabled, but only FileName, the first selected file, is used.
                var sFileName = openFileDialog.FileName;
                var nameParts = sFileName.Split('.');
                int partCount = nameParts.Length;
                // The path from this test is chosen from the dot-separated parts, ignoring case.
                // fw.tar.gz splits into fw, tar and gz and goes to HowellUpgrade, as does any name
                // ending in .gz or whose second-to-last part is tar. A name ending in .dat goes to
                // BrilaNixUpgrade.
                if (partCount > 1 && (nameParts[partCount - 2].ToUpper() == "TAR" || nameParts[partCount - 1].ToUpper() == "GZ"))
                {
                    HowellUpgrade(sFileName);

                    // HowellUpgrade returns only after its modal window closes or after an early
                    // error message, so the device config is read afterwards. oldVerson keeps the
                    // part of reserve before the first underscore.
                    tDevConfig config = new tDevConfig();
                    player.HW_NET_SET_GetDevConfig(player.LoginHandle, ref config);

                    oldVerson = config.reserve.Split('_')[0];

                }
                else if (nameParts[partCount - 1].ToUpper() == "DAT")
                {

                    BrilaNixUpgrade(sFileName);

                    // Read only after the BrilaNixUpgrade dialog has closed.
                    oldVerson = GetCMDValue(kxIDD.IDD_Version);

                }
                else
                {
                    MessageBox.Show("请选择正确的升级包");
                }


            }
        }

        /// <summary>
        /// tar.gz 升级包升级
        /// </summary>
        /// <param name="filePath"></param>
        private void HowellUpgrade(string filePath)
        {
            // The window is created up front so the polling thread below can change its tips and
            // cancel setting.
            var win = new WpfResourceToolkit.Windows.ThreadLoadingWindow2();

            if (!File.Exists(filePath))
            {
                MessageBox.Show("升级文件不存在: " + filePath);
                return;
            }

            int state = -1;
            // Three checks must pass before the polling thread starts: the request call succeeds,
            // the device reports state 0, and the file is sent. Each failure shows a message and
            // returns without opening the window.
            var ret = player.HW_NET_SET_UpgradeRequest(player.LoginHandle, ref state);
            if (!ret)
            {
                MessageBox.Show("请求升级失败");
            }
            else if (state != 0)
            {
                MessageBox.Show($"当前DVR正在被操作，无法升级，请稍后再进行升级。!");

            }
            else if (!player.HW_NET_SET_SendUpgradeFile(player.LoginHandle, filePath))
            {
                MessageBox.Show("升级发送文件失败!");
            }
            else
            {
                this.isUpgrading = true;
                // Polls GetUpgradeState once a second. A failed call stops the file transfer and
                // restarts the program through GoLogin.
                Thread UpLoadHost = new Thread(() =>
                {
                    while (this.isUpgrading)
                    {
                        Thread.Sleep(1000);
                        int upState = 0;
                        if (!player.HW_NET_SET_GetUpgradeState(player.LoginHandle, ref upState))
                        {
                            player.HW_NET_SET_StopSendUpgFile(player.LoginHandle);
                            GoLogin();
                            return;
                        }

                        // Only -1 does anything inside the switch: it updates the window and calls
                        // GoLogin. After GoLogin returns, the code below still runs, and because
                        // -1 is not 2, 6 or 7 it stops the transfer and ends the thread.
                        switch (upState)
                        {
                            case 0:
                                break;
                            case -1:
                                win.ShowTips = LanguageHelper.GetMsgTip("LiveUpError");
                                win.IsEnableCancel = true;
                                GoLogin();
                                break;
                            case 1:
                                break;
                            case 2:
                                break;
                            case 6:
                                break;
                            case 7:
                                break;
                        }


                        // The limit is measured from UpLoadStartTime, set on the button click.
                        // Once HowellUplodeTimeOut seconds have passed, the program restarts
                        // whatever the state.
                        if ((DateTime.Now - UpLoadStartTime).TotalSeconds >= HowellUplodeTimeOut)
                        {
                            GoLogin();
                            return;
                        }


                        // States 2, 6 and 7 keep the loop polling. Any other state, 0 included,
                        // stops the file transfer and ends the thread. Only state 1 goes on to
                        // HowellCheack, which waits for the device to accept a login again.
                        if (!(upState == 2 || upState == 6 || upState == 7))
                        {
                            player.HW_NET_SET_StopSendUpgFile(player.LoginHandle);
                            if (upState == 1)  //不判断则升级失败，窗体不关闭。
                            {
                                HowellCheack(win);
                            }

                            return;
                        }
                    }
                });
                win.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
                win.ThreadHost = UpLoadHost;
                win.Owner = mWin;


                // Cancel stays off while sending; only the -1 state turns it on.
                win.IsEnableCancel = false;

                // The thread starts before ShowDialog, because ShowDialog blocks the UI thread
                // until the window closes.
                UpLoadHost.Start();
                win.ShowDialog();
            }
        }

        /// <summary>
        /// dat 升级包升级
        /// </summary>
        /// <param name="filePath"></param>
        private void BrilaNixUpgrade(string filePath)
        {
            // Block size for each HW_NET_KX_Memdata call, in bytes.
            int memmaxlen = 2048;
            int g_offset = 0;


            //文件不存在
            if (!File.Exists(filePath))
            {
                MessageBox.Show("升级文件不存在: " + filePath);
                return;
            }


            var win = new WpfResourceToolkit.Windows.ThreadLoadingWindow2();
            Thread UpLoadHost = new Thread(new ThreadStart(() =>
            {
                // The whole package is read into memory at once, on the worker thread.
                byte[] data = File.ReadAllBytes(filePath);//获取升级文件数据

                KXCmdInfo firmCmd = new KXCmdInfo();
                firmCmd.cmd = "SetWriteFirmStart";
                firmCmd.cmdlen = firmCmd.cmd.Length;
                // SetWriteFirmStart carries the total byte count as decimal text, so a 5,000-byte
                // file gives str "5000" and strlen 4. The later commands reuse firmCmd, so str and
                // strlen still hold this count when those commands are sent.
                firmCmd.str = data.Length.ToString();
                firmCmd.strlen = firmCmd.str.Length;
                if (!player.HW_NET_KX_Command(player.LoginHandle, ref firmCmd))
                {
                    GoLogin();
                }
                else
                {
                    KXMemInfo Memdata = new KXMemInfo();

                    // The buffer has room for ten blocks, but each send fills only its first
                    // memmaxlen bytes, because idx goes back to 0 after every send.
                    Memdata.str = new byte[memmaxlen * 10];

                    g_offset = 0;
                    int idx = 0;
                    // isUpdating is checked before every byte, so clearing it stops the copy at
                    // once, and the branch after the loop then cancels. For a 5,000-byte file,
                    // blocks go out at offsets 0 and 2048, and 904 bytes remain for the tail at
                    // 4096.
                    for (int i = 0; i < data.Length; i++)
                    {
                        if (!isUpdating)
                        {
                            break;
                        }

                        byte byData = data[i];
                        Memdata.str[idx] = byData;
                        idx++;
                        if (idx == memmaxlen)
                        {
                            Memdata.noffset = g_offset;
                            Memdata.strlen = memmaxlen;
                            DateTime st = DateTime.Now;
                            // A failed block send asks the device to cancel with SetCancelFirm.
                            // The program then restarts whether or not the cancel succeeded.
                            if (!player.HW_NET_KX_Memdata(player.LoginHandle, ref Memdata))
                            {
                                firmCmd.cmd = "SetCancelFirm";
                                firmCmd.cmdlen = firmCmd.cmd.Length;

                                if (!player.HW_NET_KX_Command(player.LoginHandle, ref firmCmd))
                                {
                                    GoLogin();
                                    return;
                                }
                                GoLogin();
                                return;
                            }
                            // Logs how long each block send took, in milliseconds.
                            Console.WriteLine("花费了" + (DateTime.Now - st).TotalMilliseconds);
                            idx = 0;
                            g_offset += memmaxlen;
                        }
                    }

                    if (isUpdating)
                    {
                        if (idx > 0)
                        {
                            Memdata.noffset = g_offset;
                            Memdata.strlen = idx;
                            if (!player.HW_NET_KX_Memdata(player.LoginHandle, ref Memdata))
                            {
                                // As a failed full chunk: cancel, then restart.
                                firmCmd.cmd = "SetCancelFirm";
                                firmCmd.cmdlen = firmCmd.cmd.Length;
                                player.HW_NET_KX_Command(player.LoginHandle, ref firmCmd);
                                GoLogin();
                                return;
                            }

                            g_offset += idx;
                        }

                        // Once all bytes are sent, SetUpdateFirm is issued. If it succeeds,
                        // BrilanixCheack runs on this worker thread; if it fails, the program
                        // restarts straight away.
                        firmCmd.cmd = "SetUpdateFirm";
                        firmCmd.cmdlen = firmCmd.cmd.Length;
                        if (!player.HW_NET_KX_Command(player.LoginHandle, ref firmCmd))
                        {
                            GoLogin();
                        }
                        else
                        {

                            BrilanixCheack(win);
                        }
                    }
                    else
                    {
                        // Reached when isUpdating was false before or during the copy. After a
                        // successful SetCancelFirm it still goes through BrilanixCheack, so the
                        // program restarts in every case.
                        MessageBox.Show("取消升级指令");
                        firmCmd.cmd = "SetCancelFirm";
                        firmCmd.cmdlen = firmCmd.cmd.Length;
                        if (!player.HW_NET_KX_Command(player.LoginHandle, ref firmCmd))
                        {
                            GoLogin();
                        }
                        else
                        {

                            BrilanixCheack(win);
                        }
                    }
                }

            }));

            win.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
            win.ThreadHost = UpLoadHost;
            win.Owner = mWin;

            win.IsEnableCancel = false;

            UpLoadHost.Start();
            win.ShowDialog();
        }
        /// <summary>
        /// tar.gz 升级后检测
        /// </summary>
        private void HowellCheack(ThreadLoadingWindow2 win)
        {
            // Runs on the upgrade worker thread and leaves its loop only through GoLogin, so every
            // path ends in a program restart. Until HowellUplodeTimeOut seconds have passed since
            // UpLoadStartTime, it tries a fresh login every 30 s. The first result other than -1
            // restarts at once, and reaching the limit restarts without a login.
            var IsOk = true;
            while (IsOk)
            {
                DateTime dt = DateTime.Now;
                if ((dt - UpLoadStartTime).TotalSeconds < HowellUplodeTimeOut)
                {
                    _kx_tLogin loginInfo = new _kx_tLogin();
                    loginInfo.logName = PlayerHelper.UserName;
                    loginInfo.ntype = 0;
                    loginInfo.logPassword = PlayerHelper.password;
                    // The returned handle is only compared with -1 and is not kept.
                    int ret = player.HW_NET_LoginEx(PlayerHelper.IpAddress, PlayerHelper.port, ref loginInfo);
                    if (ret != -1)
                    {

                        GoLogin();
                        return;
                    }
                }
                else
                {
                    GoLogin();
                    return;
                }

                Thread.Sleep(30000);

            }
        }
        /// <summary>
        /// 重启主程序
        /// </summary>
        private void GoLogin()
        {
            //等待升级程序发来的指令终止自身
            Thread.Sleep(60000);

            // The upgrade paths call this from worker threads, so the 60-second wait does not hold
            // up the UI. This starts another instance by process name and ends the current one.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Process.Start receives only the process name, with no directory or arguments.
                System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                Application.Current.Shutdown();
            });
        }

        /// <summary>
        /// Starts a process whose file name is obj's text; the object parameter matches
        /// ParameterizedThreadStart. A null obj throws at ToString.
        /// </summary>
        private void run(object obj)
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = obj.ToString();
            process.Start();
        }
        /// <summary>
        /// dat 升级后检验
        /// </summary>
        /// <param name="win"></param>
        private void BrilanixCheack(ThreadLoadingWindow2 win)
        {
            // Works like HowellCheack, but with a fixed limit of 30 * 60 = 1800 s from
            // UpLoadStartTime. With 30 s between attempts, that allows at most about 60 login
            // tries before the forced restart.
            int UplodeTimeOut = 30 * 60;
            var IsOk = true;
            while (IsOk)
            {
                DateTime dt = DateTime.Now;
                if ((dt - UpLoadStartTime).TotalSeconds < UplodeTimeOut)
                {
                    _kx_tLogin loginInfo = new _kx_tLogin();
                    loginInfo.logName = PlayerHelper.UserName;
                    loginInfo.ntype = 0;
                    loginInfo.logPassword = PlayerHelper.password;
                    int ret = player.HW_NET_LoginEx(PlayerHelper.IpAddress, PlayerHelper.port, ref loginInfo);
                    if (ret != -1)
                    {

                        GoLogin();
                        return;
                    }
                }
                else
                {
                    GoLogin();
                    return;
                }

                Thread.Sleep(30000);

            }
        }


        #endregion

        #endregion

        #region 获取日志导出
        /// <summary>
        /// Exports the device log to brilanixCamera.txt in the chosen folder by running Process as
        /// type 4 with DownloadLog, off the UI thread.
        /// </summary>
        private void But_COPYLOGDATA_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowDialog();
            // The dialog result is not read. An empty SelectedPath, as after cancelling, shows the
            // select-folder message instead.
            if (!string.IsNullOrWhiteSpace(dialog.SelectedPath))
            {
                string patch = dialog.SelectedPath + "\\brilanixCamera.txt";
                // The button stays disabled for the whole transfer, so a second export cannot be
                // started from it while this one uses the shared g_info and isDoing.
                this.but_COPYLOGDATA.IsEnabled = false;
                Task.Run(() =>
                {
                    try
                    {
                        // g_info and isDoing are set on the worker thread just before Process
                        // reads them. isDoing has to be true here, or Process only creates an
                        // empty file and returns false.
                        this.g_info.ncmdtype = 4;
                        this.g_info.cmd = "DownloadLog";
                        this.g_info.memmaxlen = KX_MEM_MAX_LEN;
                        isDoing = true;
                        bool saved = this.Process(patch);
                        this.Dispatcher.Invoke(()=> 
                        {
                            MessageBox.Show(saved ? LanguageHelper.GetMsgTip("SaveTo") + patch : LanguageHelper.GetMsgTip("SaveError"));
                        });
                        // The button stays disabled for 30 s after the message, waited out here
                        // and not on the UI thread.
                        Thread.Sleep(30000);
                        this.Dispatcher.Invoke(() => this.but_COPYLOGDATA.IsEnabled = true);
                    }
                    catch (Exception)
                    {

                        // Any exception, for example from File.Create on a folder that cannot be
                        // written, clears isDoing and shows the error. It also re-enables the
                        // button at once, without the 30 s wait.
                        isDoing = false;
                        this.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(LanguageHelper.GetMsgTip("SaveError"));
                            this.but_COPYLOGDATA.IsEnabled = true;
                        });
                    }
                });
            }
            else
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("selectFileMsg"));
            }


        }
        #endregion

        #region 录像设置

        #region 开启录像保存设置
        /// <summary>
        /// PC录像保存设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void But_VideoSavePath_PC_Click(object sender, RoutedEventArgs e)
        {
            // Choosing a folder stores it as the PC recording path and also turns PC recording on.
            // Cancelling leaves everything unchanged, because SelectedPath stays empty.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowDialog();
            if (!string.IsNullOrWhiteSpace(dialog.SelectedPath))
            {
                video.Text = dialog.SelectedPath;
                SystemInfo.PCRecordIsOpen = true;
                SystemInfo.PCRecordPatch = dialog.SelectedPath;
                business.SaveSystemInfo(SystemInfo);
            }
        }
        private void But_PlayImageSavePath_Real_Click(object sender, RoutedEventArgs e)
        {
            // Stores the real-time snapshot folder. Like the recording folder handler, it also
            // sets PCRecordIsOpen to true.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowDialog();
            if (!string.IsNullOrWhiteSpace(dialog.SelectedPath))
            {
                Video_SavePatch_Real.Text = dialog.SelectedPath;
                SystemInfo.PCRecordIsOpen = true;
                SystemInfo.CatchPicPatch_RealPlay = dialog.SelectedPath;
                business.SaveSystemInfo(SystemInfo);
            }
        }
        private void But_PlayImageSavePath_Click(object sender, RoutedEventArgs e)
        {
            // Same as the handler above, but stores the playback snapshot folder in
            // CatchPicPatch_BackPlay.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowDialog();
            if (!string.IsNullOrWhiteSpace(dialog.SelectedPath))
            {
                Video_SavePatch.Text = dialog.SelectedPath;
                SystemInfo.PCRecordIsOpen = true;
                SystemInfo.CatchPicPatch_BackPlay = dialog.SelectedPath;
                business.SaveSystemInfo(SystemInfo);
            }
        }
        #endregion
        private void Drop_VideoSavePath_PC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is empty when an item is selected while nothing was selected before, so
            // that first selection is not saved; only a change from one item to another saves.
            // Index 0 means on and any other index means off.
            if (e.RemovedItems.Count > 0)
            {
                if (drop_VideoSavePath_PC.SelectedIndex != -1)  //-1的情况是没有加载数据源就会触发
                {
                    SystemInfo.PCRecordIsOpen = drop_VideoSavePath_PC.SelectedIndex == 0 ? true : false;
                    business.SaveSystemInfo(SystemInfo);
                }
            }
        }

        private void Drop_VideoSavePath_SD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rule for SD recording, stored in SDRecrodIsOpen.
            if (e.RemovedItems.Count > 0)
            {
                if (drop_VideoSavePath_SD.SelectedIndex != -1)  //-1的情况是没有加载数据源就会触发
                {
                    SystemInfo.SDRecrodIsOpen = drop_VideoSavePath_SD.SelectedIndex == 0 ? true : false;
                    business.SaveSystemInfo(SystemInfo);
                }
            }
        }

        /// <summary>
        /// 录像容量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Drop_SDFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                // Choosing item 1 sends the SD format command with an empty value immediately,
                // with no confirmation. The selection stays on item 1, so formatting again needs a
                // move to another item first, because SelectionChanged fires only on a change.
                if (drop_SDFormat.SelectedIndex == 1)
                {
                    SetCMDValue(kxIDD.IDD_SD_Format, "");
                }
            }
        }


        #endregion

        #region 图像制式
        private void drop_VideoSystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combBox = (ComboBox)sender;
            if (e.RemovedItems.Count > 0)
            {
                if (combBox.SelectedIndex != -1)  //-1的情况是没有加载数据源就会触发
                {
                    int maliu = drop_VideoSystem.SelectedIndex;
                    // While IsReset is true, SetMaLiu and SetCommboxValue are skipped. The visible
                    // lists are still switched and LoadVideo still runs.
                    if (!IsReset)
                    {
                        SetMaLiu(maliu);
                        SetCommboxValue(combBox.Name, combBox.SelectedIndex);
                    }
                    DisplayVideoDrop(combBox.SelectedIndex);

                    LoadVideo();
                }
            }
        }

        /// <summary>
        /// 根据制式的选择来显示控件
        /// </summary>
        /// <param name="index"></param>
        public void DisplayVideoDrop(int index)//index为drop_VideoSystem.SelectedIndex
        {
            // Index 0 shows the five plain lists and hides their _PAL twins, and any other index
            // does the reverse. Exactly one list of each pair is visible afterwards.
            if (index == 0)   //NTSC
            {
                drop_Stream1.Visibility = System.Windows.Visibility.Visible;
                drop_Stream1_PAL.Visibility = System.Windows.Visibility.Collapsed;
                drop_Stream2.Visibility = System.Windows.Visibility.Visible;
                drop_Stream2_PAL.Visibility = System.Windows.Visibility.Collapsed;
                drop_Stream3.Visibility = System.Windows.Visibility.Visible;
                drop_Stream3_PAL.Visibility = System.Windows.Visibility.Collapsed;

                drop_Rate.Visibility = System.Windows.Visibility.Visible;
                drop_Rate_PAL.Visibility = System.Windows.Visibility.Collapsed;
                drop_RateInterval.Visibility = System.Windows.Visibility.Visible;
                drop_RateInterval_PAL.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                drop_Stream1.Visibility = System.Windows.Visibility.Collapsed;
                drop_Stream1_PAL.Visibility = System.Windows.Visibility.Visible;
                drop_Stream2.Visibility = System.Windows.Visibility.Collapsed;
                drop_Stream2_PAL.Visibility = System.Windows.Visibility.Visible;
                drop_Stream3.Visibility = System.Windows.Visibility.Collapsed;
                drop_Stream3_PAL.Visibility = System.Windows.Visibility.Visible;

                drop_Rate.Visibility = System.Windows.Visibility.Collapsed;
                drop_Rate_PAL.Visibility = System.Windows.Visibility.Visible;
                drop_RateInterval.Visibility = System.Windows.Visibility.Collapsed;
                drop_RateInterval_PAL.Visibility = System.Windows.Visibility.Visible;
            }

        }
        #endregion
    }
}
