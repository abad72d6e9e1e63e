/*
 * Gives a grid column a text filter that keeps rows whose bound value contains the typed text, or
 * equals it for int columns. Prepare binds the control to a column and, once, builds a composite
 * holding a single descriptor. OnFilter copies the text box into that descriptor, turning
 * "duration" text into seconds, and adds the composite to the grid's filter collection if it is
 * absent. OnClear removes it and empties the box, and a listener on the grid's collection resets
 * the box when every grid filter is gone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Linq;

using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace SharedStyles
{
    /// <summary>
    /// Contains FilterControl
    /// </summary>
    public partial class ContainsFilterControl : UserControl, IFilteringControl, IFilterValue
    {
        /// <summary>
        /// Set by Prepare and read by every handler, so Prepare must run before filtering or
        /// clearing.
        /// </summary>
        GridViewBoundColumnBase column;
        /// <summary>
        /// The same instance is added to and removed from the grid, so Contains finds it across
        /// calls.
        /// </summary>
        CompositeFilterDescriptor compositeFilter;
        /// <summary>
        /// The one descriptor inside compositeFilter; later applies only change its Value.
        /// </summary>
        FilterDescriptor filter;

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ContainsFilterControl), new PropertyMetadata(false));

        public ContainsFilterControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// clear of filter
        /// </summary>
        void FilterDescriptors_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is the grid's descriptor collection that Prepare subscribed to; zero
            // descriptors left, as after a clear-all elsewhere, means this filter is gone too.
            if ((sender as CompositeFilterDescriptorCollection).Count == 0)
            {
                containsFilter.Text = null;
                IsActive = false;
            }
        }

        public bool IsActive
        {
            get
            {
                return (bool)this.GetValue(IsActiveProperty);
            }
            set
            {
                this.SetValue(IsActiveProperty, value);
            }
        }

        /// <summary>
        /// prepare filter
        /// </summary>
        public void Prepare(Telerik.Windows.Controls.GridViewColumn column)
        {
            this.column = column as GridViewBoundColumnBase;
            if (this.column == null)
                return;

            // Descriptors and the subscription are made only on the first call; a column without
            // DataType builds nothing, so a later Prepare tries again.
            if (compositeFilter == null)
            {
                CreateFilters();
                if (filter != null)
                    this.column.DataControl.FilterDescriptors.PropertyChanged += FilterDescriptors_PropertyChanged;
            }

            if (filter != null)
            {
                containsFilter.Focus();
                // Tests the stored value's runtime type, which is int only after OnFilter stored a
                // converted duration; a fresh descriptor holds null and takes the text.
                if (filter.Value is int)
                {
                    filter.Value = ConvertDurationToSeconds(containsFilter.Text);
                }
                else
                {
                    filter.Value = containsFilter.Text;
                }
            }
        }

        void CreateFilters()
        {
            string propName = column.DataMemberBinding.Path.Path;

            if (column.DataType == null) return;
            compositeFilter = new CompositeFilterDescriptor();

            // Only int columns get exact equality, with the label switched to match; every other
            // type uses Contains.
            if (column.DataType == typeof (int))
            {
                this.lab.Content = SharedStrings.Resources.GridViewFilterIsEqualTo;
                filter = new FilterDescriptor(propName, FilterOperator.IsEqualTo, null);
            }
            else
            {
                this.lab.Content = SharedStrings.Resources.GridViewFilterContains;
                filter = new FilterDescriptor(propName, FilterOperator.Contains, null);
            } 

            compositeFilter.FilterDescriptors.Add(filter);
        }

        /// <summary>
        /// Integer text is returned as is, so "90" gives 90; other text is read as a time span, and
        /// empty, null or unparsable text gives -1.
        /// </summary>
        private int ConvertDurationToSeconds(string duration)
        {
            int result = -1;
            if (!string.IsNullOrEmpty(duration))
            {
                if (!int.TryParse(duration, out result))
                {
                    // Pads to hours:minutes:seconds by prepending "0:" until there are two colons:
                    // "5:30" becomes "0:5:30" and gives 330 seconds.
                    int count = duration.Count(f => f == ':');

                    for (int i = count; (2 - i) > 0; i++)
                    {
                        duration = "0:" + duration;
                    }

                    // Text such as "abc" becomes "0:0:abc" and throws FormatException;
                    // out-of-range parts throw OverflowException; both give -1.
                    try
                    {
                        result = Convert.ToInt32(TimeSpan.Parse(duration).TotalSeconds);
                    }
                    catch (FormatException)
                    {
                        result = -1;
                    }
                    catch (OverflowException)
                    {
                        result = -1;
                    }
                }
            }
            return result;
        }


        private void OnFilter(object sender, RoutedEventArgs e)
        {
            if (filter == null) return;

            var isValid = true;
            // Only a binding path named "duration", in any letter case, is converted to seconds;
            // the int stored here is what Prepare later tests.
            if (column.DataMemberBinding.Path.Path.ToLower() == "duration")
            {
                filter.Value = ConvertDurationToSeconds(containsFilter.Text);
            }
            else
            {
                filter.Value = containsFilter.Text;
            }

            // If the composite is already in the grid, only its descriptor's value changed above.
            if (!column.DataControl.FilterDescriptors.Contains(compositeFilter))
            {
                try
                {
                    column.DataControl.FilterDescriptors.Add(compositeFilter);
                }
                catch (ArgumentException)
                {
                    isValid = false;
                    ClearFilter();
                }
            }
            IsActive = isValid;
        }

        private void OnClear(object sender, RoutedEventArgs e)
        {
            if (column.DataControl.FilterDescriptors.Contains(compositeFilter))
                column.DataControl.FilterDescriptors.Remove(compositeFilter);

            containsFilter.Text = null;
            IsActive = false;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            this.ParentOfType<Popup>().IsOpen = false;
        }

        /// <summary>
        /// IFilterValue
        /// </summary>
        public void SetFilter(object value)
        {
            // The value must be a string or null, since any other type throws on this cast; the
            // filter is then applied at once.
            containsFilter.Text = (string)value;
            OnFilter(null, null);
        }

        /// <summary>
        /// IFilterValue 
        /// </summary>
        public void ClearFilter()
        {
            OnClear(null, null);
        }
    }
}
