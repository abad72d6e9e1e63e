/*
 * Provides a from/to date range filter for a column of a Telerik grid view. Prepare binds the
 * control to a bound column once and builds a composite of two descriptors on the column's member:
 * greater-or-equal for the start and less-or-equal for the end. OnFilter fills their values from
 * the two pickers and adds the composite to the grid's filter collection, and OnClear removes it.
 * IsActive tracks whether the range is applied, and the collection's change event resets the
 * pickers when no descriptors remain. Key and drop-down handlers keep the hosting popup open while
 * a picker's calendar closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Threading;
using System.Globalization;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace SharedStyles
{
    /// <summary>
    /// Interaction logic for FromDateToDateFilterControl.xaml
    /// </summary>
    public partial class FromDateToDateFilterControl : UserControl, IFilteringControl, IFilterValue
    {
        /// <summary>
        /// DateFormat defaults to Short and cannot be data bound. Its callback runs only when the
        /// value changes, so the pickers keep their own display format until DateFormat is first
        /// set to Long.
        /// </summary>
        public static readonly DependencyProperty DateFormatProperty = DependencyProperty.Register("DateFormat", typeof(DateTimePickerFormat), typeof(FromDateToDateFilterControl), new FrameworkPropertyMetadata(DateTimePickerFormat.Short, FrameworkPropertyMetadataOptions.NotDataBindable, new PropertyChangedCallback(FromDateToDateFilterControl.DateFormatChanged)));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(FromDateToDateFilterControl), new PropertyMetadata(false));

        private GridViewBoundColumnBase column;
        private CompositeFilterDescriptor compositeFilter;
        private FilterDescriptor fromFilter;
        private FilterDescriptor toFilter;
        private Popup parentPopup;
        /// <summary>
        /// True when the last key pressed in the control was the system key, so the next drop-down
        /// close does not reopen the popup.
        /// </summary>
        private bool systemKeyState;

        public FromDateToDateFilterControl()
        {
            InitializeComponent();

            // Both pickers take a copy of the UI culture of the thread that creates the control, so
            // DateFormat changes their patterns and not the thread's.
            this.fromDatePicker.Culture = (CultureInfo)Thread.CurrentThread.CurrentUICulture.Clone();
            this.toDatePicker.Culture = (CultureInfo)Thread.CurrentThread.CurrentUICulture.Clone();
        }

        /// <summary>
        /// Runs on any property change of the grid's filter collection. When the collection holds
        /// no descriptors, the pickers and IsActive are reset so the control shows no stale range.
        /// </summary>
        void FilterDescriptors_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((sender as CompositeFilterDescriptorCollection).Count == 0)
            {
                this.toDatePicker.SelectedValue = null;
                this.fromDatePicker.SelectedValue = null;
                this.IsActive = false;
            }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public DateTimePickerFormat DateFormat
        {
            get { return (DateTimePickerFormat)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        /// <summary>
        /// Long switches both pickers to the long display and writes a time pattern and a
        /// day.month.year date pattern into their cloned cultures. Short only switches the display
        /// back and leaves those patterns in place. Any other value changes nothing.
        /// </summary>
        private static void DateFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((DateTimePickerFormat)e.NewValue == DateTimePickerFormat.Long)
            {
                (d as FromDateToDateFilterControl).fromDatePicker.DisplayFormat = DateTimePickerFormat.Long;
                (d as FromDateToDateFilterControl).toDatePicker.DisplayFormat = DateTimePickerFormat.Long;
                (d as FromDateToDateFilterControl).fromDatePicker.Culture.DateTimeFormat.LongTimePattern = SharedStrings.Resources.LongTimeFormat;
                (d as FromDateToDateFilterControl).toDatePicker.Culture.DateTimeFormat.LongTimePattern = SharedStrings.Resources.LongTimeFormat;
                (d as FromDateToDateFilterControl).fromDatePicker.Culture.DateTimeFormat.LongDatePattern = "dd.MM.yyyy";
                (d as FromDateToDateFilterControl).toDatePicker.Culture.DateTimeFormat.LongDatePattern = "dd.MM.yyyy";
            }

            if ((DateTimePickerFormat)e.NewValue == DateTimePickerFormat.Short)
            {
                (d as FromDateToDateFilterControl).fromDatePicker.DisplayFormat = DateTimePickerFormat.Short;
                (d as FromDateToDateFilterControl).toDatePicker.DisplayFormat = DateTimePickerFormat.Short;
            }
        }

        #region IFilteringControl Members

        public void Prepare(Telerik.Windows.Controls.GridViewColumn column)
        {
            this.column = column as GridViewBoundColumnBase;

            if (this.column == null)
            {
                return;
            }

            // The descriptors, the subscription and the popup lookup happen only on the first
            // Prepare. Later calls reuse them, so the member name always comes from the first
            // column passed.
            if (this.compositeFilter == null)
            {
                this.CreateFilters();
                this.column.DataControl.FilterDescriptors.PropertyChanged += new PropertyChangedEventHandler(FilterDescriptors_PropertyChanged);
                this.parentPopup = this.ParentOfType<Popup>();
            }
            // Each Prepare drops any pending system key, so the first drop-down close reopens the
            // popup.
            systemKeyState = false;
        }

        private void CreateFilters()
        {
            // Both bounds test the same member path, and the composite lets one Add or Remove
            // apply or drop the whole range.
            string memberName = this.column.DataMemberBinding.Path.Path;
            this.compositeFilter = new CompositeFilterDescriptor();
            this.fromFilter = new FilterDescriptor(memberName, FilterOperator.IsGreaterThanOrEqualTo, null);
            this.compositeFilter.FilterDescriptors.Add(this.fromFilter);

            this.toFilter = new FilterDescriptor(memberName, FilterOperator.IsLessThanOrEqualTo, null);
            this.compositeFilter.FilterDescriptors.Add(this.toFilter);
        }

        private void OnFilter(object sender, RoutedEventArgs e)
        {
            var success = true;
            // An empty picker widens its bound to the extreme of DateTime, so picking only a start
            // date filters from that date onward with no upper limit. In the Short (date-only)
            // format the end date includes its whole day.
            this.fromFilter.Value = fromDatePicker.SelectedValue ?? DateTime.MinValue;

            // Example for Short: an end picked at 14:00 on a day becomes that day's midnight, plus
            // one day, minus one tick, which is 23:59:59.9999999 on the same day. In Long the
            // picked time is used unchanged.
            this.toFilter.Value = (DateFormat == DateTimePickerFormat.Short ? toDatePicker.SelectedValue?.Date.AddDays(1).AddTicks(-1) : toDatePicker.SelectedValue) ?? DateTime.MaxValue;

            // The composite is added only once, and later applies change only its two values. If
            // the grid rejects it with ArgumentException, the range is cleared and IsActive ends
            // false.
            if (!this.column.DataControl.FilterDescriptors.Contains(this.compositeFilter))
            {
                try
                {
                    this.column.DataControl.FilterDescriptors.Add(this.compositeFilter);
                }
                catch (ArgumentException)
                {
                    success = false;
                    this.ClearFilter();
                }
            }

            this.IsActive = success;
        }

        private void OnClear(object sender, RoutedEventArgs e)
        {
            // The check means clearing before any apply leaves the collection untouched.
            if (this.column.DataControl.FilterDescriptors.Contains(this.compositeFilter))
            {
                this.column.DataControl.FilterDescriptors.Remove(this.compositeFilter);
            }
            this.toDatePicker.SelectedValue = null;
            this.fromDatePicker.SelectedValue = null;
            this.IsActive = false;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            this.SetPopupOpenState(false);
        }

        #endregion

        #region IFilterValue Members

        /// <summary>
        /// A value that is not a DateTime is parsed from its text. If parsing fails or the value is
        /// null, the start becomes DateTime.MinValue, so the range has no lower limit. The end is
        /// always set to the current time.
        /// </summary>
        public void SetFilter(object value)
        {
            if (value is DateTime)
                fromDatePicker.SelectedValue = (DateTime)value;
            else
            {
                DateTime valD;
                DateTime.TryParse(value?.ToString(), out valD);
                fromDatePicker.SelectedValue = valD;
            }
            toDatePicker.SelectedValue = DateTime.Now;

            // With the end set to now and the Short format, OnFilter extends the end to the last
            // tick of today.
            OnFilter(null, null);
        }

        public void ClearFilter()
        {
            OnClear(null, null);
        }
        #endregion

        private void dateTimePickers_DropDownClosed(object sender, RoutedEventArgs e)
        {
            // After a system key, the close only consumes the flag. Any other close sets the
            // hosting popup open again, keeping the filter visible after a date is picked.
            if (this.systemKeyState)
            {
                this.systemKeyState = false;
            }
            else
            {
                this.SetPopupOpenState(true);
            }
        }
        
        private void SetPopupOpenState(bool isOpen)
        {
            if (this.parentPopup != null)
            {
                this.parentPopup.IsOpen = isOpen;
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
             // Every key press overwrites the flag, so only a system key pressed last counts.
             this.systemKeyState = e.Key == Key.System;
        }
    }
}
