/*
 * Hosts the peak detection settings page of the fraction collection editor. The page combines a
 * grid of properties for each detection channel, a channel evaluation combo box and a chromatogram
 * preview. Initialize must run after construction to bind the grid and the host page events;
 * entering the page starts a simulation, and leaving the page or the session cancels it. Selecting
 * a grid cell records the current channel and property name. A scenario rebuild then uses that
 * name in SetSignalOverlays to pick raw, first-derivative or second-derivative overlays, and in
 * AddAdditionalRenderables to draw a line with a mouse controller for that property. Derivative
 * chromatograms are computed lazily from the context's simulated chromatograms and dropped after
 * each completed simulation while the page is active. The page is enabled only in by-peak
 * collection mode, and a mode change away from it removes the detection channels' method steps.
 */
#region usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.PeakDetectionGrid;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols.Values;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Model;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Common.Plotting;
using Mivotor.Common.Plotting.Controllers;
using Mivotor.Common.Plotting.Model;

#endregion

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Controls for the peak detection properties
    /// </summary>
    public partial class PeakDetectionPage : FractionCollectionPageBase, IInitPage
    {
        #region Constants

        /// <summary>
        /// Property names of the detection channel symbols. The same strings key the grid rows, are
        /// read and written through Logic and FractionCollectionLogic, and are matched against the
        /// selected cell's property name in the switch statements below.
        /// </summary>
        private const string BaselineDrift = "BaselineDrift";
        private const string BaselineOffset = "BaselineOffset";
        private const string ChannelName = "Name";
        private const string DerivStep = "DerivStep";
        private const string OffsetTime = "OffsetTime";
        private const string OffsetVolume = "OffsetVolume";
        private const string PeakEndCurve = "PeakEndCurve";
        private const string PeakEndSlope = "PeakEndSlope";
        private const string PeakEndThreshold = "PeakEndThreshold";
        private const string PeakEndTrueTime = "PeakEndTrueTime";
        private const string PeakMaxSlope = "PeakMaxSlope";
        private const string PeakMaxTrueTime = "PeakMaxTrueTime";
        private const string PeakStartCurve = "PeakStartCurve";
        private const string PeakStartSlope = "PeakStartSlope";
        private const string PeakStartThreshold = "PeakStartThreshold";
        private const string PeakStartTrueTime = "PeakStartTrueTime";
        private const string ThresholdDoNotResolve = "ThresholdDoNotResolve";
        private const string ThresholdNoPeakEnd = "ThresholdNoPeakEnd";
        /// <summary>
        /// Tolerance for treating a slope or curvature as nonzero. Start slope and curve lines need
        /// a value above 1e-12, and end and max slope lines a value below -1e-12, so null or zero
        /// values draw no line.
        /// </summary>
        private const double Epsilon = 1.0E-12;

        #endregion Constants

        #region Members

        // The method that is being edited.
        private IEditMethod m_EditMethod;

        // The page within the configuration device view.
        private IPage m_Page;

        private readonly ISymbol m_DeviceSymbol;
        /// <summary>
        /// Detection channel symbols fetched once in the constructor. DetectionChannelIndex from
        /// grid cell events indexes into this list, and the same list is handed to the grid in
        /// Initialize.
        /// </summary>
        private readonly IList<ISymbol> m_DetectionChannelSymbols;
        /// <summary>
        /// Channel of the last selected grid cell. It starts as the first channel, or null when
        /// there are none.
        /// </summary>
        private ISymbol m_CurrentDetectionChannel;
        /// <summary>
        /// Property name of the last selected grid cell. It stays null until a cell with a property
        /// name is selected, which sends the overlay and renderable switches to their default
        /// branches.
        /// </summary>
        private string m_CurrentPropertyName;

        /// <summary>
        /// Re-evaluated on every page enter and used to set the grid's offset mode to time or
        /// volume.
        /// </summary>
        private DelayMode m_DelayMode;

        /// <summary>
        /// Caches of derivative chromatograms, one entry per simulated chromatogram in the same
        /// order. The properties below fill them lazily, and OnSimulationCompleted clears them.
        /// </summary>
        private readonly List<IChromatogram> m_SimulatedChromatograms1stDerivatives = new List<IChromatogram>();
        private readonly List<IChromatogram> m_SimulatedChromatograms2ndDerivatives = new List<IChromatogram>();

        #endregion

        #region Constructor, Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PeakDetectionPage"/> class.
        /// </summary>
        public PeakDetectionPage(ISymbol deviceSymbol, FractionCollectionContext context)
            : base(context)
        {
            m_DeviceSymbol = deviceSymbol;
            // Channel symbols are fetched before InitializeComponent, and the first one becomes
            // the current channel.
            m_DetectionChannelSymbols = Logic.GetDetectionChannelSymbols();
            m_CurrentDetectionChannel = m_DetectionChannelSymbols.FirstOrDefault();

            // The handler calls UpdatePageEnabled(true), which uses m_Page. m_Page is only set in
            // Initialize, so Initialize must run before the collection mode can change.
            context.FractionCollectionModeChanged += OnFractionCollectionModeChanged;

            InitializeComponent();
        }

        /// <summary>
        /// Initializes the page with the host's page object and the edited method: binds the peak
        /// detection grid to the detection channels, wires the channel evaluation combo box and the
        /// grid's events and subscribes to the page events.
        /// </summary>
        /// <param name="page">The page object the host made for this control.</param>
        /// <param name="editMethod">The edited method.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // The edited method is stored here, in the context and in Logic. GetPropertySteps and
            // the property setters read m_EditMethod.
            m_Page = page;
            m_EditMethod = editMethod;
            Context.EditMethod = editMethod;
            Logic.Initialize(page.Component, editMethod);

            // Rows are assigned first, then the grid is bound to the channel list captured in the
            // constructor and to Logic.
            m_PeakDetectionGrid.RowInfos = CreatePeakDetectionGridRowDescriptions();
            m_PeakDetectionGrid.Init(page.Component, m_DetectionChannelSymbols, Logic);
            // Value edits restart the simulation; selection changes update the current channel and
            // property and rebuild the preview.
            m_PeakDetectionGrid.PeakDetectionPropertyChanged += PeakDetectionGrid_PeakDetectionPropertyChanged;
            m_PeakDetectionGrid.CellSelectionChanged += PeakDetectionGrid_CellSelectionChanged;
            // The combo box controller raises connect and disconnect events, and their handlers
            // attach and detach the setting-change listener on its symbol value.
            WireUpChangedEventFor(m_ComboBoxChannelEvaluation);

            // Page enter and leave start and cancel the simulation and load and store the preview
            // layout.
            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
            m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;
            m_Page.Component.DeviceViewSessionLeaveEvent += Component_DeviceViewSessionLeaveEvent;

            // Passing false only sets m_Page.Enabled from the current mode and leaves the method's
            // steps untouched.
            UpdatePageEnabled(false);
        }

        #endregion Constructor, Destructor

        #region Properties

        /// <summary>
        /// Gets the collection of simulated chromatograms with their first derivatives.
        /// </summary>
        public List<IChromatogram> SimulatedChromatograms1stDerivatives
        {
            get
            {
                // Built on first access after a simulation, and only when there are simulated
                // chromatograms. An empty cache is the signal to rebuild, which is why
                // OnSimulationCompleted clears it.
                if (Context.SimulatedChromatograms.Any() && !m_SimulatedChromatograms1stDerivatives.Any())
                {
                    CreateAndAddFirstDerivatives(m_SimulatedChromatograms1stDerivatives);
                }
                return m_SimulatedChromatograms1stDerivatives;
            }
        }

        /// <summary>
        /// Gets the collection of simulated chromatograms with their second derivatives.
        /// </summary>
        public List<IChromatogram> SimulatedChromatograms2ndDerivatives
        {
            get
            {
                // Building second derivatives reads SimulatedChromatograms1stDerivatives, so the
                // first-derivative cache is filled first if needed.
                if (Context.SimulatedChromatograms.Any() && !m_SimulatedChromatograms2ndDerivatives.Any())
                {
                    CreateAndAddSecondDerivatives(m_SimulatedChromatograms2ndDerivatives);
                }
                return m_SimulatedChromatograms2ndDerivatives;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the indicated property.
        /// </summary>
        /// <param name="detectionChannel">Symbol of the detection channel.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">Value of the property.</param>
        public void UpdateProperty(ISymbol detectionChannel, string propertyName, double? propertyValue)
        {
            // Writes the value into the edited method, refreshes the grid so it shows the new
            // value, then restarts the preview simulation.
            FractionCollectionLogic.SetNumericPropertyValue(m_EditMethod, detectionChannel, propertyName, propertyValue);
            m_PeakDetectionGrid.Refresh();
            StartSimulation();
        }

        /// <summary>
        /// Updates the indicated properties.
        /// </summary>
        public void UpdateProperties(ISymbol detectionChannel, string propertyName1, double? propertyValue1, string propertyName2, double? propertyValue2)
        {
            // Both values are written before a single refresh and simulation. The two-name form
            // fits the drift line, which is set up with both BaselineOffset and BaselineDrift.
            FractionCollectionLogic.SetNumericPropertyValue(m_EditMethod, detectionChannel, propertyName1, propertyValue1);
            FractionCollectionLogic.SetNumericPropertyValue(m_EditMethod, detectionChannel, propertyName2, propertyValue2);
            m_PeakDetectionGrid.Refresh();
            StartSimulation();
        }

        /// <summary>
        /// Apply the enabled state from FractionCollectionMode and update the script, if needed
        /// </summary>
        /// <param name="updateScript">updates the script if true</param>
        private void UpdatePageEnabled(bool updateScript)
        {
            // Enabled only for by-peak collection; a null Context counts as disabled.
            var enabled = (Context != null) && (Context.FractionCollectionMode == FractionCollectionMode.ByPeak);

            m_Page.Enabled = enabled;

            // Only mode-change notifications pass true; the call from Initialize passes false.
            if (updateScript)
            {
                m_Page.Component.Enabled = m_Page.Enabled;
                if (!enabled)
                {
                    // if disabled remove detection properties (because of peak detection owner start/stop mode)

                    var symbols = Logic.GetDetectionChannelSymbols();
                    // For each detection channel, every symbol step in all stages and time steps
                    // whose symbol is a direct child of that channel is removed. A method outside
                    // by-peak mode therefore keeps no peak detection steps.
                    foreach (var symbol in symbols)
                    {
                        var symbolSteps = GetPropertySteps(symbol);
                        foreach (var symbolStep in symbolSteps)
                        {
                            symbolStep.Remove();
                        }
                    }
                }
                else
                {
                    // if no channel name is set, select one and set it

                    foreach (var symbol in Logic.GetDetectionChannelSymbols())
                    {
                        // If any channel already has a name, nothing is changed. Defaults are
                        // applied only when every channel name is empty.
                        if (!string.IsNullOrEmpty(Logic.ChannelName(symbol)))
                        {
                            return;
                        }
                    }

                    var selectedChannelName = string.Empty;
                    var channelNames = Logic.GetAvailableChannels();

                    // try to find context selected channel name if any is available
                    if (!string.IsNullOrEmpty(Context.SelectedChannelName))
                    {
                        // The context's selected name is used only if it appears among the
                        // available channels; otherwise FirstOrDefault gives null and the next
                        // check falls back.
                        selectedChannelName = channelNames.FirstOrDefault(chl => chl == Context.SelectedChannelName);
                    }

                    // Take first channel name in list if symbol property or context property are empty
                    if (string.IsNullOrEmpty(selectedChannelName))
                    {
                        // Falls back to the first available channel. With no available channels
                        // the name stays empty and nothing is set.
                        selectedChannelName = channelNames.FirstOrDefault();
                    }

                    if (!string.IsNullOrEmpty(selectedChannelName))
                    {
                        // Only the channel at index 0 receives the name and the grid's default
                        // values.
                        m_PeakDetectionGrid.SetDetectionChannelDefaultValues(0, selectedChannelName);
                    }
                }
            }
        }

        /// <summary>
        /// Wire up event for updating in the grid context the evaluation mode changes
        /// </summary>
        /// <param name="propertyStepComboBox">ComboBox to be wired</param>
        private void WireUpChangedEventFor(PropertyStepComboBox propertyStepComboBox)
        {
            // Listening per connected step lets OnSettingChanged follow whichever symbol value is
            // currently bound to the combo box.
            propertyStepComboBox.Controller.PropertyStepConnected += ComboBoxController_PropertyStepConnected;
            propertyStepComboBox.Controller.PropertyStepDisconnecting += ComboBoxController_PropertyStepDisconnecting;
        }

        /// <summary>
        /// Gets the localized value for a numeric value that is given with "." as decimal separator
        /// </summary>
        private static string LocalizedValue(string invariantValue)
        {
            // Only the decimal point is replaced, so the input must contain no group separators.
            // With a comma separator, "1.00" becomes "1,00" and "-1.000" becomes "-1,000".
            if (!string.Equals(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".", StringComparison.CurrentCulture))
            {
                return invariantValue.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }
            return invariantValue;
        }

        /// <summary>
        /// Create the list of rows that are used by the peak detection grid.
        /// </summary>
        /// <returns>a list of PeakDetectionGridRowInfos</returns>
        private List<PeakDetectionGridRowInfo> CreatePeakDetectionGridRowDescriptions()
        {
            // Rows appear in this order. Rows built with a null property name and null default
            // carry only a caption between the groups. Defaults without a decimal point, such as
            // "0" and "Off", are passed without localization.
            return new List<PeakDetectionGridRowInfo>
            {
                new PeakDetectionGridRowInfo(ChannelName,
                    Properties.Resources.ChannelName, false, string.Empty),
                new PeakDetectionGridRowInfo(OffsetTime,
                    Properties.Resources.OffsetTime, true, LocalizedValue("0.0")),
                new PeakDetectionGridRowInfo(OffsetVolume,
                    Properties.Resources.OffsetVolume, true, "0"),
                new PeakDetectionGridRowInfo(null,
                    Properties.Resources.PeakStartConditions, false, null),
                new PeakDetectionGridRowInfo(PeakStartThreshold,
                    Properties.Resources.PeakStartThreshold, false, LocalizedValue("1.00")),
                new PeakDetectionGridRowInfo(PeakStartSlope,
                    Properties.Resources.PeakStartSlope, false, LocalizedValue("1.000")),
                new PeakDetectionGridRowInfo(PeakStartTrueTime,
                    Properties.Resources.PeakStartTrueTime, true, LocalizedValue("1.00")),
                new PeakDetectionGridRowInfo(null,
                    Properties.Resources.PeakEndConditions, false, null),
                new PeakDetectionGridRowInfo(PeakEndThreshold,
                    Properties.Resources.PeakEndThreshold, false, LocalizedValue("1.00")),
                new PeakDetectionGridRowInfo(PeakEndSlope,
                    Properties.Resources.PeakEndSlope, false, LocalizedValue("-1.000")),
                new PeakDetectionGridRowInfo(PeakEndTrueTime,
                    Properties.Resources.PeakEndTrueTime, true, LocalizedValue("1.00")),
                new PeakDetectionGridRowInfo(null, Properties.Resources.TimeStepSlopeCurve, true, null),
                new PeakDetectionGridRowInfo(DerivStep,
                    Properties.Resources.DerivativeStep, true, LocalizedValue("1.00")),
                new PeakDetectionGridRowInfo(null, Properties.Resources.SpecialPeakEndThreshold, true, null),
                new PeakDetectionGridRowInfo(ThresholdNoPeakEnd,
                    Properties.Resources.ThresholdNoPeakEnd, true, "Off"),
                new PeakDetectionGridRowInfo(ThresholdDoNotResolve,
                    Properties.Resources.ThresholdDoNotResolve, true, "Off"),
                new PeakDetectionGridRowInfo(null, Properties.Resources.PeakMaxConditions, true, null),
                new PeakDetectionGridRowInfo(PeakMaxSlope,
                    Properties.Resources.PeakMaxSlope, true, "Off"),
                new PeakDetectionGridRowInfo(PeakMaxTrueTime,
                    Properties.Resources.PeakMaxTrueTime, true, LocalizedValue("1.00")),
                new PeakDetectionGridRowInfo(null, Properties.Resources.ShoulderDetection, true, null),
                new PeakDetectionGridRowInfo(PeakStartCurve,
                    Properties.Resources.PeakStartCurve, true, "Off"),
                new PeakDetectionGridRowInfo(PeakEndCurve,
                    Properties.Resources.PeakEndCurve, true, "Off"),
                new PeakDetectionGridRowInfo(null, Properties.Resources.DriftCompensation, false, null),
                new PeakDetectionGridRowInfo(BaselineDrift,
                    Properties.Resources.BaselineDrift, false, (LocalizedValue("0.000"))),
                new PeakDetectionGridRowInfo(BaselineOffset,
                    Properties.Resources.BaselineOffset, false, (LocalizedValue("0.000")))
            };
        }

        /// <summary>
        /// Collects every symbol step in all stages and time steps whose symbol's direct parent is
        /// the given symbol. Steps of deeper descendants or of the symbol itself are not included,
        /// and no match gives an empty list.
        /// </summary>
        private List<ISymbolStep> GetPropertySteps(ISymbol deviceSymbol)
        {
            var detectionChannelSteps = new List<ISymbolStep>();
            foreach (IStage stage in m_EditMethod.Stages)
            {
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                    {
                        if (symbolStep.Symbol.Parent == deviceSymbol)
                        {
                            detectionChannelSteps.Add(symbolStep);
                        }
                    }
                }
            }
            return detectionChannelSteps;
        }

        /// <summary>
        /// Sets all signals (chromatograms) used for the plot. This is always the simulation output, but one can also define
        /// some additional fixed signals using this override. All additional signals are then added to
        /// <see cref="Plot.ChromatogramList" /> before <see cref="SimulationOutput" />. This method is executed in the UI thread.
        /// </summary>
        /// <param name="plot">Plot into which the signals are set</param>
        protected override void SetSignalOverlays(Plot plot)
        {
            // The selected property name picks the signal. Slope rows show first derivatives,
            // curve rows show second derivatives, and anything else, including null, uses the base
            // overlays.
            string propertyName = m_CurrentPropertyName;

            switch (propertyName)
            {
                case PeakStartSlope:
                case PeakEndSlope:
                case PeakMaxSlope:
                    // The cached derivatives are added to the plot from last to first.
                    foreach (var chromatogram in SimulatedChromatograms1stDerivatives.Reverse<IChromatogram>())
                    {
                        plot.AddChromatogram(chromatogram);
                    }
                    // The overlay whose chromatogram name equals the context's selected channel
                    // becomes the selected chromatogram; with no match the selection is cleared.
                    var overlay1 = plot.OverlaidChromatogramList.FirstOrDefault(overlay => overlay.Chromatogram.Name == Context.SelectedChannelName);
                    plot.SelectedChromatogram = (overlay1 != null) ? overlay1.Chromatogram : null;
                    // The literal text "{chm.channel}", not a channel name, is inserted into the
                    // caption formula.
                    plot.Style.CaptionFormulaRight = string.Format(Properties.Resources.CaptionFirstDerivative, "{chm.channel}");
                    break;

                case PeakStartCurve:
                case PeakEndCurve:
                    // Same steps as the slope case, using the second-derivative cache and caption.
                    foreach (var chromatogram in SimulatedChromatograms2ndDerivatives.Reverse<IChromatogram>())
                    {
                        plot.AddChromatogram(chromatogram);
                    }
                    var overlay2 = plot.OverlaidChromatogramList.FirstOrDefault(overlay => overlay.Chromatogram.Name == Context.SelectedChannelName);
                    plot.SelectedChromatogram = (overlay2 != null) ? overlay2.Chromatogram : null;
                    plot.Style.CaptionFormulaRight = string.Format(Properties.Resources.CaptionSecondDerivative, "{chm.channel}");
                    break;

                default:
                    base.SetSignalOverlays(plot);
                    break;
            }
        }

        /// <summary>
        /// Sets additional renderables into the plot. This method is executed in the UI thread.
        /// </summary>
        /// <param name="plot">Plot into which the additional renderables are inserted</param>
        protected override void SetAdditionalRenderables(Plot plot)
        {
            // A missing plot, renderable or curve ends the call with no lines added.
            if (plot == null)
            {
                return;
            }
            var renderable = plot.Renderable;
            if (renderable == null)
            {
                return;
            }
            var curves = renderable.Select<CurveRenderable>();
            if (!curves.Any())
            {
                return;
            }
            foreach (var curve in curves)
            {
                // Each curve gets the lines of its own detection channel. A curve whose
                // chromatogram matches no channel name gets a null channel, which
                // AddAdditionalRenderables skips.
                var detectionChannel = EvaluateDetectionChannel(curve);
                AddAdditionalRenderables(curve, detectionChannel, plot);
            }
        }

        /// <summary>
        /// Method that is called when simulation is completed. It is executed in the UI thread.
        /// </summary>
        protected override void OnSimulationCompleted()
        {
            // Only the active page drops its cached derivatives, so the next property access
            // rebuilds them from the new simulation output. An inactive page keeps its cache.
            if (IsActivePage)
            {
                m_SimulatedChromatograms1stDerivatives.Clear();
                m_SimulatedChromatograms2ndDerivatives.Clear();
            }
            base.OnSimulationCompleted();
        }

        /// <summary>
        /// Maps a plotted curve to a detection channel by comparing the chromatogram's name with
        /// each channel's name; the first match wins. It returns null for a missing or failed
        /// description, a missing chromatogram, or no match.
        /// </summary>
        private ISymbol EvaluateDetectionChannel(CurveRenderable curve)
        {
            if (curve == null)
            {
                return null;
            }
            var chromatogramDescription = curve.Tag as ChromatogramDescription;
            if (chromatogramDescription == null)
            {
                return null;
            }
            if (chromatogramDescription.Error != null)
            {
                return null;
            }
            var chromatogram = chromatogramDescription.Chromatogram;
            if (chromatogram == null)
            {
                return null;
            }
            foreach (var symbol in m_DetectionChannelSymbols)
            {
                var channelName = Logic.ChannelName(symbol);
                if (chromatogram.Name == channelName)
                {
                    return symbol;
                }
            }
            return null;
        }

        /// <summary>
        /// Draws the line for the currently selected property of one channel's curve and attaches a
        /// mouse controller to it. Any missing piece, an errored chromatogram or NullChromatogram,
        /// or a curve not inside a CanvasRenderable returns without drawing.
        /// </summary>
        private void AddAdditionalRenderables(CurveRenderable curve, ISymbol detectionChannel, Plot plot)
        {
            if (curve == null)
            {
                return;
            }
            if (detectionChannel == null)
            {
                return;
            }
            if (plot == null)
            {
                return;
            }
            var chromatogramDescription = curve.Tag as ChromatogramDescription;
            if (chromatogramDescription == null)
            {
                return;
            }
            if (chromatogramDescription.Error != null)
            {
                return;
            }
            var chromatogram = chromatogramDescription.Chromatogram;
            if (chromatogram == null)
            {
                return;
            }
            if (chromatogram is NullChromatogram)
            {
                return;
            }
            var canvasRenderable = curve.Parent as CanvasRenderable;
            if (canvasRenderable == null)
            {
                return;
            }

            // Baseline Offset and
            // Baseline drift
            var baselineOffset = Logic.NumericPropertyValue(detectionChannel, BaselineOffset);
            var baselineDrift = Logic.NumericPropertyValue(detectionChannel, BaselineDrift);
            // baseline drift is displayed in Chromeleon in Units/s, 
            // which conflicts with the user plot in the FCS if time is based on min
            if (!plot.Style.TimeScaleSeconds && baselineDrift.HasValue)
            {
                // When the plot time axis is in minutes, the per-second drift is multiplied by 60,
                // so the line has the right gradient. For example, 0.02 units/s becomes 1.2
                // units/min.
                baselineDrift = baselineDrift * 60d;
            }

            // Peak Start Threshold and
            // Peak Start Slope
            switch (m_CurrentPropertyName)
            {
                case BaselineOffset:
                case BaselineDrift:
                    // A drift line is drawn when either value is set, and a missing value counts
                    // as 0. The line is given both property names so it can update offset and
                    // drift together.
                    if ((baselineOffset != null) || (baselineDrift != null))
                    {
                        var drift = new DriftCompensationLineRenderable(Properties.Resources.BaselineDriftAndOffset, baselineOffset ?? 0,
                            baselineDrift ?? 0, plot.Style.TimeScaleSeconds);
                        drift.InitializePageUpdater(this, detectionChannel, BaselineOffset, BaselineDrift);
                        canvasRenderable.Content.Add(drift);
                        plot.EventDispatcher.Add(drift, new DriftCompensationLineMouseController(drift, plot));
                    }
                    break;

                case PeakStartThreshold:
                    var peakStartThreshold = Logic.NumericPropertyValue(detectionChannel, PeakStartThreshold);
                    if (peakStartThreshold != null)
                    {
                        var startThreshold = CreateThresholdLineRenderable(Properties.Resources.PeakStartThreshold,
                            (double) peakStartThreshold);
                        // Absolute threshold lines are given the baseline offset and drift. The
                        // slope and curve lines below are not, since they are drawn over
                        // derivative signals.
                        startThreshold.SetOffsetAndSlope(baselineOffset, baselineDrift);
                        startThreshold.InitializePageUpdater(this, detectionChannel, m_CurrentPropertyName);
                        canvasRenderable.Content.Add(startThreshold);
                        plot.EventDispatcher.Add(startThreshold, new ThresholdLineMouseController(startThreshold, plot));
                    }
                    break;

                case PeakStartSlope:
                    var peakStartSlope = Logic.NumericPropertyValue(detectionChannel, PeakStartSlope);
                    // Start slope must be positive beyond Epsilon. The controller's lower limit of
                    // 0 keeps the value non-negative when the line is moved with the mouse.
                    if ((peakStartSlope != null) && (peakStartSlope > Epsilon))
                    {
                        var startSlope = CreateThresholdLineRenderable(Properties.Resources.PeakStartSlope, (double) peakStartSlope);
                        canvasRenderable.Content.Add(startSlope);
                        startSlope.InitializePageUpdater(this, detectionChannel, m_CurrentPropertyName);
                        var startSlopeController = new ThresholdLineMouseController(startSlope, plot)
                        {
                            LowerThresholdLimit = 0
                        };
                        plot.EventDispatcher.Add(startSlope, startSlopeController);
                    }
                    break;

                case PeakEndThreshold:
                    var peakEndThreshold = Logic.NumericPropertyValue(detectionChannel, PeakEndThreshold);
                    if (peakEndThreshold != null)
                    {
                        var endThreshold = CreateThresholdLineRenderable(Properties.Resources.PeakEndThreshold, (double) peakEndThreshold);
                        endThreshold.SetOffsetAndSlope(baselineOffset, baselineDrift);
                        endThreshold.InitializePageUpdater(this, detectionChannel, m_CurrentPropertyName);
                        canvasRenderable.Content.Add(endThreshold);
                        plot.EventDispatcher.Add(endThreshold, new ThresholdLineMouseController(endThreshold, plot));
                    }
                    break;

                case PeakEndSlope:
                    var peakEndSlope = Logic.NumericPropertyValue(detectionChannel, PeakEndSlope);
                    // note that peak end slope is negative!
                    if ((peakEndSlope != null) && (-peakEndSlope > Epsilon))
                    {
                        var endSlope = CreateThresholdLineRenderable(Properties.Resources.PeakEndSlope, (double) peakEndSlope);
                        canvasRenderable.Content.Add(endSlope);
                        endSlope.InitializePageUpdater(this, detectionChannel, m_CurrentPropertyName);
                        var endSlopeController = new ThresholdLineMouseController(endSlope, plot)
                        {
                            UpperThresholdLimit = 0
                        };
                        plot.EventDispatcher.Add(endSlope, endSlopeController);
                    }
                    break;

                case ThresholdNoPeakEnd:
                    // Unlike the slope and curve cases, any non-null value draws a line, including
                    // zero.
                    var notResolve = Logic.NumericPropertyValue(detectionChannel, ThresholdNoPeakEnd);

                    if (notResolve != null)
                    {
                        var noPeakEnd = CreateThresholdLineRenderable(Properties.Resources.ThresholdNoPeakEnd, (double) notResolve);
                        noPeakEnd.SetOffsetAndSlope(baselineOffset, baselineDrift);
                        noPeakEnd.InitializePageUpdater(this, detectionChannel, m_CurrentPropertyName);
                        canvasRenderable.Content.Add(noPeakEnd);
                        plot.EventDispatcher.Add(noPeakEnd, new ThresholdLineMouseController(noPeakEnd, plot));
                    }
                    break;

                case ThresholdDoNotResolve:
                    var noResolve = Logic.NumericPropertyValue(detectionChannel, ThresholdDoNotResolve);
                    if (noResolve != null)
                    {
                        var doNotResolve = CreateThresholdLineRenderable(Properties.Resources.ThresholdDoNotResolve, (double) noResolve);
                        doNotResolve.SetOffsetAndSlope(baselineOffset, baselineDrift);
                        doNotResolve.InitializePageUpdater(this, detectionChannel, m_CurrentPropertyName);
                        canvasRenderable.Content.Add(doNotResolve);
                        plot.EventDispatcher.Add(doNotResolve, new ThresholdLineMouseController(doNotResolve, plot));
                    }
                    break;

                case PeakMaxSlope:
                    var peakMaxSlope = Logic.NumericPropertyValue(detectionChannel, PeakMaxSlope);
                    // Max slope uses the same sign rule as peak end slope: it is drawn only below
                    // -Epsilon, with an upper limit of 0.
                    if ((peakMaxSlope != null) && (-peakMaxSlope > Epsilon))
                    {
                        var maxSlope = CreateThresholdLineRenderable(Properties.Resources.PeakMaxSlope, (double) peakMaxSlope);
                        canvasRenderable.Content.Add(maxSlope);
                        maxSlope.InitializePageUpdater(this, detectionChannel, m_CurrentPropertyName);
                        var maxSlopeController = new ThresholdLineMouseController(maxSlope, plot)
                        {
                            UpperThresholdLimit = 0
                        };
                        plot.EventDispatcher.Add(maxSlope, maxSlopeController);
                    }
                    break;

                case PeakStartCurve:
                    // "Off" = empty
                    var peakStartCurve = Logic.NumericPropertyValue(detectionChannel, PeakStartCurve);
                    // A null value, or a value at or below Epsilon, draws nothing. The lower limit
                    // of 0 keeps a moved line non-negative.
                    if ((peakStartCurve != null) && (peakStartCurve > Epsilon))
                    {
                        var startCurve = CreateThresholdLineRenderable(Properties.Resources.PeakStartCurve, (double) peakStartCurve);
                        canvasRenderable.Content.Add(startCurve);
                        startCurve.InitializePageUpdater(this, detectionChannel, m_CurrentPropertyName);
                        var startCurveController = new ThresholdLineMouseController(startCurve, plot)
                        {
                            LowerThresholdLimit = 0
                        };
                        plot.EventDispatcher.Add(startCurve, startCurveController);
                    }
                    break;

                case PeakEndCurve:
                    // "Off" = empty
                    var peakEndCurve = Logic.NumericPropertyValue(detectionChannel, PeakEndCurve);
                    // Same rule and limit as the start curve.
                    if ((peakEndCurve != null) && (peakEndCurve > Epsilon))
                    {
                        var endCurve = CreateThresholdLineRenderable(Properties.Resources.PeakEndCurve, (double) peakEndCurve);
                        canvasRenderable.Content.Add(endCurve);
                        endCurve.InitializePageUpdater(this, detectionChannel, m_CurrentPropertyName);
                        var endCurveController = new ThresholdLineMouseController(endCurve, plot)
                        {
                            LowerThresholdLimit = 0
                        };
                        plot.EventDispatcher.Add(endCurve, endCurveController);
                    }
                    break;

                // Other properties, such as the offsets, true times or derivative step, get no
                // line.
                default:
                    break;
            }
        }

        /// <summary>
        /// Creates the first derivative
        /// </summary>
        private void CreateAndAddFirstDerivatives(List<IChromatogram> firstDerivatives)
        {
            // Each simulated chromatogram yields exactly one entry. A usable one is replaced by
            // its derivative wrapped in a SimulatedChromatogram; one with an error or no signal
            // reader is added as it is, so the list stays aligned with the source.
            foreach (IChromatogram chromatogram in Context.SimulatedChromatograms)
            {
                if ((chromatogram.Error == null) && (chromatogram.SignalReader != null))
                {
                    Mivotor.Chromeleon.RawData.DataPointList dataPoints = CreateDerivatives(chromatogram);
                    SignalCreationMetadata metadata = CreateSignalMetadata(chromatogram, false);
                    ISignalReader signalReader = NativeSignalReader.Create(dataPoints, metadata);
                    firstDerivatives.Add(new SimulatedChromatogram(chromatogram, signalReader));
                }
                else
                {
                    firstDerivatives.Add(chromatogram);
                }
            }
        }
        /// <summary>
        /// Creates the second derivative
        /// </summary>
        private void CreateAndAddSecondDerivatives(List<IChromatogram> secondDerivatives)
        {
            // Reads the first-derivative cache instead of the simulated chromatograms, so this
            // differentiates a second time. Entries passed through unchanged in the first pass
            // pass through unchanged again.
            foreach (IChromatogram chromatogram in SimulatedChromatograms1stDerivatives)
            {
                if (chromatogram.Error == null && chromatogram.SignalReader != null)
                {
                    Mivotor.Chromeleon.RawData.DataPointList dataPoints = CreateDerivatives(chromatogram);
                    SignalCreationMetadata metadata = CreateSignalMetadata(chromatogram, true);
                    ISignalReader signalReader = NativeSignalReader.Create(dataPoints, metadata);
                    secondDerivatives.Add(new SimulatedChromatogram(chromatogram, signalReader));
                }
                else
                {
                    secondDerivatives.Add(chromatogram);
                }
            }
        }

        /// <summary>
        /// Get a list of datapoints that consists of the respective derivatives.
        /// This is just a rough approximation
        /// </summary>
        private Mivotor.Chromeleon.RawData.DataPointList CreateDerivatives(IChromatogram chromatogram)
        {
            // Central difference: point i takes the Y change between its neighbours over their X
            // distance times 60, matching the "/s" unit label. For X 1.0 and 1.2 with Y 10 and 16:
            // 6 / (0.2 * 60) = 0.5. Because i runs from 1 to count - 3, a 10-point signal gives 7
            // points, leaving out the first point and the last two.
            var signalReader = chromatogram.SignalReader;
            var count = signalReader.Count;
            var result = new Mivotor.Chromeleon.RawData.DataPointList(count - 2);
            for (int i = 1; i < count - 2; i++)
            {
                result.Add(new Mivotor.Chromeleon.RawData.DataPoint(signalReader[i].X,
                                             (signalReader[i+1].Y - signalReader[i-1].Y) / ((signalReader[i+1].X - signalReader[i-1].X) * 60)));
            }
            return result;
        }

        /// <summary>
        /// Copies channel, detector, driver, legacy values, level and time unit from the source
        /// reader, and marks the signal as continuous and not evaluated. Label, quantity and unit
        /// differ between first and second derivative.
        /// </summary>
        private static SignalCreationMetadata CreateSignalMetadata(IChromatogram chromatogram, bool secondDerivative)
        {
            var metadata = new SignalCreationMetadata();
            metadata.ChannelName = chromatogram.Channel.ChannelName;
            metadata.ChromatogramLabel = secondDerivative ? "Second Derivative" : "First Derivative";
            metadata.SignalIsContinuous = true;
            metadata.SignalIsEvaluated = false;
            metadata.SignalQuantity = secondDerivative ? "Curve" : "Slope";
            var signalReader = chromatogram.SignalReader;
            metadata.DetectorDevice = signalReader.DetectorDevice;
            metadata.DriverId = signalReader.DriverId;
            metadata.LegacyFactor = signalReader.LegacyFactor;
            metadata.LegacyDetectorRangeMax = signalReader.LegacyDetectorRangeMax;
            metadata.Level = signalReader.Level;
            metadata.TimeUnit = signalReader.TimeAxis.Unit;
            if (secondDerivative)
            {
                // The unit comes from the passed chromatogram, which for the second derivative is
                // already a first derivative, so "²" is appended to its unit. The first derivative
                // appends "/s" to the raw signal unit.
                metadata.SignalUnit = String.Format("{0}²", signalReader.SignalAxis.Unit);
            }
            else
            {
                metadata.SignalUnit = String.Format("{0}/s", signalReader.SignalAxis.Unit);
            }
            return metadata;
        }

        /// <summary>
        /// Creates a usable ThresholdLineRenderable.
        /// </summary>
        private static ThresholdLineRenderable CreateThresholdLineRenderable(string labelText, double level)
        {
            // All threshold, slope and curve lines share this blue pen, with the label aligned Far
            // both along and across the line.
            return new ThresholdLineRenderable(labelText, level)
            {
                Pen = Defaults.BluePen,
                LabelAlignmentAlongLine = Alignment.Far,
                LabelAlignmentOrthogonalToLine = Alignment.Far
            };
        }

        private void UpdateEvaluationModeHint()
        {
            // Index 0 and 1 pick the two hint texts; any other index, including -1 when nothing is
            // selected, clears the label.
            switch (m_ComboBoxChannelEvaluation.SelectedIndex)
            {
                case 0:
                    m_LabelChannelEvaluationModeHint.Text =
                        Properties.Resources.ChannelEvaluationModeHintAll;
                    break;
                case 1:
                    m_LabelChannelEvaluationModeHint.Text =
                        Properties.Resources.ChannelEvaluationModeHintAny;
                    break;
                default:
                    m_LabelChannelEvaluationModeHint.Text = string.Empty;
                    break;
            }
        }

        #endregion Methods

        #region Event Processing

        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            // The preview layout is loaded before the simulation starts.
            GetPreviewLayoutFromContext();

            StartSimulation();

            UpdateEvaluationModeHint();

            // Re-evaluated on every entry so the grid's offset rows switch between time and volume
            // to match the current delay mode.
            m_DelayMode = Logic.EvaluateDelayMode();

            m_PeakDetectionGrid.OffsetMode = (m_DelayMode == DelayMode.Time) ? OffsetMode.Time : OffsetMode.Volume;
        }

        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            // The simulation is cancelled before the layout is stored back into the context.
            CancelSimulation();

            SetPreviewLayoutToContext();
        }

        private void Component_DeviceViewSessionLeaveEvent(object sender, SessionEventArgs e)
        {
            // Leaving the device view session cancels any running simulation; the layout is not
            // stored here.
            CancelSimulation();
        }

        private void OnFractionCollectionModeChanged(object sender, EventArgs e)
        {
            // Passing true also changes the method: steps are removed when disabled, or a default
            // channel is set when enabled with no channel named.
            UpdatePageEnabled(true);
        }

        private void ComboBoxController_PropertyStepConnected(object sender, EventArgs e)
        {
            // The sender is taken as the combo box controller, and its current symbol value gets
            // the change handler.
            var symbolValue = (sender as PropertyStepComboBoxController).SymbolValue;
            symbolValue.PropertyChanged += OnSettingChanged;
        }

        private void ComboBoxController_PropertyStepDisconnecting(object sender, EventArgs e)
        {
            var symbolValue = (sender as PropertyStepComboBoxController).SymbolValue;
            // Detaching on disconnect keeps the handler off a symbol value that is no longer
            // bound.
            symbolValue.PropertyChanged -= OnSettingChanged;
        }

        private void OnSettingChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only BindingValue changes matter; a null argument also passes and restarts the
            // simulation.
            if (e != null && e.PropertyName != "BindingValue")
            {
                return;
            }

            StartSimulation();
            UpdateEvaluationModeHint();
        }

        /// <summary>
        /// The value of a peak detection property changed. Restart the simulation.
        /// </summary>
        private void PeakDetectionGrid_PeakDetectionPropertyChanged(object sender, PeakDetectionGridCellEventArgs e)
        {
            StartSimulation();
        }

        /// <summary>
        /// A grid cell has been selected, update the simulated signals
        /// </summary>
        private void PeakDetectionGrid_CellSelectionChanged(object sender, PeakDetectionGridCellEventArgs e)
        {
            // The index is range checked against the channel list. An out-of-range index leaves
            // the current channel unchanged, but the property name below is still checked.
            if ((e.DetectionChannelIndex >= 0) && (e.DetectionChannelIndex < m_DetectionChannelSymbols.Count))
            {
                m_CurrentDetectionChannel = m_DetectionChannelSymbols[e.DetectionChannelIndex];
                var channelName = Logic.ChannelName(m_CurrentDetectionChannel);
                // The preview rebuilds only if the channel name changed, so another cell of the
                // same channel does not trigger a rebuild. When both channel and property change,
                // the scenario is rebuilt twice.
                if (Context.SelectedChannelName != channelName)
                {
                    Context.SelectedChannelName = channelName;
                    OnScenarioRebuild(this, EventArgs.Empty);
                }
            }
            // An empty property name, as on a row built with a null property name, keeps the
            // previous property and its lines.
            if (!string.IsNullOrEmpty(e.PropertyName) && (m_CurrentPropertyName != e.PropertyName))
            {
                m_CurrentPropertyName = e.PropertyName;
                OnScenarioRebuild(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Toggle the visibility of advanced settings
        /// </summary>
        private void CheckBoxShowAdvancedSettings_CheckedChanged(object sender, EventArgs e)
        {
            // The grid starts with advanced settings hidden, matching the unchecked box.
            m_PeakDetectionGrid.ShowAdvancedSettings = checkBoxShowAdvancedSettings.Checked;
        }

        #endregion Event Processing

        #region Component Designer generated code

		/// <summary>
		/// Disposes the container's components only when disposing is true, then always calls the
		/// base.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout: a table with the separator in row 0, the evaluation panel in row 1, the bordered
		/// grid panel in row 2 and the advanced-settings check box in row 3. The table goes into
		/// the first panel of the base class's split container, and most sizes and texts come from
		/// the resources.
		/// </summary>
		private void InitializeComponent()
		{
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PeakDetectionPage));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_SeparatorLinePeakDetectionOptions = new SeparatorLine();
            this.m_PanelChannelEvaluationMode = new System.Windows.Forms.Panel();
            this.m_LabelChannelEvaluationMode = new System.Windows.Forms.Label();
            this.m_ComboBoxChannelEvaluation = new PropertyStepComboBox();
            this.m_LabelChannelEvaluationModeHint = new System.Windows.Forms.Label();
            this.m_PanelPeakDetectionGrid = new System.Windows.Forms.Panel();
            this.m_PeakDetectionGrid = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.PeakDetectionGrid.PeakDetectionGrid();
            this.checkBoxShowAdvancedSettings = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupBar)).BeginInit();
            this.tableLayoutPanel.SuspendLayout();
            this.m_PanelChannelEvaluationMode.SuspendLayout();
            this.m_PanelPeakDetectionGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PeakDetectionGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo();
			this.splitContainer.Panel1.Controls.Add(this.tableLayoutPanel);
			// 
			// groupBar
			// 
			this.groupBar.ExpandedWidth = 243;
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.checkBoxShowAdvancedSettings, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.m_SeparatorLinePeakDetectionOptions, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.m_PanelChannelEvaluationMode, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.m_PanelPeakDetectionGrid, 0, 2);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// m_SeparatorLinePeakDetectionOptions
			// 
			resources.ApplyResources(this.m_SeparatorLinePeakDetectionOptions, "m_SeparatorLinePeakDetectionOptions");
			this.m_SeparatorLinePeakDetectionOptions.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorLinePeakDetectionOptions.ForeColor = System.Drawing.SystemColors.Desktop;
			this.m_SeparatorLinePeakDetectionOptions.LineColor = System.Drawing.SystemColors.ControlDark;
			this.m_SeparatorLinePeakDetectionOptions.Name = "m_SeparatorLinePeakDetectionOptions";
			this.m_SeparatorLinePeakDetectionOptions.TabStop = false;
			// 
			// m_PanelChannelEvaluationMode
			// 
			resources.ApplyResources(this.m_PanelChannelEvaluationMode, "m_PanelChannelEvaluationMode");
			this.m_PanelChannelEvaluationMode.Controls.Add(this.m_LabelChannelEvaluationMode);
			this.m_PanelChannelEvaluationMode.Controls.Add(this.m_ComboBoxChannelEvaluation);
			this.m_PanelChannelEvaluationMode.Controls.Add(this.m_LabelChannelEvaluationModeHint);
			this.m_PanelChannelEvaluationMode.Name = "m_PanelChannelEvaluationMode";
			// 
			// m_LabelChannelEvaluationMode
			// 
			resources.ApplyResources(this.m_LabelChannelEvaluationMode, "m_LabelChannelEvaluationMode");
			this.m_LabelChannelEvaluationMode.Name = "m_LabelChannelEvaluationMode";
			// 
			// m_ComboBoxChannelEvaluation
			// 
			this.m_ComboBoxChannelEvaluation.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxChannelEvaluation, "m_ComboBoxChannelEvaluation");
			this.m_ComboBoxChannelEvaluation.Name = "m_ComboBoxChannelEvaluation";
			this.m_ComboBoxChannelEvaluation.SymbolPath = "ChannelEvaluation";
			// 
			// m_LabelChannelEvaluationModeHint
			// 
			resources.ApplyResources(this.m_LabelChannelEvaluationModeHint, "m_LabelChannelEvaluationModeHint");
			this.m_LabelChannelEvaluationModeHint.Name = "m_LabelChannelEvaluationModeHint";
			// 
			// m_PanelPeakDetectionGrid
			// 
			this.m_PanelPeakDetectionGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_PanelPeakDetectionGrid.Controls.Add(this.m_PeakDetectionGrid);
			resources.ApplyResources(this.m_PanelPeakDetectionGrid, "m_PanelPeakDetectionGrid");
			this.m_PanelPeakDetectionGrid.Name = "m_PanelPeakDetectionGrid";
			// 
			// m_PeakDetectionGrid
			// 
			this.m_PeakDetectionGrid.AllowSelection = ((Syncfusion.Windows.Forms.Grid.GridSelectionFlags)(Syncfusion.Windows.Forms.Grid.GridSelectionFlags.Row | Syncfusion.Windows.Forms.Grid.GridSelectionFlags.AlphaBlend));
			resources.ApplyResources(this.m_PeakDetectionGrid, "m_PeakDetectionGrid");
			this.m_PeakDetectionGrid.EnterKeyBehavior = Syncfusion.Windows.Forms.Grid.GridDirectionType.Down;
			this.m_PeakDetectionGrid.Name = "m_PeakDetectionGrid";
			this.m_PeakDetectionGrid.NumberedColHeaders = false;
			this.m_PeakDetectionGrid.OffsetMode = Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.PeakDetectionGrid.OffsetMode.Time;
			this.m_PeakDetectionGrid.SerializeCellsBehavior = Syncfusion.Windows.Forms.Grid.GridSerializeCellsBehavior.SerializeExcludeEmptyRows;
			this.m_PeakDetectionGrid.ShowAdvancedSettings = false;
			this.m_PeakDetectionGrid.SmartSizeBox = false;
			this.m_PeakDetectionGrid.ThemesEnabled = true;
			this.m_PeakDetectionGrid.UseRightToLeftCompatibleTextBox = true;
			// 
			// checkBoxShowAdvancedSettings
			// 
			resources.ApplyResources(this.checkBoxShowAdvancedSettings, "checkBoxShowAdvancedSettings");
			this.checkBoxShowAdvancedSettings.Name = "checkBoxShowAdvancedSettings";
			this.checkBoxShowAdvancedSettings.UseVisualStyleBackColor = true;
			this.checkBoxShowAdvancedSettings.CheckedChanged += new System.EventHandler(this.CheckBoxShowAdvancedSettings_CheckedChanged);
			// 
			// PeakDetectionPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "PeakDetectionPage";
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.groupBar)).EndInit();
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.m_PanelChannelEvaluationMode.ResumeLayout(false);
			this.m_PanelChannelEvaluationMode.PerformLayout();
			this.m_PanelPeakDetectionGrid.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_PeakDetectionGrid)).EndInit();
			this.ResumeLayout(false);

		}

        /// <summary>
        /// Control fields. m_ComboBoxChannelEvaluation is bound to the ChannelEvaluation symbol
        /// through its SymbolPath.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private SeparatorLine m_SeparatorLinePeakDetectionOptions;
        private System.Windows.Forms.Panel m_PanelChannelEvaluationMode;
        private System.Windows.Forms.Label m_LabelChannelEvaluationMode;
        private PropertyStepComboBox m_ComboBoxChannelEvaluation;
        private System.Windows.Forms.Label m_LabelChannelEvaluationModeHint;
        private System.Windows.Forms.Panel m_PanelPeakDetectionGrid;
        /// <summary>
        /// The grid bound in Initialize raises the cell events that set m_CurrentDetectionChannel
        /// and m_CurrentPropertyName.
        /// </summary>
        private PeakDetectionGrid m_PeakDetectionGrid;
        private System.Windows.Forms.CheckBox checkBoxShowAdvancedSettings;
        #endregion
    }
}
