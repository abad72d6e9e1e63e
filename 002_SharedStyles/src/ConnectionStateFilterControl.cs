using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace SharedStyles
{
    public partial class ConnectionStateFilterControl : IFilteringControl, IFilterValue
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ConnectionStateFilterControl), new PropertyMetadata(false));

        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }


        /// <summary>
        /// Icon colours come from the same state-colour lookup that the grid uses, so each row's
        /// icon matches how that state appears.
        /// </summary>
        public ConnectionStateFilterControl()
        {
            InitializeComponent();

            connectedToServerIcon.Foreground = new SolidColorBrush(LiftServerConnectionState.GetStateColor(LiftConnectedState.ConnectedToServer));
            connectedToClientIcon.Foreground = new SolidColorBrush(LiftServerConnectionState.GetStateColor(LiftConnectedState.ConnectedToClient));
            notConnectedToServerIcon.Foreground = new SolidColorBrush(LiftServerConnectionState.GetStateColor(LiftConnectedState.NotConnectedToServer));
        }

        #region IFilteredControl

        private GridViewBoundColumnBase _column;
        private CompositeFilterDescriptor _compositeFilter;

        private string _dataMember;

        /// <summary>
        /// Sets up once per control. The first column's member path and the event subscription are
        /// kept, and a later call only replaces the column reference.
        /// </summary>
        public void Prepare(Telerik.Windows.Controls.GridViewColumn column)
        {
            _column = column as GridViewBoundColumnBase;

            // A column that is not bound leaves _compositeFilter null, and any later checkbox
            // click would throw in OnFilter.
            if (_column == null) { return; }

            // Listen to the DataControl's FilterDescriptors changes so we can
            // set up the UI when the filters are cleared by the containing RadGridView
            if (_compositeFilter == null)
            {
                _dataMember = _column.DataMemberBinding.Path.Path;
                _compositeFilter = new CompositeFilterDescriptor
                {
                    LogicalOperator = FilterCompositionLogicalOperator.Or
                };
                _column.DataControl.FilterDescriptors.PropertyChanged += FilterDescriptors_PropertyChanged;
            }
        }

        /// <summary>
        /// Unticks the boxes only when the grid's filter collection becomes empty, for example
        /// after an external clear-all.
        /// </summary>
        private void FilterDescriptors_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Get the DataControl.FilterDescriptors
            var filterDescriptors = sender as CompositeFilterDescriptorCollection;

            // Uncheck all CheckBoxes when no filter is active
            if (filterDescriptors.Count == 0)
            {
                notConnected.IsChecked = false;
                connectedServer.IsChecked = false;
                connectedClient.IsChecked = false;
                IsActive = false;
            }
        }

        /// <summary>
        /// Runs on every checkbox click, so the grid refilters immediately without a Filter button.
        /// Unticking the last box removes the composite and clears IsActive.
        /// </summary>
        private void OnFilter(object sender, RoutedEventArgs e)
        {
            // Clear any previous filters
            _compositeFilter.FilterDescriptors.Clear();

            // Add FilterDescriptors NotConnectedToServer
            if (notConnected.IsChecked == true)
            {
                _compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(_dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, LiftConnectedState.NotConnectedToServer));
            }

            // Add FilterDescriptors ConnectedToServer
            if (connectedServer.IsChecked == true)
            {
                _compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(_dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, LiftConnectedState.ConnectedToServer));
            }

            // Add FilterDescriptors ConnectedToClient
            if (connectedClient.IsChecked == true)
            {
                _compositeFilter.FilterDescriptors.Add(new Telerik.Windows.Data.FilterDescriptor(_dataMember,
                    Telerik.Windows.Data.FilterOperator.IsEqualTo, LiftConnectedState.ConnectedToClient));
            }

            // With no box ticked nothing is filtered, so the composite is removed as Clear does
            if (_compositeFilter.FilterDescriptors.Count == 0)
            {
                OnClear(null, null);
                return;
            }

            // Add the composite filter to the filters only if not already added
            if (!_column.DataControl.FilterDescriptors.Contains(_compositeFilter))
            {
                _column.DataControl.FilterDescriptors.Add(_compositeFilter);
            }
            IsActive = true;
        }

        /// <summary>
        /// Removes the composite and unticks all three boxes. Unticking by code raises no Click, so
        /// OnFilter does not run again.
        /// </summary>
        private void OnClear(object sender, RoutedEventArgs e)
        {
            // Remove the composite filter if contained
            if (_column.DataControl.FilterDescriptors.Contains(_compositeFilter))
            {
                _column.DataControl.FilterDescriptors.Remove(_compositeFilter);
            }

            notConnected.IsChecked = false;
            connectedServer.IsChecked = false;
            connectedClient.IsChecked = false;
            IsActive = false;
        }
        /// <summary>
        /// Close Popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close(object sender, RoutedEventArgs e)
        {
            var parentPopup = this.ParentOfType<Popup>();
            parentPopup.IsOpen = false;
        }
        #endregion IFilteredControl

        /// <summary>
        /// Ticks only the matching box, then reapplies. A value that is not LiftConnectedState
        /// still applies the current selection.
        /// </summary>
        public void SetFilter(object value)
        {
            // Set cb checked
            if (value is LiftConnectedState)
            {
                notConnected.IsChecked = false;
                connectedServer.IsChecked = false;
                connectedClient.IsChecked = false;
                switch ((LiftConnectedState)value)
                {
                    case LiftConnectedState.NotConnectedToServer:
                        notConnected.IsChecked = true;
                        break;
                    case LiftConnectedState.ConnectedToServer:
                        connectedServer.IsChecked = true;
                        break;
                    case LiftConnectedState.ConnectedToClient:
                        connectedClient.IsChecked = true;
                        break;
                }
            }

            // Fire filter changed
            OnFilter(null, null);
        }
        /// <summary>
        ///Clear Filter
        /// </summary>
        public void ClearFilter()
        {
            OnClear(null, null);
        }
    }
}
