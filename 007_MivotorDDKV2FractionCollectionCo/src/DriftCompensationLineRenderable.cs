using System;
using System.Linq;
using System.Text;
using Mivotor.Common.Plotting.Model;
using System.Drawing;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.Plotting.Views;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Model;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// A drift compensation line renderable
    /// </summary>
    public class DriftCompensationLineRenderable : ContainerRenderable
    {
        #region Class members

        /// <summary>
        /// Offset and slope define the line y = slope * x + offset, in the plot's local units. The
        /// slope is per displayed time unit.
        /// </summary>
        private double m_Offset;
        private double m_Slope;
        private Point2D m_StartPoint;
        private Point2D m_EndPoint;
        private readonly bool m_TimeScaleSeconds;
        private readonly TextRenderable m_Label;

        // values for property writer
        private PeakDetectionPage m_PeakDetectionPage;
        private ISymbol m_DetectionChannel;
        private string m_PropertyNameOffset;
        private string m_PropertyNameSlope;

        // define line appearance
        private Alignment m_LabelAlignmentAlongLine = Alignment.Far;
        private Alignment m_LabelAlignmentOrthogonalToLine = Alignment.Far;
        private Pen m_Pen = Defaults.BluePen;
        private readonly PointShape m_PointShape = PointShapes.Diamond;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        public double Offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        /// <summary>
        /// Gets or sets the slope.
        /// Unit is signal unit/time (e.g. µs/min).
        /// In the method it's always min.
        /// In the display it's also min, unless TimeScaleSeconds is true.
        /// In this case it's seconds.
        /// </summary>
        public double Slope
        {
            get { return m_Slope; }
            set { m_Slope = value; }
        }

        /// <summary>
        /// Gets the slope normalized in signal unit per second.
        /// </summary>
        public double SlopeInSignalPerSecond
        {
            // In minute display the stored slope is per minute, so dividing by 60 gives per
            // second. For example, 1.2 per minute becomes 0.02 per second.
            get { return TimeScaleSeconds ? m_Slope : m_Slope/60; }
        }

        /// <summary>
        /// Gets a value indicating whether time is scaled in seconds.
        /// </summary>
        public bool TimeScaleSeconds
        {
            get { return m_TimeScaleSeconds; }
        }

        /// <summary>
        /// Gets the start point.
        /// </summary>
        public Point2D StartPoint
        {
            get { return m_StartPoint; }
        }

        /// <summary>
        /// Gets the end point.
        /// </summary>
        public Point2D EndPoint
        {
            get { return m_EndPoint; }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public TextRenderable Label
        {
            get { return m_Label; }
        }

        /// <summary>
        /// Gets or sets the label alignment along the line.
        /// </summary>
        public Alignment LabelAlignmentAlongLine
        {
            get { return m_LabelAlignmentAlongLine; }
            set { m_LabelAlignmentAlongLine = value; }
        }

        /// <summary>
        /// Gets or sets the label alignment orthogonal to the line.
        /// </summary>
        public Alignment LabelAlignmentOrthogonalToLine
        {
            get { return m_LabelAlignmentOrthogonalToLine; }
            set { m_LabelAlignmentOrthogonalToLine = value; }
        }

        /// <summary>
        /// Gets or sets the Pen used to render this line.
        /// </summary>
        public Pen Pen
        {
            get { return m_Pen; }
            set { m_Pen = value; }
        }

        /// <summary>
        /// Gets the curve drawn on the same canvas as this line.
        /// </summary>
        private Renderable Curve
        {
            get
            {
                var canvas = Parent as CanvasRenderable;
                if (canvas != null)
                {
                    // Only the first CurveRenderable on the parent canvas is used. The result is
                    // null when the parent is not a CanvasRenderable, and then nothing is written
                    // to the method.
                    return canvas.ChildrenEnumerable.FirstOrDefault(child => child is CurveRenderable);
                }
                return null;
            }
        }

        #endregion
        
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DriftCompensationLineRenderable"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="slope">The slope.</param>
        /// <param name="timeScaleSeconds">if set to <c>true</c> [time scale seconds].</param>
        public DriftCompensationLineRenderable(string text, double offset, double slope, bool timeScaleSeconds)
        {
            // A null text means no label child is created, and Arrange and Render then skip the
            // label.
            if (text != null)
            {
                m_Label = new TextRenderable(text);
                Children.Add(m_Label);
            }
            m_Offset = offset;
            m_Slope = slope;
            m_TimeScaleSeconds = timeScaleSeconds;
        }

        #endregion

        #region Property writer methods

        /// <summary>
        /// Initializes the page updater.
        /// </summary>
        /// <param name="peakDetectionPage">The peak detection page.</param>
        /// <param name="detectionChannel">The detection channel.</param>
        /// <param name="propertyNameOffset">The property name offset.</param>
        /// <param name="propertyNameSlope">The property name slope.</param>
        public void InitializePageUpdater(PeakDetectionPage peakDetectionPage, ISymbol detectionChannel, string propertyNameOffset, string propertyNameSlope)
        {
            m_PeakDetectionPage = peakDetectionPage;
            m_DetectionChannel = detectionChannel;
            m_PropertyNameOffset = propertyNameOffset;
            m_PropertyNameSlope = propertyNameSlope;
        }

        #endregion

        #region Arrange
        /// <summary>
        /// Handles the actual arrange and must be implemented by subclasses.
        /// </summary>
        /// <param name="rc">Provides access to the underlying display engine.</param>
        /// <param name="parentClientRectangle">The rectangle allotted to this renderable by its parent. This
        /// is the rectangle the renderable is requested to do layout at.</param>
        protected override void ArrangeCore(RenderContext rc, Rectangle2D parentClientRectangle)
        {
            // The screen transform must be set here first, because label placement and hit testing
            // both map points through TransformToScreen.
            Matrix2D currentTransform = rc.CurrentTransform;
            SetTransformToScreen(currentTransform, parentClientRectangle);

            // The line spans exactly the visible horizontal range. For example, with slope 2,
            // offset 5 and visible x from 0 to 10, it runs from (0, 5) to (10, 25).
            var visible = TransformableUtilities.GetVisibleLocalRectangle(Parent);

            // Draw the line:
            m_StartPoint = new Point2D(visible.Left, m_Slope * visible.Left + m_Offset);
            m_EndPoint = new Point2D(visible.Right, m_Slope * visible.Right + m_Offset);

            // Now I need to get the size of the text renderable.
            // To do this, I have to establish its screen size.

            if (Label != null)
            {
                // The label is measured and arranged in screen coordinates. This push must stay
                // paired with the Pop below, or later renderables inherit the wrong transform.
                rc.TransformStack.Push(TransformToScreen);

                // Determine the text's size:
                Size2D textSize =
                    Label.Measure(rc, new Size2D(1.0, 1.0)).EffectiveSize;

                // Determine the text's position:
                Range horizontal =
                    AlignmentUtilities.PlaceInside(textSize.HorizontalRange,
                                                   m_LabelAlignmentAlongLine,
                                                   visible.HorizontalRange);

                double yValueAtAlignmentPoint;
                if (m_LabelAlignmentAlongLine == Alignment.Near)
                {
                    yValueAtAlignmentPoint = m_StartPoint.Y;
                }
                else if (m_LabelAlignmentAlongLine == Alignment.Middle)
                {
                    // Because the line is straight, the y value at the midpoint equals the mean of
                    // the start and end y values.
                    yValueAtAlignmentPoint = ((m_StartPoint.X + m_EndPoint.X)/2)*m_Slope + m_Offset;
                }
                else
                {
                    yValueAtAlignmentPoint = m_EndPoint.Y;
                }

                // Using a zero-height range at the line's y value puts the label just above or
                // below the line instead of on top of it.
                Range vertical =
                    AlignmentUtilities.PlaceOutside(textSize.VerticalRange,
                                                    m_LabelAlignmentOrthogonalToLine,
                                                    new Range(yValueAtAlignmentPoint, yValueAtAlignmentPoint));

                Rectangle2D textLocation = new Rectangle2D(horizontal, vertical);

                Label.Arrange(rc, textLocation);

                rc.TransformStack.Pop();
            }
        }
        #endregion

        #region Render

        /// <summary>
        /// Handles the actual rendering and must be implemented by subclasses.
        /// </summary>
        /// <param name="rc">Provides access to the underlying display engine.</param>
        protected override void RenderCore(RenderContext rc)
        {
            rc.DrawLines(Pen, new[] { StartPoint, EndPoint });
            m_PointShape.Render(rc, StartPoint, Pen.Color);
            m_PointShape.Render(rc, EndPoint, Pen.Color);
            if (Label != null) Label.Render(rc);
        }

        #endregion

        #region Hit testing

        /// <summary>
        /// Handles the actual hit testing and must be implemented by subclasses.
        /// </summary>
        /// <param name="screenPoint">A point in screen coordinates.
        /// If it doesn't hit this renderable strictly, the result is <see langword="null"/>.</param>
        protected override HitInfo HitTestCore(Point2D screenPoint)
        {
            GenericHitInfo<LineUiElement> hit = null;
            LineUiElement element = GetUiElementUnder(screenPoint);
            if (element != LineUiElement.None)
                hit = new GenericHitInfo<LineUiElement>(this, screenPoint, element);
            return hit;
        }

        /// <summary>
        /// Distances are measured in screen pixels. The endpoints are tested before the line body,
        /// so a point within 3 pixels of an end reports Left or Right rather than Level.
        /// </summary>
        private LineUiElement GetUiElementUnder(Point2D screenPoint)
        {
            // transform to device coordinates
            Point2D ptInDevice = TransformToScreen.Apply(StartPoint);
            Point2D ptEndInDevice = TransformToScreen.Apply(EndPoint);
            if (ptInDevice.GetDistance(screenPoint) < 3)
            {
                return LineUiElement.Left;
            }

            if (ptEndInDevice.GetDistance(screenPoint) < 3)
            {
                return LineUiElement.Right;
            }

            // The body only counts as hit within 1 pixel of the nearest point on the segment
            // between the two device points.
            var ln = new Line2D(ptInDevice, ptEndInDevice);
            var nearest = ln.GetNearestPoint(screenPoint);
            if (screenPoint.GetDistance(nearest) < 1)
            {
                return LineUiElement.Level;
            }
            return LineUiElement.None;
        }
        #endregion

        #region write values to method or device/channel editor

        /// <summary>
        /// Writes offset value to the instrument method
        /// </summary>
        public void WriteToInstrumentMethod()
        {
            // If InitializePageUpdater was never called, the method is left unchanged without an
            // error.
            if (m_PeakDetectionPage == null || m_DetectionChannel == null)
            {
                return;
            }
            // Nothing is written when no curve implementing IAxisTrackable shares the canvas.
            var axisTrackable = Curve as IAxisTrackable;
            if (axisTrackable != null)
            {
                var normalizedView = axisTrackable.TransformToNormalizedView.ApplyInverse(RootPlotArea.Viewport.Viewed);
                var format = axisTrackable.VerticalScale.FormatSelector.SelectFormat(normalizedView.VerticalRange);
                // The offset is rounded to the precision the vertical axis shows for the visible
                // range, so the stored value matches the displayed one. For example, with two
                // decimals, 1.23456 is formatted as "1.23" and parsed as 1.23.
                var offsetValueProperty = double.Parse(format.GetString(this.Offset));
                // The slope is passed unrounded and always converted to signal units per second,
                // whatever the display time unit.
                m_PeakDetectionPage.UpdateProperties(m_DetectionChannel, m_PropertyNameOffset, offsetValueProperty, m_PropertyNameSlope, SlopeInSignalPerSecond);
            }
        }
        #endregion
    }
}
