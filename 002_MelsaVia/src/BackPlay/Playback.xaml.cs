/*
 * Plays back one day of recorded video, either from local .hwp files in a folder (RecordType 0) or
 * from recordings the connected device lists (RecordType 1), on a time axis. QueryFile fills
 * fileList, and CanvasLine must follow it: CanvasLine draws the ticks and one bar per recording
 * and rebuilds fileListInfo, the sorted time ranges the other methods search. A background loop
 * started by PlayVideo polls about once a second. While playSate is PlaySate.切换中 it restarts the
 * player at the cursor time; otherwise it moves the cursor to the time the player reports. Reverse
 * play runs through fastBack and BackPlay while returnBack is set, coordinated with the handlers
 * by isDrag, backSelectTime and backPlayOver.
 */
using MelsaVia.Business;
using MelsaVia.PlayerController;
using MelsaVia.RealPlay;
using Newtonsoft.Json;
using PlayerSDKLib.Player;
using PlayerSDKLib.SDKWrapper;
using static PlayerSDKLib.SDKWrapper.HowellSDK;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WpfResourceToolkit.Windows;

namespace MelsaVia.BackPlay
{
    /// <summary>
    /// Playback.xaml 的交互逻辑
    /// </summary>
    public partial class PlayBack : Page
    {

        /// <summary>
        /// Time range, bar position and name of each recording. CanvasLine rebuilds it from
        /// fileList and sorts it by StartTime. The playback loop, the rewind code, the search
        /// button and the double-click handler all look recordings up here.
        /// </summary>
        List<PlayFlieInfo> fileListInfo = new List<PlayFlieInfo>();
        /// <summary>
        /// Raw entries from QueryFile. For the local source these are full .hwp paths; for the
        /// device source they are comma-separated records whose second and third fields are the
        /// start and end times. TimeSlider_DragCompleted indexes it in step with FileList's items.
        /// </summary>
        List<string> fileList = new List<string>();

        /// <summary>
        /// Recording the player currently has open. SetPos and Stop_Click do nothing while it is
        /// null.
        /// </summary>
        PlayFlieInfo playFlieInfo;
        /// <summary>
        /// Set while repeat mode is on. The loop sends the cursor back to this file's start
        /// whenever the player passes its end, and the drag, click and double-click handlers ignore
        /// input.
        /// </summary>
        PlayFlieInfo RepeatPlayFile;
        /// <summary>
        /// Day shown on the axis. GetCurrentDateTime and SetPointByTime measure cursor pixels from
        /// its midnight.
        /// </summary>
        DateTime SelectData;
        /// <summary>
        /// State shared by the UI thread and the polling loop. PlaySate.切换中 tells the loop to
        /// reopen the player at the cursor time. PlaySate.暂停中 makes the loop only mirror the
        /// player's time without moving to other recordings, and makes fastBack return at once.
        /// </summary>
        PlaySate playSate;
        System.Timers.Timer timer = new System.Timers.Timer();

        SystemInfo systemInfo = new SystemInfo();
        LocalDataBusiness business = new LocalDataBusiness();

        /// <summary>
        /// Zoom levels of the time axis, matched by Cellindex to SliderTimeSpan's value. Each tick
        /// spans TimeSecond seconds over Width pixels.
        /// </summary>
        List<TimeSpanSize> timeSpanSizes = new List<TimeSpanSize>();

        HowellPlayer player;

        /// <summary>
        /// 最小记录秒数
        /// </summary>
        int minSizeRecod = 4;
        /// <summary>
        /// Time that reverse play should start from. fastBack prefers it over the cursor position,
        /// and BackPlay clears it once stepping begins.
        /// </summary>
        DateTime? backSelectTime = null;

        int RecordType = 1;//0 本地 1设备

        /// <summary>
        /// 回放相关
        /// </summary>

        int niframenum;
        /// <summary>
        /// Threshold BackPlay compares its counter against for frames whose frame_type is 6.
        /// fastBack keeps it at 15 × niframenum, for example 60 when niframenum is 4.
        /// </summary>
        int nfr;
        /// <summary>
        /// Frame index that BackPlay walks downward from the current frame towards 1.
        /// </summary>
        int nframenum = 0;
        /// <summary>
        /// Zoom level in use. It stays null until PlayBack_Loaded picks it; GetCurrentDateTime,
        /// SetPointByTime, DragPlay and CanvasLine all read its fields.
        /// </summary>
        TimeSpanSize CurrentTimeSpanSize = null;
        bool PlayResut = false;
        /// <summary>
        /// Keeps the PlayVideo loop and the 5-second timer's action running. StopPlay clears it,
        /// and SelectFile_DropDownClosed restarts the loop when it is false.
        /// </summary>
        bool PlayBackStatus = false;

        /// <summary>
        /// Top-left corner of the zoomed source rectangle, in video pixels. Zoom centres it and
        /// MoveZooM shifts it by mouse panning.
        /// </summary>
        int y1, x1;
        /// <summary>
        /// Mouse position at the previous move while panning. A TempX of -1 means the next move
        /// only records a starting point.
        /// </summary>
        int TempX, TempY;
        bool IsPostBack = false;
        bool isStop = false;
        /// <summary>
        /// Local .hwp files of 1,000,000 bytes or less are left out of the list by both QueryFile
        /// and AppendPcFlie.
        /// </summary>
        int MinFileSize = 1000000;

        public Window mWin;
        /// <summary>
        /// Canvas left of sliderGrid, always zero or negative: how many pixels the axis is scrolled
        /// to the left.
        /// </summary>
        double SliderLeft = 0;
        /// <summary>
        /// Cursor x inside the visible panel. TimeLeft plus the absolute value of SliderLeft gives
        /// the cursor's pixel offset from midnight.
        /// </summary>
        double TimeLeft = 0;
        /// <summary>
        /// True while reverse play is active. The polling loop then hands each iteration to
        /// fastBack instead of running forward playback.
        /// </summary>
        bool returnBack = false;
        /// <summary>
        /// Forward speed factor passed to FastPlayBack. The loop reapplies it each time it reopens
        /// a file, so 2×, 4× or 8× survives switching recordings.
        /// </summary>
        public int FastForward = 1;
        /// <summary>
        /// False while a BackPlay stepping run is in progress. fastBack returns at once until the
        /// run sets it back to true.
        /// </summary>
        bool backPlayOver = true;
        /// <summary>
        /// Raised by drags, clicks on the axis, zoom changes and several buttons. BackPlay's frame
        /// loop stops when it sees it, and the forward loop then skips resetting the zoom slider
        /// once before clearing it.
        /// </summary>
        bool isDrag = false;
        /// <summary>
        /// Set while the mouse button is held over the video; MoveZooM pans only while it is true.
        /// </summary>
        bool isMouseDown = false;
        /// <summary>
        /// Stores the player, builds the zoom levels, applies the saved source choice and starts a
        /// timer. The time axis itself is set up later, in PlayBack_Loaded.
        /// </summary>
        public PlayBack(HowellPlayer player)
        {
            this.player = player;

            InitializeComponent();

            // Eight zoom levels from coarse to fine. Over one day, level 1 draws 72 ticks 160 px
            // apart (1200 s each) and level 8 draws 4320 ticks 320 px apart (20 s each).
            timeSpanSizes.Add(new TimeSpanSize() { Cellindex = 1, TimeSecond = 1200, Width = 160, TimeFormat = "HH:mm" });
            timeSpanSizes.Add(new TimeSpanSize() { Cellindex = 2, TimeSecond = 900, Width = 160, TimeFormat = "HH:mm" });
            timeSpanSizes.Add(new TimeSpanSize() { Cellindex = 3, TimeSecond = 600, Width = 160, TimeFormat = "HH:mm" });
            timeSpanSizes.Add(new TimeSpanSize() { Cellindex = 4, TimeSecond = 300, Width = 160, TimeFormat = "HH:mm" });
            timeSpanSizes.Add(new TimeSpanSize() { Cellindex = 5, TimeSecond = 120, Width = 160, TimeFormat = "HH:mm" });
            timeSpanSizes.Add(new TimeSpanSize() { Cellindex = 6, TimeSecond = 60, Width = 160, TimeFormat = "mm:ss" });
            timeSpanSizes.Add(new TimeSpanSize() { Cellindex = 7, TimeSecond = 40, Width = 160, TimeFormat = "mm:ss" });
            timeSpanSizes.Add(new TimeSpanSize() { Cellindex = 8, TimeSecond = 20, Width = 320, TimeFormat = "mm:ss" });

            ChangeCanlendarLanguage();

            systemInfo = business.GetSystemInfo();
            // With no saved choice, the device source (index 1) is chosen and stored. The
            // append-folder controls serve local files only, so they are hidden.
            if (systemInfo.BackPlayPcOrSd == null)
            {
                selectFile.SelectedIndex = 1;
                systemInfo.BackPlayPcOrSd = 1;
                grid_AppendFile.Visibility = Visibility.Collapsed;
            }
            else
            {
                // With a saved choice, the panel follows the combo box's current index;
                // PlayBack_Loaded later sets that index from RecordType and repeats this check.
                // but_rewind is dimmed to 0.1 opacity for the device source.
                if (selectFile.SelectedIndex == 1)
                {
                    grid_AppendFile.Visibility = Visibility.Collapsed;
                    but_rewind.Opacity = 0.1;
                }
                else
                {
                    grid_AppendFile.Visibility = Visibility.Visible;
                    but_rewind.Opacity = 1;
                }
            }
            RecordType = systemInfo.BackPlayPcOrSd.Value;
            this.Loaded += PlayBack_Loaded;

            // Timer firing every 5 seconds on a thread-pool thread; its handler acts only while
            // PlayBackStatus is true.
            System.Timers.Timer aTimer = new System.Timers.Timer();

            aTimer.Interval = 5000;
            aTimer.Elapsed += Timer_Elapsed;
            aTimer.Start();

        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (PlayBackStatus)
            {
                SystemSleepManagement.SendMouseInput();
            }
        }

        /// <summary>
        /// Sets the date picker's language from the app language. For a language not listed here,
        /// the previous setting stays.
        /// </summary>
        public void ChangeCanlendarLanguage()
        {
            if (LanguageHelper.enumLanguage == EnumLanguage.ENGLISH)
            {
                cData_Select.Language = System.Windows.Markup.XmlLanguage.GetLanguage("en");
            }
            if (LanguageHelper.enumLanguage == EnumLanguage.中文简体)
            {
                cData_Select.Language = System.Windows.Markup.XmlLanguage.GetLanguage("zh");
            }
            if (LanguageHelper.enumLanguage == EnumLanguage.FRANCAIS)
            {
                cData_Select.Language = System.Windows.Markup.XmlLanguage.GetLanguage("fr");
            }
            if (LanguageHelper.enumLanguage == EnumLanguage.日本語)
            {
                cData_Select.Language = System.Windows.Markup.XmlLanguage.GetLanguage("ja");
            }
        }

