using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using System.Linq;
// Badly Named. This has a scrollable Area. Not scrollable.
namespace SharedStyles
{
    /// <summary>
    /// A plain Canvas asks for no space. This one asks for the extent of its positioned children,
    /// so a parent ScrollViewer has something to scroll.
    /// </summary>
    public class ScrollableCanvas : Canvas
    {
        protected override Size MeasureOverride(Size constraint)
        {
            // Calculate the desired size of the Canvas as per all the elements positioned within it.
            var scrollableAreaHeight = 0.0;
            var scrollableAreaWidth = 0.0;

            foreach (var child in InternalChildren)
            {
                var element = child as FrameworkElement;
                if (element != null)
                {
                    // First give the chance to the children to calculate their preferred size. 
                    element.Measure(constraint);

                    // Then we need to calculate our desired size.
                    var elementTop = Double.IsNaN(GetTop(element))
                                         ? 0
                                         : GetTop(element);
                    var elementLeft = Double.IsNaN(GetLeft(element))
                                          ? 0
                                          : GetLeft(element);
                    var elementBottom = Double.IsNaN(GetBottom(element))
                                            ? 0
                                            : GetBottom(element);
                    var elementRight = Double.IsNaN(GetRight(element))
                                           ? 0
                                           : GetRight(element);

                    // An unset offset (NaN) counts as 0, and both opposite offsets are added.
                    // Example: Top 10, Bottom unset, desired height 30 gives 40.
                    scrollableAreaHeight = Math.Max(scrollableAreaHeight, elementTop + elementBottom + element.DesiredSize.Height);
                    scrollableAreaWidth = Math.Max(scrollableAreaWidth, elementLeft + elementRight + element.DesiredSize.Width);
                }
            }

            // Reports NaN or infinite totals as 0, because WPF rejects an infinite desired size
            // from MeasureOverride.
            return new Size(
                double.IsNaN(scrollableAreaWidth) || double.IsInfinity(scrollableAreaWidth)
                    ? 0
                    : scrollableAreaWidth,
                double.IsNaN(scrollableAreaHeight) || double.IsInfinity(scrollableAreaHeight)
                    ? 0
                    : scrollableAreaHeight);
        }
    }
}
