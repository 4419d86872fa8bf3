/*
 * A WPF panel that places children from the attached Left, Top, Right and Bottom properties, in
 * the way Canvas does. Its arranged size is the bounding box of the children positioned by Left or
 * Top, and it stores that box's top-left corner as the origin. IsWithinBoarders reads that origin
 * to test points. Children are measured with unlimited space, and changing any attached position
 * invalidates the arrange of a CustomCanvas parent. GetOrigin is meaningful only after a layout
 * pass has run ArrangeOverride.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    public class CustomCanvas : Panel
    {
        /// <summary>
        /// All four attached properties default to PositiveInfinity, which the layout code treats
        /// as "not set", as it does NaN.
        /// </summary>
        public static readonly DependencyProperty BottomProperty;
        public static readonly DependencyProperty LeftProperty;
        public static readonly DependencyProperty RightProperty;
        public static readonly DependencyProperty TopProperty;
        
        /// <summary>
        /// Set by ArrangeOverride on every arrange. It is (0,0) until the first arrange.
        /// </summary>
        private Point TopLeft = new Point(0, 0);

        static CustomCanvas()
        {
            BottomProperty = DependencyProperty.RegisterAttached(
                        "Bottom",
                        typeof(double),
                        typeof(CustomCanvas),
                        new FrameworkPropertyMetadata(
                            double.PositiveInfinity,
                            OnPositioningChanged));
            LeftProperty = DependencyProperty.RegisterAttached(
                        "Left",
                        typeof(double),
                        typeof(CustomCanvas),
                        new FrameworkPropertyMetadata(
                            double.PositiveInfinity,
                            OnPositioningChanged));
            RightProperty = DependencyProperty.RegisterAttached(
                        "Right",
                        typeof(double),
                        typeof(CustomCanvas),
                        new FrameworkPropertyMetadata(
                            double.PositiveInfinity,
                            OnPositioningChanged));
            TopProperty = DependencyProperty.RegisterAttached(
                        "Top",
                        typeof(double),
                        typeof(CustomCanvas),
                        new FrameworkPropertyMetadata(
                            double.PositiveInfinity,
                            OnPositioningChanged));
        }

        /// <summary>
        /// Computes the extents of the children. The first child seeds left/right and top/bottom
        /// only if its Left or Top is set; otherwise the extents start at 0, so the box always
        /// reaches the point 0. Example: A has Left=10, Top=5, size 50x20, and B has Left=-30,
        /// Top=40, size 10x10. The seed is left 10, right 60, top 5, bottom 25. B lowers left to
        /// -30 and raises bottom to 50. The result is size 90x45 and origin (-30,5).
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double left = 0;
            double top = 0;
            double right = 0;
            double bottom = 0;
            if (InternalChildren.Count > 0)
            {
                UIElement child = InternalChildren[0];
                double d = GetLeft(child);
                if (!double.IsNaN(d) && !double.IsInfinity(d))
                {
                    left = GetLeft(child);
                    right = left + child.DesiredSize.Width;
                }

                double d2 = GetTop(child);
                if (!double.IsNaN(d2) && !double.IsInfinity(d2))
                {
                    top = GetTop(child);
                    bottom = top + child.DesiredSize.Height;
                }
            }

            foreach (UIElement child in InternalChildren)
            {
                if (child == null)
                {
                    continue;
                }

                double relativex = 0;
                double relativey = 0;

                double x = GetLeft(child);
                if (!double.IsNaN(x) && !double.IsInfinity(x))
                {
                    relativex = x;
                    if (x < left)
                    {
                        left = x;
                    }

                    if (relativex + child.DesiredSize.Width > right)
                    {
                        right = relativex + child.DesiredSize.Width;
                    }
                }
                else
                {
                    // A child with no Left is placed from its Right offset against the panel's
                    // width. For example, width 200, child 50 and Right 10 give x=140. Such
                    // children do not widen the extents. A child with neither Left nor Right sits
                    // at x=0.
                    double rightOffset = GetRight(child);
                    if (!double.IsNaN(rightOffset) && !double.IsInfinity(rightOffset))
                    {
                        relativex = arrangeSize.Width - child.DesiredSize.Width - rightOffset;
                    }
                }

                double y = GetTop(child);
                if (!double.IsNaN(y) && !double.IsInfinity(y))
                {
                    relativey = y;
                    if (y < top)
                    {
                        top = y;
                    }

                    if (relativey + child.DesiredSize.Height > bottom)
                    {
                        bottom = relativey + child.DesiredSize.Height;
                    }
                }
                else
                {
                    double bottomOffset = GetBottom(child);
                    if (!double.IsNaN(bottomOffset) && !double.IsInfinity(bottomOffset))
                    {
                        // Same as the Right case, but for the vertical axis. Bottom-anchored
                        // children do not change top or bottom.
                        relativey = arrangeSize.Height - child.DesiredSize.Height - bottomOffset;
                    }
                }

                // Children are arranged at their DesiredSize, which MeasureOverride computed with
                // unlimited space.
                child.Arrange(new Rect(new Point(relativex, relativey), child.DesiredSize));
            }

            // The returned size is the children's bounding box, not arrangeSize.
            Size toScroll = new Size(right - left, bottom - top);
            Point newTopLeft = new Point(left, top);
            TopLeft = newTopLeft;

            return toScroll;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
        }

        public static double GetBottom(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (double)element.GetValue(BottomProperty);
        }

        /// <summary>
        /// Clips to the render size only when ClipToBounds is set. Otherwise there is no clip, and
        /// children outside the box are still drawn.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            if (ClipToBounds)
            {
                return new RectangleGeometry(new Rect(RenderSize));
            }

            return null;
        }

        /// <summary>
        /// Returns PositiveInfinity when Left was never set on the element.
        /// </summary>
        public static double GetLeft(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (double)element.GetValue(LeftProperty);
        }

        public static double GetRight(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (double)element.GetValue(RightProperty);
        }

        public static double GetTop(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (double)element.GetValue(TopProperty);
        }

        /// <summary>
        /// Children get infinite space, so each DesiredSize is its natural size. If either
        /// dimension of the constraint is unbounded, as in a scroll viewer, the panel asks for an
        /// empty size; otherwise it takes the whole constraint.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
            {
                if (child != null)
                {
                    child.Measure(availableSize);
                }
            }

            if (double.IsPositiveInfinity(constraint.Width)
                || double.IsPositiveInfinity(constraint.Height))
            {
                var nullSize = new Size();
                return nullSize;
            }

            return constraint;
        }

        /// <summary>
        /// Only an element whose visual parent is a CustomCanvas triggers a re-arrange. Elements
        /// not yet in a visual tree are ignored.
        /// </summary>
        private static void OnPositioningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element && VisualTreeHelper.GetParent(element) is CustomCanvas parent)
            {
                parent.InvalidateArrange();
            }
        }

        public static void SetBottom(UIElement element, double length)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(BottomProperty, length);
        }

        public static void SetLeft(UIElement element, double length)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(LeftProperty, length);
        }

        public static void SetRight(UIElement element, double length)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(RightProperty, length);
        }

        public static void SetTop(UIElement element, double length)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(TopProperty, length);
        }

        public Point GetOrigin()
        {
            return TopLeft;
        }

        /// <summary>
        /// Tests a point against the box at the origin, grown by padding on every side and sized by
        /// ActualWidth/ActualHeight. The comparisons are strict, so points on the edge are outside.
        /// Example: origin (-30,5), 90x45 and padding 5 accept x in (-35,65) and y in (0,55).
        /// </summary>
        public bool IsWithinBoarders(Point pointToTest, int padding)
        {
            bool isInXBounds = false;
            bool isInYBounds = false;

            Point topLeft = GetOrigin();
            topLeft.X = topLeft.X - padding;
            topLeft.Y = topLeft.Y - padding;

            double maxX = topLeft.X + ActualWidth + 2 * padding;
            double maxY = topLeft.Y + ActualHeight + 2 * padding;

            if (topLeft.X < pointToTest.X && pointToTest.X < maxX)
            {
                isInXBounds = true;
            }

            if (topLeft.Y < pointToTest.Y && pointToTest.Y < maxY)
            {
                isInYBounds = true;
            }

            if (isInXBounds && isInYBounds)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes each child's desired size and its Left/Top at error level. Unset positions print
        /// as Infinity.
        /// </summary>
        public void LogAllChildren()
        {
            foreach (UIElement child in InternalChildren)
            {
                if (child == null)
                {
                    continue;
                }

                double x = GetLeft(child);
                double y = GetTop(child);

                Log.Error($"Routingpoint Object {child.DesiredSize.Width} {child.DesiredSize.Height} {x} {y}");
            }
        }
    }
}
