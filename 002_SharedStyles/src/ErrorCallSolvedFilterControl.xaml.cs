/*
 * Filters a DateTime grid column by two check boxes, solved and not solved, where a row is not
 * solved when its value equals a fixed sentinel time. Prepare records the binding path and creates
 * an Or composite once. OnFilter rebuilds the composite from the ticked boxes and adds it to the
 * grid if absent. OnClear, and a listener that fires when the grid's filters are emptied, untick
 * both boxes and drop IsActive.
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
    /// Error Call Solved FilterControl
    /// </summary>
    public partial class ErrorCallSolvedFilterControl : UserControl, IFilteringControl , IFilterValue
    {
        GridViewBoundColumnBase column;
        CompositeFilterDescriptor compositeFilter;
        string dataMember;
        /// <summary>
        /// The sentinel: equality means not solved and any other value means solved, in both
        /// SetFilter and OnFilter.
        /// </summary>
        DateTime errorDefaultTime = new DateTime(1970, 01, 01, 01, 00, 00);


        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ErrorCallSolvedFilterControl), new PropertyMetadata(false));

        public ErrorCallSolvedFilterControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// clear of filter
        /// </summary>
        void FilterDescriptors_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Resets the boxes and the active flag when every grid filter is removed elsewhere.
            if ((sender as CompositeFilterDescriptorCollection).Count == 0)
            {
                solved.IsChecked = false;
                notSolved.IsChecked = false;
                IsActive = false;
            }
        }

        /// <summary>
        /// IFilterValue 
        /// </summary>
        public void SetFilter(object value)
        {
            // Only ticks the value's box, unticking the other, and does not apply the filter;
            // values that are not DateTime are ignored.
            if (value is DateTime)
            {
                solved.IsChecked = false;
                notSolved.IsChecked = false;
                // DateTime.Equals compares ticks only, so the value's Kind does not affect the
                // match.
                if (((DateTime)value).Equals(errorDefaultTime))
                {
                    notSolved.IsChecked = true;
                }
                else
                {
                    solved.IsChecked = true;
                }
            }
        }


        /// <summary>
        /// IFilterValue 
        /// </summary>
        public void ClearFilter()
        {
            OnClear(null, null);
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

            if (compositeFilter == null)
            {
                // Taken only on the first call, so a later Prepare with another column keeps this
                // path and the single subscription.
                dataMember = this.column.DataMemberBinding.Path.Path;

                compositeFilter = new CompositeFilterDescriptor();
                // Or lets both boxes apply together, so ticking both keeps rows on either side of
                // the sentinel.
                compositeFilter.LogicalOperator = FilterCompositionLogicalOperator.Or;

                this.column.DataControl.FilterDescriptors.PropertyChanged += FilterDescriptors_PropertyChanged;
            }
        }

        private void OnFilter(object sender, RoutedEventArgs e)
        {
            // Emptied first so each apply replaces the earlier descriptors instead of piling them
            // up; the composite instance stays the one held by the grid.
            compositeFilter.FilterDescriptors.Clear();
            
            if (solved.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsNotEqualTo, errorDefaultTime));
            }
            if (notSolved.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, errorDefaultTime));
            }
            // With no box ticked nothing is filtered, so the composite is removed as Clear does.
            if (compositeFilter.FilterDescriptors.Count == 0)
            {
                OnClear(null, null);
                return;
            }
            // Added at most once; when already present it is the same instance whose descriptors
            // were just rebuilt.
            if (!column.DataControl.FilterDescriptors.Contains(compositeFilter))
            {
                column.DataControl.FilterDescriptors.Add(compositeFilter);
            }

            IsActive = true;
        }

        private void OnClear(object sender, RoutedEventArgs e)
        {
            // Removal is skipped when nothing is applied, and the boxes and flag reset either way;
            // column must have been set by Prepare.
            if (column.DataControl.FilterDescriptors.Contains(compositeFilter))
                column.DataControl.FilterDescriptors.Remove(compositeFilter);
            solved.IsChecked = false;
            notSolved.IsChecked = false;
            IsActive = false;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // Closes the popup that hosts this control.
            this.ParentOfType<Popup>().IsOpen = false;
        }
    }
}