        /// <summary>
        /// Sets up the current day and starts the loop. CurrentTimeSpanSize is chosen from
        /// SliderTimeSpan before CanvasLine runs, because CanvasLine divides by its fields.
        /// QueryFile must fill fileList before CanvasLine turns it into fileListInfo.
        /// </summary>
        private void PlayBack_Loaded(object sender, RoutedEventArgs e)
        {
            loadButTopTip();
            selectFile.SelectedIndex = RecordType;

            if (selectFile.SelectedIndex == 1)
            {
                grid_AppendFile.Visibility = Visibility.Collapsed;
                but_rewind.Opacity = 0.1;
            }
            else
            {
                grid_AppendFile.Visibility = Visibility.Visible;
                but_rewind.Opacity = 1;
            }

            // The day runs from midnight to 23:59:59. playSate starts as PlaySate.切换中 so the
            // loop's first pass opens the recording under the cursor.
            SelectData = DateTime.Now.Date;
            cData_Select.SelectedDate = SelectData;
            playSate = PlaySate.切换中;

            DateTime startTime = SelectData;
            DateTime endTime = SelectData.AddDays(1).AddSeconds(-1);

            int cellIndex = (int)SliderTimeSpan.Value;
            CurrentTimeSpanSize = timeSpanSizes.Where(ee => ee.Cellindex == cellIndex).FirstOrDefault();
            QueryFile(startTime, endTime);
            CanvasLine(startTime, endTime);
            InnerButAll();
            systemInfo = business.GetSystemInfo();
            tbl_Patch.Text = systemInfo.PCRecordPatch;
            returnBack = false;
            // PlayBackStatus must be true before PlayVideo is called; otherwise the loop's while
            // condition fails at once and the task ends.
            IsPostBack = true;
            PlayBackStatus = true;

            //信号
            PlayVideo();
        }

        public void ChangeLanguge()
        {
            loadButTopTip();

            but_GetImage.Content = LanguageHelper.GetTextBlock("but_GetImage");
            playBack_Text.Text = LanguageHelper.GetTextBlock("playBack_Text");
            ChangeCanlendarLanguage();
        }

        public void loadButTopTip()
        {
            Stop.ToolTip = LanguageHelper.GetMsgTip("Stop");
            but_Up.ToolTip = LanguageHelper.GetMsgTip("but_Up");
            but_rewind.ToolTip = LanguageHelper.GetMsgTip("but_rewind");
            but_rewind2.ToolTip = LanguageHelper.GetMsgTip("but_rewind2");
            Step_fowrod.ToolTip = LanguageHelper.GetMsgTip("Step_fowrod");
            Play_But.ToolTip = LanguageHelper.GetMsgTip("Play_But");
            Paush.ToolTip = LanguageHelper.GetMsgTip("Paush");
            Step.ToolTip = LanguageHelper.GetMsgTip("Step");
            but_fastX1.ToolTip = LanguageHelper.GetMsgTip("but_fastX1");
            nextFlie.ToolTip = LanguageHelper.GetMsgTip("nextFlie");
            but_Continuous.ToolTip = LanguageHelper.GetMsgTip("but_Continuous");
            but_Repeat.ToolTip = LanguageHelper.GetMsgTip("but_Repeat");
        }

