/*
 * Contract for components that take an untyped filter value and later clear it.
 */
namespace SharedStyles
{
    public interface IFilterValue
    {
        void SetFilter(object value);
        void ClearFilter();
    }

}
