/*
 * Filters a grid column of ErrorCallViewStateEnum values by four check boxes, each standing for a
 * group of states. Prepare records the binding path and builds an Or composite once. OnFilter
 * fills it with one equality descriptor per state of each ticked group and adds it to the grid if
 * absent, so a row passes when its state is in any ticked group. OnClear, and a listener that
 * fires when the grid's filters are all removed, untick every box and drop IsActive. SetFilter
 * ticks the group of a given state and applies it.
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
    /// Error Call State FilterControl
    /// </summary>
    public partial class ErrorCallStateFilterControl : UserControl, IFilteringControl, IFilterValue
    {
        /// <summary>
        /// Set on every Prepare call; OnFilter and OnClear read its grid, so Prepare must come
        /// first.
        /// </summary>
        GridViewBoundColumnBase column;
        CompositeFilterDescriptor compositeFilter;
        /// <summary>
        /// Taken on the first Prepare and used as the member of every descriptor built later.
        /// </summary>
        string dataMember;
        
        /// <summary>
        /// Default false; OnFilter sets it true only when at least one descriptor was applied.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ErrorCallStateFilterControl), new PropertyMetadata(false));

        public ErrorCallStateFilterControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// clear of filter
        /// </summary>
        void FilterDescriptors_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is the grid's descriptor collection; when it holds no descriptors, this
            // filter is gone too, so every box is unticked.
            if ((sender as CompositeFilterDescriptorCollection).Count == 0)
            {
                batteryFailure.IsChecked = false;
                stuckedButton.IsChecked = false;
                audioError.IsChecked = false;
                rescueEnd.IsChecked = false;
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

            // Runs once per control: later calls update column but keep the first composite, path
            // and the single subscription.
            if (compositeFilter == null)
            {
                dataMember = this.column.DataMemberBinding.Path.Path;

                compositeFilter = new CompositeFilterDescriptor();
                // Or is needed because a value equals at most one state, so joining different
                // states with And would keep no row.
                compositeFilter.LogicalOperator = FilterCompositionLogicalOperator.Or;

                this.column.DataControl.FilterDescriptors.PropertyChanged += FilterDescriptors_PropertyChanged;
            }
        }

        private void OnFilter(object sender, RoutedEventArgs e)
        {
            // Rebuilt from scratch on each apply so groups that were unticked drop out.
            compositeFilter.FilterDescriptors.Clear();

            // Each of the first three boxes adds its base, Solved and End states; ticking
            // batteryFailure and audioError gives six IsEqualTo descriptors joined by Or.
            if (batteryFailure.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.BatteryFailure));
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.BatteryFailureSolved));
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.BatteryFailureEnd));
            }
            if (stuckedButton.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.StuckedButton));
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.StuckedButtonSolved));
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.StuckedButtonEnd));
            }

            if (audioError.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.AudioError));
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.AudioErrorSolved));
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.AudioErrorEnd));
            }

            // This group has a single state, so its box adds one descriptor.
            if (rescueEnd.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, ErrorCallViewStateEnum.RescueEnd));
            }

            // With no box ticked nothing is filtered, so the composite is removed as Clear does.
            if (compositeFilter.FilterDescriptors.Count == 0)
            {
                OnClear(null, null);
                return;
            }

            // Added at most once; when present, the rebuilt descriptors are already the ones in
            // the grid.
            if (!column.DataControl.FilterDescriptors.Contains(compositeFilter))
            {
                column.DataControl.FilterDescriptors.Add(compositeFilter);
            }
            IsActive = true;
        }

        private void OnClear(object sender, RoutedEventArgs e)
        {
            // Removal is skipped when the composite is not applied; boxes and flag reset either
            // way.
            if (column.DataControl.FilterDescriptors.Contains(compositeFilter))
                column.DataControl.FilterDescriptors.Remove(compositeFilter);
            batteryFailure.IsChecked = false;
            stuckedButton.IsChecked = false;
            audioError.IsChecked = false;
            rescueEnd.IsChecked = false;
            IsActive = false;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // Closes the popup that hosts this control.
            this.ParentOfType<Popup>().IsOpen = false;
        }

        /// <summary>
        /// IFilterValue 
        /// </summary>
        public void SetFilter(object value)
        {
            // Ticks only the box for the value's kind and then applies the filter; a value of
            // another type still runs OnFilter with the current boxes.
            if (value is ErrorCallViewStateEnum)
            {
                // Every box is unticked first so the value's group ends up the only one ticked.
                batteryFailure.IsChecked = false;
                stuckedButton.IsChecked = false;
                audioError.IsChecked = false;
                rescueEnd.IsChecked = false;
                switch ((ErrorCallViewStateEnum)value)
                {
                    case ErrorCallViewStateEnum.BatteryFailure:
                    case ErrorCallViewStateEnum.BatteryFailureSolved:
                    case ErrorCallViewStateEnum.BatteryFailureEnd:
                        batteryFailure.IsChecked = true;
                        break;
                    case ErrorCallViewStateEnum.StuckedButton:
                    case ErrorCallViewStateEnum.StuckedButtonSolved:
                    case ErrorCallViewStateEnum.StuckedButtonEnd:
                        stuckedButton.IsChecked = true;
                        break;
                    case ErrorCallViewStateEnum.AudioError:
                    case ErrorCallViewStateEnum.AudioErrorSolved:
                    case ErrorCallViewStateEnum.AudioErrorEnd:
                        audioError.IsChecked = true;
                        break;
                    case ErrorCallViewStateEnum.RescueEnd:
                        rescueEnd.IsChecked = true;
                        break;
                    // An unlisted state ticks nothing, so nothing is filtered.
                    default:
                        break;
                }
            }
            // Applies whatever is ticked; if no box is ticked, OnFilter removes the filter through
            // OnClear instead.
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
