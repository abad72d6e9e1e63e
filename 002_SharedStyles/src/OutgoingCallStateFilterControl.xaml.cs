/*
 * Filters a Telerik grid column by call state through two check boxes, missed and outgoing.
 * Prepare must run first: it keeps the bound column, its member path and an OR-combined composite
 * descriptor, and watches the grid's filter collection. OnFilter rebuilds the composite from the
 * ticks and adds it to the grid once. SetFilter ticks boxes from a value before filtering, and
 * OnClear removes the composite and unticks both boxes.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace SharedStyles {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Shapes;

  public partial class OutgoingCallStateFilterControl : UserControl, IFilteringControl, IFilterValue {

    /// <summary>
    /// Must match the enum type of the column's data: StatesType.Default builds GenALARM_CALL_STATE
    /// descriptors, and any other value builds CallItemViewStateEnum descriptors.
    /// </summary>
    public static readonly DependencyProperty StatesProperty =
      DependencyProperty.Register("States", typeof(StatesType), typeof(OutgoingCallStateFilterControl), new PropertyMetadata(StatesType.Default));

    public StatesType States {
      get { return (StatesType)GetValue(StatesProperty); }
      set { SetValue(StatesProperty, value); }
    }

    /// <summary>
    /// True after OnFilter applies the composite. It is reset by clearing, by a filter run with no
    /// ticks, and when the grid's filters become empty.
    /// </summary>
    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register( 
          "IsActive", typeof(bool), typeof(OutgoingCallStateFilterControl), new PropertyMetadata(false) );
    public bool IsActive {
      get { return (bool)GetValue(IsActiveProperty); }
      set { SetValue(IsActiveProperty, value); }
    }

    /// <summary>
    /// Resets the boxes when the grid's filter collection becomes empty, keeping them in step when
    /// filters are cleared outside this control.
    /// </summary>
    private void FilterDescriptors_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e ) {
      if ( ( sender as CompositeFilterDescriptorCollection ).Count == 0 ) {
        this.missed.IsChecked = false;
        this.outgoing.IsChecked = false;
        IsActive = false;
      }
    }

    private GridViewBoundColumnBase column = null;
    private CompositeFilterDescriptor compositeFilter = null;
    private string dataMember;

    public OutgoingCallStateFilterControl() {
      InitializeComponent();
    }

    public void Prepare(Telerik.Windows.Controls.GridViewColumn column) {
      this.column = column as GridViewBoundColumnBase;
      // Don't attach to columns other than GridViewBoundColumnBase
      if (this.column == null) {
        return;
      }

      // Runs once, so repeated Prepare calls attach no extra handlers; a later call with another
      // column keeps the first member path.
      if (compositeFilter == null) {
        dataMember = this.column.DataMemberBinding.Path.Path;
        compositeFilter = new CompositeFilterDescriptor();
        compositeFilter.LogicalOperator = FilterCompositionLogicalOperator.Or;
        this.column.DataControl.FilterDescriptors.PropertyChanged += FilterDescriptors_PropertyChanged;
      }
    }

    private void OnFilter( object sender, RoutedEventArgs e ) {

      // The same composite object is emptied and refilled, so the grid keeps referencing it.
      compositeFilter.FilterDescriptors.Clear();

      if ( States == StatesType.Default ) {
        ThreeState();
      } else {
        Default();
      }
      

      // With no box ticked nothing is filtered, so the composite is removed as Clear does.
      if ( compositeFilter.FilterDescriptors.Count == 0 ) {
        OnClear( null, null );
        return;
      }

      // The grid holds this same composite between runs, so it is added only on the first apply
      // after a clear.
      if ( !this.column.DataControl.FilterDescriptors.Contains( compositeFilter ) ) {
        this.column.DataControl.FilterDescriptors.Add( compositeFilter );
      }

      IsActive = true;

    }

    private void Default() {

      // IsChecked is a nullable bool, so only a definite tick adds a descriptor. Ticking both
      // boxes gives two descriptors, and the Or composite matches either state.
      if ( this.outgoing.IsChecked == true ) {
        compositeFilter.FilterDescriptors.Add( new FilterDescriptor( dataMember, FilterOperator.IsEqualTo, CallItemViewStateEnum.OutgoingDispatched ) );
      }

      if ( this.missed.IsChecked == true ) {
        compositeFilter.FilterDescriptors.Add( new FilterDescriptor( dataMember, FilterOperator.IsEqualTo, CallItemViewStateEnum.OutgoingMissed ) );
      }

    }

    /// <summary>
    /// Here the outgoing box filters on Received, the state the outgoing-call icon converter shows
    /// with the OutgoingCall key.
    /// </summary>
    private void ThreeState() {

      if ( this.missed.IsChecked == true ) {
        compositeFilter.FilterDescriptors.Add( new FilterDescriptor( dataMember, FilterOperator.IsEqualTo, pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Missed ) );
      }
      if ( this.outgoing.IsChecked == true ) {
        compositeFilter.FilterDescriptors.Add( new FilterDescriptor( dataMember, FilterOperator.IsEqualTo, pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Received ) );
      }

    }

    private void OnClear( object sender, RoutedEventArgs e ) {
      if ( this.column.DataControl.FilterDescriptors.Contains( compositeFilter ) ) {
        this.column.DataControl.FilterDescriptors.Remove( compositeFilter );
      }

      this.missed.IsChecked = false;
      this.outgoing.IsChecked = false;
      IsActive = false;
    }

    private void Close( object sender, RoutedEventArgs e ) {
      this.ParentOfType<System.Windows.Controls.Primitives.Popup>().IsOpen = false;
    }


    /// <summary>
    /// Values that are neither enum type tick nothing but still apply the filter. Either enum type
    /// clears earlier ticks first, so only the requested state is filtered.
    /// </summary>
    public void SetFilter( object value ) {
      // For example, SetFilter(GenALARM_CALL_STATE.Missed) unticks both boxes, ticks missed and
      // filters. SetFilter(CallItemViewStateEnum.IncomingMissed) ticks nothing, so OnFilter finds
      // no descriptors and clears the filter. The enum passed picks the box, while States still
      // decides which enum the descriptors use.
      if ( value is CallItemViewStateEnum || value is pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE ) {
        this.missed.IsChecked = false;
        this.outgoing.IsChecked = false;
      }

      if ( value is CallItemViewStateEnum ) {
        switch ( (CallItemViewStateEnum)value ) {
          case CallItemViewStateEnum.OutgoingDispatched:
            this.outgoing.IsChecked = true;
            break;
          case CallItemViewStateEnum.OutgoingMissed:
            this.missed.IsChecked = true;
            break;
        }
      } else if ( value is pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE ) {
        switch( (pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE)value ) {
          case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Missed:
            this.missed.IsChecked = true;
            break;
          case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Received:
            this.outgoing.IsChecked = true;
            break;
        }
      }

      OnFilter( null, null );
    }

    public void ClearFilter() {
      OnClear( null, null );
    }

  }
}
