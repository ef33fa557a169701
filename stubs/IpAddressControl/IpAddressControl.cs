// Stand-in for the IP address entry control of an outside library that is not available here:
// four number boxes bound to the IpAddressViewModel in the DataContext.
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace IpAddressControl
{
    public class IpAddressControl : UserControl
    {
        private readonly TextBox[] parts = new TextBox[4];

        public IpAddressControl()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                {
                    panel.Children.Add(new TextBlock { Text = ".", VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(2, 0, 2, 0) });
                }
                TextBox box = new TextBox { Width = 40, MaxLength = 3, HorizontalContentAlignment = HorizontalAlignment.Center };
                box.SetBinding(TextBox.TextProperty, new Binding("Part" + (i + 1)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                int index = i;
                box.PreviewTextInput += (s, e) => OnPartTextInput(index, e);
                box.TextChanged += (s, e) => OnPartTextChanged(index);
                parts[i] = box;
                panel.Children.Add(box);
            }
            Content = panel;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Only digits go into a part; a dot moves on to the next part.
        /// </summary>
        private void OnPartTextInput(int index, TextCompositionEventArgs e)
        {
            if (e.Text == "." && index < parts.Length - 1)
            {
                parts[index + 1].Focus();
                parts[index + 1].SelectAll();
            }
            e.Handled = !e.Text.All(char.IsDigit);
        }

        /// <summary>
        /// A full part (three digits) moves on to the next part.
        /// </summary>
        private void OnPartTextChanged(int index)
        {
            if (parts[index].IsKeyboardFocused && parts[index].Text.Length == 3 && index < parts.Length - 1)
            {
                parts[index + 1].Focus();
                parts[index + 1].SelectAll();
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is IpAddressViewModel oldModel)
            {
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }
            if (e.NewValue is IpAddressViewModel newModel)
            {
                newModel.PropertyChanged += OnModelPropertyChanged;
                if (newModel.IsPart1Focused)
                {
                    FocusFirstPart();
                }
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPart1Focused" && ((IpAddressViewModel)sender).IsPart1Focused)
            {
                FocusFirstPart();
            }
        }

        /// <summary>
        /// Focuses the first part once the control can take the focus.
        /// </summary>
        private void FocusFirstPart()
        {
            if (parts[0].IsLoaded)
            {
                parts[0].Focus();
            }
            else
            {
                parts[0].Loaded += FirstPartLoaded;
            }
        }

        private void FirstPartLoaded(object sender, RoutedEventArgs e)
        {
            parts[0].Loaded -= FirstPartLoaded;
            parts[0].Focus();
        }
    }
}
