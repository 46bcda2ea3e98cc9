using System;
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
	/// <summary>Controls the threshold line renderable via the mouse.</summary>
	internal class ThresholdLineMouseController : BaseMouseController
	{
		/// <summary>Initializes the ThresholdLineMouseController class.</summary>
		public ThresholdLineMouseController(ThresholdLineRenderable lineRenderable, IPlot plot)
			: base(lineRenderable, plot)
		{			
		}

		/// <summary>Return the ThresholdLineRenderable.</summary>
		public ThresholdLineRenderable ControlledLineRenderable
		{
			get
			{
				return ControlledRenderable as ThresholdLineRenderable;
			}
		}

		/// <summary>Gets the curve of the viewed chromatogram</summary>
		public override Renderable Curve
		{
			get
			{
				CanvasRenderable canvasRenderable = ControlledRenderable.Parent as CanvasRenderable;	// The parent is the PlotArea which is put in a canvas renderable to catch the mouse events for the whole plot area.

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

        /// <summary>
        /// Optional bounds for the dragged level, in the same units as Level; null means no bound.
        /// They are read on every move, so a change takes effect on the next move.
        /// </summary>
        public double? LowerThresholdLimit
        {
            get { return m_LowerThresholdLimit; }
            set { m_LowerThresholdLimit = value; }
        }

        public double? UpperThresholdLimit
        {
            get { return m_UpperThresholdLimit; }
            set { m_UpperThresholdLimit = value; }
        }

		protected override void ActivateController(EventDispatcher dispatcher, MouseViewEventArgs args)
		{
			base.ActivateController(dispatcher, args);
			SetCurrentHittestResult(args.Hits);

			ThresholdLineRenderable lineRenderable = ControlledLineRenderable;

			// The level is stored only when the press hit the line; without it UpdateRenderable
			// does nothing.
			if (m_CurrentThresholdUiElement != ThresholdUiElement.None && lineRenderable != null)
			{
				m_OldLevel = lineRenderable.Level;
			}
		}

		protected override void DeactivateController(EventDispatcher dispatcher, ViewEventArgs args)
		{
			base.DeactivateController(dispatcher, args);
			m_OldLevel = null;

		}

		/// <summary>Assign the current hit test result to this instance</summary>
		/// <param name="hits">While performing a hit test at the current screen point to test the current hit renderable.</param>
		private void SetCurrentHittestResult(HitInfoCollection hits)
		{
			GenericHitInfo<ThresholdUiElement> hit = hits.GetFirstHitInfo(typeof(ThresholdLineRenderable)) as GenericHitInfo<ThresholdUiElement>;
			m_CurrentThresholdUiElement = (hit != null) ? hit.Result : ThresholdUiElement.None;
		}

		/// <summary>Update the level of the threshold line renderable according to the current mouse move point.</summary>
		/// <param name="args">The click data.</param>
		private void UpdateRenderable(MouseViewEventArgs args)
		{
			ThresholdLineRenderable lineRenderable = ControlledLineRenderable;
			if (lineRenderable == null)
				return;

			if (!m_OldLevel.HasValue)
				return;

			var isVertical = lineRenderable.RootPlotArea.IsVertical;

			// Only one coordinate follows the pointer: X in a vertical plot and Y otherwise. The
			// other stays at m_MouseScreenPoint, so the drag acts along a single axis.
			Point2D screenPoint = new Point2D(isVertical ? args.ScreenPoint.X : m_MouseScreenPoint.X, isVertical ? m_MouseScreenPoint.Y : args.ScreenPoint.Y);

			Point2D startClientPoint = GetParentClientPoint(screenPoint);
			Vector2D mouseDifference = m_MouseClientPoint - startClientPoint;

			if (m_CurrentThresholdUiElement == ThresholdUiElement.Level)
			{
			    // Computed from the level stored at activation, not from the result of the
			    // previous move.
			    double newLevel = m_OldLevel.Value - mouseDifference.Y;
			    // The lower limit is applied before the upper one, so if the limits cross, the
			    // upper one wins. Example: limits 5 and 100 turn 120 into 100 and -3 into 5, while
			    // limits 50 and 10 turn 30 into 10. A null limit leaves that side open.
			    if (LowerThresholdLimit != null)
			        newLevel = Math.Max(newLevel, LowerThresholdLimit.Value);
			    if (UpperThresholdLimit != null)
			        newLevel = Math.Min(newLevel, UpperThresholdLimit.Value);
			    lineRenderable.Level = newLevel;
			}
		}

		/// <summary>Writes the renderable properties to the instrument method.</summary>
		private void WriteToInstrumentMethod()
		{
			ThresholdLineRenderable lineRenderable = ControlledLineRenderable;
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

			// Right presses never reach the base, so they cannot start a drag.
			base.OnMouseDown(dispatcher, args);
		}

		protected override void OnMouseMove(EventDispatcher dispatcher, MouseViewEventArgs args)
		{
			if (!dispatcher.IsCapturedBy(this))
				return;

			base.OnMouseMove(dispatcher, args);

			if (HasMoved && args.Button == MouseButtons.Left)
			{
				if (m_CurrentThresholdUiElement == ThresholdUiElement.Level)
					UpdateRenderable(args);
			}
		}

		protected override void OnMouseUp(EventDispatcher dispatcher, MouseViewEventArgs args)
		{
			if (!dispatcher.IsCapturedBy(this))
				return;

			if (HasMoved && args.Button == MouseButtons.Left)
			{
				if (m_CurrentThresholdUiElement == ThresholdUiElement.Level)
				{
					// The final pointer position is applied before writing, so the method gets the
					// value shown. A click without movement writes nothing.
					UpdateRenderable(args);
					WriteToInstrumentMethod();
				}
			}

			// Every release while captured ends the gesture and clears the stored level.
			DeactivateController(dispatcher, args);
		}

		protected override void Cancel(EventDispatcher dispatcher, ViewEventArgs args)
		{
			ThresholdLineRenderable lineRenderable = ControlledLineRenderable;
			if (lineRenderable != null && m_OldLevel.HasValue)
			{
				// Restores the level from activation without applying the limits. This must run
				// before DeactivateController, which clears the stored level.
				lineRenderable.Level = m_OldLevel.Value;
			}

			DeactivateController(dispatcher, args);
		}

		/// <summary>
		/// Update the current ThresholdUiElement that provided to the ui components.
		/// </summary>
		/// <param name="dispatcher">dispatcher instance.</param>
		/// <param name="args">Contains the collected hit test results.</param>
		protected override Presentation GetPresentation(EventDispatcher dispatcher, ViewEventArgs args)
		{
			if (!dispatcher.IsCapturedBy(this))
			{
				// If the EventDispatcher doesn't capture the controller, the
				// CurrentPresentationGenericHitInfo will be updated contentiously.
				SetCurrentHittestResult(args.Hits);
			}

		    // While captured, the hit element is kept from activation, so cursor and status stay
		    // on the line even when the pointer leaves it.
		    return new Presentation(GetStatusText(m_CurrentThresholdUiElement, dispatcher, args),
									GetCursor(m_CurrentThresholdUiElement, args));
		}

		/// <summary>
		/// Control is matched exactly, so Control together with another modifier still shows the
		/// level cursor.
		/// </summary>
		private System.Windows.Forms.Cursor GetCursor(ThresholdUiElement uiElement, ViewEventArgs args)
		{
			// Don't change the cursor for viewport zooming without triggering
			// the controller in question
			if (args.ModifierKeys == Keys.Control)
				return Cursors.Arrow;
			if (uiElement == ThresholdUiElement.Level)
				return ChromatogramViewCursors.BaselineLevelCursor;
			return Cursors.Arrow;
		}

		private string GetStatusText(ThresholdUiElement uiElement, EventDispatcher dispatcher, ViewEventArgs args)
		{
			ThresholdLineRenderable lineRenderable = ControlledLineRenderable;

			if (lineRenderable == null)
				return PositionDescription(args.ScreenPoint);

			if (dispatcher.IsCapturedBy(this))
			{
				// The parameter name shown is the line's label text.
				if (uiElement == ThresholdUiElement.Level)
					return string.Format(CultureInfo.CurrentCulture, "Change parameter '{0}' to {1}",
					                     lineRenderable.Label.Text,
					                     ThresholdLevelDescription(ControlledLineRenderable));
			}
			else
			{
				if (uiElement == ThresholdUiElement.Level)
					return PositionDescription(args.ScreenPoint) + string.Format(CultureInfo.CurrentCulture,
					                                                             "Change parameter '{0}'",
					                                                             lineRenderable.Label.Text);
			}
			return PositionDescription(args.ScreenPoint);
		}
        private string ThresholdLevelDescription(ThresholdLineRenderable lineRenderable)
        {
            if (lineRenderable == null)
                return string.Empty;

            IAxisTrackable axisTrackable = Curve as IAxisTrackable;
            if (axisTrackable == null)
                return string.Empty;

            // The number format is chosen from the visible vertical range. The text is empty when
            // the curve is not axis-trackable.
            IFormat format = axisTrackable.VerticalScale.FormatSelector.SelectFormat(ViewedViewport().VerticalRange);
            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", format.GetString(lineRenderable.Level), SignalUnit);
        }

		/// <summary>the current hit (position of fine point) while moving the mouse pointer around.</summary>
		private ThresholdUiElement m_CurrentThresholdUiElement;
        private double? m_LowerThresholdLimit = null;
        private double? m_UpperThresholdLimit = null;
		private double? m_OldLevel = null;
    }
}
