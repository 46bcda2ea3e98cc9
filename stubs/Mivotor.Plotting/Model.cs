// Stand-in for the maker's plotting model (Mivotor.Common.Plotting.Model, .Formatting, .Views): renderables in a tree, each arranged with a transform from its data to the screen, rendered on a Graphics and hit-tested; curves of points with their vertical scale's number format.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.Plotting.Model.Formatting;
using Mivotor.Common.Plotting.Views;

namespace Mivotor.Common.Plotting.Model
{
    public enum Alignment
    {
        Near,
        Middle,
        Far,
    }

    public static class AlignmentUtilities
    {
        /// <summary>A range of the size's length placed inside the container, at its near end, middle or far end.</summary>
        public static Range PlaceInside(Range size, Alignment alignment, Range container)
        {
            switch (alignment)
            {
                case Alignment.Near:
                    return new Range(container.Min, container.Min + size.Length);
                case Alignment.Middle:
                    double middle = (container.Min + container.Max) / 2;
                    return new Range(middle - size.Length / 2, middle + size.Length / 2);
                default:
                    return new Range(container.Max - size.Length, container.Max);
            }
        }

        /// <summary>A range of the size's length placed just outside the anchor, below (near) or above (far) it, or centred on it.</summary>
        public static Range PlaceOutside(Range size, Alignment alignment, Range anchor)
        {
            switch (alignment)
            {
                case Alignment.Near:
                    return new Range(anchor.Min - size.Length, anchor.Min);
                case Alignment.Middle:
                    return PlaceInside(size, alignment, anchor);
                default:
                    return new Range(anchor.Max, anchor.Max + size.Length);
            }
        }
    }

    public static class Defaults
    {
        public static Pen BluePen { get { return new Pen(Color.Blue); } }
    }

    public class HitInfo
    {
        public HitInfo(Renderable renderable, Point2D screenPoint)
        {
            Renderable = renderable;
            ScreenPoint = screenPoint;
        }

        public Renderable Renderable { get; private set; }
        public Point2D ScreenPoint { get; private set; }
    }

    public class GenericHitInfo<T> : HitInfo
    {
        public GenericHitInfo(Renderable renderable, Point2D screenPoint, T result) : base(renderable, screenPoint)
        {
            Result = result;
        }

        public T Result { get; private set; }
    }

    public class HitInfoCollection : List<HitInfo>
    {
        public HitInfo GetFirstHitInfo(Type renderableType)
        {
            return this.FirstOrDefault(hit => renderableType.IsInstanceOfType(hit.Renderable));
        }
    }

    public abstract class Renderable
    {
        public Renderable Parent { get; internal set; }
        public object Tag { get; set; }
        public Matrix2D TransformToScreen { get; private set; } = Matrix2D.Identity;
        public virtual IEnumerable<Renderable> ChildrenEnumerable { get { return Enumerable.Empty<Renderable>(); } }

        /// <summary>The outermost plot area this renderable lies in.</summary>
        public PlotArea RootPlotArea
        {
            get
            {
                PlotArea root = null;
                for (var r = this; r != null; r = r.Parent)
                    root = r as PlotArea ?? root;
                return root;
            }
        }

        public void Arrange(RenderContext rc, Rectangle2D parentClientRectangle)
        {
            ArrangeCore(rc, parentClientRectangle);
        }

        public void Render(RenderContext rc)
        {
            RenderCore(rc);
        }

        public HitInfo HitTest(Point2D screenPoint)
        {
            return HitTestCore(screenPoint);
        }

        /// <summary>This renderable and those below it, of the type asked for: a list, so that the caller may add to the tree while going through it.</summary>
        public IEnumerable<T> Select<T>() where T : Renderable
        {
            return Walk<T>().ToList();
        }

        private IEnumerable<T> Walk<T>() where T : Renderable
        {
            if (this is T)
                yield return (T)this;
            foreach (var child in ChildrenEnumerable)
                foreach (var found in child.Walk<T>())
                    yield return found;
        }

        protected void SetTransformToScreen(Matrix2D currentTransform, Rectangle2D parentClientRectangle)
        {
            TransformToScreen = currentTransform;
        }

        protected virtual void ArrangeCore(RenderContext rc, Rectangle2D parentClientRectangle)
        {
            SetTransformToScreen(rc.CurrentTransform, parentClientRectangle);
        }

        protected virtual void RenderCore(RenderContext rc)
        {
        }

        protected virtual HitInfo HitTestCore(Point2D screenPoint)
        {
            return null;
        }
    }

    public class RenderableCollection : Collection<Renderable>
    {
        private readonly Renderable m_Owner;