        /// <summary>
        /// Starts the polling loop on a thread-pool task. Every step that touches controls goes
        /// through Dispatcher.Invoke or btnVideo.Invoke because the loop runs off the UI thread. An
        /// exception in any iteration is swallowed by the empty catch, and the loop carries on
        /// after its one-second sleep.
        /// </summary>
        private void PlayVideo()
        {
            Task.Run(() =>
            {
                while (PlayBackStatus)
                {
                    try
                    {
                        // In reverse mode the loop sleeps here before continuing, because continue
                        // skips the sleep at the bottom of the loop. fastBack returns at once
                        // while a BackPlay run is still going.
                        if (returnBack)
                        {
                            Thread.Sleep(1000);
                            fastBack();
                            continue;
                        }
                        else
                        {
                            DateTime? nullableValue = GetCurrentDateTime();
                            // GetCurrentDateTime gives null when the pixel offset is NaN. The
                            // pause button is then shown and the loop waits a second before trying
                            // again.
                            if (nullableValue == null)
                            {
                                Thread.Sleep(1000);
                                this.Dispatcher.Invoke(() =>
                                {
                                    Paush.Visibility = Visibility.Visible;
                                    Play_But.Visibility = Visibility.Collapsed;
                                });
                                continue;
                            }
                            DateTime timeValue = nullableValue.Value;

                            // Finds the recording covering the cursor, with its start included and
                            // its end excluded, so a time equal to one file's end matches a file
                            // that starts there, if there is one.
                            PlayFlieInfo info = fileListInfo.Where(ee => ee.StartTime <= timeValue && timeValue < ee.EndTime).FirstOrDefault();
                            if (info != null)
                            {
                                // Looks for a recording that begins exactly where the found one
                                // ends. When the cursor sits on that start, the loop takes that
                                // recording instead and forces a switch.
                                PlayFlieInfo endInfo = fileListInfo.Where(ee => ee.StartTime == info.EndTime).FirstOrDefault();
                                if (endInfo != null)
                                {
                                    if (endInfo.StartTime == timeValue)
                                    {
                                        info = endInfo;
                                        playSate = PlaySate.切换中;
                                    }
                                }
                            }

                            // The player is reopened only when a switch is pending and a recording
                            // lies under the cursor. Otherwise the else branch follows the
                            // player's own time.
                            if (playSate == PlaySate.切换中 && info != null)
                            {
                                playFlieInfo = info;

                                // Repaints the file list with the playing entry red and the rest
                                // white. Each ListBoxItem is replaced, and entries are matched by
                                // comparing their text with FlieName.
                                FileList.Dispatcher.Invoke(() =>
                                {
                                    for (int i = 0; i < FileList.Items.Count; i++)
                                    {
                                        ListBoxItem item = (ListBoxItem)FileList.Items[i];
                                        string name = item.Content.ToString();
                                        if (name == info.FlieName)
                                        {
                                            ListBoxItem nItem = new ListBoxItem();
                                            nItem.Style = (Style)FindResource("WhiteForeColorListView2");
                                            nItem.Background = new SolidColorBrush(Colors.Red);
                                            nItem.Content = name;
                                            FileList.Items[i] = nItem;
                                        }
                                        else
                                        {
                                            ListBoxItem nItem = new ListBoxItem();
                                            nItem.Style = (Style)FindResource("WhiteForeColorListView");
                                            nItem.Background = new SolidColorBrush(Colors.White);
                                            nItem.Content = name;
                                            FileList.Items[i] = nItem;
                                        }
                                    }
                                });

                                // Local file: the loop stops any current playback, opens the file
                                // on the video control's thread and seeks by percentage. Example:
                                // in a 600-second file with the cursor 150 seconds past its start,
                                // pos is 25. A pos of 0 skips the seek.
                                if (RecordType == 0)
                                {
                                    btnVideo.Invoke(new Action(() =>
                                    {
                                        player.StopPlayBack();
                                        player.HWStopPlayBackLocalFile();
                                        if (File.Exists(info.FlieName))
                                        {

                                            PlayResut = player.PlayBackByLocalFile(info.FlieName, btnVideo.Handle);

                                            double durTime = (info.EndTime - info.StartTime).TotalSeconds;
                                            int pos = (int)(((timeValue - info.StartTime).TotalSeconds / durTime) * 100);
                                            if (pos > 0)
                                            {
                                                // A failed seek shows the pause button and an error
                                                // message; a successful one shows the play button.
                                                if (!player.hwplay_set_pos(pos))
                                                {
                                                    Paush.Visibility = Visibility.Visible;
                                                    Play_But.Visibility = Visibility.Collapsed;
                                                    MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                                                }
                                                else
                                                {
                                                    Paush.Visibility = Visibility.Collapsed;
                                                    Play_But.Visibility = Visibility.Visible;
                                                }
                                            }

                                            // Reapplies FastForward to the newly opened file, so
                                            // the chosen speed carries over to the next recording.
                                            player.FastPlayBack(FastForward);
                                            Console.WriteLine(FastForward);
                                        }
                                    }));

                                    // The zoom slider goes back to 1 on a switch unless repeat
                                    // mode is on or isDrag was raised. isDrag is then consumed,
                                    // and Zoom reapplies the digital zoom to the new stream.
                                    if (RepeatPlayFile == null && isDrag == false)
                                    {
                                        Slider.Dispatcher.Invoke(new Action(() =>
                                        {
                                            Slider.Value = 1;
                                        }));
                                    }
                                    isDrag = false;
                                    Slider.Dispatcher.Invoke(new Action(() =>
                                    {
                                        Zoom();
                                    }));
                                }

                                else
                                {
                                    // Device recording: the start time is passed as a SYSTEMTIME
                                    // together with the record string from the device list, so the
                                    // player seeks by clock time instead of by percentage.
                                    player.StopPlayBack();
                                    player.HWStopPlayBackLocalFile();

                                    SYSTEMTIME newBeg = new SYSTEMTIME();
                                    newBeg.wYear = (ushort)timeValue.Year;
                                    newBeg.wMonth = (ushort)timeValue.Month;
                                    newBeg.wDay = (ushort)timeValue.Day;
                                    newBeg.wHour = (ushort)timeValue.Hour;
                                    newBeg.wMinute = (ushort)timeValue.Minute;
                                    newBeg.wSecond = (ushort)(timeValue.Second + 0.5);
                                    btnVideo.Invoke(new Action(() =>
                                    {

                                        PlayResut = player.PlayBackByRecordFileAndPos(info.FlieName, btnVideo.Handle, newBeg);
                                        // On success the play button is shown and the current
                                        // speed is reapplied; on failure the pause button is
                                        // shown.
                                        if (PlayResut)
                                        {
                                            Paush.Visibility = Visibility.Collapsed;
                                            Play_But.Visibility = Visibility.Visible;
                                            player.FastPlayBack(FastForward);
                                            Console.WriteLine(FastForward);
                                            playFlieInfo = info;
                                        }
                                        else
                                        {
                                            Paush.Visibility = Visibility.Visible;
                                            Play_But.Visibility = Visibility.Collapsed;
                                        }
                                    }));
                                    if (RepeatPlayFile == null && isDrag == false)
                                    {
                                        Slider.Dispatcher.Invoke(new Action(() =>
                                        {
                                            Slider.Value = 1;
                                        }));
                                    }
                                    Slider.Dispatcher.Invoke(new Action(() =>
                                    {
                                        Zoom();
                                    }));
                                    isDrag = false;
                                }
                                // After a switch the state becomes PlaySate.播放中, and the cursor is
                                // placed one second ahead to match the one-second sleep that
                                // follows. The hour, minute and second boxes then show the file's
                                // start.
                                playSate = PlaySate.播放中;
                                timeValue = timeValue.AddSeconds(1);
                                SetPointByTime(timeValue);
                                Thread.Sleep(1000);
                                SetSerahDeafult(info.StartTime);
                            }
                            else
                            {
                                // Follow mode: while the state is not paused and m_p_handle is not
                                // -1, the time read by hwplay_get_osd drives the cursor. A null
                                // reading continues at once, without the sleep at the bottom of
                                // the loop.
                                if (playSate != PlaySate.暂停中 && player.m_p_handle != -1)
                                {
                                    DateTime? nullablePlayValue = player.hwplay_get_osd();
                                    if (nullablePlayValue == null) continue;
                                    timeValue = nullablePlayValue.Value;
                                    // Repeat mode: when the player reaches the file's end, the
                                    // cursor goes back to its start and a switch is requested, so
                                    // the next pass reopens the same file.
                                    if (RepeatPlayFile != null)
                                    {
                                        if (RepeatPlayFile.EndTime <= timeValue)
                                        {
                                            SetPointByTime(RepeatPlayFile.StartTime);
                                            playSate = PlaySate.切换中;
                                        }
                                        else
                                        {
                                            SetPointByTime(timeValue);
                                        }
                                    }
                                    else
                                    {
                                        if (info != null)
                                        {
                                            // When the player has run past the current recording,
                                            // the cursor jumps to the earliest recording starting
                                            // at or after that time, and a switch is requested.
                                            // With no recording left, the pause button shows and
                                            // the cursor rests on the file's end.
                                            if (info.EndTime <= timeValue)
                                            {
                                                playSate = PlaySate.切换中;
                                                PlayFlieInfo tempInfo = fileListInfo.Where(ee => ee.StartTime >= timeValue).OrderBy(ee => ee.StartTime).FirstOrDefault();
                                                if (tempInfo != null)
                                                {
                                                    SetPointByTime(tempInfo.StartTime);
                                                }
                                                else
                                                {
                                                    this.Dispatcher.Invoke(() =>
                                                    {
                                                        Paush.Visibility = Visibility.Visible;
                                                        Play_But.Visibility = Visibility.Collapsed;
                                                    });
                                                    SetPointByTime(info.EndTime);
                                                }
                                            }
                                            else
                                            {
                                                SetPointByTime(timeValue);
                                            }
                                        }
                                        else
                                        {
                                            // The cursor is in a gap between recordings. At normal
                                            // speed the loop jumps to the next recording starting
                                            // at or after the player's time; at any other
                                            // FastForward value the cursor is left as it is.
                                            if (FastForward == 1)
                                            {
                                                playSate = PlaySate.切换中;
                                                playFlieInfo = fileListInfo.Where(ee => ee.StartTime >= timeValue).OrderBy(ee => ee.StartTime).FirstOrDefault();
                                                if (playFlieInfo != null)
                                                {
                                                    SetPointByTime(playFlieInfo.StartTime);
                                                }
                                                else
                                                {
                                                    this.Dispatcher.Invoke(() =>
                                                    {
                                                        Paush.Visibility = Visibility.Visible;
                                                        Play_But.Visibility = Visibility.Collapsed;
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Paused or with no handle, the cursor still mirrors the
                                    // player's time. A null reading throws at .Value, and the
                                    // catch absorbs it.
                                    DateTime? tempTime = player.hwplay_get_osd();
                                    SetPointByTime(tempTime.Value);
                                }
                            }
                        }

                    }
                    catch (System.Exception ex)
                    {

                    }
                    Thread.Sleep(1000);
                }
            });
        }

        /// <summary>
        /// 设置播放位置
        /// </summary>
        /// <param name="pos"></param> 
        public void SetPos(int pos)
        {
            // Moves within the current recording; callers on this page pass 0 for its start and
            // 100 for its end. The local branch reopens the file and seeks by frame, and the
            // device branch reopens it by clock time. Either way the cursor follows.
            if (playFlieInfo == null) return;
            DateTime patchChangeTime = playFlieInfo.StartTime;
            if (pos == 100)
            {
                patchChangeTime = playFlieInfo.EndTime;
            }
            else
            {
                patchChangeTime = playFlieInfo.StartTime;
            }

            if (RecordType == 0)
            {
                player.StopPlayBack();
                player.HWStopPlayBackLocalFile();
                PlayResut = player.PlayBackByLocalFile(playFlieInfo.FlieName, btnVideo.Handle);
                // For 100, the frame number becomes the total frame count reported by
                // hwplay_get_total_frame, and 0 becomes frame 1, so pos is treated here as a
                // marker, not a percentage.
                if (pos == 100)
                {

                    player.hwplay_get_total_frame(ref pos);
                }
                if (pos == 0)
                {
                    pos = 1;
                }
                if (pos >= 0)
                {
                    if (!player.hwplay_set_frame(pos))
                    {
                        MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                    }
                }
            }
            else
            {
                // On the device the end is requested one second before EndTime, and the cursor is
                // placed on that same time.
                if (pos == 100)
                {
                    patchChangeTime = patchChangeTime.AddSeconds(-1);
                }
                player.StopPlayBack();
                player.HWStopPlayBackLocalFile();

                SYSTEMTIME newBeg = new SYSTEMTIME();
                newBeg.wYear = (ushort)patchChangeTime.Year;
                newBeg.wMonth = (ushort)patchChangeTime.Month;
                newBeg.wDay = (ushort)patchChangeTime.Day;
                newBeg.wHour = (ushort)patchChangeTime.Hour;
                newBeg.wMinute = (ushort)patchChangeTime.Minute;
                newBeg.wSecond = (ushort)patchChangeTime.Second;
                PlayResut = player.PlayBackByRecordFileAndPos(playFlieInfo.FlieName, btnVideo.Handle, newBeg);
            }
            SetPointByTime(patchChangeTime);
        }

        /// <summary>
        /// Stops both kinds of playback and clears PlayBackStatus, which ends the PlayVideo loop
        /// after its current iteration.
        /// </summary>
        public void StopPlay()
        {
            player.StopPlayBack();
            player.HWStopPlayBackLocalFile();
            PlayBackStatus = false;
        }

        /// <summary>
        /// Stops playback and drops the player reference. Nothing on this page may call the player
        /// after this.
        /// </summary>
        public void Close()
        {
            player.StopPlayBack();
            player.HWStopPlayBackLocalFile();
            player = null;
        }

        /// <summary>
        /// Converts the cursor's pixel offset from midnight into a time by multiplying it by
        /// TimeSecond ÷ Width of the current zoom level. The result is null only when the offset is
        /// NaN.
        /// </summary>
        public DateTime? GetCurrentDateTime()
        {
            var offSet = (TimeLeft + Math.Abs(SliderLeft));
            if (!double.IsNaN(offSet))
            {
                DateTime dateTime = SelectData.Date;

                double Addoff = offSet * (CurrentTimeSpanSize.TimeSecond / CurrentTimeSpanSize.Width);
                return dateTime.AddSeconds(Addoff);
            }
            return null;
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="kxIDD"></param>
        /// <returns></returns>
        private string GetCMDValue(kxIDD kxIDD)
        {
            // Sends the name of the kxIDD value as a command through HW_NET_KX_Command on the
            // login handle. It returns the reply's str field, or null when the call reports
            // failure.
            KXCmdInfo Kxcoder = new KXCmdInfo();
            Kxcoder.cmd = kxIDD.ToString();
            Kxcoder.cmdlen = Kxcoder.cmd.Length;
            bool Result = player.HW_NET_KX_Command(player.LoginHandle, ref Kxcoder);
            if (Result)
            {
                return Kxcoder.str;
            }
            return null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Toggles the right-hand column between 0 and 260 px wide and swaps its icon. Setting
        /// PlaySate.切换中 makes the loop reopen the recording under the cursor after the layout
        /// change.
        /// </summary>
        private void btnCollapse_Click(object sender, RoutedEventArgs e)
        {
            GridLength Width = colRight.Width;
            if (Width == new GridLength(0))
            {
                imgCollapse.Source = new BitmapImage(new Uri(@"/images/backplay/backCol.png", UriKind.Relative));
                colRight.Width = new GridLength(260);
                gridRight.Visibility = Visibility.Visible;
            }
            else
            {
                imgCollapse.Source = new BitmapImage(new Uri(@"/images/backplay/backExp.png", UriKind.Relative));
                colRight.Width = new GridLength(0);
                gridRight.Visibility = Visibility.Collapsed;
            }
            playSate = PlaySate.切换中;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


        }

        /// <summary>
        /// Paints a button with an image given by a relative URI.
        /// </summary>
        public void SetButBackBackground(System.Windows.Controls.Button but, string ImagePatch)
        {
            ImageBrush imageBrush = new ImageBrush();
            imageBrush.ImageSource = new BitmapImage(new Uri(ImagePatch, UriKind.Relative));
            but.Background = imageBrush;
        }

        /// <summary>
        /// Ignored in repeat mode or with nothing selected. The selected index is used directly in
        /// fileListInfo, so FileList's items must be in the same order as the StartTime-sorted
        /// fileListInfo.
        /// </summary>
        private void FileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (RepeatPlayFile != null)
            {
                return;
            }
            if (FileList.SelectedIndex == -1)
            {
                return;
            }
            PlayFlieInfo fileInfo = fileListInfo[FileList.SelectedIndex];
            if (fileInfo != null)
            {
                // Forward: ChangeButStatus sets PlaySate.切换中 and the cursor moves to the file's
                // start, so the loop opens the file there. Reverse: isDrag halts any BackPlay run,
                // and a backSelectTime at the file's end makes fastBack rewind from there.
                ChangeButStatus(PlaySate.播放中);
                if (!returnBack)
                {
                    SetPointByTime(fileInfo.StartTime);
                    SetSerahDeafult(fileInfo.StartTime);
                }
                else
                {
                    isDrag = true;
                    backSelectTime = fileInfo.EndTime;
                    SetSerahDeafult(fileInfo.EndTime);
                }
               
                // Resets the digital zoom. When the value changes, Slider_ValueChanged reapplies
                // it and also raises isDrag.
                Slider.Value = 1;
            }
        }

        /// <summary>
        /// Adds another folder's local recordings for the given range without clearing the list,
        /// skipping paths already present, then redraws the axis from the whole fileList. File
        /// names must begin with 14 digits in yyyyMMddHHmmss form, since DateTime.Parse throws on
        /// anything else.
        /// </summary>
        public void AppendPcFlie(string patch, DateTime startDate, DateTime EndDate)
        {
            if (Directory.Exists(patch))
            {
                // Sorting the paths as text orders one folder's files by their timestamp prefix.
                List<string> files = Directory.GetFiles(patch, "*.hwp").OrderBy(ee => ee).ToList();
                but_rewind.IsEnabled = true;
                foreach (var item in files)
                {
                    ListBoxItem lbox = new ListBoxItem();
                    lbox.Style = (Style)FindResource("WhiteForeColorListView");
                    string fileName = System.IO.Path.GetFileName(item).Replace(".hwp", "");
                    string year = fileName.Substring(0, 4);
                    string month = fileName.Substring(4, 2);
                    string day = fileName.Substring(6, 2);
                    string hour = fileName.Substring(8, 2);
                    string minute = fileName.Substring(10, 2);
                    string seconds = fileName.Substring(12, 2);

                    DateTime fTime = DateTime.Parse($"{year}-{month}-{day} {hour}:{minute}:{seconds}");

                    // A file is kept when its start time falls inside the range, both ends
                    // included, and it is larger than MinFileSize bytes.
                    if (startDate <= fTime && fTime <= EndDate)
                    {
                        FileInfo fInfo = new FileInfo(item);
                        if (fInfo.Length > MinFileSize)
                        {
                            if (!fileList.Contains(item))
                            {
                                lbox.Content = item;
                                FileList.Items.Add(lbox);
                                fileList.Add(item);
                            }
                           
                        }
                    }
                }

                CanvasLine(startDate,EndDate);
            }
        }

        /// <summary>
        /// Reloads fileList and FileList for the range from the selected source, and resets repeat
        /// mode and playback. It does not touch fileListInfo or the axis, so CanvasLine must be
        /// called next.
        /// </summary>
        public void QueryFile(DateTime date,DateTime EndDate)
        {
            systemInfo = business.GetSystemInfo();
            FileList.Items.Clear();
            fileList.Clear();
            but_Continuous.Visibility = Visibility.Visible;
            but_Repeat.Visibility = Visibility.Collapsed;
            RepeatPlayFile = null;
            isStop = true;
            player.StopPlayBack();
            player.HWStopPlayBackLocalFile();
            if (selectFile.SelectedIndex == 0)
            {
                // The folder comes from tbl_Patch, falling back to the saved PCRecordPatch. With
                // neither set, both lists stay empty.
                string patch = tbl_Patch.Text;
                if (string.IsNullOrWhiteSpace(patch))
                {
                    patch = systemInfo.PCRecordPatch;
                }
                if (string.IsNullOrWhiteSpace(patch))
                {
                    return;
                }
                if (Directory.Exists(patch))
                {
                    List<string> files = Directory.GetFiles(patch, "*.hwp").OrderBy(ee=>ee).ToList();
                   
                    but_rewind.IsEnabled = true;
                    foreach (var item in files)
                    {
                        ListBoxItem lbox = new ListBoxItem();
                        lbox.Style = (Style)FindResource("WhiteForeColorListView");
                        string fileName = System.IO.Path.GetFileName(item);
                        string year = fileName.Substring(0, 4);
                        string month = fileName.Substring(4, 2);
                        string day = fileName.Substring(6, 2);
                        string hour = fileName.Substring(8, 2);
                        string minute = fileName.Substring(10, 2);
                        string seconds = fileName.Substring(12, 2);

                        DateTime fTime = DateTime.Parse($"{year}-{month}-{day} {hour}:{minute}:{seconds}");

                        if (date <= fTime && fTime <= EndDate)
                        {
                            FileInfo fInfo = new FileInfo(item);
                            if (fInfo.Length > MinFileSize)
                            {
                                lbox.Content = item;
                                FileList.Items.Add(lbox);
                                fileList.Add(item);
                            }
                        }
                    }
                }
            }
            else
            {
                // Device source: rewind is disabled. Each record needs at least three
                // comma-separated fields, the second and third being its start and end.
                but_rewind.IsEnabled = false;
                fileList = player.QueryFile(0, date, EndDate).ToList();
                Dictionary<DateTime, string> data = new Dictionary<DateTime, string>();
                foreach (var item in fileList)
                {
                    string[] str = item.Split(',');
                    if (DateTime.TryParse(str[1], out DateTime time))
                    {
                        DateTime satrt = DateTime.Parse(str[1]);
                        DateTime end = DateTime.Parse(str[2]);
                        // A record is kept when it lasts at least minSizeRecod (4) seconds and
                        // lies wholly inside the range; a later record with the same start time is
                        // dropped. Example: a record from 10:00:00 to 10:00:03 lasts 3 seconds and
                        // is skipped.
                        if ((end - satrt).TotalSeconds >= minSizeRecod && satrt >= date && end <=EndDate)
                        {
                            if (!data.Keys.Contains(time))
                            {
                                data.Add(time, item);
                            }
                        }
                    }
                }
                // The records are ordered by start time and fileList is rebuilt from them, so
                // fileList, FileList and the later fileListInfo share one order.
                data = data.OrderBy(ee => ee.Key).ToDictionary(ee => ee.Key, ee => ee.Value);
                fileList = data.Select(ee => ee.Value).ToList();

                foreach (var item in data)
                {
                    ListBoxItem lbox = new ListBoxItem();
                    lbox.Style = (Style)FindResource("WhiteForeColorListView");
                    lbox.Content = item.Value;
                    FileList.Items.Add(lbox);
                }
            }
        }

        /// <summary>
        /// 画线
        /// </summary>
        /// <param name="startPt"></param>
        /// <param name="endPt"></param>
        /// <param name="text"></param>
        /// <param name="lastX"></param>
        protected void DrawingLine(Point startPt, Point endPt, string text, double? lastX = null)
        {
            // Draws one tick on LinePanle from startPt to endPt; callers use y from 0 to 20. If
            // lastX is given, it also draws a baseline at y 20 from the previous tick to this one.
            // A 40-px-wide label is placed with its left edge 20 px before the tick.
            LineGeometry myLineGeometry = new LineGeometry();
            myLineGeometry.StartPoint = startPt;
            myLineGeometry.EndPoint = endPt;

            System.Windows.Shapes.Path myPath = new System.Windows.Shapes.Path();
            myPath.Stroke = System.Windows.Media.Brushes.Black;
            myPath.StrokeThickness = 1;
            myPath.Data = myLineGeometry;
            LinePanle.Children.Add(myPath);

            if (lastX != null)
            {
                LineGeometry myLineGeometry2 = new LineGeometry();
                startPt.X = lastX.Value;
                startPt.Y = 20;
                myLineGeometry2.StartPoint = startPt;
                endPt.Y = 20;
                myLineGeometry2.EndPoint = endPt;
                System.Windows.Shapes.Path myPath2 = new System.Windows.Shapes.Path();
                myPath2.Stroke = System.Windows.Media.Brushes.Black;
                myPath2.StrokeThickness = 1;
                myPath2.Data = myLineGeometry2;
                LinePanle.Children.Add(myPath2);
            }

            TextBlock tbl = new TextBlock();
            tbl.Text = text;
            tbl.Width = 40;
            LinePanle.Children.Add(tbl);
            Canvas.SetLeft(tbl, endPt.X - 20);
            Canvas.SetTop(tbl, 20);
        }

        /// <summary>
        /// Visible width of the time-axis panel: the page's ActualWidth less a fixed 328 px.
        /// </summary>
        public double GetLinePanelWidth()
        {
            return this.ActualWidth - 328;
        }

        /// <summary>
        /// Adds a coloured line to sliderLine, 6 px thick unless told otherwise. rgbStr is any
        /// string ColorConverter accepts, such as #2da7df. The geometry is returned to the caller.
        /// </summary>
        public LineGeometry AddSlidrLine(Point startPt, Point endPt, string rgbStr, int StrokeThickness = 6)
        {
            Brush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(rgbStr));
            LineGeometry myLineGeometry = new LineGeometry();
            myLineGeometry.StartPoint = startPt;
            myLineGeometry.EndPoint = endPt;

            System.Windows.Shapes.Path myPath = new System.Windows.Shapes.Path();
            myPath.Stroke = brush;
            myPath.StrokeThickness = StrokeThickness;
            myPath.Data = myLineGeometry;
            
            sliderLine.Children.Add(myPath);
            return myLineGeometry;
        }

        /// <summary>
        /// 画线
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        public void CanvasLine(DateTime startTime, DateTime endTime)
        {
            // With no recordings, the play and pause buttons are disabled and only the pause
            // button is shown.
            if (FileList.Items.Count == 0)
            {
                Play_But.IsEnabled = false;
                Paush.IsEnabled = false;
                player.PausePlayBack(false);
                Paush.Visibility = Visibility.Visible;
                Play_But.Visibility = Visibility.Collapsed;
            }
            else
            {
                Play_But.IsEnabled = true;
                Paush.IsEnabled = true;
                Paush.Visibility = Visibility.Collapsed;
                Play_But.Visibility = Visibility.Visible;
                Play_But.IsHitTestVisible = true;
            }
            // fileListInfo and both canvases are rebuilt from scratch on every call, including
            // every zoom change.
            fileListInfo.Clear();

            sliderLine.Children.Clear();
            LinePanle.Children.Clear();
            DateTime tempTime = startTime;
            int pathIndex = 1;
            DrawingLine(new Point(0, 0), new Point(0, 20), tempTime.ToString(CurrentTimeSpanSize.TimeFormat));
            double lastX = 0;
            // A tick is drawn for each step, and the last step may overshoot endTime by less than
            // 2 seconds so the closing midnight tick is kept. With endTime 23:59:59 and
            // 1200-second steps, step 72 lands 1 second late at 24:00 and is drawn at x 11520,
            // making the panel 11570 px wide.
            while (tempTime < endTime)
            {
                tempTime = tempTime.AddSeconds(CurrentTimeSpanSize.TimeSecond);

                if ((endTime - tempTime).TotalSeconds > -2)
                {
                    double tickX = pathIndex * CurrentTimeSpanSize.Width;
                    DrawingLine(new Point(tickX, 0), new Point(tickX, 20), tempTime.ToString(CurrentTimeSpanSize.TimeFormat), lastX);
                    pathIndex++;
                    lastX = tickX;
                }
            }
            LinePanle.Width = lastX + 50;
            sliderLine.Width = lastX + 50;
            /**滑块**/
            double segmentWidth = LinePanle.Width / 5;
            double drawLeft = 0;
            for (int i = 0; i < 5; i++)
            {
                AddSlidrLine(new Point(drawLeft, 10), new Point(drawLeft + segmentWidth, 10), "#888888");
                drawLeft += segmentWidth;
            }

            // The cursor starts at 08:00, then moves to the first recording's start when any
            // recordings exist.
            SetPointByTime(SelectData.Date.AddHours(8));

            // px is pixels per second at this zoom level. Each recording's bar runs from its start
            // offset to its end offset from startTime, both multiplied by px.
            double px = CurrentTimeSpanSize.Width / CurrentTimeSpanSize.TimeSecond;

            if (selectFile.SelectedIndex == 0)
            {
                foreach (var item in fileList)
                {
                    FileInfo file = new FileInfo(item);
                    string fileName = file.Name;
                    string year = fileName.Substring(0, 4);
                    string month = fileName.Substring(4, 2);
                    string day = fileName.Substring(6, 2);
                    string hour = fileName.Substring(8, 2);
                    string minute = fileName.Substring(10, 2);
                    string seconds = fileName.Substring(12, 2);

                    DateTime fTime = DateTime.Parse($"{year}-{month}-{day} {hour}:{minute}:{seconds}");
                    // The length in seconds is read from the part of the name after '_', so a name
                    // ending in _600.hwp gives an end 600 seconds after its start.
                    DateTime eTime = fTime.AddSeconds(int.Parse(fileName.Split('_')[1].Replace(".hwp", "")));
                    double startX = ((fTime - startTime).TotalSeconds) * px;
                    double endX = ((eTime - startTime).TotalSeconds) * px;
                    AddSlidrLine(new Point(startX, 11), new Point(endX, 11), "#2da7df");
                    
                    fileListInfo.Add(new PlayFlieInfo() { StartTime = fTime, EndTime = eTime, StartPoint = startX, EndPonint = endX, FlieName = item });

                }
            }
            else
            {
                foreach (string item in fileList)
                {
                    // Device records carry their start and end directly in the second and third
                    // fields.
                    DateTime fTime = DateTime.Parse(item.Split(',')[1]);
                    DateTime eTime = DateTime.Parse(item.Split(',')[2]);

                    double startX = ((fTime - startTime).TotalSeconds) * px;
                    double endX = ((eTime - startTime).TotalSeconds) * px;
                    AddSlidrLine(new Point(startX, 11), new Point(endX, 11), "#2da7df");
                    fileListInfo.Add(new PlayFlieInfo() { StartTime = fTime, EndTime = eTime, StartPoint = startX, EndPonint = endX, FlieName = item });

                }
            }

            // Sorting by start time keeps fileListInfo in the order FileList_MouseDoubleClick's
            // index lookup relies on.
            fileListInfo = fileListInfo.OrderBy(ee => ee.StartTime).ToList();

            if (fileListInfo.Count > 0)
            {
                SetPointByTime(fileListInfo.FirstOrDefault().StartTime);
            }
        }

        private void Calendar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Device source only: restarts the record selected in FileList from its start (pos is 0,
        /// so the offset is 0 seconds) and resumes. Records without exactly three fields are
        /// ignored.
        /// </summary>
        private void TimeSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (selectFile.SelectedIndex == 1)
            {
                int index = FileList.SelectedIndex;
                if (index == -1)
                {
                    return;
                }
                int pos = 0;
                string fileNmae = fileList[index];
                string[] strs = fileNmae.Split(',');
                if (strs.Length != 3)
                {
                    return;
                }
                DateTime beginTime = DateTime.Parse(strs[1]);
                DateTime stopTime = DateTime.Parse(strs[2]);
                double time = (stopTime - beginTime).TotalSeconds;
                double offTime = ((time * pos) / 100);
                DateTime dateTime = beginTime.AddSeconds(offTime);
                SYSTEMTIME newBeg = new SYSTEMTIME();
                newBeg.wYear = (ushort)dateTime.Year;
                newBeg.wMonth = (ushort)dateTime.Month;
                newBeg.wDay = (ushort)dateTime.Day;
                newBeg.wHour = (ushort)dateTime.Hour;
                newBeg.wMinute = (ushort)dateTime.Minute;
                newBeg.wSecond = (ushort)dateTime.Second;
                bool bResult = player.StopPlayBack();
                bResult = player.PlayBackByRecordFileAndPos(fileList[index], btnVideo.Handle, newBeg);
                bResult = player.PausePlayBack(false);
                isStop = false;
            }
        }

        /// <summary>
        /// Returns to the current recording's start and pauses. isDrag keeps the zoom slider from
        /// being reset and halts any rewind run.
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            if (playFlieInfo != null)
            {
                SetPos(0);
                isDrag = true;
                ChangeButStatus(PlaySate.暂停中);
            }
        }

        /// <summary>
        /// Play_But is visible while playback runs, so clicking it pauses; Paush is shown while
        /// paused, so clicking it resumes.
        /// </summary>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            ChangeButStatus(PlaySate.暂停中);
        }

        private void Paush_Click(object sender, RoutedEventArgs e)
        {
            ChangeButStatus(PlaySate.播放中);
        }

        /// <summary>
        /// Fills the hour, minute and second boxes from dateTime through the dispatcher, so the
        /// loop thread can call it.
        /// </summary>
        public void SetSerahDeafult(DateTime dateTime)
        {
            this.Dispatcher.Invoke(()=>
            {
                txt_PlayTimeHH.Text = dateTime.ToString("HH");
                txt_PlayTimeMM.Text = dateTime.ToString("mm");
                txt_PlayTimeSS.Text = dateTime.ToString("ss");
            });
        }

        private void Step_Click(object sender, RoutedEventArgs e)
        {
            ChangeButStatus(PlaySate.下一帧);
        }

        private void Step_fowrod_Click(object sender, RoutedEventArgs e)
        {
            ChangeButStatus(PlaySate.上一帧);
        }

        /// <summary>
        /// The range is fixed from SelectData before the folder dialog opens. The worker thread
        /// only queues the load onto the UI thread with BeginInvoke, and ThreadLoadingWindow is
        /// shown modally with that thread as its host.
        /// </summary>
        private void But_AppendFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;
            DateTime StartDateTime = SelectData.Date;
            DateTime EndDateTime = SelectData.AddDays(1).AddSeconds(-1);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Thread loadThread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tbl_Patch.Text = dialog.SelectedPath;
                        AppendPcFlie(dialog.SelectedPath, StartDateTime, EndDateTime);
                    }), null);
                });
                ThreadLoadingWindow loadWin = new ThreadLoadingWindow();
                loadWin.ThreadHost = loadThread;
                loadWin.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
                loadWin.Owner = mWin;
                loadThread.Start();
                loadWin.ShowDialog();
            }

        }

        /// <summary>
        /// Saves the current frame as a .jpg in the configured snapshot folder, named by the
        /// current time to hundredths of a second (yyyyMMddHHmmssff). With no folder configured
        /// nothing happens; a missing folder or a failed save shows a message.
        /// </summary>
        private void But_GetImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                systemInfo = business.GetSystemInfo();
                if (systemInfo.CatchPicPatch_BackPlay != null)
                {
                    string patch = systemInfo.CatchPicPatch_BackPlay + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssff") + ".jpg";
                    if (Directory.Exists(systemInfo.CatchPicPatch_BackPlay))
                    {
                        if (!player.hwplay_save_to_jpg(patch, 100))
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
                        MessageBox.Show(systemInfo.CatchPicPatch_BackPlay + "  " + LanguageHelper.GetMsgTip("SavePatchError"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
            }
        }

        private void NextFlie_Click(object sender, RoutedEventArgs e)
        {
            ChangeButStatus(PlaySate.下一个);
        }

        private void But_Up_Click(object sender, RoutedEventArgs e)
        {
            ChangeButStatus(PlaySate.上一个);
        }

        private void FastPlayBack_Click(object sender, RoutedEventArgs e)
        {
            player.FastPlayBack();
        }

        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            ChangeTimeSpan();
        }
       
        /// <summary>
        /// Switches zoom level while keeping the cursor on the same time. The time is read with the
        /// old level first; then the level changes, the axis is redrawn and the cursor restored.
        /// The same pixel offset means a different time at each level, so the order matters.
        /// </summary>
        public void ChangeTimeSpan()
        {
            var offSet = (TimeLeft + Math.Abs(SliderLeft));

            if (!double.IsNaN(offSet))
            {
                double Addoff = offSet * (CurrentTimeSpanSize.TimeSecond / CurrentTimeSpanSize.Width);
                var CurrentTime = SelectData.AddSeconds(Addoff);
                DateTime startTime = SelectData.Date;
                DateTime endTime = SelectData.AddDays(1).AddSeconds(-1);
                // SliderTimeSpan must stay within 1 to 8, the only Cellindex values; any other
                // value leaves CurrentTimeSpanSize null.
                int cellIndex = ((int)SliderTimeSpan.Value);
                CurrentTimeSpanSize = timeSpanSizes.Where(ee => ee.Cellindex == cellIndex).FirstOrDefault();
                CanvasLine(startTime, endTime);
                SetPointByTime(CurrentTime);
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="kxIDD"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool SetCMDValue(kxIDD kxIDD, string value)
        {
            // Sends the kxIDD value's name with a string value through HW_NET_KX_Command and
            // returns whether the call succeeded.
            KXCmdInfo Kxcoder = new KXCmdInfo();
            Kxcoder.cmd = kxIDD.ToString();
            Kxcoder.cmdlen = Kxcoder.cmd.Length;
            Kxcoder.str = value;
            Kxcoder.strlen = value.Length;
            return player.HW_NET_KX_Command(player.LoginHandle, ref Kxcoder);
        }

        /// <summary>
        /// Pauses the player while the slider is being dragged.
        /// </summary>
        private void TimeSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            player.PausePlayBack(true);
            isStop = true;
        }

        /// <summary>
        /// Scrolls the axis at one fifth of the mouse movement, in the opposite direction. Dragging
        /// 50 px right moves SliderLeft 10 px further left, showing later times. The value is
        /// clamped between 0 and the point where the axis's right end meets the panel's right edge.
        /// </summary>
        private void Drag_Panel_DragDelta(object sender, DragDeltaEventArgs e)
        {

            if (RepeatPlayFile != null)
            {
                return;
            }
            SliderLeft = SliderLeft - (e.HorizontalChange / 5);

            double minSliderLeft = 0 - LinePanle.Width + GetLinePanelWidth();

            if (SliderLeft > 0)
            {
                SliderLeft = 0;
            }
            else if (SliderLeft < minSliderLeft)
            {
                SliderLeft = minSliderLeft;
            }

            Canvas.SetLeft(sliderGrid, SliderLeft);
            DragPlay();

            // In reverse mode the new cursor time becomes the rewind start, and isDrag ends any
            // running BackPlay.
            if (returnBack)
            {
                isDrag = true;
                backSelectTime = GetCurrentDateTime();
            }
        }

        /// <summary>
        /// Reads the time under the cursor and updates the label. If a recording covers that time,
        /// both ends included, a switch is requested; otherwise playback is paused. In repeat mode
        /// the time is first clamped into RepeatPlayFile.
        /// </summary>
        public void DragPlay()
        {
            var offSet = (TimeLeft + Math.Abs(SliderLeft));
            if (!double.IsNaN(offSet))
            {
                double Addoff = offSet * (CurrentTimeSpanSize.TimeSecond / CurrentTimeSpanSize.Width);
                DateTime startTime = SelectData.AddSeconds(Addoff);
                if (RepeatPlayFile != null)
                {
                    if (RepeatPlayFile.StartTime > startTime)
                    {
                        startTime = RepeatPlayFile.StartTime;
                    }
                    if (RepeatPlayFile.EndTime < startTime)
                    {
                        startTime = RepeatPlayFile.EndTime;
                    }
                }
                {
                    PlayFlieInfo tempFile = fileListInfo.Where(ee => ee.StartTime <= startTime && startTime <= ee.EndTime).FirstOrDefault();
                    if (tempFile != null)
                    {
                        playSate = PlaySate.切换中;
                    }
                    else
                    {
                        ChangeButStatus(PlaySate.暂停中);
                    }
                }
                tbl_TimeAxis.Text = startTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// Moves the cursor by the drag distance, kept between 0 and the visible width. Its label
        /// sits 100 px to its left, or at the cursor itself near the left edge. TimeLeft then
        /// drives DragPlay.
        /// </summary>
        private void TimeAxis_DragDelta(object sender, DragDeltaEventArgs e)
        {

            if (RepeatPlayFile != null)
            {
                return;
            }

            double tempLeft = Canvas.GetLeft(TimeAxis);
            double endLeft = tempLeft + e.HorizontalChange;
            double maxLeft = GetLinePanelWidth();
            double maxXLeft = endLeft - 100;

            if (endLeft < 0)
            {
                endLeft = 0;
            }
            else if (endLeft > maxLeft)
            {
                endLeft = maxLeft;
            }
            if (endLeft < 100)
            {
                maxXLeft = endLeft;
            }
            Canvas.SetLeft(TimeAxis, endLeft);
            Canvas.SetLeft(tbl_TimeAxis, maxXLeft);

            TimeLeft = endLeft;

            DragPlay();
        }


        private void Drag_Panel_DragCompleted(object sender, DragCompletedEventArgs e)
        {
        }

        /// <summary>
        /// On release, the loop is told to reopen at the cursor, and isDrag keeps the zoom from
        /// resetting.
        /// </summary>
        private void TimeAxis_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            playSate = PlaySate.切换中;
            isDrag = true;
        }

        private void SliderTimeSpan_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// One level finer or coarser, applied at once through ChangeTimeSpan.
        /// </summary>
        private void TimeSpanPlus_Click(object sender, RoutedEventArgs e)
        {
            SliderTimeSpan.Value = (int)SliderTimeSpan.Value + 1;
            ChangeTimeSpan();
        }

        private void TimeSpanMinus_Click(object sender, RoutedEventArgs e)
        {
            SliderTimeSpan.Value = (int)SliderTimeSpan.Value - 1;
            ChangeTimeSpan();
        }

        public void play()
        {

        }

        /// <summary>
        /// 根据时间设置游标
        /// </summary>
        /// <param name="time"></param>
        private void SetPointByTime(DateTime time)
        {
            // Inverse of GetCurrentDateTime, run on the UI thread so any thread can call it. The
            // axis scrolls to centre the time in the panel, except near either end, where the axis
            // stays pinned and the cursor moves instead. Example at level 4 (300 s per 160 px)
            // with a 1000-px panel: 01:00 is 3600 s, or 1920 px. The cursor then sits at 500 and
            // the axis at -1420, and 500 + 1420 gives back 1920.
            this.Dispatcher.Invoke(()=> 
            {
                TimeSpan ts = time - SelectData.Date;
                SliderLeft = -1 * ts.TotalSeconds / CurrentTimeSpanSize.TimeSecond * CurrentTimeSpanSize.Width;
                double maxWidth = GetLinePanelWidth() / 2;
                double minLeft = 0 - LinePanle.Width;
                // Within the first half-panel of the day, the axis stays at 0 and the cursor sits
                // at the pixel offset itself.
                if (SliderLeft > (0 - maxWidth))
                {
                    TimeLeft = (Math.Abs(SliderLeft));
                    SliderLeft = 0;
                }
                else
                {
                    // Within the last panel width of the day, the axis is pinned at its leftmost
                    // position and the cursor is placed past the centre. This branch adds 20 px to
                    // TimeLeft, so GetCurrentDateTime reads back a time 20 px later than the one
                    // requested.
                    if (SliderLeft < ((minLeft) + maxWidth * 2))
                    {
                        TimeLeft = ((maxWidth * 2) - (SliderLeft - minLeft) + 20);
                        SliderLeft = ((minLeft) + maxWidth * 2);
                    }
                    else
                    {
                        TimeLeft = maxWidth;
                        SliderLeft = SliderLeft + maxWidth;
                    }
                }

                Canvas.SetLeft(sliderGrid, SliderLeft);
                tbl_TimeAxis.Text = time.ToString("yyyy-MM-dd HH:mm:ss");
                Canvas.SetLeft(TimeAxis, TimeLeft);
                // The time label sits 100 px left of the cursor, or at 0 when the cursor is within
                // 100 px of the left edge.
                if (TimeLeft < 100)
                {
                    Canvas.SetLeft(tbl_TimeAxis, 0);
                }
                else
                {
                    Canvas.SetLeft(tbl_TimeAxis, TimeLeft - 100);
                }
            });
         
        }

        /// <summary>
        /// Builds a time from the hour, minute and second boxes. A box that is not a number adds
        /// nothing, and values are not range-checked, so 90 in the minute box adds an hour and a
        /// half.
        /// </summary>
        private void But_SerachPaly_Click(object sender, RoutedEventArgs e)
        {
            DateTime time = SelectData.Date;
            if (int.TryParse(txt_PlayTimeHH.Text, out int temp))
            {
                time = time.AddHours(temp);
            }
            if (int.TryParse(txt_PlayTimeMM.Text, out temp))
            {
                time = time.AddMinutes(temp);
            }
            if (int.TryParse(txt_PlayTimeSS.Text, out temp))
            {
                time = time.AddSeconds(temp);
            }
            SetPointByTime(time);
            // Inside a recording, reverse mode restarts the rewind there (isDrag stops the current
            // run); forward mode requests a switch. Outside any recording, playback pauses.
            PlayFlieInfo fileInfo = fileListInfo.Where(ee => ee.StartTime <= time && time <= ee.EndTime).FirstOrDefault();
            if (fileInfo != null)
            {
                if (returnBack)
                {
                    isDrag = true;
                    Thread.Sleep(500);
                    backSelectTime = time;
                }
                else
                {
                    playSate = PlaySate.切换中;
                }
            }
            else
            {
                ChangeButStatus(PlaySate.暂停中);
            }
        }

        /// <summary>
        /// Enables snapshots only when a snapshot folder is configured, and shows the first
        /// recording's start in the search boxes.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            systemInfo = business.GetSystemInfo();
            if (systemInfo.CatchPicPatch_BackPlay == null)
            {
                but_GetImage.IsEnabled = false;
            }
            else
            {
                but_GetImage.IsEnabled = true;
            }
            if (fileListInfo.Count() > 0)
            {
                SetSerahDeafult(fileListInfo.FirstOrDefault().StartTime);
            }
        }

        /// <summary>
        /// The speed buttons cycle FastForward through 1, 2, 4, 8 and back to 1, and the visible
        /// button's name matches the current value. This first step goes through PlaySate.快进中,
        /// which also leaves reverse mode and resets the rewind buttons.
        /// </summary>
        private void But_fastX1_Click(object sender, RoutedEventArgs e)
        {
            FastForward = 2;
            player.FastPlayBack(FastForward);
            ChangeButStatus(PlaySate.快进中);
        }

        private void But_fastX2_Click(object sender, RoutedEventArgs e)
        {
            FastForward = 4;
            player.FastPlayBack(FastForward);
            but_fastX2.Visibility = Visibility.Collapsed;
            but_fastX4.Visibility = Visibility.Visible;

        }

        private void But_fastX4_Click(object sender, RoutedEventArgs e)
        {
            FastForward = 8;
            player.FastPlayBack(FastForward);
            but_fastX4.Visibility = Visibility.Collapsed;
            but_fastX8.Visibility = Visibility.Visible;
        }

        private void But_fastX8_Click(object sender, RoutedEventArgs e)
        {
            FastForward = 1;
            player.FastPlayBack(FastForward);
            but_fastX8.Visibility = Visibility.Collapsed;
            but_fastX1.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Enters reverse mode at the cursor time with niframenum 1. The rewind buttons then cycle
        /// niframenum through 2, 4 and 8, and the X8 button leaves reverse mode and pauses.
        /// BackPlay sleeps 1000 / niframenum ms after each frame it shows, so at 4 it waits 250 ms.
        /// </summary>
        private void But_rewind_Click(object sender, RoutedEventArgs e)
        {
            player.PausePlayBack(false);
            // Speed and buttons are reset only when coming from forward play.
            if (!returnBack)
            {
                InnerRewindAndFast();
            }
            but_rewind2.Visibility = Visibility.Visible;
            but_rewind.Visibility = Visibility.Collapsed;
            niframenum = 1;
            playSate = PlaySate.播放中;
            backSelectTime = GetCurrentDateTime();
            returnBack = true;
        }

        private void But_rewind2_Click(object sender, RoutedEventArgs e)
        {
            niframenum = 2;
            playSate = PlaySate.播放中;
            backSelectTime = GetCurrentDateTime();
            but_rewind2.Visibility = Visibility.Collapsed;
            but_rewindX2.Visibility = Visibility.Visible;
        }

        private void But_rewindX2_Click(object sender, RoutedEventArgs e)
        {
            niframenum = 4;
            playSate = PlaySate.播放中;
            backSelectTime = GetCurrentDateTime();
            but_rewindX4.Visibility = Visibility.Visible;
            but_rewindX2.Visibility = Visibility.Collapsed;
        }

        private void But_rewindX4_Click(object sender, RoutedEventArgs e)
        {
            niframenum = 8;
            playSate = PlaySate.播放中;
            backSelectTime = GetCurrentDateTime();
            but_rewindX8.Visibility = Visibility.Visible;
            but_rewindX4.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Leaves reverse mode and pauses, with the rewind button back in its first state.
        /// </summary>
        private void But_rewindX8_Click(object sender, RoutedEventArgs e)
        {
            niframenum = 1;
            backSelectTime = GetCurrentDateTime();
            returnBack = false;
            ChangeButStatus(PlaySate.暂停中);
            but_rewind.Visibility = Visibility.Visible;
            but_rewindX8.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 初始化按钮
        /// </summary>
        public void InnerButAll()
        {
            // Hides the repeat button, resets the digital zoom to 1 and resets both sets of speed
            // buttons.
            but_Repeat.Visibility = Visibility.Collapsed;
            Slider.Value = 1;
            InnerRewindAndFast();
        }

        public void InnerRewindAndFast()
        {
            // Returns to normal speed: niframenum 1, player speed 1, and only the first rewind and
            // first fast-forward buttons visible. FastForward itself is not changed here, so
            // callers that need the loop to keep speed 1 set it as well.
            niframenum = 1;
            player.FastPlayBack(1);
            but_rewind.Visibility = Visibility.Visible;
            but_rewind2.Visibility = Visibility.Collapsed;
            but_rewindX2.Visibility = Visibility.Collapsed;
            but_rewindX4.Visibility = Visibility.Collapsed;
            but_rewindX8.Visibility = Visibility.Collapsed;
            but_fastX1.Visibility = Visibility.Visible;
            but_fastX2.Visibility = Visibility.Collapsed;
            but_fastX4.Visibility = Visibility.Collapsed;
            but_fastX8.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Applies a button action to the player, the visible buttons and the shared flags. Most
        /// actions have a forward and a reverse variant, chosen by returnBack. PlaySate.切换中 does
        /// nothing here, because the loop is what acts on it.
        /// </summary>
        public void ChangeButStatus(PlaySate sate)
        {
            switch (sate)
            {
                case PlaySate.切换中:
                    break;

                // Starts reverse stepping with niframenum 2 and shows the next rewind button.
                case PlaySate.回放中:
                    niframenum = 2;
                    fastBack();
                    but_rewind2.Visibility = Visibility.Collapsed;
                    but_rewindX2.Visibility = Visibility.Visible;
                    Paush.Visibility = Visibility.Visible;
                    Play_But.Visibility = Visibility.Collapsed;
                    break;

                // Leaves repeat mode: but_Repeat is hidden, but_Continuous is shown and
                // RepeatPlayFile is cleared.
                case PlaySate.循环播放:
                    but_Continuous.Visibility = Visibility.Visible;
                    but_Repeat.Visibility = Visibility.Collapsed;
                    RepeatPlayFile = null;
                    break;

                // Normal forward play at 2×, leaving reverse mode. The caller has already set
                // FastForward to 2, and the rewind buttons return to their first state.
                case PlaySate.快进中:
                    returnBack = false;
                    player.PausePlayBack(false);
                    player.FastPlayBack(2);
                    but_fastX1.Visibility = Visibility.Collapsed;
                    but_fastX2.Visibility = Visibility.Visible;
                    but_rewind.Visibility = Visibility.Visible;
                    but_rewind2.Visibility = Visibility.Collapsed;
                    but_rewindX2.Visibility = Visibility.Collapsed;
                    but_rewindX4.Visibility = Visibility.Collapsed;
                    but_rewindX8.Visibility = Visibility.Collapsed;
                    player.PausePlayBack(false);
                    Paush.Visibility = Visibility.Collapsed;
                    Play_But.Visibility = Visibility.Visible;
                    break;
                // Forward: a switch is requested so the loop reopens at the cursor, unpaused and
                // at speed 1. Reverse: the cursor becomes the rewind start, and PlaySate.切換中 lets
                // fastBack run again, since it stops only on PlaySate.暂停中.
                case PlaySate.播放中:
                    if (!returnBack)
                    {
                        playSate = PlaySate.切换中;
                        player.PausePlayBack(false);
                        Paush.Visibility = Visibility.Collapsed;
                        Play_But.Visibility = Visibility.Visible;
                        InnerRewindAndFast();
                        FastForward = 1;
                    }
                    else
                    {
                        backSelectTime = GetCurrentDateTime();
                        playSate = PlaySate.切换中;
                        Paush.IsEnabled = true;
                    }
                    break;
                // In reverse mode, pausing also leaves reverse mode, and isDrag stops BackPlay's
                // frame loop.
                case PlaySate.暂停中:
                    if (!returnBack)
                    {
                        FastForward = 1;
                        InnerRewindAndFast();
                        playSate = PlaySate.暂停中;
                        player.PausePlayBack(true);
                        Paush.Visibility = Visibility.Visible;
                        Play_But.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        isDrag = true;
                        InnerRewindAndFast();
                        returnBack = false;
                        playSate = PlaySate.暂停中;
                        player.PausePlayBack(true);
                    }
                    break;
                // Enters repeat mode for the recording under the cursor, both ends included.
                // GetCurrentDateTime must not return null here, because .Value is taken. If no
                // recording is found, a message is shown and RepeatPlayFile stays null.
                case PlaySate.顺序播放:
                    but_Continuous.Visibility = Visibility.Collapsed;
                    but_Repeat.Visibility = Visibility.Visible;
                    DateTime timeValue = GetCurrentDateTime().Value;
                    RepeatPlayFile = fileListInfo.Where(ee => ee.StartTime <= timeValue && timeValue <= ee.EndTime).FirstOrDefault();
                    if (RepeatPlayFile == null)
                    {
                        MessageBox.Show("未找到循环播放的文件");
                    }
                    break;

                // Jumps to the end of the current recording with SetPos(100). Forward play then
                // pauses and steps one frame with StepPlayBack(false); reverse play pauses and
                // rewinds from that point.
                case PlaySate.下一个:
                    SetPos(100);
                    if (!returnBack)
                    {
                        player.PausePlayBack(true);
                        player.StepPlayBack(false);
                        playSate = PlaySate.暂停中;
                        InnerRewindAndFast();
                        Paush.Visibility = Visibility.Visible;
                        Play_But.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        player.PausePlayBack(true);
                        playSate = PlaySate.播放中;
                        backSelectTime = GetCurrentDateTime();
                        isDrag = true;
                    }
                    break;
                // Jumps to the current recording's start. Forward play requests a switch at speed
                // 1 so the loop reopens there. Reverse play raises isDrag and sets PlaySate.暂停中,
                // which makes fastBack return until another action changes the state.
                case PlaySate.上一个:
                    SetPos(0);
                    if (!returnBack)
                    {
                        InnerRewindAndFast();
                        player.PausePlayBack(true);
                        playSate = PlaySate.切换中;
                        Paush.Visibility = Visibility.Collapsed;
                        Play_But.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        player.PausePlayBack(false);
                        isDrag = true;
                        playSate = PlaySate.暂停中;
                    }
                    break;
                // Single-frame steps: StepPlayBack(false) here and StepPlayBack(true) for
                // PlaySate.下一帧. In reverse mode they also halt BackPlay and pause, while
                // returnBack stays set.
                case PlaySate.上一帧:
                    if (returnBack)
                    {
                        isDrag = true;
                        playSate = PlaySate.暂停中;
                    }
                    else
                    {
                        InnerRewindAndFast();
                    }
                    player.StepPlayBack(false);
                    Paush.Visibility = Visibility.Visible;
                    Play_But.Visibility = Visibility.Collapsed;
                    break;
                case PlaySate.下一帧:
                    if (returnBack)
                    {
                        isDrag = true;
                        playSate = PlaySate.暂停中;
                    }
                    else
                    {
                        InnerRewindAndFast();
                    }
                    player.StepPlayBack(true);
                    Paush.Visibility = Visibility.Visible;
                    Play_But.Visibility = Visibility.Collapsed;
                    break;
            }

        }

        /// <summary>
        /// Starts one reverse run: it picks the recording and frame to rewind from, reopens the
        /// recording as a local file, seeks, and hands it to BackPlay. The loop calls it about once
        /// a second in reverse mode. It returns at once while paused or while a run is still in
        /// progress.
        /// </summary>
        public void fastBack()
        {
            if (playSate == PlaySate.暂停中) return;
            if (!backPlayOver) return;
            // nfr follows niframenum: 15, 30, 60 or 120 for 1, 2, 4 and 8. The short sleep happens
            // only when the value changes.
            int mMaxValue = 15 * niframenum;

            if (mMaxValue != nfr)
            {
                nfr = 15 * niframenum;
                Thread.Sleep(100);
            }

            DateTime? dateTime = GetCurrentDateTime();
            // backSelectTime, set by clicks, drags and buttons, takes precedence over the cursor.
            if (backSelectTime != null)
            {
                dateTime = backSelectTime;
            }

            if (RepeatPlayFile == null)
            {
                PlayFlieInfo tempInfo = fileListInfo.Where(ee => ee.StartTime <= dateTime && dateTime <= ee.EndTime).FirstOrDefault();

                // Between recordings there is no file at the cursor, so the previous one is taken.
                double backPlayS = tempInfo == null ? 0 : (dateTime.Value - tempInfo.StartTime).TotalSeconds;
                // beforeTime is the current recording's start, or the time itself in a gap. The
                // search below takes the recording that ends latest at or before it.
                DateTime? beforeTime = tempInfo == null ? dateTime : tempInfo.StartTime;

                //跳帧判断 如果选择的时间距开始时间不超过1秒,选择上一条视频
                if (backPlayS <= 1)
                {
                    tempInfo = fileListInfo.Where(ee => ee.EndTime <= beforeTime).OrderByDescending(ee => ee.EndTime).FirstOrDefault();
                }
                //返回时间点计算
                if (tempInfo != null)
                {
                    // When a previous recording was chosen, dateTime lies after its end, so
                    // backPlayS exceeds its length and pos is capped below.
                    backPlayS = (dateTime.Value - tempInfo.StartTime).TotalSeconds;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        player.StopPlayBack();
                        player.HWStopPlayBackLocalFile();
                        PlayResut = player.PlayBackByLocalFile(tempInfo.FlieName, btnVideo.Handle);
                        int PalyN = 100;
                        player.hwplay_get_total_frame(ref PalyN);//获取文件总帧数

                        double timeday = (tempInfo.EndTime - tempInfo.StartTime).TotalSeconds;

                        // The frame is the time's share of the file, scaled to its total frame
                        // count and capped 20 frames before the end. Example: 300 s into a
                        // 600-second file of 1500 frames gives frame 750; a time past the end of a
                        // 1500-frame file is capped at 1480.
                        int pos = (int)(backPlayS / timeday * PalyN);//获取快准确点
                        PalyN = PalyN - 20;
                        if (pos > PalyN)
                        {
                            pos = PalyN;
                        }

                        // Within the first 5 frames there is nothing to rewind. The cursor goes to
                        // the end of the previous recording, which becomes the next run's start,
                        // or to the start of the earliest-ending recording if none is earlier.
                        if (pos > 5)
                        {
                            if (!player.hwplay_set_frame(pos))
                            {
                                MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                            }
                            BackPlay(tempInfo);
                        }
                        else
                        {
                            tempInfo = fileListInfo.Where(ee => ee.EndTime <= tempInfo.StartTime).OrderByDescending(ee => ee.EndTime).FirstOrDefault();
                            if (tempInfo != null)
                            {
                                SetPointByTime(tempInfo.EndTime);
                                backSelectTime = tempInfo.EndTime;
                            }
                            else
                            {
                                tempInfo = fileListInfo.OrderBy(ee => ee.EndTime).FirstOrDefault();
                                SetPointByTime(tempInfo.StartTime);
                            }
                        }
                    }));
                }
                else
                {
                    // With no recording to rewind into, the cursor goes to the start of the
                    // earliest-ending recording.
                    tempInfo = fileListInfo.OrderBy(ee => ee.EndTime).FirstOrDefault();
                    SetPointByTime(tempInfo.StartTime);
                }
            }
            else
            {
                // Repeat mode rewinds within RepeatPlayFile only, starting from its end unless
                // backSelectTime says otherwise. At its first frame the cursor wraps back to the
                // file's end.
                if (backSelectTime == null)
                {
                    dateTime = RepeatPlayFile.EndTime;
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    player.StopPlayBack();
                    player.HWStopPlayBackLocalFile();
                    PlayResut = player.PlayBackByLocalFile(RepeatPlayFile.FlieName, btnVideo.Handle);
                    double timdeDay = (RepeatPlayFile.EndTime - RepeatPlayFile.StartTime).TotalSeconds;

                    int PalyN = 100;
                    player.hwplay_get_total_frame(ref PalyN);//获取文件总帧数

                    int pos = (int)((dateTime.Value - RepeatPlayFile.StartTime).TotalSeconds / timdeDay * PalyN);//获取快准确点
                    PalyN = PalyN - 20;
                    if (pos > PalyN)
                    {
                        pos = PalyN;
                    }

                    if (pos > 0)
                    {
                        if (!player.hwplay_set_frame(pos))
                        {
                            MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
                        }
                        SetPointByTime(dateTime.Value);
                        BackPlay(RepeatPlayFile);
                    }
                    else
                    {
                        SetPointByTime(RepeatPlayFile.EndTime);
                        backSelectTime = RepeatPlayFile.EndTime;
                    }
                }));
            }
        }

        /// <summary>
        /// Runs the reverse stepping for one opened file. The first part runs on the calling
        /// thread, which is the UI thread when called from fastBack: it clears isDrag and
        /// backSelectTime, marks the run busy and repaints the list. The stepping itself runs on a
        /// thread-pool task.
        /// </summary>
        private void BackPlay(PlayFlieInfo tempInfo)
        {
            Thread.Sleep(500);
            isDrag = false;
            backPlayOver = false;
            backSelectTime = null;
            playFlieInfo = tempInfo;

            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    Zoom();
                    for (int i = 0; i < FileList.Items.Count; i++)
                    {
                        ListBoxItem item = (ListBoxItem)FileList.Items[i];
                        string name = item.Content.ToString();
                        if (name == tempInfo.FlieName)
                        {
                            ListBoxItem nItem = new ListBoxItem();
                            nItem.Style = (Style)FindResource("WhiteForeColorListView2");
                            nItem.Background = new SolidColorBrush(Colors.Red);
                            nItem.Content = name;
                            FileList.Items[i] = nItem;
                        }
                        else
                        {
                            ListBoxItem nItem = new ListBoxItem();
                            nItem.Style = (Style)FindResource("WhiteForeColorListView");
                            nItem.Background = new SolidColorBrush(Colors.White);
                            nItem.Content = name;
                            FileList.Items[i] = nItem;
                        }
                    }
                }
                catch (System.Exception ex)
                {

                }
            }));
            Task.Run(() =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    Play_But.Visibility = Visibility.Visible;
                    Paush.Visibility = Visibility.Collapsed;
                });

                int m_p_handle = player.m_p_handle;

                // The run stops with a message when hwplay_is_idx_end reports false for the
                // handle, and backPlayOver is reset so fastBack can try again.
                if (!player.hwplay_is_idx_end(m_p_handle))
                {
                    MessageBox.Show("回放失败");
                    backPlayOver = true;
                    return;
                }

                // The player is paused, and frames are then shown one by one through
                // hwplay_set_frame, starting from the current frame and counting down.
                bool bResult = player.PausePlayBack(m_p_handle, true);

                int mMaxValue = 0;
                bool retvalue;
                nframenum = 0;
                retvalue = player.hwplay_get_current_frame(m_p_handle, ref nframenum);
                int nframeGo = 0;
                frame_info fi = new frame_info();

                // Each frame's info is read. Frames with frame_type 6 advance the counter against
                // nfr, and frames with frame_type 1 advance it against niframenum; only in the
                // second case is there a delay and a cursor update. The loop ends on isDrag, a
                // failed read, leaving reverse mode, or frame 0, where frame 1 is shown.
                do
                {
                    if (isDrag)
                    {
                        break;
                    }
                    retvalue = HowellSDK.hwplay_get_frame_info(m_p_handle, mMaxValue, nframenum, ref fi);
                    if (!retvalue)
                    {
                        break;
                    }
                    if (6 == fi.frame_type)
                    {
                        ++nframeGo;
                        if (nfr == nframeGo)
                        {
                            retvalue = HowellSDK.hwplay_set_frame(m_p_handle, nframenum);
                            nframeGo = 0;
                        }
                    }
                    else
                    {
                        if (1 == fi.frame_type) ++nframeGo;
                        if (niframenum == nframeGo)
                        {
                            retvalue = HowellSDK.hwplay_set_frame(m_p_handle, nframenum);
                            Thread.Sleep(1000 / niframenum);
                            Console.WriteLine("+" + nframeGo + "-" + nframenum);
                            DateTime? dDate = null;
                            try
                            {
                                dDate = player.hwplay_get_osd();
                            }
                            catch (System.Exception ex)
                            {
                            }
                            // A null OSD time continues the do-while straight to its condition,
                            // skipping the decrement and the counter reset for this frame.
                            if (dDate == null) continue;
                            SetPointByTime(dDate.Value);
                            nframeGo = 0;

                        }
                    }
                    --nframenum;
                    if (nframenum == 0)
                    {
                        retvalue = HowellSDK.hwplay_set_frame(m_p_handle, 1);
                    }
                } while (returnBack && nframenum > 0);
                // Afterwards the pause button shows and the cursor moves to the player's reported
                // time, or to the file start if reading it throws. backPlayOver then frees
                // fastBack for the next run.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (Play_But.Visibility != Visibility.Collapsed)
                    {
                        Play_But.Visibility = Visibility.Collapsed;
                        Paush.Visibility = Visibility.Visible;
                    }
                }));

                try
                {
                    DateTime dDate = player.hwplay_get_osd();
                    SetPointByTime(dDate);
                    backPlayOver = true;
                }
                catch (System.Exception ex)
                {
                    SetPointByTime(tempInfo.StartTime);
                    backPlayOver = true;
                }



            });


        }

        /// <summary>
        /// but_Continuous enters repeat mode for the file under the cursor, and but_Repeat leaves
        /// it.
        /// </summary>
        private void But_Continuous_Click(object sender, RoutedEventArgs e)
        {
            ChangeButStatus(PlaySate.顺序播放);
        }

        private void But_Repeat_Click(object sender, RoutedEventArgs e)
        {
            ChangeButStatus(PlaySate.循环播放);
        }

        /// <summary>
        /// A click on the axis moves the cursor to that x, clamped to the visible width, and makes
        /// the clicked time the rewind start. The mouse-down handler has already raised isDrag.
        /// </summary>
        private void DragCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (RepeatPlayFile != null)
            {
                return;
            }

            double pX = Mouse.GetPosition(dragCanvas).X;
            double maxLeft = GetLinePanelWidth();
            double maxXLeft = pX - 100;

            if (pX < 0)
            {
                pX = 0;
            }
            else if (pX > maxLeft)
            {
                pX = maxLeft;
            }
            if (pX < 100)
            {
                maxXLeft = pX;
            }
            Canvas.SetLeft(TimeAxis, pX);
            Canvas.SetLeft(tbl_TimeAxis, maxXLeft);

            TimeLeft = pX;

            DragPlay();
            backSelectTime = GetCurrentDateTime();
        }

        private void DragCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDrag = true;
        }

        /// <summary>
        /// Each step changes the digital zoom by one, and Slider_ValueChanged applies it.
        /// </summary>
        private void ZoomPlus_Click(object sender, RoutedEventArgs e)
        {
            Slider.Value = Slider.Value + 1;
        }

        private void ZoomMinus_Click(object sender, RoutedEventArgs e)
        {
            Slider.Value = Slider.Value - 1;
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Zoom();
            isDrag = true;
        }

        /// <summary>
        /// Crops the video to its central 1/zoom part and stretches it over btnVideo, inset by one
        /// pixel. Example: a 1920×1080 video at zoom 2 gives a 960×540 source rectangle at (480,
        /// 270). Slider.Value must be at least 1, since it is the divisor. x1 and y1 are kept for
        /// MoveZooM.
        /// </summary>
        public void Zoom()
        {
            int zoomValue = (int)Slider.Value;

            int width = 0;
            int height = 0;
            tagRECT src = new tagRECT();
            bool bResult = HowellSDK.hwplay_get_video_size(player.m_p_handle, ref width, ref height);
            tagRECT rect = new tagRECT();
            rect.left = 1;
            rect.top = 1;
            rect.right = btnVideo.Width - 2;
            rect.bottom = btnVideo.Height - 2;

            int w1 = width / zoomValue;
            int h1 = height / zoomValue;
            x1 = (width - w1) / 2;
            y1 = (height - h1) / 2;

            src.left = x1;
            src.top = y1;
            src.right = src.left + w1;
            src.bottom = src.top + h1;

            bResult = player.hwplay_zoom_rect(player.m_p_handle, true, ref rect, ref src);
            // Shows the zoom as a percentage, for example 200% at value 2.
            Number.Text = (zoomValue * 100) + "%";
        }

        /// <summary>
        /// Only requests a switch, so the loop reopens playback at the cursor; the sizes passed in
        /// are not used.
        /// </summary>
        public void ReSize(double width, double height)
        {
            playSate = PlaySate.切换中;
        }

        private void Play_But_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("MouseUp");
        }

        private void Play_But_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("MouseDown");
        }

        /// <summary>
        /// Fits the video host into the new size at 16:9. A 1600×1000 area gives 1600×900, while a
        /// 1600×800 area is limited by its height and gives about 1422×800.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double newHeight = e.NewSize.Height;
            double newWidth = e.NewSize.Width;

            double count = e.NewSize.Width / 16;

            newHeight = count * 9;

            if (newHeight <= e.NewSize.Height)
            {
                newHeight = count * 9;
                newWidth = e.NewSize.Width;
            }
            else
            {
                newHeight = e.NewSize.Height;
                newWidth = (e.NewSize.Height / 9) * 16;
            }

            videoHost.Width = newWidth;
            videoHost.Height = newHeight;
        }

        ///鼠标移动缩放
        private void BtnVideo_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            isMouseDown = false;
        }

        private void BtnVideo_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MoveZooM(e);
        }

        /// <summary>
        /// Pans the zoomed view by the mouse movement since the previous event and keeps the source
        /// rectangle inside the video: at 1920 px wide and zoom 2, x1 stays between 0 and 960. The
        /// first move after a button press only records the position.
        /// </summary>
        private void MoveZooM(System.Windows.Forms.MouseEventArgs e)
        {
            if (isMouseDown)
            {
                if (TempX == -1)
                {
                    TempX = e.X;
                    TempY = e.Y;
                }
                else
                {
                    int zoomValue = (int)Slider.Value;

                    int width = 0;
                    int height = 0;
                    tagRECT src = new tagRECT();
                    bool bResult = HowellSDK.hwplay_get_video_size(player.m_p_handle, ref width, ref height);
                    tagRECT rect = new tagRECT();
                    rect.left = 1;
                    rect.top = 1;
                    rect.right = btnVideo.Width - 2;
                    rect.bottom = btnVideo.Height - 2;

                    int w1 = width / zoomValue;
                    int h1 = height / zoomValue;
                    x1 += e.X - TempX;
                    y1 += e.Y - TempY;

                    if (x1 < 0)
                    {
                        x1 = 0;
                    }
                    else if (x1 > (width - w1))
                    {
                        x1 = (width - w1);
                    }

                    if (y1 < 0)
                    {
                        y1 = 0;
                    }
                    else if (y1 > (height - h1))
                    {
                        y1 = (height - h1);
                    }

                    src.left = x1;
                    src.top = y1;
                    src.right = src.left + w1;
                    src.bottom = src.top + h1;

                   bResult = player.hwplay_zoom_rect(player.m_p_handle, true, ref rect, ref src);

                    Console.WriteLine("TempX:{0},TempY:{1},x1:{2},y1:{3},e.X:{4},e.Y:{5}", TempX, TempY, x1, y1, e.X, e.Y);
                    TempX = e.X;
                    TempY = e.Y;
                }
            }
        }

        private void BtnVideo_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            isMouseDown = true;
            TempX = -1;
        }

        /// <summary>
        /// Switches between local and device recordings: it saves the choice, reloads and redraws
        /// the current day, leaves reverse mode, and restarts the loop if PlayBackStatus is false.
        /// The work is queued onto the UI thread from a helper thread while ThreadLoadingWindow is
        /// shown.
        /// </summary>
        private void SelectFile_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                Thread loadThread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (selectFile.SelectedIndex == -1)
                        {
                            return;
                        }
                        DateTime startTime = SelectData.Date;
                        DateTime endTime = SelectData.AddDays(1).AddSeconds(-1);
                        RecordType = selectFile.SelectedIndex;
                        systemInfo.BackPlayPcOrSd = selectFile.SelectedIndex;
                        QueryFile(startTime, endTime);
                        CanvasLine(startTime, endTime);
                        playSate = PlaySate.切换中;
                        returnBack = false;
                        business.SaveSystemInfo(systemInfo);
                        if (selectFile.SelectedIndex == 1)
                        {
                            grid_AppendFile.Visibility = Visibility.Collapsed;
                            but_rewind.Opacity = 0.1;
                        }
                        else
                        {
                            grid_AppendFile.Visibility = Visibility.Visible;
                            but_rewind.Opacity = 1;
                        }
                        InnerRewindAndFast();
                        if (!PlayBackStatus)
                        {
                            PlayBackStatus = true;
                            PlayVideo();
                        }
                    }), null);
                });
                ThreadLoadingWindow loadWin = new ThreadLoadingWindow();
                loadWin.ThreadHost = loadThread;
                loadWin.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
                loadWin.Owner = mWin;
                loadThread.Start();
                loadWin.ShowDialog();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(LanguageHelper.GetMsgTip("Error"));
            }
        }

        /// <summary>
        /// Reloads for a newly picked day; picking the same day again does nothing. The loaded
        /// range starts at the picked date, and the drag panel is resized to the visible width
        /// afterwards.
        /// </summary>
        private void Canlendar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (cData_Select.SelectedDate.Value == SelectData)
            {
                return;
            }
            SelectData = cData_Select.SelectedDate.Value;
            DateTime startTime = SelectData;
            DateTime endTime = SelectData.AddDays(1).AddSeconds(-1);
            Thread loadThread = new Thread(() =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ChangeButStatus(PlaySate.播放中);
                    FileList.Items.Clear();
                    fileList.Clear();
                    InnerButAll();
                    QueryFile(startTime, endTime);
                    CanvasLine(startTime, endTime);
                    drag_Panel.Width = GetLinePanelWidth();
                }), null);
            });
            ThreadLoadingWindow loadWin = new ThreadLoadingWindow();
            loadWin.ThreadHost = loadThread;
            loadWin.ShowTips = LanguageHelper.GetMsgTip("Windowloading");
            loadWin.Owner = mWin;
            loadThread.Start();
            loadWin.ShowDialog();
        }


        /// <summary>
        /// Index into PlayRate_Click's speed list. Starting at 1 makes the first click play at 2×.
        /// </summary>
        int mIndex = 1;

        /// <summary>
        /// Restarts the day's first recording as a local file and cycles its speed 2, 4, 8, 1, 2
        /// and so on, wrapping the index when it reaches the list's length.
        /// </summary>
        private void PlayRate_Click(object sender, RoutedEventArgs e)
        {
            //倍速的数据
            List<int> mAddRateList = new List<int>();
            mAddRateList.Add(1);
            mAddRateList.Add(2);
            mAddRateList.Add(4);
            mAddRateList.Add(8);
            player.StopPlayBack();
            player.HWStopPlayBackLocalFile();
            PlayFlieInfo fileInfo = fileListInfo.FirstOrDefault();
            if (fileInfo == null) return;
            player.PlayBackByLocalFile(fileInfo.FlieName, btnVideo.Handle);
            if (mIndex == mAddRateList.Count) mIndex = 0;
            player.FastPlayBack(mAddRateList[mIndex]);
            mIndex++;
        }

        private void CData_Select_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
