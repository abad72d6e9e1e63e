/*
 * Provides a column filter popup for a Telerik RadGridView that turns a set of call-state check
 * boxes into one OR-composite filter on the column's bound member. Prepare binds the control to
 * its column once, creating the composite and subscribing to the grid's filter collection.
 * OnFilter then rebuilds the composite from the ticked boxes, in one of two value sets chosen by
 * States, and adds it to the grid, or removes it when nothing is ticked. OnClear, ClearFilter and
 * a grid-side reset of all filters untick every box and clear IsActive. SetFilter ticks a single
 * box from a value and reapplies through OnFilter, so Prepare must run before any of these.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using GenALARM_CALL_STATE = pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE;

namespace SharedStyles
{
    public partial class CallStateFilterControl : IFilteringControl, IFilterValue
    {
        /// <summary>
        /// Read only in Prepare, so a change made after Prepare does not alter the unknown box's
        /// visibility until Prepare runs again. Defaults to true.
        /// </summary>
        public static readonly DependencyProperty ShowUnknownProperty =
            DependencyProperty.Register(nameof(ShowUnknown), typeof(bool), typeof(CallStateFilterControl), new PropertyMetadata(true));

        public bool ShowUnknown { get => (bool)GetValue(ShowUnknownProperty); set => SetValue(ShowUnknownProperty, value); }

        /// <summary>
        /// Selects the value set: when equal to default(StatesType), Prepare collapses the outgoing
        /// box and OnFilter builds GenALARM_CALL_STATE descriptors through ThreeState; any other
        /// value builds CallItemViewStateEnum descriptors through Default.
        /// </summary>
        public static readonly DependencyProperty StatesProperty =
            DependencyProperty.Register(nameof(States), typeof(StatesType), typeof(CallStateFilterControl), new PropertyMetadata(StatesType.Default));

        public StatesType States
        {
            get => (StatesType)GetValue(StatesProperty);
            set => SetValue(StatesProperty, value);
        }

        /// <summary>
        /// Set to true by a Filter press with a box ticked, and set to false by Clear, by a Filter
        /// press with no box ticked, or when the grid drops all its filters.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(CallStateFilterControl), new PropertyMetadata(false));

        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }

        public CallStateFilterControl()
        {
            InitializeComponent();
        }

        #region IFilteredControl

        /// <summary>
        /// Null until Prepare receives a bound column; OnFilter and OnClear dereference it without
        /// a check.
        /// </summary>
        private GridViewBoundColumnBase column;
        /// <summary>
        /// Created on the first Prepare that has a bound column and reused afterwards, so the grid
        /// always holds the same instance and OnFilter refills its children in place instead of
        /// replacing it. Its Or operator lets a row pass when it matches any ticked state.
        /// </summary>
        private CompositeFilterDescriptor compositeFilter;

        /// <summary>
        /// Property path of the column's DataMemberBinding, captured once together with the
        /// composite; every descriptor built here compares this member.
        /// </summary>
        private string dataMember;

        public void Prepare(Telerik.Windows.Controls.GridViewColumn column)
        {
            // Outgoing has no counterpart in ThreeState, so its box, icon and label are collapsed
            // in that mode.
            if (States == default(StatesType))
            {
                outgoing.Visibility = outgoingIcon.Visibility = outgoingLabel.Visibility = System.Windows.Visibility.Collapsed;
            }

            this.column = column as GridViewBoundColumnBase;

            // A column that is not a bound column leaves the fields unset, so the control is not
            // wired to any grid.
            if (this.column == null) { return; }

            // Listen to the DataControl's FilterDescriptors changes so we can
            // set up the UI when the filters are cleared by the containing RadGridView
            if (compositeFilter == null)
            {
                // The null guard makes the path capture and the event subscription happen once,
                // even when Prepare is called again, so the same collection never gets a second
                // handler.
                dataMember = this.column.DataMemberBinding.Path.Path;
                compositeFilter = new CompositeFilterDescriptor
                {
                    LogicalOperator = FilterCompositionLogicalOperator.Or
                };
                this.column.DataControl.FilterDescriptors.PropertyChanged += FilterDescriptors_PropertyChanged;
            }

            // Shows or Hides the Unknonw check box
            unknown.Visibility = ShowUnknown ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            // Hidden rather than Collapsed keeps the unknown row's space in the layout when
            // ShowUnknown is false.
            ccUnknown.Visibility = ShowUnknown ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            lbUnknown.Visibility = ShowUnknown ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Acts only when the grid's filter collection is empty, which covers the grid dropping all
        /// filters, including ones this control does not own; any other change leaves the boxes as
        /// they are.
        /// </summary>
        private void FilterDescriptors_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Get the DataControl.FilterDescriptors
            var filterDescriptors = sender as CompositeFilterDescriptorCollection;

            // Uncheck all CheckBoxes when no filter is active
            if (filterDescriptors.Count == 0)
            {
                dispatched.IsChecked = false;
                missed.IsChecked = false;
                outgoing.IsChecked = false;
                answered.IsChecked = false;
                transfered.IsChecked = false;
                unknown.IsChecked = false;
                // Without this, IsActive would stay true after the grid removed the composite,
                // since only OnFilter sets it.
                IsActive = false;
            }
        }

        /// <summary>
        /// Rebuilds from scratch on each call, so boxes unticked since the last press drop out;
        /// relies on Prepare having set column and compositeFilter.
        /// </summary>
        private void OnFilter(object sender, RoutedEventArgs e)
        {
            // Clear any previous filters
            compositeFilter.FilterDescriptors.Clear();
            if (States == default(StatesType))
            {
                ThreeState();
            }
            else
            {
                Default();
            }
            // With no box ticked nothing is filtered, so the composite is removed as Clear does
            if (compositeFilter.FilterDescriptors.Count == 0)
            {
                // OnClear unticks every box, including an outgoing box that ThreeState ignores,
                // and sets IsActive to false.
                OnClear(null, null);
                return;
            }
            // Add the composite filter to the filters only if not already added
            if (!column.DataControl.FilterDescriptors.Contains(compositeFilter))
            {
                // Contains keeps the shared composite from being added twice; when it is already
                // present, only its children have changed.
                column.DataControl.FilterDescriptors.Add(compositeFilter);
            }
            IsActive = true;
        }
        /// <summary>
        /// Example: with dispatched and missed ticked, the composite gets three children,
        /// IncomingDispatched, IncomingMissed and OutgoingMissed, joined by Or, so a row in any of
        /// those states passes.
        /// </summary>
        private void Default()
        {
            // Add FilterDescriptors IncomingDispatched
            if (dispatched.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, CallItemViewStateEnum.IncomingDispatched));
            }

            // Add FilterDescriptors OutgoingDispatched
            if (outgoing.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, CallItemViewStateEnum.OutgoingDispatched));
            }

            // Add FilterDescriptors OutgoingAnswered
            if (answered.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, CallItemViewStateEnum.OutgoingAnswered));
            }

            // Add FilterDescriptors IncomingMissed And OutgoingMissed
            if (missed.IsChecked == true)
            {
                // The single missed box stands for both directions, so it adds two descriptors.
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, CallItemViewStateEnum.IncomingMissed));
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, CallItemViewStateEnum.OutgoingMissed));
            }

            // Add FilterDescriptors IncomingTransferred
            if (transfered.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, CallItemViewStateEnum.IncomingTransferred));
            }

            // Add FilterDescriptors IncomingUnknown
            if (unknown.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, CallItemViewStateEnum.IncomingUnknown));
            }
        }
        /// <summary>
        /// Reads no outgoing box, so a tick there adds nothing in this mode.
        /// </summary>
        private void ThreeState()
        {
            // Add FilterDescriptors General And Dispatched
            if (dispatched.IsChecked == true)
            {
                // One box maps to two states here: dispatched plus answered gives three children,
                // General, Dispatched and Answered.
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, GenALARM_CALL_STATE.General));
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, GenALARM_CALL_STATE.Dispatched));
            }

            // Add FilterDescriptors Answered
            if (answered.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, GenALARM_CALL_STATE.Answered));
            }

            // Add FilterDescriptors Missed
            if (missed.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, GenALARM_CALL_STATE.Missed));
            }

            // Add FilterDescriptors Transfered
            if (transfered.IsChecked == true)
            {
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, GenALARM_CALL_STATE.Transfered));
            }

            // Add FilterDescriptors NoSucess
            if (unknown.IsChecked == true)
            {
                // The box named unknown maps to NoSucess in this mode, the same pairing SetFilter
                // uses.
                compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, GenALARM_CALL_STATE.NoSucess));
            }
        }
        /// <summary>
        /// Shared by the Clear button, ClearFilter and the empty case of OnFilter; sender and e are
        /// unused, so code passes null.
        /// </summary>
        private void OnClear(object sender, RoutedEventArgs e)
        {
            // Remove the composite filter if contained
            if (column.DataControl.FilterDescriptors.Contains(compositeFilter))
            {
                column.DataControl.FilterDescriptors.Remove(compositeFilter);
            }

            dispatched.IsChecked = false;
            missed.IsChecked = false;
            outgoing.IsChecked = false;
            answered.IsChecked = false;
            transfered.IsChecked = false;
            unknown.IsChecked = false;
            IsActive = false;
        }
        /// <summary>
        /// Un Toggle menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close(object sender, RoutedEventArgs e)
        {
            // Closes the nearest Popup ancestor of this control without applying or clearing any
            // filter.
            var parentPopup = this.ParentOfType<Popup>();
            parentPopup.IsOpen = false;
        }
        #endregion IFilteredControl

        /// <summary>
        /// Ticks only the box of the value, so earlier ticks are cleared. Values of any other type
        /// tick nothing, but OnFilter still runs.
        /// </summary>
        public void SetFilter(object value)
        {
            if (value is CallItemViewStateEnum || value is GenALARM_CALL_STATE)
            {
                dispatched.IsChecked = false;
                missed.IsChecked = false;
                outgoing.IsChecked = false;
                answered.IsChecked = false;
                transfered.IsChecked = false;
                unknown.IsChecked = false;
            }
            // Set cb checked
            if (value is CallItemViewStateEnum)
            {
                // The inverse of Default: IncomingMissed or OutgoingMissed ticks missed, which
                // Default turns back into both missed states. In the GenALARM_CALL_STATE mode,
                // OutgoingDispatched ticks outgoing, which ThreeState does not read, so the
                // composite stays empty and OnFilter ends in OnClear.
                switch ((CallItemViewStateEnum)value)
                {
                    case CallItemViewStateEnum.IncomingDispatched:
                        dispatched.IsChecked = true;
                        break;
                    case CallItemViewStateEnum.IncomingMissed:
                    case CallItemViewStateEnum.OutgoingMissed:
                        missed.IsChecked = true;
                        break;
                    case CallItemViewStateEnum.OutgoingDispatched:
                        outgoing.IsChecked = true;
                        break;
                    case CallItemViewStateEnum.OutgoingAnswered:
                        answered.IsChecked = true;
                        break;
                    case CallItemViewStateEnum.IncomingTransferred:
                        transfered.IsChecked = true;
                        break;
                    case CallItemViewStateEnum.IncomingUnknown:
                        unknown.IsChecked = true;
                        break;
                }
            }
            else if (value is GenALARM_CALL_STATE)
            {
                // The inverse of ThreeState: General or Dispatched ticks dispatched, which then
                // filters on both states, and NoSucess ticks unknown.
                switch ((GenALARM_CALL_STATE)value)
                {
                    case GenALARM_CALL_STATE.Missed:
                        missed.IsChecked = true;
                        break;
                    case GenALARM_CALL_STATE.General:
                    case GenALARM_CALL_STATE.Dispatched:
                        dispatched.IsChecked = true;
                        break;
                    case GenALARM_CALL_STATE.Answered:
                        answered.IsChecked = true;
                        break;
                    case GenALARM_CALL_STATE.Transfered:
                        transfered.IsChecked = true;
                        break;
                    case GenALARM_CALL_STATE.NoSucess:
                        unknown.IsChecked = true;
                        break;
                }
            }


            // Fire filter changed
            OnFilter(null, null);
        }

        /// <summary>
        /// Public entry for the grid to reset this filter; it removes the composite and unticks
        /// every box through OnClear.
        /// </summary>
        public void ClearFilter()
        {
            OnClear(null, null);
        }
    }
}
