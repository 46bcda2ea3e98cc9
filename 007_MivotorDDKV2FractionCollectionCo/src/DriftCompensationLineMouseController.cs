/*
 * Lets the user drag a drift compensation line on a chromatogram plot with the left mouse button,
 * either moving the whole line up or down or moving one of its ends. On activation it records
 * which part of the line is under the pointer and saves the line's offset, slope and end points.
 * Each captured left-button move recomputes offset and slope from those saved values and the mouse
 * displacement. A captured left-button release applies a last update and calls the renderable's
 * WriteToInstrumentMethod, while Cancel puts back the saved offset and slope; both then
 * deactivate, which clears the saved values.
 */
using System.Windows.Forms;
using System.Globalization;
using System.Linq;
using Mivotor.DDK.V2.FractionCollection.Components.Properties;

using Mivotor.Common.Plotting.Controllers;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.Plotting.Model;
using Mivotor.Common.Plotting.Model.Formatting;
using Mivotor.Common.Plotting.Views;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Controllers;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Model;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
	/// <summary>Controls the drift compensation line renderable via the mouse.</summary>
	internal class DriftCompensationLineMouseController : BaseMouseController
	{
		/// <summary>Initializes the DriftCompensationLineMouseController class.</summary>
		public DriftCompensationLineMouseController(DriftCompensationLineRenderable lineRenderable, IPlot plot)
			: base(lineRenderable, plot)
		{			
		}

		/// <summary>Return the DriftCompensationLineRenderable.</summary>
		public DriftCompensationLineRenderable ControlledLineRenderable
		{
			get
			{
				// The as-cast gives null if the controlled renderable is of another type, so every
				// caller checks for null.
				return ControlledRenderable as DriftCompensationLineRenderable;
			}
		}

		/// <summary>Gets the curve of the viewed chromatogram</summary>
		public override Renderable Curve
		{
			get
			{
				CanvasRenderable canvasRenderable = ControlledRenderable.Parent as CanvasRenderable;	// The parent is the PlotArea which is put in a canvas renderable to catch the mouse events for the whole plot area.

				// When the parent is not a CanvasRenderable there is no curve, and FirstOrDefault
				// below also gives null when the canvas has no CurveRenderable child.
				if (canvasRenderable != null)
				{
					// Returns the first curve renderable it founds.
					return canvasRenderable.ChildrenEnumerable.FirstOrDefault(child => child is CurveRenderable);
				}
				return null;
			}
		}

		/// <summary>Gets the chromatogram of the viewed curve</summary>
		public override Chromeleon.Data.IChromatogram Chromatogram
		{
			get
			{
				// Null is returned unless a curve exists and its Tag holds a
				// ChromatogramDescription.
				CurveRenderable renderable = Curve as CurveRenderable;
				if (renderable != null)
				{
					ChromatogramDescription description = renderable.Tag as ChromatogramDescription;
					if (description != null)
					{
						return description.Chromatogram;
					}
				}
				return null;
			}
		}
		protected override void ActivateController(EventDispatcher dispatcher, MouseViewEventArgs args)
		{
			base.ActivateController(dispatcher, args);
			// The hit test must run before the snapshot below, because the snapshot depends on the
			// element found under the pointer.
			SetCurrentHittestResult(args.Hits);

			DriftCompensationLineRenderable lineRenderable = ControlledLineRenderable;

			// Values are saved only when a line handle was hit; otherwise m_OldOffset stays null,
			// and UpdateRenderable and Cancel then do nothing.
			if (m_CurrentLineUiElement != LineUiElement.None && lineRenderable != null)
			{
				m_OldOffset = lineRenderable.Offset;
				m_OldSlope = lineRenderable.Slope;

				m_OldStartPoint = lineRenderable.StartPoint;
				m_OldEndPoint = lineRenderable.EndPoint;
			}
		}

		protected override void DeactivateController(EventDispatcher dispatcher, ViewEventArgs args)
		{
			base.DeactivateController(dispatcher, args);
			// Resetting to null makes any later UpdateRenderable or Cancel a no-op until the next
			// activation.
			m_OldSlope = m_OldOffset = null;

			m_OldStartPoint = m_OldEndPoint = new Point2D();
		}

		/// <summary>Assign the current hit test result to this instance</summary>
		/// <param name="hits">While performing a hit test at the current screen point to test the current hit renderable.</param>
		private void SetCurrentHittestResult(HitInfoCollection hits)
		{
			// Only the first hit on a DriftCompensationLineRenderable counts; a hit info of any
			// other type gives None.
			GenericHitInfo<LineUiElement> hit = hits.GetFirstHitInfo(typeof(DriftCompensationLineRenderable)) as GenericHitInfo<LineUiElement>;
			m_CurrentLineUiElement = (hit != null) ? hit.Result : LineUiElement.None;
		}

		/// <summary>Update the properties of the drift compensation line renderable according to the current mouse move point.</summary>
		/// <param name="args">The click data.</param>
		private void UpdateRenderable(MouseViewEventArgs args)
		{
			DriftCompensationLineRenderable lineRenderable = ControlledLineRenderable;
			if (lineRenderable == null)
				return;

			// A drag that began off the line has no saved values, so the line is left unchanged.
			if (!m_OldOffset.HasValue || !m_OldSlope.HasValue)
				return;

			var isVertical = lineRenderable.RootPlotArea.IsVertical;

			// Takes one coordinate from the current point and the other from m_MouseScreenPoint,
			// so only one screen axis of the drag counts: X when the plot is vertical, Y
			// otherwise.
			Point2D screenPoint = new Point2D(isVertical ? args.ScreenPoint.X : m_MouseScreenPoint.X, isVertical ? m_MouseScreenPoint.Y : args.ScreenPoint.Y);

			Point2D startClientPoint = GetParentClientPoint(screenPoint);
			// The difference is the stored point minus the current one, which is why it is
			// subtracted from the saved values below.
			Vector2D mouseDifference = m_MouseClientPoint - startClientPoint;

			if (m_CurrentLineUiElement == LineUiElement.Level)
			{
				// Only the offset changes and the slope is kept. For example, a saved offset of 10
				// with a difference Y of 3 gives a new offset of 7.
				lineRenderable.Offset = m_OldOffset.Value - mouseDifference.Y;
			}
			else if (m_CurrentLineUiElement == LineUiElement.Left)
			{
				var startPoint = m_OldStartPoint - mouseDifference;
				var endPoint = m_OldEndPoint;
				// The end point stays fixed and the line is refitted through both points. For
				// example, start (2,4) and end (10,12) give a slope of 8/8 = 1 and an offset of 4
				// - 1*2 = 2, the value at X = 0.
				lineRenderable.Slope = (endPoint.Y - startPoint.Y) / (endPoint.X - startPoint.X);
				lineRenderable.Offset = startPoint.Y - (lineRenderable.Slope * startPoint.X);
			}
			else if (m_CurrentLineUiElement == LineUiElement.Right)
			{
				var startPoint = m_OldStartPoint;
				var endPoint = m_OldEndPoint - mouseDifference;
				lineRenderable.Slope = (endPoint.Y - startPoint.Y) / (endPoint.X - startPoint.X);
				// The right end mirrors the left case, with the start point fixed and the
				// intercept taken through the moved end point.
				lineRenderable.Offset = endPoint.Y - (lineRenderable.Slope * endPoint.X);
			}
		}

		/// <summary>Writes the renderable properties to the instrument method.</summary>
		private void WriteToInstrumentMethod()
		{
			DriftCompensationLineRenderable lineRenderable = ControlledLineRenderable;
			if (lineRenderable != null)
			{
				lineRenderable.WriteToInstrumentMethod();
			}
		}

		protected override void OnMouseDown(EventDispatcher dispatcher, MouseViewEventArgs args)
		{
			// No right mouse dragging for fine points:
			if (args.Button == MouseButtons.Right)
				return;

			base.OnMouseDown(dispatcher, args);
		}

		protected override void OnMouseMove(EventDispatcher dispatcher, MouseViewEventArgs args)
		{
			// Moves only matter while this controller holds the capture.
			if (!dispatcher.IsCapturedBy(this))
				return;

			base.OnMouseMove(dispatcher, args);

			// Only a left-button drag that started on a handle reshapes the line; HasMoved comes
			// from the base class.
			if (HasMoved && args.Button == MouseButtons.Left)
			{
				if (m_CurrentLineUiElement == LineUiElement.Left ||
					m_CurrentLineUiElement == LineUiElement.Right ||
					m_CurrentLineUiElement == LineUiElement.Level)
					UpdateRenderable(args);
			}
		}

		protected override void OnMouseUp(EventDispatcher dispatcher, MouseViewEventArgs args)
		{
			if (!dispatcher.IsCapturedBy(this))
				return;

			if (HasMoved && args.Button == MouseButtons.Left)
			{
				if (m_CurrentLineUiElement == LineUiElement.Left ||
					m_CurrentLineUiElement == LineUiElement.Right ||
					m_CurrentLineUiElement == LineUiElement.Level)
				{
					// The final update uses the release position, so the values written match
					// where the mouse was let go.
					UpdateRenderable(args);
					WriteToInstrumentMethod();
				}
			}

			// Deactivation runs on every captured release, even a click without movement, so the
			// saved values never outlive the gesture.
			DeactivateController(dispatcher, args);
		}

		protected override void Cancel(EventDispatcher dispatcher, ViewEventArgs args)
		{
			DriftCompensationLineRenderable lineRenderable = ControlledLineRenderable;
			// Only offset and slope are put back, and only when they were saved at activation.
			if (lineRenderable != null && m_OldOffset.HasValue && m_OldSlope.HasValue)
			{
				lineRenderable.Offset = m_OldOffset.GetValueOrDefault();
				lineRenderable.Slope = m_OldSlope.GetValueOrDefault();
			}

			DeactivateController(dispatcher, args);
		}

		/// <summary>
		/// Update the current lineuielement that provided to the ui components.
		/// </summary>
		/// <param name="dispatcher">dispatcher instance.</param>
		/// <param name="args">Contains the collected hit test results.</param>
		protected override Presentation GetPresentation(EventDispatcher dispatcher, ViewEventArgs args)
		{
			// While captured, the hit result stays frozen, so the cursor and text keep showing the
			// dragged handle even if the pointer leaves it.
			if (!dispatcher.IsCapturedBy(this))
			{
				// If the EventDispatcher doesn't capture the controller, the
				// CurrentPresentationGenericHitInfo will be updated contentiously.
				SetCurrentHittestResult(args.Hits);
			}

		    return new Presentation(GetStatusText(m_CurrentLineUiElement, dispatcher, args),
									GetCursor(m_CurrentLineUiElement, args));
		}

		private System.Windows.Forms.Cursor GetCursor(LineUiElement uiElement, ViewEventArgs args)
		{
			// Don't change the cursor for viewport zooming without triggering
			// the controller in question
			if (args.ModifierKeys == Keys.Control)
				return Cursors.Arrow;

			// Each handle gets its own cursor; pointing at no handle gives the default arrow.
			switch (uiElement)
			{
				case LineUiElement.Level:
					return ChromatogramViewCursors.BaselineLevelCursor;
				case LineUiElement.Left:
					return ChromatogramViewCursors.BaselineEdgeLeftCursor;
				case LineUiElement.Right:
					return ChromatogramViewCursors.BaselineEdgeRightCursor;
				default:
					return Cursors.Arrow;
			}
		}

		private string GetStatusText(LineUiElement uiElement, EventDispatcher dispatcher, ViewEventArgs args)
		{
			DriftCompensationLineRenderable lineRenderable = ControlledLineRenderable;

			if (lineRenderable == null)
				return PositionDescription(args.ScreenPoint);

			// While dragging, the text shows the new values; while hovering, a hint is added to
			// the position text.
			if (dispatcher.IsCapturedBy(this))
			{
				switch (uiElement)
				{
					case LineUiElement.Level:
						return string.Format(CultureInfo.CurrentCulture, "Change parameter '{0}' to {1}",
											 Resources.BaselineOffset,
											 OffsetDescription(ControlledLineRenderable));
					case LineUiElement.Left:
					case LineUiElement.Right:
						return string.Format(CultureInfo.CurrentCulture, "Change parameters '{0}' to {1} and {2}",
											 Resources.BaselineDriftAndOffset,
											 OffsetDescription(ControlledLineRenderable),
											 SlopeDescription(ControlledLineRenderable));
				}
			}
			else
			{
				switch (uiElement)
				{
					case LineUiElement.Level:
						return PositionDescription(args.ScreenPoint) + string.Format(CultureInfo.CurrentCulture, "Change parameter '{0}'", Resources.BaselineOffset);
					case LineUiElement.Left:
					case LineUiElement.Right:
						return PositionDescription(args.ScreenPoint) + string.Format(CultureInfo.CurrentCulture, "Change parameters '{0}'", Resources.BaselineDriftAndOffset);
				}
			}
			// Reached when the pointer is on no handle.
			return PositionDescription(args.ScreenPoint);
		}

		private string OffsetDescription(DriftCompensationLineRenderable lineRenderable)
		{
			if (lineRenderable == null)
				return string.Empty;

			IAxisTrackable axisTrackable = Curve as IAxisTrackable;
			if (axisTrackable == null)
				return string.Empty;

			// The number format is chosen from the vertical scale for the visible vertical range,
			// so the offset shows as many digits as the axis does.
			IFormat format = axisTrackable.VerticalScale.FormatSelector.SelectFormat(ViewedViewport().VerticalRange);
			return string.Format(CultureInfo.CurrentCulture, "{0} {1}", format.GetString(lineRenderable.Offset), SignalUnit);
		}

		private string SlopeDescription(DriftCompensationLineRenderable lineRenderable)
		{
			if (lineRenderable == null)
				return string.Empty;

			// Uses SlopeInSignalPerSecond rather than Slope, shown with three decimals per second.
			return string.Format(CultureInfo.CurrentCulture, "{0:0.000} {1}/s", lineRenderable.SlopeInSignalPerSecond, SignalUnit);
		}

		/// <summary>the current hit (position of fine point) while moving the mouse pointer around.</summary>
		private LineUiElement m_CurrentLineUiElement;
		/// <summary>
		/// Null means no drag snapshot exists; the field is set in ActivateController and cleared
		/// in DeactivateController.
		/// </summary>
		private double? m_OldOffset = null;
		private double? m_OldSlope = null;
		/// <summary>
		/// The end points saved at activation serve as the fixed and base points of an edge drag,
		/// and are reset to a default Point2D on deactivation.
		/// </summary>
		private Point2D m_OldStartPoint;
		private Point2D m_OldEndPoint;
    }
}
