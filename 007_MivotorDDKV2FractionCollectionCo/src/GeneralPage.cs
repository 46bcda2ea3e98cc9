/*
 * Edits the fraction collection settings of an instrument method. The settings are the
 * CollectFractions, CollectOutsidePeaks, CollectPeriod and FlushOn children of one device symbol.
 * On page entry the page gathers that device's property steps from every stage of the edited
 * method and caches them per symbol. From those it derives the collection mode, the outside-peaks
 * check state, the collect period text and a list of run time ranges, and shows them in radio
 * buttons, a check box, a text box and a range grid. When the user changes a control, or the page
 * or device view session is left, it rebuilds the full set of step descriptions the current
 * settings need. Existing cached steps that match none of them are deleted, and each needed value
 * is written back into the method. Initialize must run before any page event, because it looks up
 * the symbols and hooks the events. The m_InUpdateControls flag keeps programmatic control updates
 * from triggering a rewrite of the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.DataBinding;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    // ReSharper disable once InconsistentNaming
    public class GeneralPage : FractionCollectionPageBase, IInitPage
    {
        /// <summary>
        /// Kept in the shared FractionCollectionContext rather than in a field, so the mode set
        /// here is what the context holds for anything else reading it.
        /// </summary>
        public FractionCollectionMode FractionCollectionMode
        {
            get { return Context.FractionCollectionMode; }
            private set { Context.FractionCollectionMode = value; }
        }

        /// <summary>
        /// Binding values compared with symbol step values; cf_off and cf_on ("No"/"Yes") are also
        /// written to CollectOutsidePeaks and FlushOn, not just CollectFractions.
        /// </summary>
        private const string cf_off = "No";
        private const string cf_on = "Yes";
        private const string cf_by_peak = "By_Peak";
        private const string cf_by_time = "By_Time";

        private const string SymbolCollectFractions = "CollectFractions";
        private const string SymbolCollectOutsidePeaks = "CollectOutsidePeaks";
        private const string SymbolCollectPeriod = "CollectPeriod";
        private const string SymbolFlushOn = "FlushOn";
        private const string SymbolFlushSupported = "FlushSupported";

        /// <summary>
        /// An online numeric value equal to this is shown as a checked CollectOutsidePeaks box; any
        /// other non-null value as unchecked.
        /// </summary>
        private const int SymbolNumericTrue = 1;

        private readonly ISymbol m_DeviceSymbol;

        private IEditMethod m_EditMethod;
        private IPage m_Page;

        private ISymbol m_SymbolCollectFractions;
        private ISymbol m_SymbolCollectOutsidePeaks;
        private ISymbol m_SymbolCollectPeriod;
        private ISymbol m_SymbolFlushOn;

        /// <summary>
        /// Cleared after the first PageEnterEvent, so the default switch to By time in an online
        /// method happens at most once per page instance.
        /// </summary>
        private bool m_FirstPageEnter = true;

        /// <summary>
        /// Cached steps of each symbol, refilled in place by EvaluatePropertySteps; they stay null
        /// until the first evaluation, which the Effective... readers treat as "no value".
        /// </summary>
        private List<ISymbolStep> m_CollectFractionsPropertySteps;
        private List<ISymbolStep> m_CollectOutsidePeaksPropertySteps;
        private List<ISymbolStep> m_CollectPeriodPropertySteps;
        private List<ISymbolStep> m_FlushOnPropertySteps;

        /// <summary>
        /// Captured from Logic in UpdateCollectControls and used later when writing: StartRun and
        /// StopRun range ends are written at these times, and the run stop decides whether a
        /// PostRun Off step is added.
        /// </summary>
        private MethodTime m_RunStartTime;
        private MethodTime m_RunStopTime;

        private SymbolValueValidator m_CollectPeriodValidator;

        /// <summary>
        /// True while the code itself sets control values; the change handlers return early while
        /// it is set.
        /// </summary>
        private bool m_InUpdateControls;

        private System.ComponentModel.IContainer components;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_separatorLineFractionCollection;
        private System.Windows.Forms.Panel m_PanelFractionCollection;
        private System.Windows.Forms.CheckBox m_CheckBoxCollectOutsidePeaks;
        private System.Windows.Forms.TextBox m_TextBoxCollectPeriod;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelCollectPeriod;
        private System.Windows.Forms.Label m_LabelCollectPeriod;
        private System.Windows.Forms.RadioButton m_RadioButtonFractionCollectionModeByTime;
        private System.Windows.Forms.RadioButton m_RadioButtonFractionCollectionModeByPeak;
        private System.Windows.Forms.RadioButton m_RadioButtonFractionCollectionModeOff;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorLineCollectionTimeFrame;
        private System.Windows.Forms.Panel m_PanelCollectionTimeFrame;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.RunTimeRangeGridControl m_RunTimeRangeGridControl;
        private System.Windows.Forms.Label m_LabelCollectionTimeFrame;


        /// <summary>
        /// Only stores the device symbol and builds the controls; the child symbols and the edited
        /// method are not available until Initialize is called.
        /// </summary>
        public GeneralPage(ISymbol deviceSymbol, FractionCollectionContext context)
            : base(context)
        {
            m_DeviceSymbol = deviceSymbol;
            InitializeComponent();

            m_RunTimeRangeGridControl.PropertyChanged += RunTimeRangeGridControl_PropertyChanged;
        }

        /// <summary>
        /// Initializes the page with the host's page object and the edited method: looks up the
        /// device's fraction collection symbols, makes the validator of the collect period and
        /// subscribes to the page events.
        /// </summary>
        /// <param name="page">The page object the host made for this control.</param>
        /// <param name="editMethod">The edited method.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            // The edit method is stored both locally and in the context, and Logic is initialized
            // before the symbols are resolved; the validator binds the collect period text box to
            // its symbol.
            m_Page = page;
            m_EditMethod = editMethod;
            Context.EditMethod = editMethod;
            Logic.Initialize(page.Component, editMethod);

            m_SymbolCollectFractions = m_DeviceSymbol.Child(SymbolCollectFractions);
            m_SymbolCollectOutsidePeaks = m_DeviceSymbol.Child(SymbolCollectOutsidePeaks);
            m_SymbolCollectPeriod = m_DeviceSymbol.Child(SymbolCollectPeriod);
            m_SymbolFlushOn = m_DeviceSymbol.Child(SymbolFlushOn);
            m_CollectPeriodValidator = new SymbolValueValidator(page.Component, m_TextBoxCollectPeriod, m_SymbolCollectPeriod);

            // Hooked last, so a page event can only arrive after the symbols and the validator
            // exist.
            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
            m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;
            m_Page.Component.DeviceViewSessionLeaveEvent += Component_DeviceViewSessionLeaveEvent;
        }

        /// <summary>
        /// Walks stages, then time steps, then symbol steps in the order the method enumerates
        /// them, and keeps each step whose symbol is the given instance and whose parent is this
        /// page's device symbol. A null list is replaced by a new one and an existing list is
        /// cleared, so the ref field always ends up holding exactly the current matches.
        /// </summary>
        private void EvaluatePropertySteps(ref List<ISymbolStep> symbolSteps, ISymbol symbol)
        {
            if (symbolSteps == null)
            {
                symbolSteps = new List<ISymbolStep>();
            }
            else
            {
                symbolSteps.Clear();
            }

            foreach (IStage stage in m_EditMethod.Stages)
            {
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                    {
                        if (ReferenceEquals(symbolStep.Symbol.Parent, m_DeviceSymbol) &&
                            ReferenceEquals(symbolStep.Symbol, symbol))
                        {
                            symbolSteps.Add(symbolStep);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses a local list so the cached step fields are left untouched; lets a caller query the
        /// mode the method currently implies.
        /// </summary>
        internal FractionCollectionMode EffectiveFractionCollectionMode()
        {
            List<ISymbolStep> collectFractionsPropertySteps = null;
            EvaluatePropertySteps(ref collectFractionsPropertySteps, m_SymbolCollectFractions);
            return EffectiveFractionCollectionMode(collectFractionsPropertySteps);
        }

        /// <summary>
        /// Among the property steps, the last value that is not "No" wins; steps that are not
        /// property steps are skipped. Example: By_Peak at start run and No at 5.0 min leaves
        /// "By_Peak", giving ByPeak. With no steps, or only "No" steps, the result is Off.
        /// </summary>
        private FractionCollectionMode EffectiveFractionCollectionMode(
            List<ISymbolStep> collectFractionsPropertySteps)
        {
            // Default value is already defined by symbol.
            string bindingValue = cf_off; 
            if (collectFractionsPropertySteps.Any())
            {
                foreach (ISymbolStep step in collectFractionsPropertySteps)
                {
                    var propertyStep = step as IPropertyStep;
                    if (propertyStep != null)
                    {
                        string value = propertyStep.SymbolValue.BindingValue;
                        if (value != cf_off)
                        {
                            bindingValue = value;
                        }
                    }
                }
            }

            // Exact, case-sensitive match; "Yes" is read as ByPeak, and any unknown value falls
            // back to Off.
            switch (bindingValue)
            {
                case cf_off:
                    return FractionCollectionMode.Off;
                case cf_on:
                case cf_by_peak:
                    return FractionCollectionMode.ByPeak;
                case cf_by_time:
                    return FractionCollectionMode.ByTime;
                default:
                    return FractionCollectionMode.Off;
            }
        }

        /// <summary>
        /// The first property step's value decides the state; without one, an online method falls
        /// back to the device's online value. Indeterminate means neither source gave a value, and
        /// such a state is not written back later.
        /// </summary>
        private CheckState EffectiveCollectOutsidePeaks()
        {
            if (m_CollectOutsidePeaksPropertySteps == null)
            {
                return CheckState.Unchecked;
            }

            foreach (ISymbolStep step in m_CollectOutsidePeaksPropertySteps)
            {
                var propertyStep = step as IPropertyStep;
                if (propertyStep != null)
                {
                    return propertyStep.SymbolValue.BindingValue == cf_on ? CheckState.Checked
                        : CheckState.Unchecked;
                }
            }

            // Only reached when the method holds no property step for CollectOutsidePeaks.
            if (m_EditMethod.Mode == EditMode.OnlineMethod)
            {
                // Get the online value from the fraction collection device.
                var numericProperty = m_SymbolCollectOutsidePeaks as INumericProperty;
                if (numericProperty != null)
                {
                    double? onlineValue = numericProperty.OnlineValue;
                    if (onlineValue != null)
                    {
                        if (onlineValue.Value == SymbolNumericTrue)
                        {
                            return CheckState.Checked;
                        }

                        return CheckState.Unchecked;
                    }
                }
            }

            return CheckState.Indeterminate;
        }

        /// <summary>
        /// Returns the first property step's binding value as is; otherwise, in an online method,
        /// the device's online value formatted by the symbol's data type. Empty means no value, and
        /// AddCollectionFractionsOnStepDescriptions skips writing an empty period.
        /// </summary>
        private string EffectiveCollectionPeriod()
        {
            if (m_CollectPeriodPropertySteps == null)
            {
                return string.Empty;
            }

            foreach (ISymbolStep step in m_CollectPeriodPropertySteps)
            {
                var propertyStep = step as IPropertyStep;
                if (propertyStep != null)
                {
                    return propertyStep.SymbolValue.BindingValue;
                }
            }

            if (m_EditMethod.Mode == EditMode.OnlineMethod)
            {
                // Get the online value from the fraction collection device.
                var numericProperty = m_SymbolCollectPeriod as INumericProperty;
                if (numericProperty != null)
                {
                    double? onlineValue = numericProperty.OnlineValue;
                    if (onlineValue != null)
                    {
                        // Formats the number with the symbol's own data type and the default
                        // format info, so the text matches what a property step would hold.
                        return numericProperty.DataType.ToString(onlineValue.Value, FormatInfo.DefaultFormat);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// This method evaluates the property steps from the method.
        /// </summary>
        private void EvaluateProperties()
        {
            // Evaluate property steps from method.
            EvaluatePropertySteps(ref m_CollectFractionsPropertySteps, m_SymbolCollectFractions);
            // All four lists are refreshed together, because the later write path compares against
            // every one of them.
            EvaluatePropertySteps(ref m_CollectOutsidePeaksPropertySteps, m_SymbolCollectOutsidePeaks);
            EvaluatePropertySteps(ref m_CollectPeriodPropertySteps, m_SymbolCollectPeriod);
            EvaluatePropertySteps(ref m_FlushOnPropertySteps, m_SymbolFlushOn);

            // The below methods are using the new evaluated property steps from method.
            FractionCollectionMode = EffectiveFractionCollectionMode(m_CollectFractionsPropertySteps);
        }

        /// <summary>
        /// Sets the radio buttons and the enabled state of the dependent controls from the mode.
        /// Example: ByTime checks its radio and enables the period label, text box and range label,
        /// while the outside-peaks check box is disabled; the time frame panel and grid are enabled
        /// for every mode except Off.
        /// </summary>
        private void UpdateControls()
        {
            m_InUpdateControls = true;

            // 'Off' radio button.
            m_RadioButtonFractionCollectionModeOff.Checked = FractionCollectionMode == FractionCollectionMode.Off;

            // 'By peak' radio button.
            m_RadioButtonFractionCollectionModeByPeak.Checked =
                m_CheckBoxCollectOutsidePeaks.Enabled = (FractionCollectionMode == FractionCollectionMode.ByPeak);

            // 'By time' radio button.
            m_RadioButtonFractionCollectionModeByTime.Checked =
                m_LabelCollectPeriod.Enabled =
                    m_TextBoxCollectPeriod.Enabled =
                        m_RangeLabelCollectPeriod.Enabled = (FractionCollectionMode == FractionCollectionMode.ByTime);

            // 'Fraction Collection Time Frame' section.
            m_PanelCollectionTimeFrame.Enabled = m_RunTimeRangeGridControl.Enabled =
                FractionCollectionMode != FractionCollectionMode.Off;

            m_InUpdateControls = false;
        }

        /// <summary>
        /// Creates requested <see cref="T:Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.RunTimeRange" />s from the
        /// evaluated <see cref="T:Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.ISymbolStep">symbol steps</see> from the method.
        /// </summary>
        private List<RunTimeRange> CreateRunTimeRangesFromPropertySteps()
        {
            // Collection ranges open at a By_Peak or By_Time step and close at a No step, with a
            // default range if none closes. FlushOn ranges open at Yes and close at No, with no
            // default. Their matches then mark which collection ranges flush.
            List<RunTimeRange> result = FindTimeRangesFromPropertySteps(m_CollectFractionsPropertySteps,
                new List<string> { cf_by_peak, cf_by_time }, cf_off, true);
            List<RunTimeRange> flushOnTimeRanges = FindTimeRangesFromPropertySteps(m_FlushOnPropertySteps,
                new List<string> { cf_on }, cf_off, false);
            MergeFlushIntoTimeRanges(result, flushOnTimeRanges);
            return result;
        }

        /// <summary>
        /// Scans the steps as a small state machine: a start value opens a range, another start
        /// value closes the open range and opens a new one at the same time, and the end value
        /// closes it. Example: By_Peak at 1.0, By_Time at 3.0 and No at 5.0 give ranges 1–3 and
        /// 3–5. A range still open when the steps run out is not added.
        /// </summary>
        private List<RunTimeRange> FindTimeRangesFromPropertySteps(List<ISymbolStep> source, List<string> rangeStartMatches, string rangeEndMatch, bool needDefaultTimeRange)
        {
            var result = new List<RunTimeRange>();

            if (source != null)
            {
                RunTimeRange fcTimeRange = null;

                foreach (ISymbolStep step in source)
                {
                    var propertyStep = step as IPropertyStep;
                    if (propertyStep != null)
                    {
                        //Method property steps are already sorted in the order of occurrence.
                        MethodTime methodTime = step.TimeStep.Time;

                        // Initial-time steps hold the method's start values and never begin or end
                        // a range.
                        if (methodTime.IsInitial)
                        {
                            // No 'Initial' time range available/needed
                            continue;
                        }

                        // Depending on the symbol value or of current time range state.
                        string symbolValue = propertyStep.SymbolValue.BindingValue;
                        var isTimeRangeDefined = fcTimeRange != null;
                        // Start values are matched ignoring case under the current culture, while
                        // the end value must match exactly.
                        bool symbolValueInRangeStartMatches = rangeStartMatches.Contains(symbolValue, StringComparer.CurrentCultureIgnoreCase);
                        var symbolValueIsInRangeEndMatch = symbolValue == rangeEndMatch;

                        if (!isTimeRangeDefined && symbolValueInRangeStartMatches)
                        {
                            fcTimeRange = CreateTimeRangeAtStartStep(propertyStep, methodTime);
                        }
                        else if (isTimeRangeDefined && symbolValueInRangeStartMatches)
                        {
                            CloseTimeRangeAtEndStep(result, fcTimeRange, propertyStep, methodTime);

                            // Open the next range.
                            fcTimeRange = CreateTimeRangeAtStartStep(propertyStep, methodTime);
                        }
                        else if (isTimeRangeDefined && symbolValueIsInRangeEndMatch)
                        {
                            CloseTimeRangeAtEndStep(result, fcTimeRange, propertyStep, methodTime);
                            fcTimeRange = null;
                        }
                    }
                }
            }

            // Need at least one time range with a fixed begin and stop time.
            if (!result.Any() && needDefaultTimeRange)
            {
                // Used when no range was completed, so the grid always has at least one collection
                // range.
                var fractionCollectionTimeRange = RunTimeRange.CreateRunTimeRange();
                result.Add(fractionCollectionTimeRange);
            }

            return result;
        }

        /// <summary>
        /// Start is stored in minutes; a step in the StartRun stage also sets StartTimeIsStartRun,
        /// so writing it back targets the run start time instead of the stored minutes.
        /// </summary>
        private static RunTimeRange CreateTimeRangeAtStartStep(IPropertyStep property, MethodTime methodTime)
        {
            var fractionCollectionTimeRange = new RunTimeRange
            {
                StartTime = methodTime.Minutes
            };

            if (property.TimeStep.Stage.StageType() == SeparationMethodStage.StartRun)
            {
                // If the start time is equal to the run start time, then set it even if it is 0:00.
                fractionCollectionTimeRange.StartTimeIsStartRun = true;
            }

            return fractionCollectionTimeRange;
        }

        /// <summary>
        /// Sets the end in minutes and flags EndTimeIsStopRun for a step in the StopRun stage. The
        /// range is added to the result only here, so only closed ranges reach the grid.
        /// </summary>
        private void CloseTimeRangeAtEndStep(List<RunTimeRange> result, RunTimeRange fcTimeRange, IPropertyStep property, MethodTime methodTime)
        {
            fcTimeRange.EndTime = methodTime.Minutes;

            if (property.TimeStep.Stage.StageType() == SeparationMethodStage.StopRun)
            {
                // If the end time is equal to the run stop time, then set it.
                fcTimeRange.EndTimeIsStopRun = true;
            }

            // One range completed, add it to the list.
            result.Add(fcTimeRange);
        }

        /// <summary>
        /// A collection range flushes only if some FlushOn range has exactly the same start and
        /// end. Example: collection 1–3 with flush 1–3 is flagged, but with flush 1–4 it is not.
        /// </summary>
        private void MergeFlushIntoTimeRanges(List<RunTimeRange> collectionTimeRanges, List<RunTimeRange> flushOnTimeRanges)
        {
            foreach (RunTimeRange range in collectionTimeRanges)
            {
                range.FlushEnabled = flushOnTimeRanges.Exists(item => item.StartTime == range.StartTime
                    && item.EndTime == range.EndTime);
            }
        }

        /// <summary>
        /// Updates the controls that can be modified by the user in addition to
        /// the ones handled by <see cref="UpdateControls">UpdateControls</see>.
        /// </summary>
        private void UpdateCollectControls()
        {
            // Guarded because setting the check state and text raises their change handlers, which
            // would otherwise rewrite the method while it is being read.
            m_InUpdateControls = true;

            m_CheckBoxCollectOutsidePeaks.CheckState = EffectiveCollectOutsidePeaks();
            m_TextBoxCollectPeriod.Text = EffectiveCollectionPeriod();

            m_InUpdateControls = false;

            // Run start and stop are read before the grid gets its ranges; the write path relies
            // on these cached values.
            m_RunStartTime = Logic.GetStartRunTime();
            m_RunStopTime = Logic.GetStopRunTime();
            m_RunTimeRangeGridControl.RunTimeRanges = CreateRunTimeRangesFromPropertySteps();
        }

        /// <summary>
        /// Checks existing valid <see cref="T:Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.ISymbolStep">symbol steps</see> and
        /// returns the once which should be deleted.
        /// </summary>
        private List<ISymbolStep> EvaluatePropertyStepsToDelete(List<PropertyStepDescription> neededPropertySteps)
        {
            // Each cached step list is checked against the needed descriptions, and every existing
            // step without a match is collected for deletion.
            var propertyStepsToDeleteTemp = new List<PropertyStepDescription>(neededPropertySteps);
            var symbolStepsToDeleteResult = new List<ISymbolStep>();

            EvaluatePropertyStepsToDelete(m_CollectFractionsPropertySteps, propertyStepsToDeleteTemp, symbolStepsToDeleteResult);
            EvaluatePropertyStepsToDelete(m_CollectOutsidePeaksPropertySteps, propertyStepsToDeleteTemp, symbolStepsToDeleteResult);
            EvaluatePropertyStepsToDelete(m_CollectPeriodPropertySteps, propertyStepsToDeleteTemp, symbolStepsToDeleteResult);
            EvaluatePropertyStepsToDelete(m_FlushOnPropertySteps, propertyStepsToDeleteTemp, symbolStepsToDeleteResult);

            return symbolStepsToDeleteResult;
        }

        /// <summary>
        /// An existing step counts as needed when it has the same symbol instance, a non-null time
        /// step with an equal time, and the same stage type. The value is not compared, so a kept
        /// step is simply overwritten by SetSymbolPropertyValue later.
        /// </summary>
        private void EvaluatePropertyStepsToDelete(List<ISymbolStep> existingPropertySteps, List<PropertyStepDescription> neededPropertySteps, List<ISymbolStep> propertyStepsToDelete)
        {
            if (existingPropertySteps == null)
            {
                return;
            }

            foreach (IPropertyStep existingPropertyStep in existingPropertySteps)
            {
                bool isFound = false;
                foreach (PropertyStepDescription neededPropertyStep in neededPropertySteps)
                {
                    if (ReferenceEquals(existingPropertyStep.Symbol, neededPropertyStep.Symbol) &&
                        existingPropertyStep.TimeStep != null && existingPropertyStep.TimeStep.Time == neededPropertyStep.Time &&
                        existingPropertyStep.TimeStep.Stage.StageType() == neededPropertyStep.StageType)
                    {
                        // The property step already exists.
                        isFound = true;
                        break;
                    }
                }

                if (!isFound)
                {
                    propertyStepsToDelete.Add(existingPropertyStep);
                }
            }
        }

        /// <summary>
        /// Evaluates the symbol steps which are required from the current settings of the page
        /// and returns them as <see cref="PropertyStepDescription" />s.
        /// </summary>
        private List<PropertyStepDescription> EvaluateNeededPropertySteps()
        {
            // Off needs only one step: CollectFractions "No" at the initial time of the
            // DeviceCommands stage. Every other mode needs On and Off steps for each grid range,
            // de-duplicated. It may also need an Off step in PostRun when collection must outlast
            // the run.
            var neededPropertySteps = new List<PropertyStepDescription>();

            if (FractionCollectionMode == FractionCollectionMode.Off)
            {
                var propertyStepDesc = new PropertyStepDescription(m_SymbolCollectFractions,
                    SeparationMethodStage.DeviceCommands, MethodTime.Initial, /*symbolValue*/cf_off);
                neededPropertySteps.Add(propertyStepDesc);
                return neededPropertySteps;
            }

            // Initialize TimeRange to the start of the run.
            var timeRangeEndTime = MethodTime.Minimum;

            // Descriptions are added range by range, so for each range the On steps come before
            // its Off steps.
            foreach (RunTimeRange fractionCollectionTimeRage in m_RunTimeRangeGridControl.RunTimeRanges)
            {
                AddCollectionFractionsOnStepDescriptions(fractionCollectionTimeRage, neededPropertySteps);
                AddCollectionFractionsOffStepDescriptions(fractionCollectionTimeRage, neededPropertySteps);
                // After the loop this holds the end time of the last range in grid order, which is
                // the base for the extension check below.
                timeRangeEndTime = GetEndTime(fractionCollectionTimeRage);
            }

            // Remove duplicates.
            neededPropertySteps = neededPropertySteps
                .GroupBy(item => new { item.StageType, item.Time, item.Symbol })
                .Select(group => group.LastOrDefault())
                .ToList();

            // Checks if the fractionCollectionOffTime should be extended.
            MethodTime collectFractionOffTime = CalculateMinimumEndTime(timeRangeEndTime);

            // The duplicate removal above keeps the last description per stage, time and symbol.
            // When one range ends at 3.0 and the next starts at 3.0, the next range's By_Peak
            // replaces the earlier No. Here, when the last end plus the delay passes the run stop,
            // an Off step is added in PostRun at that later time.
            if (collectFractionOffTime > m_RunStopTime)
            {
                // Extend the Run Time to the time the fraction collection needs to finish.
                // The Instrument Method Editor will handle this in the moment of writing the symbol values to the method
                // as soon as it detects an Off step beyond the RunTime of method.
                // Symbol value = CollectFractions: Off
                var collectionFractionsOff = new PropertyStepDescription(m_SymbolCollectFractions,
                    SeparationMethodStage.PostRun, collectFractionOffTime, /*symbolValue*/cf_off);
                neededPropertySteps.Add(collectionFractionsOff);
            }

            return neededPropertySteps;
        }

        /// <summary>
        /// A range whose end is open and not at stop run produces no Off steps, so collection stays
        /// on past it. Otherwise FlushOn "No" (only when the range flushes) and CollectFractions
        /// "No" are added at the end time, in the StopRun stage when flagged.
        /// </summary>
        private void AddCollectionFractionsOffStepDescriptions(RunTimeRange timeRange, List<PropertyStepDescription> symbolStepValueDescriptions)
        {
            if (!timeRange.EndTimeIsStopRun && timeRange.EndTime == null)
            {
                return;
            }

            MethodTime time = GetEndTime(timeRange);
            SeparationMethodStage stageType = SeparationMethodStage.TimeProgram;
            if (timeRange.EndTimeIsStopRun)
            {
                stageType = SeparationMethodStage.StopRun;
            }

            // Optional: Symbol value = FlushOn: Off
            if (timeRange.FlushEnabled)
            {
                var flushOn = new PropertyStepDescription(m_SymbolFlushOn,
                    stageType, time, /*symbolValue*/cf_off);
                symbolStepValueDescriptions.Add(flushOn);
            }

            // Symbol value = CollectFractions: Off
            var collectionFractionsOff = new PropertyStepDescription(m_SymbolCollectFractions,
                stageType, time, /*symbolValue*/cf_off);
            symbolStepValueDescriptions.Add(collectionFractionsOff);
        }

        /// <summary>
        /// Returns MethodTime.Minimum for an open end not tied to stop run; a stop-run end uses the
        /// cached run stop time instead of the stored minutes.
        /// </summary>
        private MethodTime GetEndTime(RunTimeRange timeRange)
        {
            if (!timeRange.EndTimeIsStopRun && timeRange.EndTime == null)
            {
                return MethodTime.Minimum;
            }
            MethodTime endTime = MethodTime.FromMinutes(timeRange.EndTime.GetValueOrDefault());

            if (timeRange.EndTimeIsStopRun)
            {
                endTime = m_RunStopTime;
            }
            return endTime;
        }

        /// <summary>
        /// Adds the delay time, plus the needle time and the safety offset in either collecting
        /// mode, as seconds to the given end. Example: end 5:00, delay 30 s, needle 10 s, safety 5
        /// s gives 5:45.
        /// </summary>
        private MethodTime CalculateMinimumEndTime(MethodTime collectFractionOffTime)
        {
            double waitTime = Logic.GetFractionCollectionDelayTime();
            double needleTime = Logic.GetFractionCollectionNeedleTime();

            if (FractionCollectionMode == FractionCollectionMode.ByPeak)
            {
                waitTime += needleTime + Logic.SafetyOffsetTime;
            }
            else if (FractionCollectionMode == FractionCollectionMode.ByTime)
            {
                waitTime += needleTime + Logic.SafetyOffsetTime;
            }

            return collectFractionOffTime + MethodTime.FromSeconds(waitTime);
        }

        /// <summary>
        /// Nothing is added when the start is open and not at start run. Otherwise the descriptions
        /// are FlushOn "Yes" if the range flushes, then the mode's detail values, then
        /// CollectFractions By_Peak or By_Time. A start-run range uses the cached run start time in
        /// the StartRun stage.
        /// </summary>
        private void AddCollectionFractionsOnStepDescriptions(RunTimeRange timeRange,
            List<PropertyStepDescription> symbolStepValueDescriptions)
        {
            if (!timeRange.StartTimeIsStartRun && timeRange.StartTime == null)
            {
                return;
            }

            MethodTime time = MethodTime.FromMinutes(timeRange.StartTime.GetValueOrDefault());
            SeparationMethodStage stageType = SeparationMethodStage.TimeProgram;
            if (timeRange.StartTimeIsStartRun)
            {
                time = m_RunStartTime;
                stageType = SeparationMethodStage.StartRun;
            }

            // Optional Symbol value = FlushOn: On
            if (timeRange.FlushEnabled)
            {
                var flushOn = new PropertyStepDescription(m_SymbolFlushOn,
                    stageType, time, /*symbolValue*/cf_on);
                symbolStepValueDescriptions.Add(flushOn);
            }

            // Calculated value = CollectFractions: ByPeak or ByTime
            if (FractionCollectionMode == FractionCollectionMode.ByPeak)
            {
                // An indeterminate check box writes no CollectOutsidePeaks value, so the device
                // keeps whatever it has.
                if (m_CheckBoxCollectOutsidePeaks.CheckState != CheckState.Indeterminate)
                {
                    // Symbol value = CollectOutsidePeaks: Yes or No
                    string symbolValueCollectOutsidePeaks = m_CheckBoxCollectOutsidePeaks.CheckState == CheckState.Checked ? cf_on : cf_off;
                    var collectOutsidePeaks = new PropertyStepDescription(m_SymbolCollectOutsidePeaks,
                        stageType, time, symbolValueCollectOutsidePeaks);
                    symbolStepValueDescriptions.Add(collectOutsidePeaks);
                }

                // Symbol value = CollectFractions: ByPeak
                var collectionFractionsOnByPeak = new PropertyStepDescription(m_SymbolCollectFractions,
                    stageType, time, /*symbolValue*/cf_by_peak);
                symbolStepValueDescriptions.Add(collectionFractionsOnByPeak);
            }
            else if (FractionCollectionMode == FractionCollectionMode.ByTime)
            {
                // Symbol value = CollectPeriod: Time Value
                string value = m_TextBoxCollectPeriod.Text;
                // An empty period text adds no CollectPeriod step, though CollectFractions By_Time
                // is still written.
                if (!string.IsNullOrEmpty(value))
                {
                    var collectPeriod = new PropertyStepDescription(m_SymbolCollectPeriod, stageType, time, value);
                    symbolStepValueDescriptions.Add(collectPeriod);
                }

                // Symbol value = CollectFractions: ByTime
                var collectionFractionsOnByTime = new PropertyStepDescription(m_SymbolCollectFractions,
                    stageType, time, /*symbolValue*/cf_by_time);
                symbolStepValueDescriptions.Add(collectionFractionsOnByTime);
            }
        }

        /// <summary>
        /// The caches are refreshed from the method first, because the delete step compares against
        /// them; the simulation restarts after the method changed.
        /// </summary>
        private void UpdateFractionCollectionPropertySteps()
        {
            EvaluatePropertySteps(ref m_CollectFractionsPropertySteps, m_SymbolCollectFractions);
            EvaluatePropertySteps(ref m_CollectOutsidePeaksPropertySteps, m_SymbolCollectOutsidePeaks);
            EvaluatePropertySteps(ref m_CollectPeriodPropertySteps, m_SymbolCollectPeriod);
            EvaluatePropertySteps(ref m_FlushOnPropertySteps, m_SymbolFlushOn);
            WriteFractionCollectionPropertySteps();
            StartSimulation();
        }

        /// <summary>
        /// Order matters: the needed set is computed before anything is deleted, unmatched steps
        /// are removed, the CollectPeriod step at the first DeviceCommands time step is removed,
        /// and only then are the needed values written. The wait cursor is reset in the finally
        /// block whether or not writing throws.
        /// </summary>
        private void WriteFractionCollectionPropertySteps()
        {
            UseWaitCursor = true;
            try
            {
                List<PropertyStepDescription> neededPropertySteps = EvaluateNeededPropertySteps();
                List<ISymbolStep> symbolStepsToDelete = EvaluatePropertyStepsToDelete(neededPropertySteps);
                DeletePropertySteps(symbolStepsToDelete);
                DeleteInitialFractionCollectionPropertyStep();

                foreach (PropertyStepDescription propertyStepDesc in neededPropertySteps)
                {
                    SetSymbolPropertyValue(propertyStepDesc.Symbol, propertyStepDesc.StageType, propertyStepDesc.Time,
                        propertyStepDesc.StringValue);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Gets the stage (creating it if needed) and the time step at the given time. It reuses
        /// that time step's step for the symbol or creates and adds one, then parses the value with
        /// a legal-value check. A failure shows a message box and does not propagate, so the
        /// remaining descriptions are still written.
        /// </summary>
        private void SetSymbolPropertyValue(ISymbol symbol, SeparationMethodStage stageType, MethodTime time, string value)
        {
            if (symbol == null)
            {
                return;
            }

            try
            {
                ITimeStep timeStep = m_EditMethod.Stages.GetStage(stageType, true).TimeSteps.GetOrCreateTimeStep(time);
                ISymbolStep symbolStep =
                    timeStep.SymbolSteps.FirstOrDefault(step => ReferenceEquals(step.Symbol, symbol));
                if (symbolStep == null)
                {
                    symbolStep = m_EditMethod.CreateStep(symbol, m_Page.Component);
                    timeStep.SymbolSteps.Add(symbolStep);
                }

                var propertyStep = symbolStep as IPropertyStep;
                if (propertyStep != null)
                {
                    propertyStep.ValueExpression.Parse(value, ExpressionParseOptions.CheckForLegalValue);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Skips steps already removed. When the step is the only one in its time step, that time
        /// step is removed too, unless it is the first time step of its stage.
        /// </summary>
        private void DeletePropertyStep(ISymbolStep symbolStep, bool deleteAlsoTimeStep)
        {
            if (symbolStep.Removed)
            {
                return;
            }

            if (deleteAlsoTimeStep && symbolStep.TimeStep.SymbolSteps.Count == 1)
            {
                IStage stage = symbolStep.TimeStep.Stage;
                if (symbolStep.TimeStep != stage.TimeSteps[0])
                {
                    symbolStep.TimeStep.Remove();
                }
            }

            symbolStep.Remove();
        }

        private void DeletePropertySteps(List<ISymbolStep> propertySteps)
        {
            if (propertySteps == null)
            {
                return;
            }

            foreach (ISymbolStep symbolStep in propertySteps)
            {
                DeletePropertyStep(symbolStep, true);
            }
        }

        /// <summary>
        /// Looks only at the first time step of the DeviceCommands stage, creating the stage if
        /// absent; a null CollectPeriod symbol skips the lookup.
        /// </summary>
        private void DeleteInitialFractionCollectionPropertyStep()
        {
            if (m_SymbolCollectPeriod == null)
            {
                return;
            }

            // Symbol value = CollectPeriod: Time Value
            ISymbolStep initialSymbolStepCollectionPeriod =
                m_EditMethod.Stages.GetStage(SeparationMethodStage.DeviceCommands, true)
                    .TimeSteps.First()
                    .SymbolSteps.FirstOrDefault(step => ReferenceEquals(step.Symbol, m_SymbolCollectPeriod));

            if (initialSymbolStepCollectionPeriod != null)
            {
                initialSymbolStepCollectionPeriod.Remove();
            }
        }

        /// <summary>
        /// Handles the <see cref="InstrumentMethodEditor.PageComponent.PageEnterEvent">PageEnterEvent</see> of the page
        /// component.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            // Reading must precede the control updates: EvaluateProperties fills the caches and
            // the mode, and UpdateCollectControls reads those caches.
            GetPreviewLayoutFromContext();
            EvaluateProperties();

            UpdateCollectControls();

            // On the first entry into an online method with collection off, the mode is switched
            // to By time and written to the method; every other entry only refreshes the controls
            // and restarts the simulation.
            if (m_FirstPageEnter && m_EditMethod.Mode == EditMode.OnlineMethod &&
                FractionCollectionMode == FractionCollectionMode.Off)
            {
                // By default switch the fraction collection mode to 'By time' in an online method
                // the first time this general page is being shown.
                FractionCollectionMode = FractionCollectionMode.ByTime;
                UpdateControls();
                UpdateFractionCollectionPropertySteps();
                m_FirstPageEnter = false;
            }
            else
            {
                UpdateControls();
                StartSimulation();
                m_FirstPageEnter = false;
            }
        }

        /// <summary>
        /// Cancels the simulation and stores the preview layout before writing; the page component
        /// is enabled only while collection is not Off.
        /// </summary>
        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            CancelSimulation();
            SetPreviewLayoutToContext();
            m_Page.Component.Enabled = FractionCollectionMode != FractionCollectionMode.Off;

            WriteFractionCollectionPropertySteps();
        }

        /// <summary>
        /// Handles the <see cref="InstrumentMethodEditor.Device.ViewSessionLeaveEvent">ViewSessionLeaveEvent</see> of the page
        /// component. Updates FractionCollection Method properties when leaving a DeviceView
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void Component_DeviceViewSessionLeaveEvent(object sender, SessionEventArgs e)
        {
            // The text is saved first because UpdateCollectControls replaces it with the method's
            // value. It is then restored under the guard so the restore does not trigger another
            // write.
            var collectPeriodValue = m_TextBoxCollectPeriod.Text;

            EvaluateProperties();
            UpdateCollectControls();
            WriteFractionCollectionPropertySteps();

            m_InUpdateControls = true;
            m_TextBoxCollectPeriod.Text = collectPeriodValue;
            m_InUpdateControls = false;
        }

        private void RadioButtonFractionCollectionModeOff_CheckedChanged(object sender, EventArgs e)
        {
            // Returns while controls are set programmatically, or when the mode already equals
            // this button's mode, so only a real change rewrites the steps and marks the method
            // modified.
            if (m_InUpdateControls || FractionCollectionMode == FractionCollectionMode.Off)
            {
                return;
            }
            FractionCollectionMode = FractionCollectionMode.Off;
            UpdateControls();
            UpdateFractionCollectionPropertySteps();
            m_EditMethod.SetModified();
        }

        private void RadioButtonFractionCollectionModeByPeak_CheckedChanged(object sender, EventArgs e)
        {
            // Same guard as the Off handler, for ByPeak.
            if (m_InUpdateControls || FractionCollectionMode == FractionCollectionMode.ByPeak)
            {
                return;
            }
            FractionCollectionMode = FractionCollectionMode.ByPeak;
            UpdateControls();
            UpdateFractionCollectionPropertySteps();
            m_EditMethod.SetModified();
        }

        private void RadioButtonFractionCollectionModeByTime_CheckedChanged(object sender, EventArgs e)
        {
            // Same guard as the Off handler, for ByTime.
            if (m_InUpdateControls || FractionCollectionMode == FractionCollectionMode.ByTime)
            {
                return;
            }
            FractionCollectionMode = FractionCollectionMode.ByTime;
            UpdateControls();
            UpdateFractionCollectionPropertySteps();
            m_EditMethod.SetModified();
        }

        private void CheckBoxCollectOutsidePeaks_CheckedChanged(object sender, EventArgs e)
        {
            // Any user change of the check box rewrites all fraction collection steps, since the
            // value is written into each range's start step.
            if (m_InUpdateControls)
            {
                return;
            }
            UpdateFractionCollectionPropertySteps();
            m_EditMethod.SetModified();
        }

        private void TextBoxCollectPeriod_TextChanged(object sender, EventArgs e)
        {
            // Each keystroke rewrites the steps with the current text; an empty text drops the
            // CollectPeriod step.
            if (m_InUpdateControls)
            {
                return;
            }
            UpdateFractionCollectionPropertySteps();
            m_EditMethod.SetModified();
        }

        /// <summary>
        /// Cancel validation of the <see cref="m_TextBoxCollectPeriod" />; validate the symbol value.
        /// </summary>
        private void TextBoxCollectPeriod_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A disabled text box (any mode except By time) is never rejected; otherwise a failed
            // validator state aborts page validation with its message.
            if (m_TextBoxCollectPeriod.Enabled && m_CollectPeriodValidator.SymbolValue.ValidationState.Failed)
            {
                throw new PageValidationException(m_CollectPeriodValidator.SymbolValue.ValidationState.ErrorMessage);
            }
        }

        /// <summary>
        /// Grid edits rewrite the steps; this handler does not check the update guard and does not
        /// mark the method modified.
        /// </summary>
        private void RunTimeRangeGridControl_PropertyChanged(object sender, EventArgs e)
        {
            UpdateFractionCollectionPropertySteps();
        }

        /// <summary>
        /// Disposes the designer container only when disposing managed resources, then lets the
        /// base class clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls from resources and wires the change and validating
        /// handlers; the split container and group bar it adjusts come from the base page.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralPage));
            this.m_separatorLineFractionCollection = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_PanelFractionCollection = new System.Windows.Forms.Panel();
            this.m_CheckBoxCollectOutsidePeaks = new System.Windows.Forms.CheckBox();
            this.m_TextBoxCollectPeriod = new System.Windows.Forms.TextBox();
            this.m_RangeLabelCollectPeriod = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_LabelCollectPeriod = new System.Windows.Forms.Label();
            this.m_RadioButtonFractionCollectionModeByTime = new System.Windows.Forms.RadioButton();
            this.m_RadioButtonFractionCollectionModeByPeak = new System.Windows.Forms.RadioButton();
            this.m_RadioButtonFractionCollectionModeOff = new System.Windows.Forms.RadioButton();
            this.m_SeparatorLineCollectionTimeFrame = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_PanelCollectionTimeFrame = new System.Windows.Forms.Panel();
            this.m_RunTimeRangeGridControl = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.RunTimeRangeGridControl();
            this.m_LabelCollectionTimeFrame = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupBar)).BeginInit();
            this.m_PanelFractionCollection.SuspendLayout();
            this.m_PanelCollectionTimeFrame.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer.Panel1
            // 
            resources.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
            this.splitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo();
            this.splitContainer.Panel1.Controls.Add(this.m_separatorLineFractionCollection);
            this.splitContainer.Panel1.Controls.Add(this.m_PanelFractionCollection);
            this.splitContainer.Panel1.Controls.Add(this.m_SeparatorLineCollectionTimeFrame);
            this.splitContainer.Panel1.Controls.Add(this.m_PanelCollectionTimeFrame);
            // 
            // groupBar
            // 
            this.groupBar.ExpandedWidth = 243;
            // 
            // m_separatorLineFractionCollection
            // 
            this.m_separatorLineFractionCollection.BackColor = System.Drawing.Color.Transparent;
            this.m_separatorLineFractionCollection.ForeColor = System.Drawing.SystemColors.Desktop;
            this.m_separatorLineFractionCollection.LineColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.m_separatorLineFractionCollection, "m_separatorLineFractionCollection");
            this.m_separatorLineFractionCollection.Name = "m_separatorLineFractionCollection";
            this.m_separatorLineFractionCollection.TabStop = false;
            // 
            // m_PanelFractionCollection
            // 
            this.m_PanelFractionCollection.Controls.Add(this.m_CheckBoxCollectOutsidePeaks);
            this.m_PanelFractionCollection.Controls.Add(this.m_TextBoxCollectPeriod);
            this.m_PanelFractionCollection.Controls.Add(this.m_RangeLabelCollectPeriod);
            this.m_PanelFractionCollection.Controls.Add(this.m_LabelCollectPeriod);
            this.m_PanelFractionCollection.Controls.Add(this.m_RadioButtonFractionCollectionModeByTime);
            this.m_PanelFractionCollection.Controls.Add(this.m_RadioButtonFractionCollectionModeByPeak);
            this.m_PanelFractionCollection.Controls.Add(this.m_RadioButtonFractionCollectionModeOff);
            resources.ApplyResources(this.m_PanelFractionCollection, "m_PanelFractionCollection");
            this.m_PanelFractionCollection.Name = "m_PanelFractionCollection";
            // 
            // m_CheckBoxCollectOutsidePeaks
            // 
            resources.ApplyResources(this.m_CheckBoxCollectOutsidePeaks, "m_CheckBoxCollectOutsidePeaks");
            this.m_CheckBoxCollectOutsidePeaks.Name = "m_CheckBoxCollectOutsidePeaks";
            this.m_CheckBoxCollectOutsidePeaks.UseVisualStyleBackColor = true;
            this.m_CheckBoxCollectOutsidePeaks.CheckedChanged += new System.EventHandler(this.CheckBoxCollectOutsidePeaks_CheckedChanged);
            // 
            // m_TextBoxCollectPeriod
            // 
            resources.ApplyResources(this.m_TextBoxCollectPeriod, "m_TextBoxCollectPeriod");
            this.m_TextBoxCollectPeriod.Name = "m_TextBoxCollectPeriod";
            this.m_TextBoxCollectPeriod.TextChanged += new System.EventHandler(this.TextBoxCollectPeriod_TextChanged);
            this.m_TextBoxCollectPeriod.Validating += new System.ComponentModel.CancelEventHandler(this.TextBoxCollectPeriod_Validating);
            // 
            // m_RangeLabelCollectPeriod
            // 
            resources.ApplyResources(this.m_RangeLabelCollectPeriod, "m_RangeLabelCollectPeriod");
            this.m_RangeLabelCollectPeriod.Name = "m_RangeLabelCollectPeriod";
            this.m_RangeLabelCollectPeriod.SymbolPath = "CollectPeriod";
            // 
            // m_LabelCollectPeriod
            // 
            resources.ApplyResources(this.m_LabelCollectPeriod, "m_LabelCollectPeriod");
            this.m_LabelCollectPeriod.Name = "m_LabelCollectPeriod";
            // 
            // m_RadioButtonFractionCollectionModeByTime
            // 
            resources.ApplyResources(this.m_RadioButtonFractionCollectionModeByTime, "m_RadioButtonFractionCollectionModeByTime");
            this.m_RadioButtonFractionCollectionModeByTime.Name = "m_RadioButtonFractionCollectionModeByTime";
            this.m_RadioButtonFractionCollectionModeByTime.TabStop = true;
            this.m_RadioButtonFractionCollectionModeByTime.UseVisualStyleBackColor = true;
            this.m_RadioButtonFractionCollectionModeByTime.CheckedChanged += new System.EventHandler(this.RadioButtonFractionCollectionModeByTime_CheckedChanged);
            // 
            // m_RadioButtonFractionCollectionModeByPeak
            // 
            resources.ApplyResources(this.m_RadioButtonFractionCollectionModeByPeak, "m_RadioButtonFractionCollectionModeByPeak");
            this.m_RadioButtonFractionCollectionModeByPeak.Name = "m_RadioButtonFractionCollectionModeByPeak";
            this.m_RadioButtonFractionCollectionModeByPeak.TabStop = true;
            this.m_RadioButtonFractionCollectionModeByPeak.UseVisualStyleBackColor = true;
            this.m_RadioButtonFractionCollectionModeByPeak.CheckedChanged += new System.EventHandler(this.RadioButtonFractionCollectionModeByPeak_CheckedChanged);
            // 
            // m_RadioButtonFractionCollectionModeOff
            // 
            resources.ApplyResources(this.m_RadioButtonFractionCollectionModeOff, "m_RadioButtonFractionCollectionModeOff");
            this.m_RadioButtonFractionCollectionModeOff.Name = "m_RadioButtonFractionCollectionModeOff";
            this.m_RadioButtonFractionCollectionModeOff.TabStop = true;
            this.m_RadioButtonFractionCollectionModeOff.UseVisualStyleBackColor = true;
            this.m_RadioButtonFractionCollectionModeOff.CheckedChanged += new System.EventHandler(this.RadioButtonFractionCollectionModeOff_CheckedChanged);
            // 
            // m_SeparatorLineCollectionTimeFrame
            // 
            this.m_SeparatorLineCollectionTimeFrame.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineCollectionTimeFrame.ForeColor = System.Drawing.SystemColors.Desktop;
            this.m_SeparatorLineCollectionTimeFrame.LineColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.m_SeparatorLineCollectionTimeFrame, "m_SeparatorLineCollectionTimeFrame");
            this.m_SeparatorLineCollectionTimeFrame.Name = "m_SeparatorLineCollectionTimeFrame";
            this.m_SeparatorLineCollectionTimeFrame.TabStop = false;
            // 
            // m_PanelCollectionTimeFrame
            // 
            this.m_PanelCollectionTimeFrame.Controls.Add(this.m_RunTimeRangeGridControl);
            this.m_PanelCollectionTimeFrame.Controls.Add(this.m_LabelCollectionTimeFrame);
            resources.ApplyResources(this.m_PanelCollectionTimeFrame, "m_PanelCollectionTimeFrame");
            this.m_PanelCollectionTimeFrame.Name = "m_PanelCollectionTimeFrame";
            // 
            // m_RunTimeRangeGridControl
            // 
            this.m_RunTimeRangeGridControl.EndTimeCellTipText = "The end time of this fraction collection range";
            resources.ApplyResources(this.m_RunTimeRangeGridControl, "m_RunTimeRangeGridControl");
            this.m_RunTimeRangeGridControl.Name = "m_RunTimeRangeGridControl";
            this.m_RunTimeRangeGridControl.StartTimeCellTipText = "The start time of this fraction collection range";
            // 
            // m_LabelCollectionTimeFrame
            // 
            resources.ApplyResources(this.m_LabelCollectionTimeFrame, "m_LabelCollectionTimeFrame");
            this.m_LabelCollectionTimeFrame.Name = "m_LabelCollectionTimeFrame";
            // 
            // GeneralPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GeneralPage";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupBar)).EndInit();
            this.m_PanelFractionCollection.ResumeLayout(false);
            this.m_PanelFractionCollection.PerformLayout();
            this.m_PanelCollectionTimeFrame.ResumeLayout(false);
            this.m_PanelCollectionTimeFrame.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// A helper struct to identify <see cref="ISymbolStep" />s which should be deleted.
        /// </summary>
        private struct PropertyStepDescription
        {
            /// <summary>
            /// Describes one step to write by symbol, stage, time and value; matching against
            /// existing steps uses only symbol, stage and time.
            /// </summary>
            public PropertyStepDescription(ISymbol symbol,
                SeparationMethodStage stageType, MethodTime time, string value)
                : this()
            {
                Symbol = symbol;
                StageType = stageType;
                Time = time;
                StringValue = value;
            }

            public ISymbol Symbol { get; private set; }

            public SeparationMethodStage StageType { get; private set; }

            public MethodTime Time { get; private set; }

            public string StringValue { get; private set; }
        }
    }
}
