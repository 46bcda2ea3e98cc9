using System;
using System.Text;
using Mivotor.Common.Plotting.Model;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.Plotting.Views;
using System.Drawing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Model;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using System.Linq;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// A renderable to display a threshold
    /// </summary>
    public class ThresholdLineRenderable : ContainerRenderable
    {
        #region Default constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ThresholdLineRenderable"/> class.
        /// </summary>
        public ThresholdLineRenderable()
        : this(null, 0)
        {
        }

        #endregion

        #region Class members

        // define thresholdline appearance
        private Alignment m_LabelAlignmentAlongLine = Alignment.Near;
        private Alignment m_LabelAlignmentOrthogonalToLine = Alignment.Far;
        /// <summary>
        /// The threshold is drawn at Level above the drift line, which comes from m_Offset and
        /// m_Slope, not as an absolute y value.
        /// </summary>
        private double m_Level;
        private Pen m_Pen = Defaults.BluePen;

        // if drift compensation is selected drawing offset and slope
        private double m_Offset;
        private double m_Slope;

        private Point2D m_StartPoint;
        private Point2D m_EndPoint;

        // define thresholdline itself
        private TextRenderable m_Label;

        // values for property writer
        private PeakDetectionPage m_PeakDetectionPage;
        private ISymbol m_DetectionChannel;
        private string m_PropertyName;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThresholdLineRenderable"/> class.
        /// </summary>
        /// <param name="text">The label text for this threshold line.</param>
        /// <param name="level">The level.</param>
        public ThresholdLineRenderable(string text, double level)
        {
            // With null text, as from the default constructor, no label child is added and Label
            // stays null.
            if (text != null)
            {
                Label = new TextRenderable(text);
            }
            m_Level = level;
        }

        #endregion  // Constructors

        #region members

        /// <summary>
        /// Gets or sets the level.
        /// </summary>
        /// <value>The level.</value>
        public double Level
        {
            get { return m_Level; }
            set { m_Level = value; }
        }

        /// <summary>
        /// Set the offset and slope of the drift compensation line
        /// </summary>
        /// <param name="offset">Offset value</param>
        /// <param name="slope">Slope value</param>
        public void SetOffsetAndSlope(double? offset, double? slope)
        {
            // A null offset or slope counts as 0. Both null give a horizontal line at Level.
            m_Offset = offset ?? 0;
            m_Slope = slope ?? 0;
        }


        /// <summary>
        /// Gets the start point.
        /// </summary>
        /// <value>The start point.</value>
        public Point2D StartPoint
        {
            get { return m_StartPoint; }
        }

        /// <summary>
        /// Gets the end point.
        /// </summary>
        /// <value>The end point.</value>
        public Point2D EndPoint
        {
            get { return m_EndPoint; }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>The label.</value>
        public TextRenderable Label
        {
            get { return m_Label; }
            set
            {
                // Clearing first keeps the label as the only child, so replacing it does not leave
                // the old label rendered.
                Children.Clear();
                m_Label = value;
                Children.Add(m_Label);
            }
        }

        /// <summary>
        /// Gets or sets the label alignment along the line.
        /// </summary>
        /// <value>The label alignment along the line.</value>
        public Alignment LabelAlignmentAlongLine
        {
            get { return m_LabelAlignmentAlongLine; }
            set { m_LabelAlignmentAlongLine = value; }
        }

        /// <summary>
        /// Gets or sets the label alignment orthogonal to the line.
        /// </summary>
        /// <value>The label alignment orthogonal to the line.</value>
        public Alignment LabelAlignmentOrthogonalToLine
        {
            get { return m_LabelAlignmentOrthogonalToLine; }
            set { m_LabelAlignmentOrthogonalToLine = value; }
        }

        /// <summary>
        /// Gets or sets the Pen used to render this line.
        /// </summary>
        /// <value>The Pen used to render this line.</value>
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
                    // Only the first CurveRenderable on the parent canvas is used. Without a
                    // CanvasRenderable parent there is no curve, and nothing is written.
                    return canvas.ChildrenEnumerable.FirstOrDefault(child => child is CurveRenderable);
                }
                return null;
            }
        }

        #endregion

        #region Property writer methods

        /// <summary>
        /// Initializes the page updater.
        /// </summary>
        /// <param name="peakDetectionPage">The peak detection page.</param>
        /// <param name="detectionChannel">The detection channel.</param>
        /// <param name="propertyName">Property name</param>
        public void InitializePageUpdater(PeakDetectionPage peakDetectionPage, ISymbol detectionChannel, string propertyName)
        {
            m_PeakDetectionPage = peakDetectionPage;
            m_DetectionChannel = detectionChannel;
            m_PropertyName = propertyName;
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
            // The screen transform must be set before label placement and hit testing use
            // TransformToScreen.
            Matrix2D currentTransform = rc.CurrentTransform;
            SetTransformToScreen(currentTransform, parentClientRectangle);

            // The line spans the visible horizontal range at slope * x + offset + level. For
            // example, with slope 0.5, offset 1, level 2 and x = 4, y is 5.
            var visible = TransformableUtilities.GetVisibleLocalRectangle(Parent);

            // Draw the line:
            m_StartPoint = new Point2D(visible.Left, m_Slope * visible.Left + m_Offset + m_Level);
            m_EndPoint = new Point2D(visible.Right, m_Slope * visible.Right + m_Offset + m_Level);

            // Now I need to get the size of the text renderable.
            // To do this, I have to establish its screen size.

            if (Label != null)
            {
                // The label is measured and arranged in screen coordinates. This push must stay
                // paired with the Pop below.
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
                    // The y value at the midpoint equals the mean of the start and end y values,
                    // because the line is straight.
                    yValueAtAlignmentPoint = ((m_StartPoint.X + m_EndPoint.X) / 2) * m_Slope + m_Offset + m_Level;
                }
                else
                {
                    yValueAtAlignmentPoint = m_EndPoint.Y;
                }

                // A zero-height range at the line's y value places the label just outside the line
                // rather than over it.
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
            GenericHitInfo<ThresholdUiElement> hit = null;
            ThresholdUiElement element = GetUiElementUnder(screenPoint);
            if (element != ThresholdUiElement.None)
                hit = new GenericHitInfo<ThresholdUiElement>(this, screenPoint, element);
            return hit;
        }

        /// <summary>
        /// The threshold has no endpoint handles. Only the body within 1 pixel on screen counts,
        /// and any hit reports Level.
        /// </summary>
        private ThresholdUiElement GetUiElementUnder(Point2D screenPoint)
        {
            // transform to device coordinates
            Point2D ptInDevice = TransformToScreen.Apply(StartPoint);
            Point2D ptEndInDevice = TransformToScreen.Apply(EndPoint);
            var ln = new Line2D(ptInDevice, ptEndInDevice);
            var nearest = ln.GetNearestPoint(screenPoint);
            if (screenPoint.GetDistance(nearest) < 1)
            {
                return ThresholdUiElement.Level;
            }
            return ThresholdUiElement.None;
        }
        #endregion

        #region write values to method or device/channel editor

        /// <summary>
        /// Writes threshold value to the instrument method
        /// </summary>
        public void WriteToInstrumentMethod()
        {
            // Unlike the drift line, an empty property name also suppresses the write.
            if (m_PeakDetectionPage == null || m_DetectionChannel == null || string.IsNullOrEmpty(m_PropertyName))
            {
                return;
            }

            var axisTrackable = Curve as IAxisTrackable;
            if (axisTrackable != null)
            {
                var normalizedView = axisTrackable.TransformToNormalizedView.ApplyInverse(RootPlotArea.Viewport.Viewed);
                var format = axisTrackable.VerticalScale.FormatSelector.SelectFormat(normalizedView.VerticalRange);
                // Only Level is written, rounded to the vertical axis display precision. The drift
                // offset and slope added while drawing are not part of the stored threshold.
                var thresholdValueProperty = double.Parse(format.GetString(this.Level));
                m_PeakDetectionPage.UpdateProperty(m_DetectionChannel, m_PropertyName, thresholdValueProperty);
            }
        }
        #endregion
    }
}
