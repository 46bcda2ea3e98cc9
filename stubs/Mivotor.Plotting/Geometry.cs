// Stand-in for the maker's plotting geometry (Mivotor.Common.Plotting.Geometry): points, vectors, sizes, ranges, rectangles, lines and the scale-and-offset transforms between data and screen.
using System;

namespace Mivotor.Common.Plotting.Geometry
{
    public struct Vector2D
    {
        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }

    public struct Point2D
    {
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }

        public double GetDistance(Point2D other)
        {
            return Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        }

        public static Vector2D operator -(Point2D a, Point2D b)
        {
            return new Vector2D(a.X - b.X, a.Y - b.Y);
        }

        public static Point2D operator -(Point2D a, Vector2D b)
        {
            return new Point2D(a.X - b.X, a.Y - b.Y);
        }

        public static Point2D operator +(Point2D a, Vector2D b)
        {
            return new Point2D(a.X + b.X, a.Y + b.Y);
        }
    }

    public struct Range
    {
        public Range(double min, double max)
        {
            Min = Math.Min(min, max);
            Max = Math.Max(min, max);
        }

        public double Min { get; private set; }
        public double Max { get; private set; }
        public double Length { get { return Max - Min; } }
    }

    public struct Size2D
    {
        public Size2D(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; private set; }
        public double Height { get; private set; }
        public Range HorizontalRange { get { return new Range(0, Width); } }
        public Range VerticalRange { get { return new Range(0, Height); } }
    }

    public struct Rectangle2D
    {
        public Rectangle2D(Range horizontal, Range vertical)
        {
            HorizontalRange = horizontal;
            VerticalRange = vertical;
        }

        public Range HorizontalRange { get; private set; }
        public Range VerticalRange { get; private set; }
        public double Left { get { return HorizontalRange.Min; } }
        public double Right { get { return HorizontalRange.Max; } }
        public double Bottom { get { return VerticalRange.Min; } }
        public double Top { get { return VerticalRange.Max; } }
    }

    /// <summary>A transform that scales and then offsets each axis.</summary>
    public struct Matrix2D
    {
        public Matrix2D(double scaleX, double scaleY, double offsetX, double offsetY)
        {
            ScaleX = scaleX;
            ScaleY = scaleY;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public static Matrix2D Identity { get { return new Matrix2D(1, 1, 0, 0); } }
        public double ScaleX { get; private set; }
        public double ScaleY { get; private set; }
        public double OffsetX { get; private set; }
        public double OffsetY { get; private set; }

        /// <summary>The transform that maps the one rectangle onto the other.</summary>
        public static Matrix2D Map(Rectangle2D from, Rectangle2D to)
        {
            double sx = from.HorizontalRange.Length == 0 ? 1 : to.HorizontalRange.Length / from.HorizontalRange.Length;
            double sy = from.VerticalRange.Length == 0 ? 1 : to.VerticalRange.Length / from.VerticalRange.Length;
            return new Matrix2D(sx, sy, to.Left - from.Left * sx, to.Bottom - from.Bottom * sy);
        }

        public Point2D Apply(Point2D p)
        {
            return new Point2D(p.X * ScaleX + OffsetX, p.Y * ScaleY + OffsetY);
        }

        public Point2D ApplyInverse(Point2D p)
        {
            return new Point2D((p.X - OffsetX) / ScaleX, (p.Y - OffsetY) / ScaleY);
        }

        public Rectangle2D ApplyInverse(Rectangle2D r)
        {
            var a = ApplyInverse(new Point2D(r.Left, r.Bottom));
            var b = ApplyInverse(new Point2D(r.Right, r.Top));
            return new Rectangle2D(new Range(a.X, b.X), new Range(a.Y, b.Y));
        }
    }

    public struct Line2D
    {
        public Line2D(Point2D start, Point2D end)
        {
            Start = start;
            End = end;
        }

        public Point2D Start { get; private set; }
        public Point2D End { get; private set; }

        /// <summary>The point of the segment nearest to the given point.</summary>
        public Point2D GetNearestPoint(Point2D p)
        {
            double dx = End.X - Start.X, dy = End.Y - Start.Y;
            double lengthSquared = dx * dx + dy * dy;
            if (lengthSquared == 0)
                return Start;
            double t = Math.Max(0, Math.Min(1, ((p.X - Start.X) * dx + (p.Y - Start.Y) * dy) / lengthSquared));
            return new Point2D(Start.X + t * dx, Start.Y + t * dy);
        }
    }
}
