using MelsaVia.Business;
using MelsaVia.PlayerController;
using PlayerSDKLib.Player;
using PlayerSDKLib.SDKWrapper;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MelsaVia.RealPlay
{
    /// <summary>
    /// RealPlay.xaml 的交互逻辑
    /// </summary>
    public partial class RealPlay : Page
    {
        HowellPlayer player;

        SystemInfo systemInfo = new SystemInfo();
        LocalDataBusiness business = new LocalDataBusiness();

        /// <summary>
        /// Handle of the main window's hidden panel. While a PC recording runs and another page is
        /// shown, the live stream plays there so the recording goes on.
        /// </summary>
        public IntPtr backHead;

        /// <summary>
        /// Called once the live view has been opened, whether it plays or not.
        /// </summary>
        public Action onPlayingStart;

        /// <summary>
        /// True while the live view plays in this page. Main clears it on every page switch.
        /// </summary>
        public bool isPlayingStart = false;

        /// <summary>
        /// Stream and player handles of the live view kept on backHead; -1 when there is none.
        /// </summary>
        int backStreamHandle = -1;
        int backPlayHandle = -1;

        /// <summary>
        /// 电脑录像开始时间和路径
        /// </summary>
        DateTime recordStartTime;
        string recordPatch;

        public RealPlay(HowellPlayer player)
        {
            this.player = player;

            InitializeComponent();
        }

        /// <summary>
        /// Runs each time Main shows the page: the stream kept on backHead is closed, channel 0
        /// plays into the page's panel, and the PC recording is opened or closed as the settings
        /// ask.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            systemInfo = business.GetSystemInfo();
            if (systemInfo.CatchPicPatch_RealPlay == null)
            {
                but_GetImage.IsEnabled = false;
            }
            else
            {
                but_GetImage.IsEnabled = true;
            }

            CloseBackHead();

            // A recording still open from an earlier visit goes on in the same file, unless the
            // settings have since turned it off or moved its folder.
            bool recordOpen = systemInfo.PCRecordIsOpen != false && !string.IsNullOrWhiteSpace(systemInfo.PCRecordPatch);
            if (player.IsSaveing && (!recordOpen || recordPatch != systemInfo.PCRecordPatch))
            {
                CloseRecord();
            }

            bool bResult = player.Play(0, btnVideo.Handle, true);
            isPlayingStart = bResult;
            if (!bResult)
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
            }
            else if (recordOpen && !player.IsSaveing)
            {
                StartRecord();
            }

            if (onPlayingStart != null)
            {
                onPlayingStart();
            }
        }

        /// <summary>
        /// Opens the PC recording: the stream is written to a .tmp file under PCRecordPatch and
        /// renamed to yyyyMMddHHmmss_秒数.hwp by CloseRecord, the name PlayBack lists.
        /// </summary>
        public void StartRecord()
        {
            if (Directory.Exists(systemInfo.PCRecordPatch))
            {
                recordStartTime = DateTime.Now;
                recordPatch = systemInfo.PCRecordPatch;
                player.SavingFileFullPath = recordPatch + "\\" + recordStartTime.ToString("yyyyMMddHHmmss") + ".tmp";
                player.StartPcRecord();
            }
            else
            {
                MessageBox.Show(systemInfo.PCRecordPatch + "  " + LanguageHelper.GetMsgTip("SavePatchError"));
            }
        }

        /// <summary>
        /// Stops and closes the PC recording, and the stream kept on backHead for it.
        /// </summary>
        public void CloseRecord()
        {
            CloseBackHead();
            if (player.IsSaveing)
            {
                player.StopPcRecord();
                int seconds = (int)(DateTime.Now - recordStartTime).TotalSeconds;
                string fileName = recordPatch + "\\" + recordStartTime.ToString("yyyyMMddHHmmss") + "_" + seconds + ".hwp";
                File.Move(player.SavingFileFullPath, fileName);
            }
        }

        /// <summary>
        /// Stops the live view when the page is left. While recording, the stream plays on in
        /// backHead.
        /// </summary>
        public void StopPlay()
        {
            isPlayingStart = false;
            player.Stop();
            if (player.IsSaveing)
            {
                if (player.Play(0, backHead, true))
                {
                    backStreamHandle = player.m_s_handle;
                    backPlayHandle = player.m_p_handle;
                }
            }
        }

        /// <summary>
        /// Closes the stream kept on backHead, if any. The next page may have taken over the
        /// player's handles, so this one is closed by its own handles.
        /// </summary>
        private void CloseBackHead()
        {
            if (backStreamHandle != -1)
            {
                HowellSDK.hwplay_stop(backPlayHandle);
                HowellSDK.HW_NET_CloseVideo(backStreamHandle);
                backStreamHandle = -1;
                backPlayHandle = -1;
            }
        }

        public void ChangLuanger()
        {
            but_GetImage.Content = LanguageHelper.GetTextBlock("but_GetImage");
        }

        /// <summary>
        /// 抓图
        /// </summary>
        private void But_GetImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                systemInfo = business.GetSystemInfo();
                if (systemInfo.CatchPicPatch_RealPlay != null)
                {
                    // Named as PlayBack names its snapshots.
                    string patch = systemInfo.CatchPicPatch_RealPlay + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssff") + ".jpg";
                    if (Directory.Exists(systemInfo.CatchPicPatch_RealPlay))
                    {
                        if (!player.RealCapturePicture(patch))
                        {
                            MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                        }
                        else
                        {
                            MessageBox.Show(LanguageHelper.GetMsgTip("SaveImagSuccess") + "  " + patch);
                        }
                    }
                    else
                    {
                        MessageBox.Show(systemInfo.CatchPicPatch_RealPlay + "  " + LanguageHelper.GetMsgTip("SavePatchError"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
            }
        }
    }
}