        public RenderableCollection(Renderable owner)
        {
            m_Owner = owner;
        }

        protected override void InsertItem(int index, Renderable item)
        {
            if (item != null)
                item.Parent = m_Owner;
            base.InsertItem(index, item);
        }
    }

    public class ContainerRenderable : Renderable
    {
        public ContainerRenderable()
        {
            Children = new RenderableCollection(this);
        }

        public RenderableCollection Children { get; private set; }
        public override IEnumerable<Renderable> ChildrenEnumerable { get { return Children.Where(c => c != null); } }

        protected override void ArrangeCore(RenderContext rc, Rectangle2D parentClientRectangle)
        {
            base.ArrangeCore(rc, parentClientRectangle);
            foreach (var child in ChildrenEnumerable)
                child.Arrange(rc, parentClientRectangle);
        }

        protected override void RenderCore(RenderContext rc)
        {
            foreach (var child in ChildrenEnumerable)
                child.Render(rc);
        }

        protected override HitInfo HitTestCore(Point2D screenPoint)
        {
            return ChildrenEnumerable.Reverse().Select(c => c.HitTest(screenPoint)).FirstOrDefault(h => h != null);
        }
    }

    /// <summary>A container of data coordinates: what it shows of them is its visible rectangle.</summary>
    public class CanvasRenderable : ContainerRenderable
    {
        public RenderableCollection Content { get { return Children; } }
        public Rectangle2D VisibleRectangle { get; set; }
    }

    public class Viewport
    {
        /// <summary>The part of the normalized view (0..1 on each axis) that is shown.</summary>
        public Rectangle2D Viewed { get; set; } = new Rectangle2D(new Range(0, 1), new Range(0, 1));
    }

    public class PlotArea : CanvasRenderable
    {
        public bool IsVertical { get; set; }
        public Viewport Viewport { get; } = new Viewport();
    }

    public static class TransformableUtilities
    {
        /// <summary>The data rectangle the nearest canvas shows.</summary>
        public static Rectangle2D GetVisibleLocalRectangle(Renderable renderable)
        {
            for (var r = renderable; r != null; r = r.Parent)
            {
                var canvas = r as CanvasRenderable;
                if (canvas != null)
                    return canvas.VisibleRectangle;
            }
            return new Rectangle2D(new Range(0, 1), new Range(0, 1));
        }
    }

    public class TextMeasurement
    {
        public TextMeasurement(Size2D effectiveSize)
        {
            EffectiveSize = effectiveSize;
        }

        public Size2D EffectiveSize { get; private set; }
    }

    public class TextRenderable : Renderable
    {
        private Rectangle2D m_Location;

        public TextRenderable(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        /// <summary>The text's size in the current transform's units.</summary>
        public TextMeasurement Measure(RenderContext rc, Size2D available)
        {
            var pixels = rc.MeasureString(Text);
            var t = rc.CurrentTransform;
            return new TextMeasurement(new Size2D(Math.Abs(pixels.Width / t.ScaleX), Math.Abs(pixels.Height / t.ScaleY)));
        }

        protected override void ArrangeCore(RenderContext rc, Rectangle2D parentClientRectangle)
        {
            base.ArrangeCore(rc, parentClientRectangle);
            m_Location = parentClientRectangle;
        }

        protected override void RenderCore(RenderContext rc)
        {
            var corner = TransformToScreen.Apply(new Point2D(m_Location.Left, m_Location.Top));
            var other = TransformToScreen.Apply(new Point2D(m_Location.Right, m_Location.Bottom));
            rc.DrawString(Text, new Point2D(Math.Min(corner.X, other.X), Math.Min(corner.Y, other.Y)));
        }
    }

    public interface IScale
    {
        FormatSelector FormatSelector { get; }
    }

    public interface IAxisTrackable
    {
        /// <summary>Maps the data onto the normalized view (0..1 on each axis).</summary>
        Matrix2D TransformToNormalizedView { get; }
        IScale VerticalScale { get; }
    }

    /// <summary>A curve through data points (x in minutes), drawn in its canvas's coordinates.</summary>
    public class CurveRenderable : Renderable, IAxisTrackable, IScale
    {
        public CurveRenderable(IList<Point2D> points)
        {
            Points = points;
        }

        public IList<Point2D> Points { get; private set; }
        public Pen Pen { get; set; } = Pens.Black;
        public IScale VerticalScale { get { return this; } }
        public FormatSelector FormatSelector { get; } = new FormatSelector();

        public Matrix2D TransformToNormalizedView
        {
            get { return Matrix2D.Map(TransformableUtilities.GetVisibleLocalRectangle(Parent), new Rectangle2D(new Range(0, 1), new Range(0, 1))); }
        }

