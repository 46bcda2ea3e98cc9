/*
 * Simulates a fraction collection run offline by replaying an edited instrument method, and the
 * signals of an injection, through the fraction collection peak detection engine, then turns the
 * engine's text output into audit trail messages. RunSimulation first scans every time step to
 * find when CollectFractions is switched on and off and which device owns it. It then walks the
 * time steps again on a clock of hundredths of a second. At each tick it latches and syncs the
 * engine, applies that device's property and command steps, and feeds signal points whose time has
 * passed. Cancellation through an optional BackgroundWorker is checked for each time step and for
 * each tick. The helpers below resolve the pump flow and needle volume, filter steps by device and
 * parse the engine's message strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.RawData;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Supports the simulation of a fraction collection run. This class
    /// delegates to the fraction collection peak detection engine.
    /// </summary>
    public class FractionCollectionSimulator
    {
        #region Instance Constructor

        /// <summary>
        /// Constructs a new instance of <see cref="FractionCollectionSimulator"/>.
        /// </summary>
        public FractionCollectionSimulator(IEditMethod editMethod, BackgroundWorker backgroundWorker = null)
        {
            // Both values are only stored here; a null edit method makes RunSimulation return an
            // empty list, and a null worker disables cancellation checks.
            m_BackgroundWorker = backgroundWorker;
            m_EditMethod = editMethod;
        }

        #endregion

        #region Private properties which are used during the run. Placed here for convenience.

        /// <summary>
        /// Resolves the nominal flow of the named pump as a single constant value over the [from,
        /// to] method interval, converted to µl/min. It throws ArgumentException when the device or
        /// its Flow cannot be found, when Flow is neither numeric nor a struct with a numeric
        /// Nominal child, or when the flow changes within the interval.
        /// </summary>
        private double PumpFlowFor(MethodTime? from, MethodTime? to, string pumpDeviceName)
        {
            // We'll grab the first constant value representing the flow of the pump, and use the value
            // of the Nominal member, e.g. disregarding any min and max configuration.

            // First let's try the standard naming convention, which is to have the pump device name be a child of
            // System.
            ISymbol pumpFlow = m_EditMethod.SymbolTable.Child(pumpDeviceName + ".Flow");
            // Let's see if this works...
            if (pumpFlow == null)
            {
                // It didn't work, so let's search all device lists for this device. This is a generic method which
                // guarantees we'll get the first device in any of the standard device lists with the given name.
                foreach (ISymbol deviceList in
                    m_EditMethod.SymbolTable.ChildrenOfType(SymbolType.DeviceList))
                {
                    // Device lists are tried in the order ChildrenOfType returns them, and the
                    // loop stops at the first that has a child at "<pumpDeviceName>.Flow".
                    pumpFlow = deviceList.Child(pumpDeviceName + ".Flow");
                    if (pumpFlow != null)
                        break;
                }
            }

            if (pumpFlow == null)
                throw new ArgumentException(Properties.Resources.Cant_determine_pump_flow_as_given_pump_device_name_could_not_be_found,
                    pumpDeviceName);

            // Flow may be numeric itself or a struct; np stays null in the struct case, so the
            // Nominal lookup below fills it.
            INumericProperty np = pumpFlow as INumericProperty;

            // If the Flow is a struct type, its Nominal member is what we're looking for
            // e.g. Flow.Nominal. If Flow isn't a struct type, then no, it is not what we're looking for,
            // and we can't determine the required pump flow.
            var structTypeProvidingNominal = pumpFlow as IStruct;
            if ((np == null) && (structTypeProvidingNominal == null))
                throw new ArgumentException(Properties.Resources.Cant_determine_pump_flow_as_given_pump_device_does_not_have_a_Flow_member, pumpDeviceName);

            if (np == null)
            {
                np = structTypeProvidingNominal.Child("Nominal") as INumericProperty;
                if (np == null)
                    throw new ArgumentException(Properties.Resources.Cant_determine_pump_flow_as_given_pump_device_does_not_have_a_Flow_member, pumpDeviceName);
            }

            // The run time bounds come from the method info and only replace a missing start or
            // end, so a caller may pass one bound and let the other default.
            IEditMethodInfo editMethodInfo = (m_EditMethod as IEditMethodExtensions).EditMethodInfo;

            if (from == null)
                from = editMethodInfo.GetMethodRunTime().From;

            if (to == null)
                to = editMethodInfo.GetMethodRunTime().To;

            // GetConstantValue yields null when the property takes more than one value between the
            // two times; that case, too, ends in an ArgumentException.
            double? flow = m_EditMethod.Queries.GetConstantValue(np, from.Value, to.Value);
            if (flow == null || !flow.HasValue)
                throw new ArgumentException(Properties.Resources.Cant_determine_pump_flow_as_it_is_not_constant_over_method_duration, pumpDeviceName);

            // The engine is given the flow in µl/min whatever unit the pump property declares, so
            // a flow in ml/min of 1.0 becomes 1000.
            flow = GetNormalizedFlow(flow.Value, np);

            return flow.Value;
        }

        /// <summary>
        /// Converts a flow value from the property's default unit, looked up by its localized name,
        /// into µl/min using the physical unit tables.
        /// </summary>
        private static Double GetNormalizedFlow(Double denormalizedFlow,
            INumericProperty pumpFlowProperty)
        {

            double normalizedFlow = denormalizedFlow;
            // The return value of TryConvert is not checked; the method returns whatever
            // TryConvert writes into normalizedFlow.
            Mivotor.Common.PhysicalUnits.TryConvert(
                Mivotor.Common.PhysicalUnits.FindForLocalizedName(pumpFlowProperty.DataType.DefaultUnit),
                Mivotor.Common.PhysicalUnits.Unit.UlPerMin, denormalizedFlow, out normalizedFlow);
            return normalizedFlow;
            
        }

        #endregion

        /// <summary>
        /// Optional worker whose CancellationPending flag stops a long simulation; null when the
        /// caller runs synchronously.
        /// </summary>
        private readonly BackgroundWorker m_BackgroundWorker;
        private readonly IEditMethod m_EditMethod;
        /// <summary>
        /// Start value of the tick counter, meaning "no tick yet"; initial time steps keep the next
        /// tick at this value as well.
        /// </summary>
        private const int INVALID_LONG = Int32.MinValue;
        /// <summary>
        /// Path segment of per channel symbols, followed by a one based number, as in
        /// "DetectionChannel2".
        /// </summary>
        private const string DetectionChannelPrefix = "DetectionChannel";

        /// <summary>
        /// Turns a pending cancellation into an OperationCanceledException, which leaves
        /// RunSimulation and disposes the engine through its using block.
        /// </summary>
        private void CheckCancellation()
        {
            if (m_BackgroundWorker != null && m_BackgroundWorker.CancellationPending)
                throw new OperationCanceledException();
        }

        ///<summary>
        /// Runs the simulation, returning a list of messages generated during the run.
        ///</summary>
        public AuditTrailMessageList RunSimulation(
            IInjection injection
            )
        {
            // The list collects both messages logged here for delay assignments and those parsed
            // from the engine at the end, in that order.
            var messages = new List<AuditTrailMessage>();

            if (m_EditMethod == null)
                return new AuditTrailMessageList(messages);

            // fcStart and fcEnd bound the interval used for the pump flow lookup; fcEnd stays null
            // when fractions are never switched off again, and PumpFlowFor then uses the end of
            // the method run time.
            MethodTime? fcStart = null; // first time step with CollectFractions set to 1
            MethodTime? fcEnd = null;   // time of time step with CollectFractions set to 0

            ISymbol parentDevice = null;

            // The engine is disposed on every exit path, including the early return when no
            // fraction collection is found and a cancellation exception.
            using (var pde = new FractionCollectionPeakDetectionEngine.PeakDetectionEngine(32))
            {
                // First pass: finds the first time with CollectFractions nonzero, the last time after
                // that it is set to zero, and the device that owns the first CollectFractions step.
                foreach (IStage stage in m_EditMethod.Stages)
                {
                    // Only property steps take part in this pass; the time of each step is what
                    // fcStart and fcEnd record.
                    foreach (ITimeStep ts in stage.TimeSteps)
                    {
                        foreach (ISymbolStep step in ts.SymbolSteps)
                        {
                            IPropertyStep property = step as IPropertyStep;
                            if (property != null)
                            {
                                // Non numeric values leave valueByte at 0, so only a numeric
                                // CollectFractions value can start the interval.
                                sbyte valueByte = 0;
                                if (property.SymbolValue is INumericSymbolValue)
                                {
                                    var numericSymbolValue = property.SymbolValue as INumericSymbolValue;
                                    // A numeric step with no value is skipped entirely, so it can
                                    // neither start nor end the interval nor set the parent
                                    // device.
                                    if (numericSymbolValue.Value.HasValue == false)
                                        continue;
                                    // The double is cast to sbyte, so 1.0 gives 1 and 0.0 gives 0;
                                    // the cast truncates any fraction toward zero.
                                    valueByte = (sbyte)numericSymbolValue.Value.Value;
                                }
                                if (property.Symbol.Name == "CollectFractions") // start and end always contain the same value here
                                {
                                    // Only the first nonzero step sets the start; later nonzero
                                    // steps leave it unchanged.
                                    if ((valueByte != 0) && (fcStart == null))
                                        fcStart = ts.Time;
                                    // Every zero step after the start overwrites fcEnd, so the
                                    // last one wins; for steps on, off, on, off at 1, 2, 3 and 4
                                    // minutes the interval is 1 to 4 minutes.
                                    if ((valueByte == 0) && (fcStart != null))
                                        fcEnd = ts.Time;
                                    // The parent device is taken from the first CollectFractions
                                    // step seen, whatever its value, and later filters all steps
                                    // of the replay by it.
                                    if (parentDevice == null)
                                        parentDevice = property.Symbol.Parent;
                                }
                                continue;
                            }
                        }
                    }
                }

                // Without any nonzero CollectFractions step no replay happens and an empty message
                // list is returned.
                if (fcStart == null)
                {
                    return new AuditTrailMessageList(messages);
                }

                // The dictionaries below share one signal index, assigned as 0, 1, 2 in the order
                // channel names are first matched, so the loops can count from zero to
                // signalDict.Count.
                var lastTime = MethodTime.Minimum;
                // Ticks count hundredths of a second; the counter starts at the invalid value so
                // the first time step is processed before any real time is reached.
                var currentTick = INVALID_LONG;
                var signalDict = new Dictionary<string, int>(); // holds the index for every signal
                var chlInexDict = new Dictionary<int, int>(); // maps a key (index) to a channel index
                // Despite its name, each entry holds the index of the next point to read from the
                // signal, or -1 once every point has been fed.
                var reamingDict = new Dictionary<int, int>(); // holds number of remaining scans for every signal
                var currentDataPointDict = new Dictionary<int, DataPoint>(); // holds the next datapoint for charting every signal
                var signalObjectDict = new Dictionary<int, ISignal>(); // holds a signal object for every signal      

                // The sample start and needle volume are sent at the invalid tick, before any time
                // step is applied.
                pde.DoBroadcastSamplestart(currentTick);
                // GetNeedleVolume gives 0.0 when the device has no usable NeedleVolume, and the
                // engine receives it as float.
                pde.SetNeedleVolume(currentTick, (float)GetNeedleVolume(parentDevice));

                foreach (IStage stage in m_EditMethod.Stages)
                {
                    foreach (ITimeStep ts in stage.TimeSteps)
                    {
                        // Cancellation is checked once per time step here and once per tick inside
                        // the loop below.
                        CheckCancellation();
                        lastTime = ts.Time;

                        var nextTick = INVALID_LONG;
                        // Initial steps keep nextTick at the invalid value, so the tick loop does
                        // not run for them; other steps are converted from seconds, for example
                        // 1.5 min = 90 s becomes tick 9000.
                        if (!lastTime.IsInitial)
                        {
                            nextTick = (int)(lastTime.Seconds * 100.0);
                        }
                        // After one step handled at the invalid tick the counter has been
                        // incremented to the invalid value plus one; it then jumps straight to the
                        // time of the next step instead of counting up from Int32.MinValue, for
                        // example to 0 for a step at the start of the run.
                        if (currentTick == INVALID_LONG + 1)
                            currentTick = nextTick;

                        // Advances the engine tick by tick up to the time of this step, so each
                        // tick in between gets its latch, sync and signal points.
                        while (currentTick < nextTick)
                        {
                            CheckCancellation();
                            // holds the current time (tick count)
                            // The latch function makes sure that previously FDA-assigned properties are now
                            // consumed. Any method property assigned between NOW and currentTick+1 will be looked
                            // at at currentTick+1.
                            pde.DoLatch(currentTick);
                            // Sync follows latch on every tick, the same order used after the
                            // step's properties are applied below.
                            pde.DoSync(currentTick);
                            // The StartRun stage change is broadcast only on the tick whose value
                            // is exactly 0.
                            if (currentTick == 0)
                            {
                                string method = "StartRun";
                                pde.DoBroadcastStageChanged(currentTick, method);
                            }
                            if (currentTick > 0)
                            {
                                // Signal points are fed only from tick 1 on; points before that
                                // are fed once tick 1 is reached, as the loop catches up on all
                                // earlier points.
                                for (int i = 0; i < signalDict.Count; i++)
                                {
                                    if (reamingDict[i] == -1)
                                        continue;
                                    // X is in minutes and X*60*100 turns it into ticks, so a point
                                    // at 0.01 min (tick 60) is fed on tick 61; only points
                                    // strictly earlier than the current tick are fed.
                                    while (currentDataPointDict[i].X*60.0*100.0 < currentTick)
                                    {
                                        // feed every signal for current tick
                                        pde.AddPoint(chlInexDict[i],
                                            currentDataPointDict[i].X,
                                            currentDataPointDict[i].Y);

                                        reamingDict[i]++;

                                        // signal completed, mark with -1
                                        if (reamingDict[i] >= signalObjectDict[i].SignalReader.Count)
                                        {
                                            reamingDict[i] = -1;

                                            break;
                                        }

                                        currentDataPointDict[i] =
                                            signalObjectDict[i].SignalReader[reamingDict[i]];
                                    }
                                }
                            }

                            // The counter ends equal to nextTick, the tick at which this step's
                            // own properties are applied.
                            ++currentTick;
                        }


                        // Latches once more at the step's own tick, so the assignments below count
                        // as made between this tick and the next.
                        pde.DoLatch(currentTick);

                        foreach (ISymbolStep step in ts.SymbolSteps)
                        {
                            // Steps for other devices are ignored; a step counts when its symbol's
                            // parent or grandparent is the device found in the first pass.
                            if (!BelongsToDevice(step.Symbol, parentDevice))
                                continue;

                            // Index 0 is also used for symbols outside any detection channel, such
                            // as device wide properties.
                            int detectionChannelIndex = 0;
                            if (step.Symbol.Path.Contains(DetectionChannelPrefix))
                            {
                                var pieces = step.Symbol.Path.Split('.');
                                for (int i = 0; i < pieces.Length; i++)
                                {
                                    string piece = pieces[i];
                                    int result;
                                    // The one based number after the prefix becomes a zero based
                                    // index, so "DetectionChannel3" gives 2; when several segments
                                    // match, the last one wins, and a segment with no number after
                                    // the prefix is skipped.
                                    if (piece.StartsWith(DetectionChannelPrefix)
                                        && Int32.TryParse(piece.Remove(0, DetectionChannelPrefix.Length),
                                                          NumberStyles.Integer,
                                                          CultureInfo.InvariantCulture,
                                                          out result))
                                    {
                                        detectionChannelIndex = result - 1;
                                    }
                                }
                            }

                            ICommandStep commandStep = step as ICommandStep;
                            if (commandStep != null)
                            {
                                switch (commandStep.Symbol.Name)
                                {
                                    case "ManualFracStart":
                                        // A manual fraction start or end applies to the whole
                                        // device, so no channel index is passed.
                                        pde.ExecManualFracStart(currentTick); // doSync not necessary here
                                        break;
                                    case "ManualTubeChange":
                                        // A tube change under a detection channel is sent with
                                        // that channel's index; one on the device itself uses the
                                        // overload without a channel.
                                        if (step.Symbol.Path.Contains(DetectionChannelPrefix))
                                            pde.ExecManualTubeChange(detectionChannelIndex, currentTick);
                                        else
                                            pde.ExecManualTubeChange(currentTick); // doSync not necessary here
                                        break;
                                    case "ManualFracEnd":
                                        pde.ExecManualFracEnd(currentTick);
                                        break;
                                    case "ManualPeakStart":
                                        // Manual peak starts and ends always name a channel; for a
                                        // symbol outside any channel this is index 0.
                                        pde.ExecManualPeakStart(detectionChannelIndex, currentTick);
                                        break;
                                    case "ManualPeakEnd":
                                        pde.ExecManualPeakEnd(detectionChannelIndex, currentTick);
                                        break;
                                    default:
                                        break;
                                }
                            }

                            IPropertyStep property = step as IPropertyStep;
                            if (property != null)
                            {
                                // Each value is derived once in every form the cases below might
                                // need; a value that is not numeric leaves all three at 0.
                                sbyte valueByte = 0;
                                float valueFloat = 0f;
                                int valueInt = 0;

                                var numericSymbolValue = property.SymbolValue as INumericSymbolValue;
                                if (numericSymbolValue != null)
                                {
                                    var value = numericSymbolValue.Value;
                                    // A numeric step with no value ends handling of this step,
                                    // including any command handling already done above.
                                    if (value.HasValue == false)
                                        continue;
                                    valueByte = (sbyte)numericSymbolValue.Value.Value;
                                    valueFloat = (float)numericSymbolValue.Value.Value;
                                    // Each cast truncates toward zero, so 3.7 gives 3 for integer
                                    // properties and keeps 3.7 for float ones.
                                    valueInt = (int)numericSymbolValue.Value.Value;
                                }

                                string valueString = string.Empty;
                                var symbolValue = property.SymbolValue as IStringSymbolValue;
                                if (symbolValue != null)
                                {
                                    // A string step with a null or empty value is skipped, so it
                                    // never reaches the engine.
                                    if (string.IsNullOrEmpty(symbolValue.Value))
                                        continue;
                                    valueString = symbolValue.Value;
                                }

                                switch (property.Symbol.Name)
                                {
                                    case "CollectFractions":
                                        pde.SetCollectFractions(currentTick, valueByte);
                                        break;
                                    case "CollectOutsidePeaks":
                                        pde.SetCollectOutside(currentTick, valueByte);
                                        break;
                                    case "CollectPeriod":
                                        pde.SetCollectPeriod(currentTick, valueFloat);
                                        break;
                                    case "DelayVolume":
                                        pde.SetDelayVolume(currentTick, valueFloat);
                                        // Only the two delay assignments are also logged here as
                                        // PropertyChanged messages, besides being passed to the
                                        // engine.
                                        LogPropertyAssignment(messages, "DelayVolume", valueFloat);
                                        break;
                                    case "DelayTime":
                                        pde.SetDelayTime(currentTick, valueFloat);
                                        LogPropertyAssignment(messages, "DelayTime", valueFloat);
                                        break;
                                    case "PumpDevice":
                                        pde.SetPumpDevice(currentTick, valueString);
                                        // Selecting a pump also resolves its flow over the
                                        // collection interval found in the first pass; an unknown
                                        // pump, or a flow that is not constant over that interval,
                                        // raises ArgumentException out of the simulation.
                                        pde.SetPumpFlow(PumpFlowFor(fcStart, fcEnd, valueString));
                                        break;
                                    case "TubePosition":
                                        pde.SetTubePosition(currentTick, valueInt);
                                        break;
                                    case "TubeMaxVolume":
                                        pde.SetTubeMaxVolume(currentTick, valueFloat);
                                        break;
                                    case "TotalNumberOnRacks":
                                        pde.SetTotalNumberOnRacks(currentTick, valueInt);
                                        break;
                                    case "TotalNumberInstalled":
                                        pde.SetTotalNumberInstalled(currentTick, valueInt);
                                        break;
                                    case "TubeWrapping":
                                        pde.SetTubeWrapping(currentTick, valueByte);
                                        break;
                                    case "ChannelEvaluation":
                                        pde.SetChannelEvaluation(currentTick, valueByte);
                                        break;
                                    case "MaxTubesPerFraction":
                                        pde.SetTubeMaxPerFraction(currentTick, valueInt);
                                        break;
                                    case "TubeChangeDuration":
                                        pde.SetTubeChangeDuration(currentTick, valueFloat);
                                        break;
                                    case "Name":
                                        // The channel name is always passed to the engine; it also
                                        // links the channel to the injection signal of the same
                                        // name.
                                        pde.SetChlName(detectionChannelIndex, currentTick, valueString);
                                        string signalName = valueString;

                                        // add pde foreach signal
                                        if (signalDict.ContainsKey(signalName) == false &&
                                            injection.Signals.ContainsKey(signalName))
                                        {
                                            // The next free index equals the current count,
                                            // keeping all the index keyed dictionaries dense from
                                            // 0.
                                            int signalIndex = signalDict.Count;

                                            signalDict.Add(signalName, signalIndex);
                                            chlInexDict.Add(signalIndex, detectionChannelIndex);

                                            ISignal signal = injection.Signals[signalName];
                                            signalObjectDict.Add(signalIndex, signal);
                                            reamingDict.Add(signalIndex, 0);
                                            currentDataPointDict.Add(signalIndex, signal.SignalReader[0]);
                                        }
                                        break;
                                    case "Group":
                                        pde.SetChlGroup(detectionChannelIndex, currentTick, valueString);
                                        break;
                                    case "OffsetTime":
                                        pde.SetRtOffset(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "OffsetVolume":
                                        pde.SetVolOffset(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakStartThreshold":
                                        pde.SetPeakStartThreshold(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakStartSlope":
                                        pde.SetPeakStartSlope(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakStartCurve":
                                        pde.SetPeakStartCurve(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakStartTrueTime":
                                        pde.SetPeakStartTrueTime(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakMaxSlope":
                                        pde.SetPeakMaxSlope(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakMaxTrueTime":
                                        pde.SetPeakMaxTrueTime(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakEndThreshold":
                                        pde.SetPeakEndThreshold(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakEndSlope":
                                        pde.SetPeakEndSlope(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakEndCurve":
                                        pde.SetPeakEndCurve(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "ThresholdNoPeakEnd":
                                        pde.SetThresholdNoPeakEnd(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "ThresholdDoNotResolve":
                                        pde.SetThresholdDoNotResolve(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "PeakEndTrueTime":
                                        pde.SetPeakEndTrueTime(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "BaselineDrift":
                                        pde.SetBaselineDrift(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "BaselineOffset":
                                        pde.SetBaselineOffset(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    case "DerivStep":
                                        pde.SetDerivStep(detectionChannelIndex, currentTick, valueFloat);
                                        break;
                                    default:
                                        continue;
                                }
                            }
                        }

                        // Sync after the step's assignments lets the engine take up the new values
                        // at this tick.
                        pde.DoSync(currentTick);
                        if (currentTick == 0)
                        {
                            pde.DoBroadcastStageChanged(currentTick, "StartRun");
                        }

                        // Signal points up to this tick are fed after the new settings are in
                        // place, with the same minute to tick conversion as in the tick loop.
                        if (currentTick > 0)
                        {
                            for (int i = 0; i < signalDict.Count; i++)
                            {
                                if (reamingDict[i] == -1)
                                    continue;
                                while (currentDataPointDict[i].X*60.0*100.0 < currentTick)
                                {
                                    // feed every signal for current tick
                                    pde.AddPoint(chlInexDict[i],
                                        currentDataPointDict[i].X,
                                        currentDataPointDict[i].Y);

                                    reamingDict[i]++;

                                    // signal completed, mark with -1
                                    if (reamingDict[i] >= signalObjectDict[i].SignalReader.Count)
                                    {
                                        reamingDict[i] = -1;

                                        break;
                                    }

                                    currentDataPointDict[i] =
                                        signalObjectDict[i].SignalReader[reamingDict[i]];
                                }
                            }
                        }

                        // Moves past the step's tick so the next step's tick loop starts one tick
                        // later and the step's tick is not processed twice.
                        ++currentTick;
                    }
                }

                // The sample end is broadcast at the tick after the last step, and only after that
                // are the engine's collected messages read.
                pde.DoBroadcastSampleend(currentTick);
                // The engine returns all messages in one string separated by '*'; empty pieces,
                // such as one after a trailing separator, are dropped.
                string[] messageStrings = pde.GetMessages().Split('*');
                foreach (string message in messageStrings)
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        messages.Add(AuditTrailMessageFromString(message));
                    }
                }
            }

            return new AuditTrailMessageList(messages);
        }


        /// <summary>
        /// Returns the current value of the device's numeric NeedleVolume child, or 0.0 when there
        /// is no device, no such numeric child, or no value.
        /// </summary>
        private double GetNeedleVolume(ISymbol parentDevice)
        {
            if (parentDevice != null)
            {
                var needleVolume = parentDevice.Child("NeedleVolume") as INumericProperty;
                if (needleVolume != null)
                    if (needleVolume.Value.HasValue)
                        return needleVolume.Value.Value;
            }
            return 0.0;
        }

        /// <summary>
        /// Accepts a symbol whose parent or grandparent is the device, which covers a property on
        /// the device itself and one on a channel below it, such as a channel's Name.
        /// </summary>
        private static bool BelongsToDevice(ISymbol symbol, ISymbol parentDevice)
        {
            var property = symbol.Parent;
            if (property == parentDevice)
                return true;
            // The null conditional stops a symbol without a parent from throwing here.
            var command = property?.Parent;
            if (command == parentDevice)
                return true;

            return false;
        }

        /// <summary>
        /// Records a float assignment as a PropertyChanged message with the value written in
        /// invariant culture, so 1.5 becomes "1.5" on any locale.
        /// </summary>
        private void LogPropertyAssignment(List<AuditTrailMessage> messages, string propertyName, float newFloatValue)
        {
            var auditTrailMessage = new AuditTrailMessage();
            auditTrailMessage.PropertyName = propertyName;
            auditTrailMessage.PropertyValue = newFloatValue.ToString(CultureInfo.InvariantCulture);
            auditTrailMessage.Category = AuditTrailMessageCategory.PropertyChanged;
            messages.Add(auditTrailMessage);
        }

        /// <summary>
        /// Adds an Error category message at Error level with the given text to the list passed in.
        /// </summary>
        internal static void LogError(List<AuditTrailMessage> messages, string error)
        {
            var auditTrailMessage = new AuditTrailMessage();
            auditTrailMessage.Category = AuditTrailMessageCategory.Error;
            auditTrailMessage.Level = AuditLevel.Error;
            auditTrailMessage.Message = error;
            messages.Add(auditTrailMessage);
        }

        /// <summary>
        /// Parses one engine message whose fields are separated by backslashes; the field count
        /// selects the layout: 2 for a coded text, 4 for a coded property value with unit, 8 for
        /// fraction info. Other counts, and codes not listed, give a message with default fields.
        /// </summary>
        private AuditTrailMessage AuditTrailMessageFromString(string aMessage)
        {
            var returnMessage = new AuditTrailMessage();

            String[] temp = aMessage.Split('\\');
            if (temp.GetLength(0) == 2)
            {
                // The first field must parse as an unsigned integer; each listed code fixes the
                // category and level, and the second field becomes the message text.
                switch (uint.Parse(temp[0]))
                {
                    case 34734355:
                        returnMessage.Category = AuditTrailMessageCategory.Info;
                        returnMessage.Level = AuditLevel.Info;
                        returnMessage.Message = temp[1];
                        break;
                    case 1108480084:
                        returnMessage.Category = AuditTrailMessageCategory.Info;
                        returnMessage.Level = AuditLevel.Info;
                        returnMessage.Message = temp[1];
                        break;
                    case 1108480085:
                        returnMessage.Category = AuditTrailMessageCategory.Info;
                        returnMessage.Level = AuditLevel.Info;
                        returnMessage.Message = temp[1];
                        break;
                    case 2182217988:
                        returnMessage.Category = AuditTrailMessageCategory.Warning;
                        returnMessage.Level = AuditLevel.Warning;
                        returnMessage.Message = temp[1];
                        break;
                    case 2182218002:
                        returnMessage.Category = AuditTrailMessageCategory.Error;
                        returnMessage.Level = AuditLevel.Error;
                        returnMessage.Message = temp[1];
                        break;
                    case 3255959814:
                        returnMessage.Category = AuditTrailMessageCategory.Error;
                        returnMessage.Level = AuditLevel.Error;
                        returnMessage.Message = temp[1];
                        break;
                    case 3255959821:
                        returnMessage.Category = AuditTrailMessageCategory.Error;
                        returnMessage.Level = AuditLevel.Error;
                        returnMessage.Message = temp[1];
                        break;
                }
            }
            else if (temp.GetLength(0) == 4)
            {
                // Both listed codes give a PropertyValue message built from name, value and unit
                // in fields two to four.
                switch (uint.Parse(temp[0]))
                {
                    case 19726376:
                    case 19726409:
                        returnMessage.Category = AuditTrailMessageCategory.PropertyValue;
                        returnMessage.PropertyName = temp[1];
                        returnMessage.PropertyValue = temp[2];
                        returnMessage.PropertyUnit = temp[3];
                        break;
                }
            }
            else if (temp.GetLength(0) == 8) // fraction info
            {
                returnMessage.Category = AuditTrailMessageCategory.FractionInfo;

                // Numeric fields are parsed in invariant culture, so decimals in the engine text
                // use a dot.
                returnMessage.FractionID = Int32.Parse(temp[0], CultureInfo.InvariantCulture);

                if (!string.IsNullOrEmpty(temp[1]))
                {
                    // The position is the part before the first '#'; the whole field is then
                    // passed to Deserialize, which keeps only the parts that split into three '/'
                    // fields.
                    var splittedTemp = temp[1].Split('#');
                    returnMessage.FractionPosition = splittedTemp[0];
                    returnMessage.PeakDetectorInfos = Deserialize(temp[1]);
                }

                returnMessage.FractionVolume = Double.Parse(temp[2], CultureInfo.InvariantCulture);
                returnMessage.MaximumVolume = Double.Parse(temp[3], CultureInfo.InvariantCulture);

                returnMessage.FractionStartTime = Double.Parse(temp[4], CultureInfo.InvariantCulture);
                returnMessage.FractionEndTime = Double.Parse(temp[5], CultureInfo.InvariantCulture);

                // Fields seven and eight are integers cast straight to FractionTriggerReason.
                returnMessage.FractionStartReason = (FractionTriggerReason)Int32.Parse(temp[6], CultureInfo.InvariantCulture);
                returnMessage.FractionEndReason = (FractionTriggerReason)Int32.Parse(temp[7], CultureInfo.InvariantCulture);
            }

            return returnMessage;
        }

        /// <summary>
        /// Splits on '#' and builds one entry from each part with exactly three '/' fields: device
        /// name, delay time and detected flag. For "A1#UV/0.5/true" only the "UV" part yields an
        /// entry, with delay 0.5 and detected true.
        /// </summary>
        private static PeakDetectorFractionInfo[] Deserialize(string serialized)
        {
            var list = new List<PeakDetectorFractionInfo>();

            if (!string.IsNullOrEmpty(serialized))
            {
                var all = serialized.Split(new[] { '#' });

                foreach (var item in all)
                {
                    var subItems = item.Split(new[] { '/' });
                    if (subItems.GetLength(0) == 3)
                    {
                        var detector = new PeakDetectorFractionInfo();
                        detector.PeakDetectorDeviceName = subItems[0];
                        detector.DelayTime = Double.Parse(subItems[1], CultureInfo.InvariantCulture);
                        // The flag is true when the field contains the text "true" anywhere, and
                        // the match is case sensitive.
                        detector.PeakDetected = subItems[2].Contains("true");
                        list.Add(detector);
                    }
                }
            }

            // An empty or null input gives an empty array rather than null.
            return list.ToArray();
        }
    }
}
