// Stand-in for the controls of Telerik UI for WPF: plain WPF controls under the names that
// 002_SharedStyles uses, with no rendering or theme of their own.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadButton : Button { }

    public class RadMenu : Menu { }

    public class RadMenuItem : MenuItem { }

    public class RadTileView : ItemsControl { }

    public class RadTileViewItem : HeaderedContentControl { }

    public class RadComboBox : ComboBox { }

    public enum DateTimePickerFormat
    {
        Short,
        Long,
    }

    /// <summary>
    /// A DatePicker whose SelectedValue keeps the time of day as well.
    /// </summary>
    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register(nameof(SelectedValue), typeof(DateTime?), typeof(RadDateTimePicker),
                new PropertyMetadata(null, (d, e) => ((DatePicker)d).SelectedDate = ((DateTime?)e.NewValue)?.Date));

        private CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();

        public DateTime? SelectedValue
        {
            get => (DateTime?)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        /// <summary>
        /// The picker keeps a copy of the culture it is given, so its patterns may be changed.
        /// </summary>
        public CultureInfo Culture
        {
            get => culture;
            set => culture = (CultureInfo)value.Clone();
        }

        public DateTimePickerFormat DisplayFormat
        {
            get => SelectedDateFormat == DatePickerFormat.Long ? DateTimePickerFormat.Long : DateTimePickerFormat.Short;
            set => SelectedDateFormat = value == DateTimePickerFormat.Long ? DatePickerFormat.Long : DatePickerFormat.Short;
        }

        public event RoutedEventHandler DropDownClosed;

        protected override void OnCalendarClosed(RoutedEventArgs e)
        {
            base.OnCalendarClosed(e);
            DropDownClosed?.Invoke(this, e);
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (SelectedDate != SelectedValue?.Date)
                SelectedValue = SelectedDate;
        }
    }

    public static class ParentOfTypeExtensions
    {
        /// <summary>
        /// The nearest element of type T above element, following the logical parent where there is one
        /// and the visual parent elsewhere; null when there is none.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = element;
            while ((parent = LogicalTreeHelper.GetParent(parent) ?? (parent is Visual ? VisualTreeHelper.GetParent(parent) : null)) != null)
            {
                if (parent is T found)
                    return found;
            }
            return null;
        }
    }
}
