// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit; not served by NuGet here): small working controls with the members
// Postbook uses: CheckListBox (a list box with a check box per item, the checked items being its selected items) and the
// up-down boxes DoubleUpDown and IntegerUpDown (a text box with up/down buttons that change the value by Increment,
// clamped to Minimum and Maximum, shown with FormatString).
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Primitives;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]

namespace Xceed.Wpf.Toolkit.Primitives
{
    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public ItemSelectionChangedEventArgs(object item, bool isSelected)
        {
            Item = item;
            IsSelected = isSelected;
        }

        public object Item { get; }

        public bool IsSelected { get; }
    }
}

namespace Xceed.Wpf.Toolkit
{
    public class CheckListBox : ListBox
    {
        public CheckListBox()
        {
            SelectionMode = SelectionMode.Multiple;
            var itemStyle = new Style(typeof(ListBoxItem));
            itemStyle.Setters.Add(new Setter(TemplateProperty, XamlReader.Parse(
                "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='ListBoxItem'>" +
                "<CheckBox Margin='2' IsChecked='{Binding IsSelected, RelativeSource={RelativeSource TemplatedParent}}'><ContentPresenter /></CheckBox></ControlTemplate>")));
            ItemContainerStyle = itemStyle;
        }

        public event EventHandler<ItemSelectionChangedEventArgs> ItemSelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (object item in e.RemovedItems)
            {
                ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(item, false));
            }

            foreach (object item in e.AddedItems)
            {
                ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(item, true));
            }
        }
    }

    public abstract class UpDownBase<T> : DockPanel where T : struct, IComparable<T>, IFormattable
    {
        private readonly TextBox textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
        private T? value;
        private string formatString;
        private bool showing;

        protected UpDownBase(T increment)
        {
            Increment = increment;
            var buttons = new UniformGrid { Columns = 1 };
            buttons.Children.Add(NewButton("\u25B2", 1));
            buttons.Children.Add(NewButton("\u25BC", -1));
            SetDock(buttons, Dock.Right);
            Children.Add(buttons);
            Children.Add(textBox);
            textBox.TextChanged += (sender, e) => ReadText();
            textBox.LostFocus += (sender, e) => ShowValue();
            textBox.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    Step(e.Key == Key.Up ? 1 : -1);
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// A plain CLR event raised on this control, unlike the toolkit's routed ValueChanged
        /// event, so here it does not bubble and cannot be handled on a parent element.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        public T? Minimum { get; set; }

        public T? Maximum { get; set; }

        public T Increment { get; set; }

        public string FormatString
        {
            get => formatString;
            set
            {
                formatString = value;
                ShowValue();
            }
        }

        /// <summary>
        /// Value, Minimum, Maximum, Increment and FormatString are plain properties in this stub,
        /// not dependency properties as in the toolkit, so here they cannot be the target of a data
        /// binding or a style setter.
        /// </summary>
        public T? Value
        {
            get => value;
            set
            {
                ChangeValue(value);
                ShowValue();
            }
        }

        protected abstract T Add(T value, T increment, int sign);

        protected abstract bool TryParse(string text, out T value);

        private RepeatButton NewButton(string text, int sign)
        {
            var button = new RepeatButton { Content = text, FontSize = 6, Padding = new Thickness(3, 0, 3, 0), Focusable = false };
            button.Click += (sender, e) => Step(sign);
            return button;
        }

        private void Step(int sign)
        {
            Value = value.HasValue ? Add(value.Value, Increment, sign) : Minimum ?? default(T);
        }

        private void ChangeValue(T? newValue)
        {
            if (newValue.HasValue && Minimum.HasValue && newValue.Value.CompareTo(Minimum.Value) < 0)
            {
                newValue = Minimum;
            }

            if (newValue.HasValue && Maximum.HasValue && newValue.Value.CompareTo(Maximum.Value) > 0)
            {
                newValue = Maximum;
            }

            if (!Nullable.Equals(newValue, value))
            {
                T? oldValue = value;
                value = newValue;
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
            }
        }

        private void ReadText()
        {
            if (!showing)
            {
                string text = Regex.Replace(textBox.Text, @"[^\d.,+\-]", string.Empty);
                if (text.Length == 0)
                {
                    ChangeValue(null);
                }
                else if (TryParse(text, out T parsed))
                {
                    ChangeValue(parsed);
                }
            }
        }

        private void ShowValue()
        {
            showing = true;
            textBox.Text = value?.ToString(formatString, CultureInfo.CurrentCulture) ?? string.Empty;
            showing = false;
        }
    }

    public class DoubleUpDown : UpDownBase<double>
    {
        public DoubleUpDown() : base(1d)
        {
        }

        protected override double Add(double value, double increment, int sign) => value + sign * increment;

        protected override bool TryParse(string text, out double value) => double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
    }

    public class IntegerUpDown : UpDownBase<int>
    {
        public IntegerUpDown() : base(1)
        {
        }

        protected override int Add(int value, int increment, int sign) => value + sign * increment;

        protected override bool TryParse(string text, out int value) => int.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
    }
}
