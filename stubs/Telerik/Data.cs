// Stand-in for the data layer of Telerik UI for WPF: the filter descriptors that the filtering popups
// build and the observable collection that holds them.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Telerik.Windows.Data
{
    /// <summary>
    /// An ObservableCollection whose PropertyChanged is public; it is raised whenever the collection changes.
    /// </summary>
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
        public new event PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            PropertyChanged?.Invoke(this, e);
        }
    }

    public interface IFilterDescriptor
    {
    }

    public enum FilterOperator
    {
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsLessThanOrEqualTo,
        Contains,
        IsNotNull,
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or,
    }

    /// <summary>
    /// Member Operator Value: the condition a row's member must meet.
    /// </summary>
    public class FilterDescriptor : IFilterDescriptor
    {
        public FilterDescriptor(string member, FilterOperator filterOperator, object value)
        {
            Member = member;
            Operator = filterOperator;
            Value = value;
        }

        public string Member { get; }
        public FilterOperator Operator { get; }
        public object Value { get; set; }
    }

    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public FilterCompositionLogicalOperator LogicalOperator { get; set; }
        public CompositeFilterDescriptorCollection FilterDescriptors { get; } = new CompositeFilterDescriptorCollection();
    }

    public class CompositeFilterDescriptorCollection : RadObservableCollection<IFilterDescriptor>
    {
    }
}
