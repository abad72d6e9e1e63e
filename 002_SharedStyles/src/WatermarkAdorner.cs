/*
 * Adorner that draws a single TextBlock over the adorned element, using the given watermark text
 * and style. The TextBlock is resized to that element on each render.
 */
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace SharedStyles
{
    public sealed class WatermarkAdorner : Adorner
    {
        private TextBlock textBlock;

        public WatermarkAdorner(UIElement adornedElement, string watermarkString, Style watermarkStyle)
            : base (adornedElement)
        {
            textBlock = new TextBlock { Text = watermarkString, Style = watermarkStyle };
            AddVisualChild(textBlock);
        }

        public string WatermarkString
        {
            get { return textBlock.Text; }
            set { textBlock.Text = value; }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect adornedElementRect = new Rect(AdornedElement.RenderSize);

            // Arranging over the full render size makes the text follow the element's size on each
            // render pass.
            textBlock.Arrange(adornedElementRect);

            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Index is ignored; with VisualChildrenCount at 1, index 0 is the only valid request.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return textBlock;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; } //adorner consists of textblock only
        }
    }
}