        protected override void RenderCore(RenderContext rc)
        {
            if (Points.Count > 1)
                rc.DrawLines(Pen, Points.ToArray());
        }
    }

    public class PointShape
    {
        private readonly double m_Size;

        public PointShape(double size)
        {
            m_Size = size;
        }

        /// <summary>A diamond around the point.</summary>
        public void Render(RenderContext rc, Point2D point, Color color)
        {
            var p = rc.CurrentTransform.Apply(point);
            using (var pen = new Pen(color))
                rc.DrawScreenPolygon(pen, new[] { new Point2D(p.X, p.Y - m_Size), new Point2D(p.X + m_Size, p.Y), new Point2D(p.X, p.Y + m_Size), new Point2D(p.X - m_Size, p.Y) });
        }
    }

    public static class PointShapes
    {
        public static PointShape Diamond { get { return new PointShape(4); } }
    }

    public enum ChangeType
    {
        DataArea,
        PlotArea,
    }

    public class PlotModelChangedEventArgs : EventArgs
    {
        public PlotModelChangedEventArgs(ChangeType changeType)
        {
            ChangeType = changeType;
        }

        public ChangeType ChangeType { get; private set; }
    }

    /// <summary>What a plot viewer shows: a plot area, or an error.</summary>
    public class PlotModel
    {
        public PlotModel(PlotArea root, Exception error)
        {
            Root = root;
            Error = error;
        }

        public PlotArea Root { get; private set; }
        public Exception Error { get; private set; }
        public event EventHandler<PlotModelChangedEventArgs> Changed;

        public void OnChanged(ChangeType changeType)
        {
            Changed?.Invoke(this, new PlotModelChangedEventArgs(changeType));
        }
    }
}

namespace Mivotor.Common.Plotting.Model.Renderables
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mivotor.Common.Plotting.Model.Formatting
{
    public interface IFormat
    {
        string GetString(double value);
    }

    /// <summary>Picks as many decimals as a range of the given length needs to show about three significant digits.</summary>
    public class FormatSelector
    {
        public IFormat SelectFormat(Range range)
        {
            int decimals = range.Length <= 0 ? 3 : Math.Max(0, Math.Min(10, 3 - (int)Math.Floor(Math.Log10(range.Length))));
            return new DecimalFormat(decimals);
        }

        private class DecimalFormat : IFormat
        {
            private readonly int m_Decimals;

            public DecimalFormat(int decimals)
            {
                m_Decimals = decimals;
            }

            public string GetString(double value)
            {
                return value.ToString("F" + m_Decimals, CultureInfo.CurrentCulture);
            }
        }
    }
}

namespace Mivotor.Common.Plotting.Views
{
    /// <summary>Draws on a Graphics through the transform on top of its stack.</summary>
    public class RenderContext
    {
        private readonly Graphics m_Graphics;
        private readonly Font m_Font;

        public RenderContext(Graphics graphics, Font font, Matrix2D transform)
        {
            m_Graphics = graphics;
            m_Font = font;
            TransformStack.Push(transform);
        }

        public Stack<Matrix2D> TransformStack { get; } = new Stack<Matrix2D>();
        public Matrix2D CurrentTransform { get { return TransformStack.Peek(); } }

        public void DrawLines(Pen pen, Point2D[] points)
        {
            DrawScreenLines(pen, points.Select(p => CurrentTransform.Apply(p)).ToArray(), false);
        }

        public void DrawScreenPolygon(Pen pen, Point2D[] points)
        {
            DrawScreenLines(pen, points, true);
        }

        public SizeF MeasureString(string text)
        {
            return m_Graphics.MeasureString(text ?? "", m_Font);
        }

        public void DrawString(string text, Point2D screenPoint)
        {
            m_Graphics.DrawString(text ?? "", m_Font, Brushes.Black, (float)screenPoint.X, (float)screenPoint.Y);
        }

        private void DrawScreenLines(Pen pen, Point2D[] points, bool closed)
        {
            var pts = points.Select(p => new PointF((float)Math.Max(-1e6, Math.Min(1e6, p.X)), (float)Math.Max(-1e6, Math.Min(1e6, p.Y)))).ToArray();
            if (pts.Length < 2)
                return;
            if (closed)
                m_Graphics.DrawPolygon(pen, pts);
            else
                m_Graphics.DrawLines(pen, pts);
        }
    }
}

namespace Mivotor.Plotting
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mivotor.DataAccess
{
    internal static class NamespaceMarker
    {
    }
}
