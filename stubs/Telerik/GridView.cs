// Stand-in for the grid of Telerik UI for WPF: a DataGrid that holds filter descriptors, its columns,
// and the interface of a column's filtering popup. No filtering engine is rebuilt: the descriptors
// are kept, not applied.
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
        public CompositeFilterDescriptorCollection FilterDescriptors { get; } = new CompositeFilterDescriptorCollection();

        public new GridViewItems Items => new GridViewItems(base.Items);
    }

    public class GridViewItems
    {
        private readonly ItemCollection items;

        internal GridViewItems(ItemCollection items)
        {
            this.items = items;
        }

        /// <summary>
        /// The rows before any filter.
        /// </summary>
        public int TotalItemCount => items.SourceCollection.Cast<object>().Count();
    }

    public class GridViewColumn : System.Windows.FrameworkContentElement
    {
        /// <summary>
        /// The grid that holds the column.
        /// </summary>
        public RadGridView DataControl { get; set; }
    }

    public class GridViewBoundColumnBase : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }
        public System.Type DataType { get; set; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// A column's filtering popup; the grid prepares it for the column each time it opens.
    /// </summary>
    public interface IFilteringControl
    {
        void Prepare(GridViewColumn column);
    }
}
