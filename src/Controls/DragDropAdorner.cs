using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace CMDB.Controls
{
    /// <summary>
    /// The picture of the dragged list items that follows the pointer during a drag.
    /// </summary>
    public class DragDropAdorner : Adorner
    {
        private Size size;
        private Brush brush;
        private Point position;

        /// <summary>
        /// Creates a picture of the given size, painted with brush, over adornedElement.
        /// </summary>
        public DragDropAdorner(UIElement adornedElement, Size size, Brush brush)
            : base(adornedElement)
        {
            this.size = size;
            this.brush = brush;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Moves the picture to x, y from the adorned element's top left corner.
        /// </summary>
        public void SetPosition(double x, double y)
        {
            position = new Point(x, y);
            AdornerLayer layer = Parent as AdornerLayer;
            if (layer != null)
            {
                layer.Update(AdornedElement);
            }
        }

        /// <summary>
        /// Draws the picture at its position.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(brush, null, new Rect(position, size));
        }
    }
}
