/*
 * Shows a picture of a dragged element in the adorner layer over the owner: a rectangle filled
 * with a VisualBrush of the element, shifted from the owner's origin by LeftOffset and TopOffset
 * through GetDesiredTransform. Setting an offset asks the adorner layer to update, which applies
 * the new transform.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WSAUtilityUI
{
    // Paints the dragged element on the drag scope, where LeftOffset and TopOffset put it.
    public class DragAdorner : Adorner
    {
        private Rectangle m_Child;
        private double m_LeftOffset = 0;
        private double m_TopOffset = 0;

        public DragAdorner(UIElement owner, UIElement adornElement, bool useVisualBrush, double opacity, double width, double height)
            : base(owner)
        {
            // the dragged element is in no window: lay it out so that the brush has something to paint
            adornElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            adornElement.Arrange(new Rect(adornElement.DesiredSize));
            // A VisualBrush is live, so later changes to the element show in the picture; the
            // opacity applies to the picture only.
            VisualBrush brush = new VisualBrush(adornElement);
            brush.Opacity = opacity;
            m_Child = new Rectangle();
            m_Child.Width = width;
            m_Child.Height = height;
            m_Child.Fill = brush;
            // Not hit-testable, so drag-over and drop go to the elements under the pointer rather
            // than to the picture.
            IsHitTestVisible = false;
            AddVisualChild(m_Child);
        }

        public double LeftOffset
        {
            get { return m_LeftOffset; }
            set
            {
                m_LeftOffset = value;
                UpdatePosition();
            }
        }

        public double TopOffset
        {
            get { return m_TopOffset; }
            set
            {
                m_TopOffset = value;
                UpdatePosition();
            }
        }

        private void UpdatePosition()
        {
            AdornerLayer layer = Parent as AdornerLayer;
            // Parent is the AdornerLayer only once the adorner has been added to one; before that
            // an offset is just stored.
            if (layer != null)
                layer.Update(AdornedElement);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_Child.Measure(constraint);
            return m_Child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_Child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_Child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // The shift is applied after the layer's own transform; for example, LeftOffset 30 and
            // TopOffset 10 draw the picture 30 right of and 10 below the owner's top-left.
            result.Children.Add(new TranslateTransform(m_LeftOffset, m_TopOffset));
            return result;
        }
    }
}
