// Stand-in for the date-time picker of an outside WPF toolkit that is not available here: a box
// showing the chosen date and time that opens a panel with a calendar and hour/minute/second
// entries; "now" fills in the current time and "OK" takes the entry and closes the panel. The
// captions are set by the caller in its own language.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace WpfResourceToolkit.Controls
{
    public class DateTimePicker : UserControl
    {
        private readonly ToggleButton display = new ToggleButton { MinWidth = 160, HorizontalContentAlignment = HorizontalAlignment.Left, Padding = new Thickness(4, 2, 4, 2) };
        private readonly Popup popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };
        private readonly TextBlock title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4) };
        private readonly Calendar calendar = new Calendar();
        private readonly TextBlock time = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 6, 0) };
        private readonly ComboBox hour = Numbers(24);
        private readonly ComboBox minute = Numbers(60);
        private readonly ComboBox second = Numbers(60);
        private readonly TextBlock hourCaption = Caption();
        private readonly TextBlock minuteCaption = Caption();
        private readonly TextBlock secondCaption = Caption();
        private readonly Button now = new Button { MinWidth = 60, Margin = new Thickness(0, 0, 6, 0) };
        private readonly Button ok = new Button { MinWidth = 60 };
        private DateTime value = DateTime.Now;
        private string title_, time_, butnow, butok, hour_, minute_, second_, langTag;

        public DateTimePicker()
        {
            StackPanel entry = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 4) };
            entry.Children.Add(time);
            entry.Children.Add(hour);
            entry.Children.Add(hourCaption);
            entry.Children.Add(minute);
            entry.Children.Add(minuteCaption);
            entry.Children.Add(second);
            entry.Children.Add(secondCaption);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(now);
            buttons.Children.Add(ok);
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(title);
            panel.Children.Add(calendar);
            panel.Children.Add(entry);
            panel.Children.Add(buttons);
            popup.Child = new Border { Child = panel, Background = SystemColors.WindowBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) };
            popup.PlacementTarget = display;
            Grid root = new Grid();
            root.Children.Add(display);
            root.Children.Add(popup);
            Content = root;

            display.Checked += (s, e) => { ShowEntry(value); popup.IsOpen = true; };
            // While the panel is open the box ignores clicks, so a click on it only closes the panel.
            popup.Opened += (s, e) => display.IsHitTestVisible = false;
            popup.Closed += (s, e) => { display.IsChecked = false; display.IsHitTestVisible = true; };
            now.Click += (s, e) => ShowEntry(DateTime.Now);
            ok.Click += (s, e) =>
            {
                DateTime day = calendar.SelectedDate ?? value.Date;
                DateTime = new DateTime(day.Year, day.Month, day.Day, hour.SelectedIndex, minute.SelectedIndex, second.SelectedIndex);
                popup.IsOpen = false;
            };
            Refresh();
        }

        /// <summary>The chosen date and time.</summary>
        public DateTime DateTime
        {
            get { return value; }
            set { this.value = value; Refresh(); }
        }

        /// <summary>Shows the given date and time as the chosen one.</summary>
        public void SetDateTime(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        /// <summary>Caption above the calendar; null until the caller sets it.</summary>
        public string Title { get { return title_; } set { title_ = value; Refresh(); } }
        /// <summary>Caption before the hour/minute/second entry; null until the caller sets it.</summary>
        public string Time { get { return time_; } set { time_ = value; Refresh(); } }
        /// <summary>Caption of the button that fills in the current time.</summary>
        public string Butnow { get { return butnow; } set { butnow = value; Refresh(); } }
        /// <summary>Caption of the button that takes the entry.</summary>
        public string Butok { get { return butok; } set { butok = value; Refresh(); } }
        public string Hour { get { return hour_; } set { hour_ = value; Refresh(); } }
        public string Minute { get { return minute_; } set { minute_ = value; Refresh(); } }
        public string Second { get { return second_; } set { second_ = value; Refresh(); } }

        /// <summary>
        /// Language of the calendar and of the shown date: zh/CN, en/EN, fr/FR or jp/JP (either
        /// case); any other tag keeps the current one.
        /// </summary>
        public string LangTag
        {
            get { return langTag; }
            set
            {
                langTag = value;
                string culture = (value ?? "").ToLowerInvariant() switch
                {
                    "zh" or "cn" => "zh-CN",
                    "en" => "en-US",
                    "fr" => "fr-FR",
                    "jp" or "ja" => "ja-JP",
                    _ => null
                };
                if (culture != null)
                {
                    Language = XmlLanguage.GetLanguage(culture);
                }
                Refresh();
            }
        }

        private void ShowEntry(DateTime dateTime)
        {
            calendar.SelectedDate = dateTime.Date;
            calendar.DisplayDate = dateTime.Date;
            hour.SelectedIndex = dateTime.Hour;
            minute.SelectedIndex = dateTime.Minute;
            second.SelectedIndex = dateTime.Second;
        }

        private void Refresh()
        {
            display.Content = value.ToString("G", Language.GetSpecificCulture());
            title.Text = title_;
            time.Text = time_;
            hourCaption.Text = hour_;
            minuteCaption.Text = minute_;
            secondCaption.Text = second_;
            now.Content = string.IsNullOrEmpty(butnow) ? "Now" : butnow;
            ok.Content = string.IsNullOrEmpty(butok) ? "OK" : butok;
        }

        private static ComboBox Numbers(int count)
        {
            return new ComboBox { ItemsSource = Enumerable.Range(0, count).Select(i => i.ToString("00")).ToList(), Width = 48 };
        }

        private static TextBlock Caption()
        {
            return new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 6, 0) };
        }
    }
}
