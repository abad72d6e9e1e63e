/*
 * Provides a single-field text filter for a column of a Telerik grid view. On the first Prepare it
 * builds a composite descriptor: an equality test for int columns, and otherwise a Contains test
 * plus a second descriptor whose value the checkbox sets. OnFilter copies the text and checkbox
 * into the descriptors and adds the composite to the grid's filter collection, and OnClear removes
 * it and resets the inputs. IsActive reports whether the filter is applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace SharedStyles
{
    public partial class OponentFilterControl : UserControl, IFilteringControl, IFilterValue
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(OponentFilterControl), new PropertyMetadata(false));
        /// <summary>
        /// ShouldBeNull is read only when the descriptors are first built, where it chooses
        /// IsNotNull or IsNotEqualTo for the hide descriptor. Changing it later does not affect a
        /// control that already has descriptors.
        /// </summary>
        public static readonly DependencyProperty ShouldBeNullProperty = DependencyProperty.Register("ShouldBeNull", typeof(bool), typeof(OponentFilterControl), new PropertyMetadata(false));

        private GridViewBoundColumnBase column;
        private CompositeFilterDescriptor compositeFilter;
        private FilterDescriptor filter;
        private FilterDescriptor hideFilter;

        /// <summary>
        /// Initializes a new instance of the OponentFilterControl class.
        /// </summary>
        public OponentFilterControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// When the grid's filter collection holds no descriptors, the text, checkbox and IsActive
        /// are reset to match.
        /// </summary>
        void FilterDescriptors_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((sender as CompositeFilterDescriptorCollection).Count == 0)
            {
                this.containsFilter.Text = null;
                this.IsActive = false;
                this.hideUnset.IsChecked = false;
            }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary> Ezt a property-t be kell állítani a felhasználó által, hogy megmondja, hogy milyen feltételnek kell eljeneni ahoz hogy a szűrő működjön.</summary>
        public bool ShouldBeNull
        {
            get { return (bool)GetValue(ShouldBeNullProperty); }
            set { SetValue(ShouldBeNullProperty, value); }
        }

        #region IFilteringControl Members

        public void Prepare(Telerik.Windows.Controls.GridViewColumn column)
        {
            this.column = column as GridViewBoundColumnBase;

            if (this.column == null)
            {
                return;
            }
            // Descriptors and the subscription are created on the first Prepare only, and later
            // calls reuse them.
            if (this.compositeFilter == null)
            {
                this.CreateFilters();
                this.column.DataControl.FilterDescriptors.PropertyChanged += new PropertyChangedEventHandler(FilterDescriptors_PropertyChanged);
            }
            this.containsFilter.Focus();

            // Copies the text box into the contains descriptor each time the filter is prepared,
            // without adding the descriptor to the grid.
            this.filter.Value = this.containsFilter.Text;
        }

        private void CreateFilters()
        {
            string memberName = this.column.DataMemberBinding.Path.Path;
            this.compositeFilter = new CompositeFilterDescriptor();
            // Int columns get a plain equality test and no hide descriptor, so the checkbox has no
            // effect for them.
            if (this.column.DataType == typeof(int))
            {
                this.lab.Content = SharedStrings.Resources.GridViewFilterIsEqualTo;
                this.filter = new FilterDescriptor(memberName, FilterOperator.IsEqualTo, null);
            }
            else
            {
                lab.Content = SharedStrings.Resources.GridViewFilterContains;
                this.filter = new FilterDescriptor( memberName, FilterOperator.Contains, null);
                this.compositeFilter.LogicalOperator = FilterCompositionLogicalOperator.And;
                // The hide descriptor starts with a null value, and OnFilter gives it the resource
                // value only while the checkbox is checked.
                this.hideFilter = new FilterDescriptor(memberName, ShouldBeNull ? FilterOperator.IsNotNull : FilterOperator.IsNotEqualTo, null);
            }

            this.compositeFilter.FilterDescriptors.Add(this.filter);
            if (this.hideFilter != null)
            {
                this.compositeFilter.FilterDescriptors.Add(this.hideFilter);
            }
        }

        private void OnFilter(object sender, RoutedEventArgs e)
        {
            this.filter.Value = this.containsFilter.Text;

            if (this.hideFilter != null)
            {
                // With the checkbox checked, an IsNotEqualTo hide descriptor excludes rows equal
                // to the DB_UNKNOWN resource string. Unchecked, it compares against null.
                if (this.hideUnset.IsChecked.Value)
                {
                    this.hideFilter.Value = SharedStrings.Resources.DB_UNKNOWN;
                }
                else
                {
                    this.hideFilter.Value = null;
                }
            }

            // The composite is added only once, and later applies change only its descriptors'
            // values.
            if (!this.column.DataControl.FilterDescriptors.Contains(this.compositeFilter))
            {
                this.column.DataControl.FilterDescriptors.Add(this.compositeFilter);
            }

            this.IsActive = true;

        }

        private void OnClear(object sender, RoutedEventArgs e)
        {
            if (this.column.DataControl.FilterDescriptors.Contains(this.compositeFilter))
            {
                this.column.DataControl.FilterDescriptors.Remove(this.compositeFilter);
            }

            this.containsFilter.Text = null;
            this.hideUnset.IsChecked = false;
            this.IsActive = false;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // The hosting popup is looked up again on each close.
            this.ParentOfType<Popup>().IsOpen = false;
        }

        #endregion

        #region IFilterValue Members

        public void SetFilter(object value)
        {
            // The value must be a string or null, because any other type makes the cast throw
            // before filtering.
            this.containsFilter.Text = (string)value;
            OnFilter(null, null);
        }

        public void ClearFilter()
        {
            OnClear(null, null);
        }
        #endregion
    }
}
