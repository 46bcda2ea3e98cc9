/*
 * Base user control for fraction collection pages that shows a collapsible chromatogram preview
 * beside the page and fills it by running a simulation. The context constructor wires a plot view
 * adapter, plot rebuild notifications and the context's SimulationCompleted event to this page.
 * StartSimulation picks an injection and a channel, shows progress and asks the context to
 * simulate. On completion, UpdateChromatogramPlot builds either a full plot model or an error
 * model and sets the status text and icon. GetPreviewLayoutFromContext and
 * SetPreviewLayoutToContext mark the page active or inactive, which decides whether simulations
 * start and results are shown, and move the preview layout to and from the context.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Model;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.Plotting.Model;
using Mivotor.Common.Plotting.Model.Renderables;
using Mivotor.Common.Plotting.Views;
using Mivotor.DDK.V2.FractionCollection.Components.Properties;
using Syncfusion.Windows.Forms.Tools.Events;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
	public partial class FractionCollectionPageBase : UserControl
	{
		/// <summary>
		/// Drives the error label and status picture box, remembering a default message and result
		/// so that an empty message restores them while any other message is shown without an icon.
		/// </summary>
		private class FractionCollectionStatusDisplay : IStatusDisplay
		{
			#region Static Properties

			/// <summary>
			/// Loads the error icon on first use and keeps it in a static field shared by every
			/// instance.
			/// </summary>
			private static Image ErrorImage
			{
				get
				{
					if ( s_ErrorImage == null )
						s_ErrorImage = Resources.Error_16x16;

					return s_ErrorImage;
				}
			}

			private static Image WarningImage
			{
				get
				{
					if ( s_WarningImage == null )
						s_WarningImage = Resources.Warning_16x16;

					return s_WarningImage;
				}
			}
			#endregion

			#region Constructors
			public FractionCollectionStatusDisplay(Label statusLabel, PictureBox statusPicutreBox)
			{
				m_StatusLabel = statusLabel;
				m_StatusPictureBox = statusPicutreBox;
			}
			#endregion

			#region Public Properties
			/// <summary>
			/// Stores the default and shows it at once; the default result None hides the icon.
			/// </summary>
			public void SetDefaultStatus(string statusMessage, SimulationResult simulationResult = SimulationResult.None)
			{
				m_DefaultStatusMessage = statusMessage;
				m_SimulationResult = simulationResult;

				SetStatusMessage(m_DefaultStatusMessage);
				SetStatusImage(m_SimulationResult);
			}

			public string DefaultStatusMessage
			{
				get { return m_DefaultStatusMessage; }
			}

			public SimulationResult SimulationResult
			{
				get { return m_SimulationResult; }
			}
			#endregion

			#region Public Methods
			/// <summary>
			/// Example: Show("x") shows "x" with no icon, then Show(null) brings back the stored
			/// default message and its icon.
			/// </summary>
			public void Show(string message)
			{
				if ( string.IsNullOrEmpty( message ) )
				{
					SetStatusImage(SimulationResult);
					SetStatusMessage(DefaultStatusMessage);
				}
				else
				{
					SetStatusImage(SimulationResult.None);
					SetStatusMessage(message);
				}
			}
			#endregion

			#region Private Properties

			/// <summary>
			/// Assigns and invalidates only when the text differs, avoiding needless repaints.
			/// </summary>
			private void SetStatusMessage(string message)
			{
				if ( m_StatusLabel.Text != message )
				{
					m_StatusLabel.Text = message;
					m_StatusLabel.Invalidate();
				}
			}

			/// <summary>
			/// Only Warning and Error show an image; None and Ok hide the box and clear its image.
			/// The box is touched only when visibility or image actually changes.
			/// </summary>
			private void SetStatusImage(SimulationResult result)
			{
				bool visible;
				Image image = null;
				switch ( result )
				{
					case SimulationResult.Warning:
						image = WarningImage;
						visible = true;
						break;

					case SimulationResult.Error:
						image = ErrorImage;
						visible = true;
						break;

					default:
						visible = false;
						break;
				}

				if ( m_StatusPictureBox.Visible != visible || m_StatusPictureBox.Image != image )
				{
					m_StatusPictureBox.Visible = visible;
					m_StatusPictureBox.Image = image;
					m_StatusPictureBox.Invalidate();
				}
			}
			#endregion

			#region Private Fields
			private static System.Drawing.Image s_ErrorImage;
			private static Image s_WarningImage;

			private readonly Label m_StatusLabel;
			private readonly PictureBox m_StatusPictureBox;
			private string m_DefaultStatusMessage;
			private SimulationResult m_SimulationResult;
			#endregion
		}

		internal enum SimulationResult
		{
			None,
			Ok,
			Warning,
			Error
		}

		#region Properties

		/// <summary>
		/// The setter has no effect unless the group bar is in stacked mode, which the designer
		/// turns on.
		/// </summary>
		protected bool PreviewCollapsed
		{
			get { return groupBar.Collapsed; }
			set
			{
				if ( groupBar.StackedMode )
				{
					groupBar.Collapsed = value;
				}
			}
		}

		/// <summary>
		/// Preview width in pixels used by GroupBarStateChanged to place the splitter when
		/// expanded.
		/// </summary>
		protected int ExpandedPreviewWidth
		{
			get { return m_ExpandedPreviewWidth; }
			set { m_ExpandedPreviewWidth = value; }
		}

		/// <summary>
		/// Chains to the parameterless constructor first so the designer controls exist before they
		/// are wired; a plot view adapter already held by the context is reused rather than
		/// replaced.
		/// </summary>
		public FractionCollectionPageBase(FractionCollectionContext context)
			: this()
		{
			Context = context;
			m_StatusDisplay = new FractionCollectionStatusDisplay(m_LabelErrorMessages, m_PictureBoxSimulationStatus);
			if ( Context.PlotViewAdapter == null )
			{
				Context.PlotViewAdapter = CreatePlotViewAdapter();
			}

			// A rebuild only marks the model outdated; the model is rebuilt on the next paint.
			Context.PlotViewAdapter.ChromatogramPlot.Rebuild += OnScenarioRebuild;

			if ( plotViewer != null )
			{
				plotViewer.ChangeCommandTarget = Context.PlotViewAdapter.ChromatogramPlot;
				plotViewer.StatusDisplay = m_StatusDisplay;
			}

			m_ProgressAnimator = new ProgressAnimator(m_ProgressAnimatorPanel);
		}

		public FractionCollectionPageBase()
		{
			InitializeComponent();
			// The chevron appears only with more than one group bar item; the designer adds one.
			groupBar.ShowChevron = ( groupBar.GroupBarItems != null && groupBar.GroupBarItems.Count > 1 );

			Disposed += FractionCollectionPageBase_Disposed;
		}
		#endregion

		#region Internal Properties
		/// <summary>
		/// Moves the SimulationCompleted subscription from the old context to the new one so a
		/// replaced context no longer calls into this page; null is accepted.
		/// </summary>
		internal FractionCollectionContext Context
		{
			get { return m_Context; }
			set {
				if (m_Context != null) {
					m_Context.SimulationCompleted -= OnSimulationCompleted;
				}

				m_Context = value;

				if (m_Context != null) {
					m_Context.SimulationCompleted += OnSimulationCompleted;
				}
			}
		}

		/// <summary>
		/// Reads m_Context directly, so Context must be set before use.
		/// </summary>
		internal FractionCollectionLogic Logic
		{
			get { return m_Context.Logic; }
		}
		#endregion

		#region Public Properties
		internal bool IsActivePage
		{
			get { return m_IsActivePage; }
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Does nothing on an inactive page. An injection is fetched only if none is set, and it
		/// must have raw data; otherwise the error model and an error status are shown instead of
		/// simulating.
		/// </summary>
		protected void StartSimulation()
		{
			if ( IsActivePage )
			{
				if ( Context.Injection == null )
				{
					Context.GetAppropriateInjection();
				}

				if ( Context.Injection != null && Context.Injection.HasRawData() )
				{
					Context.ChannelNames = Context.Logic.EvaluateAppropriateChannelNames( Context.Injection );
					// FirstOrDefault yields null when no channel names were found.
					Context.SelectedChannelName = Context.ChannelNames.FirstOrDefault();
					m_ProgressAnimator.StartProgress( Resources.RunningSimulation );
					m_StatusDisplay.SetDefaultStatus( Resources.RunningSimulation );
					Context.StartSimulation();
				}
				else
				{
					SetErrorModel();
					m_StatusDisplay.SetDefaultStatus( Resources.NoSimulationInjectionAvailable, SimulationResult.Error );
					return;
				}
			}
		}

		/// <summary>
		/// The null checks let this run on disposal even after the parameterless constructor, which
		/// sets neither animator nor context.
		/// </summary>
		protected void CancelSimulation()
		{
			if ( m_ProgressAnimator != null )
				m_ProgressAnimator.StopProgress();
			if ( Context != null )
				Context.CancelSimulation();
		}

		/// <summary>
		/// Without a stored width, a third of the current width is used; e.g. width 900 gives 300.
		/// The final call moves the splitter to match the restored state.
		/// </summary>
		protected void GetPreviewLayoutFromContext()
		{
			m_IsActivePage = true;
			if ( Context != null )
			{
				PreviewCollapsed = Context.PreviewCollapsed;
				ExpandedPreviewWidth = Context.ExpandedPreviewWidth ?? (Width / 3);
			}
			else
			{
				PreviewCollapsed = true;
				ExpandedPreviewWidth = Width/3;
			}

			GroupBarStateChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Marking the page inactive makes later simulation completions ignored by this page.
		/// </summary>
		protected void SetPreviewLayoutToContext()
		{
			m_IsActivePage = false;
			if ( Context != null )
			{
				Context.PreviewCollapsed = PreviewCollapsed;
				Context.ExpandedPreviewWidth = ExpandedPreviewWidth;
			}
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// The preview hides caliper, baseline, delimiters and labels, keeps tubes inside fractions
		/// and errors visible, and uses panning as its editing tool.
		/// </summary>
		private IWizardPlotViewAdapterInterface CreatePlotViewAdapter()
		{
			IWizardPlotViewAdapterInterface adapter = PlotViewAdapterFactory.CreateWizardPlotViewAdapter();


			adapter.Visible = true;
			adapter.Style.DrawPeakCaliper = false;
			adapter.Style.HideTubesInsideFraction = false;
			adapter.Style.DrawBaseline = false;
			adapter.Style.DrawPeakDelimiter = false;
			adapter.Style.DrawPeakLabel = false;
			adapter.Style.DrawErrors = true;

			adapter.EditingTool = EditingTools.Pan;

			return adapter;
		}

		/// <summary>
		/// With at least one non-null chromatogram, the status is chosen in order: context error
		/// message, first audit error, first audit warning, otherwise OK; without one, the error
		/// model is shown with the context error.
		/// </summary>
		private void UpdateChromatogramPlot()
		{
			if ( plotViewer == null || plotViewer.IsDisposed )
			{
				return;
			}

			Context.PlotViewAdapter.RemoveAllChromatograms();

			if ( Context.SimulatedChromatograms.Any( chm => !( chm is NullChromatogram ) ) )
			{
				SetModel();

				// Audit messages come from the first simulated chromatogram's injection, limited
				// to simulation and instrument categories; the lazy query is enumerated separately
				// by each lookup below.
				var auditMessages = Context.SimulatedChromatograms.FirstOrDefault().Injection.AuditTrail.Messages.Where( item => item.Category == Mivotor.InstrumentServerInterfaces.AuditTrailMessageCategory.Simulation || item.Category == Mivotor.InstrumentServerInterfaces.AuditTrailMessageCategory.Instrument );
				var auditMessageError = auditMessages.FirstOrDefault( message => message.Level == AuditLevel.Error );
				var auditMessageWarning = auditMessages.FirstOrDefault( message => message.Level == AuditLevel.Warning ); 
				if ( !string.IsNullOrEmpty( Context.ErrorMessage ) )
				{
					m_StatusDisplay.SetDefaultStatus( Context.ErrorMessage , SimulationResult.Error );
				}
				else if ( auditMessageError != null )
				{
					m_StatusDisplay.SetDefaultStatus( auditMessageError.Message, SimulationResult.Error );
				}
				else if ( auditMessageWarning != null )
				{
					m_StatusDisplay.SetDefaultStatus( auditMessageWarning.Message, SimulationResult.Warning );
				}
				else
				{
					m_StatusDisplay.SetDefaultStatus( Resources.OK, SimulationResult.Ok );
				}
			}
			else
			{
				SetErrorModel();
				m_StatusDisplay.SetDefaultStatus( Context.ErrorMessage, SimulationResult.Error );
			}
		}

		/// <summary>
		/// Detaches OnPlotChanged from the old plot before it is replaced; the "no injection" text
		/// overrides the context error when the injection is missing or has no raw data.
		/// </summary>
		private void SetErrorModel()
		{
			if ( plotViewer == null || plotViewer.IsDisposed )
			{
				return;
			}

			// We want to remove this event handler, but only if it exists...
			if ( plotViewer.Plot != null ) plotViewer.Plot.Changed -= OnPlotChanged;

			string errorMessage = Context.ErrorMessage;
			if ( Context.Injection == null || !Context.Injection.HasRawData() )
			{
				errorMessage = Resources.NoSimulationInjectionAvailable;
			}

			plotViewer.Plot = Context.PlotViewAdapter.CreateErrorPlotModel( new ArgumentException( errorMessage ) );
			plotViewer.EventDispatcher = Context.PlotViewAdapter.EventDispatcher;
		}

		/// <summary>
		/// Order: detach from the old plot, re-add overlays, set the left caption, create the
		/// model, let subclasses add renderables, clear the outdated flag, then subscribe to the
		/// new plot. The background brush matches the viewer's back colour.
		/// </summary>
		private void SetModel()
		{
			if ( plotViewer == null || plotViewer.IsDisposed )
			{
				return;
			}

			Context.PlotViewAdapter.ChromatogramPlot.BackgroundColor = new SolidBrush( plotViewer.BackColor );
			// We want to remove this event handler, but only if it exists...
			if ( plotViewer.Plot != null ) plotViewer.Plot.Changed -= OnPlotChanged;

			Context.PlotViewAdapter.RemoveAllChromatograms();
			SetSignalOverlays( Context.PlotViewAdapter.ChromatogramPlot );

			PreEvaluateLeftCaptionFormula();

			plotViewer.Plot = Context.PlotViewAdapter.CreatePlotModel();
			plotViewer.EventDispatcher = Context.PlotViewAdapter.EventDispatcher;

			SetAdditionalRenderables( Context.PlotViewAdapter.ChromatogramPlot );

			m_PlotModelOutDated = false;
			plotViewer.Plot.Changed += OnPlotChanged;
		}

		/// <summary>
		/// The caption is the sequence name and the 1-based position of the injection in its list;
		/// e.g. the third injection of sequence "Run" gives "Run #3". Without an injection or
		/// sequence the caption is left unchanged.
		/// </summary>
		private void PreEvaluateLeftCaptionFormula()
		{
			var injection = Context.Injection;		
			if (injection == null)
			{ return; }

			var sequence = injection.Sequence;
			if (sequence == null)
			{ return; }

			var injectionIndex = injection.ContainingList.IndexOf(injection)+1;

			Context.PlotViewAdapter.Style.CaptionFormulaLeft = String.Format(CultureInfo.CurrentCulture, "{0} #{1}", sequence.Name, injectionIndex); 
		}

		/// <summary>
		/// Hook for derived pages, called after the plot model is created; empty here.
		/// </summary>
		protected virtual void SetAdditionalRenderables( Plot plot )
		{
			;
		}

		/// <summary>
		/// Chromatograms are added in reverse order; the selected one is matched by name to
		/// SelectedChannelName and is null if none matches.
		/// </summary>
		protected virtual void SetSignalOverlays( Plot plot )
		{
			foreach ( var simulatedChromatogram in Enumerable.Reverse( Context.SimulatedChromatograms ) )
			{
				Context.PlotViewAdapter.AddChromatogram( simulatedChromatogram );
			}

			var selectedChromatogram = Context.SimulatedChromatograms.FirstOrDefault( chromatogram => chromatogram.Name == Context.SelectedChannelName );

			Context.PlotViewAdapter.ChromatogramPlot.SelectedChromatogram = selectedChromatogram;

			plot.Style.CaptionFormulaRight = "{chm.channel}";
		}

		/// <summary>
		/// Ignored on an inactive page, so results only reach the plot of the active one.
		/// </summary>
		protected virtual void OnSimulationCompleted()
		{
			if ( IsActivePage )
			{
				m_ProgressAnimator.StopProgress();
				UpdateChromatogramPlot();
			}
		}
		#endregion

		#region EventHandlers

		protected void OnScenarioRebuild( object sender, EventArgs e )
		{
			m_PlotModelOutDated = true;
			//Anyway, we need to re-paint the plot, hence we call an invalidate action
			plotViewer.Invalidate();
		}

		/// <summary>
		/// DataArea changes only synchronize transformations; PlotArea changes also update the
		/// scale and overview plots; other change types are ignored.
		/// </summary>
		private void OnPlotChanged(object sender, PlotModelChangedEventArgs e)
		{
			switch ( e.ChangeType )
			{
				case ChangeType.DataArea:
					Context.PlotViewAdapter.SynchronizePlotAreasAndMainCanvasTransformations();
					break;
				case ChangeType.PlotArea:
					Context.PlotViewAdapter.SynchronizePlotAreasAndMainCanvasTransformations();
					Context.PlotViewAdapter.UpdateScaleDefinition();
					Context.PlotViewAdapter.ShowHideOverviewPlots();
					break;
			}
		}

		/// <summary>
		/// Rebuilds the model lazily, at most once per rebuild notification, since SetModel clears
		/// the flag.
		/// </summary>
		private void OnPlotViewerPaint(object sender, PaintEventArgs e)
		{
			if ( m_PlotModelOutDated )
			{
				SetModel();
			}
		}

		/// <summary>
		/// Any resize resets the expanded width to a third of the control width, replacing a width
		/// set by dragging.
		/// </summary>
		private void FractionCollectionPageBaseSizeChanged( object sender, EventArgs e )
		{
			ExpandedPreviewWidth = Width/3;
		}

		/// <summary>
		/// SplitterDistance is measured from the left, so the preview width is subtracted from the
		/// total; e.g. width 900 and expanded width 300 give 600.
		/// </summary>
		private void GroupBarStateChanged( object sender, EventArgs e )
		{
			if ( PreviewCollapsed )
			{
				splitContainer.SplitterDistance = splitContainer.Width - groupBar.CollapsedWidth;
				return;
			}
			splitContainer.SplitterDistance = splitContainer.Width - ExpandedPreviewWidth;
		}

		/// <summary>
		/// Preview width is total width minus splitter distance; e.g. 900 minus 650 gives 250.
		/// Dragging to the collapsed width or less collapses an expanded preview; dragging wider
		/// stores the width and expands a collapsed one.
		/// </summary>
		private void SplitContainerSplitterMoved( object sender, SplitterMoveEventArgs e )
		{
			var newPreviewWidth = splitContainer.Width - splitContainer.SplitterDistance;
			if ( !PreviewCollapsed && newPreviewWidth <= groupBar.CollapsedWidth )
			{
				PreviewCollapsed = true;
				return;
			}
			if ( newPreviewWidth > groupBar.CollapsedWidth )
			{
				ExpandedPreviewWidth = newPreviewWidth;
				if ( PreviewCollapsed )
				{
					PreviewCollapsed = false;
				}
			}
		}

		/// <summary>
		/// A simulation starts only when browsing reports a new choice.
		/// </summary>
		private void OnButtonBrowseInjectionClick( object sender, EventArgs e )
		{
			if ( Context == null )
			{
				return;
			}

			if ( Context.BrowseInjection( this ) )
			{
				StartSimulation();
			}
		}

		/// <summary>
		/// Adapts the context's event signature to the virtual overload.
		/// </summary>
		private void OnSimulationCompleted(object sender, EventArgs e)
		{
			OnSimulationCompleted();
		}

		private void FractionCollectionPageBase_Disposed( object sender, EventArgs e )
		{
			CancelSimulation();
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Alt+F1 closes any group bar popup, toggles the preview and consumes the key.
		/// </summary>
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
		{
			if ( keyData == ( Keys.F1 | Keys.Alt ) )
			{
				groupBar.HidePopup();
				PreviewCollapsed = !PreviewCollapsed;
				return true;
			}
			return base.ProcessCmdKey( ref msg, keyData );
		}
		#endregion

		#region Fields
		private int m_ExpandedPreviewWidth;
		/// <summary>
		/// Set by OnScenarioRebuild, cleared by SetModel and checked on every paint.
		/// </summary>
		private bool m_PlotModelOutDated;
		private readonly ProgressAnimator m_ProgressAnimator;
		private FractionCollectionContext m_Context;
		private readonly FractionCollectionStatusDisplay m_StatusDisplay;
		/// <summary>
		/// Gates StartSimulation and OnSimulationCompleted.
		/// </summary>
		private bool m_IsActivePage;
		#endregion
	}
}
