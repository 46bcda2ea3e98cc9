// Stand-in for the host kit's CmHelpers flow ramp handlers: follow a pump device's flow handler on a timer. Where
// asked (demo mode), the nominal flow and the solvent parts follow what the host sets (a value at once, a ramp over
// its duration), the actual flow moves toward the nominal flow (0 while the motor is off) at a limited rate, and
// every step is reported by FlowValuesUpdated (which a virtual device's pressure follows). In a preflight, the flow and
// gradient a program sets are kept per time step in the run context's FlowHandlerRunContext (at the flow unit's index),
// with the solvent the program uses; at the end of a batch preflight the batch's use is raised to the consumption modules.
using System;
using System.Collections.Generic;
using System.Threading;
using Mivotor.Chromeleon.Symbols;

namespace CmHelpers
{
    public delegate void FlowUpdatedEventHandler(object sender, FlowUpdatedEventArgs args);

    public class FlowUpdatedEventArgs : EventArgs
    {
        public FlowUpdatedEventArgs(double flowNominal, double flowActual)
        {
            FlowNominal = flowNominal;
            FlowActual = flowActual;
        }

        public double FlowNominal { get; private set; }
        public double FlowActual { get; private set; }
    }

    /// <summary>The solvent a batch will use, per component, as a preflight of the batch works it out.</summary>
    public class ConsumptionCalculationArgs : EventArgs
    {
        public ConsumptionCalculationArgs(double[] eluentConsumptionInBatch, double[] consumptionRateAfterBatch, double totalFlowInBatch)
        {
            EluentConsumptionInBatch = eluentConsumptionInBatch;
            ConsumptionRateAfterBatch = consumptionRateAfterBatch;
            TotalFlowInBatch = totalFlowInBatch;
        }

        public double[] EluentConsumptionInBatch { get; private set; }
        public double[] ConsumptionRateAfterBatch { get; private set; }
        public double TotalFlowInBatch { get; private set; }
    }

    public interface IEluentConsumptionCalculation
    {
        event EventHandler<ConsumptionCalculationArgs> OnBatchPreflightEluentConsumptionUpdate;
    }

    public interface IFlowRampHandler : IEluentConsumptionCalculation
    {
        event FlowUpdatedEventHandler FlowValuesUpdated;
        IIntProperty MotorOnProperty { get; set; }
        IIntProperty CurveProperty { get; set; }
        int[] SolventSelectorMask { get; set; }
        bool UpdateFlowNominal { get; set; }
        bool UpdateFlowActual { get; set; }
        bool UpdateSolventCompositions { get; set; }
        void Connect();
        void Disconnect();
    }

    public delegate IStringProperty SolventNamePropertyCallback(int solventIdx);

    public interface IHPGFlowRampHandler : IFlowRampHandler
    {
        event SolventNamePropertyCallback OnSolventNamePropertyCallback;
        int GetSelectorIndexFromProperty(IIntProperty selector);
    }

    public class FlowRampHandler : IFlowRampHandler
    {
        /// <summary>Steps of the timer (ms), and how far the actual flow moves per second, as a part of the flow range.</summary>
        private const int StepMilliseconds = 200;
        private const double RampPerSecond = 0.5;

        protected readonly IFlowHandler m_FlowHandler;
        private Timer m_Timer;
        private double m_Actual;

        private readonly object m_Lock = new object();
        /// <summary>What the host set last, per property, and when.</summary>
        private readonly System.Collections.Generic.Dictionary<IDoubleProperty, KeyValuePair<RampSegment, DateTime>> m_Targets =
            new System.Collections.Generic.Dictionary<IDoubleProperty, KeyValuePair<RampSegment, DateTime>>();

        private readonly int m_FlowUnitIndex;
        private IIntProperty m_Curve;

        protected FlowRampHandler(IFlowHandler flowHandler, int flowUnitIndex)
        {
            m_FlowHandler = flowHandler;
            m_FlowUnitIndex = flowUnitIndex;
            Follow(flowHandler.FlowNominalProperty);
            foreach (IDoubleProperty component in flowHandler.ComponentProperties)
                Follow(component);
            IDevice device = flowHandler.FlowNominalProperty.Device;
            device.OnPreflightLatch += args => NewTimeStep(Data(args.RunContext), args.RunContext.ProgramTime);
            device.OnPreflightEnd += args => ProgramEnd(args.RunContext);
            device.OnBatchPreflightEnd += BatchPreflightEnd;
        }

        private void Follow(IDoubleProperty property)
        {
            property.OnSetProperty += args => SetTarget(property, new RampSegment(args));
            property.OnSetRamp += args => SetTarget(property, new RampSegment(args));
            property.OnPreflightSetProperty += args => PreflightSet(property, args);
            property.OnPreflightSetRamp += args => PreflightSet(property, args);
        }

        private FlowHandlerPreflightData Data(IRunContext runContext)
        {
            FlowHandlerRunContext context = runContext == null ? null : runContext.CustomData as FlowHandlerRunContext;
            return context == null ? null : context.FlowHandlerPreflightData(m_FlowUnitIndex);
        }

        /// <summary>A program's step sets the flow or a solvent part: it holds from its time step on.</summary>
        private void PreflightSet(IDoubleProperty property, SetPropertyEventArgs args)
        {
            FlowHandlerPreflightData data = Data(args.RunContext);
            if (data == null)
                return;
            RetentionTime time = args.RetentionTime ?? args.RunContext.ProgramTime ?? new RetentionTime(0);
            NewTimeStep(data, time);
            RampSegment segment = new RampSegment(args) { StartTime = time };
            int component = Array.IndexOf(m_FlowHandler.ComponentProperties, property);
            if (component < 0)
                data.m_flowRamp = segment;
            else if (component < data.m_gradientRamps.Length)
            {
                data.m_gradientRamps[component] = segment;
                data.bAtLeastOneSolventSetAtThisTimeStep = true;
            }
        }

        /// <summary>At a new time, the solvent used so far is added up and the time step starts without a solvent set.</summary>
        private void NewTimeStep(FlowHandlerPreflightData data, RetentionTime time)
        {
            if (data == null || time == null || (data.retTimeThisTimestep != null && data.retTimeThisTimestep.HundredthSeconds == time.HundredthSeconds))
                return;
            AddUse(data, time.Minutes);
            data.retTimeThisTimestep = time;
            data.bAtLeastOneSolventSetAtThisTimeStep = false;
        }

        /// <summary>Flow of each component (ml/min) at a time of the program: what the program set, else the pump's values.</summary>
        private double[] FlowsAt(FlowHandlerPreflightData data, double minutes)
        {
            RetentionTime time = new RetentionTime(minutes);
            int n = m_FlowHandler.ComponentProperties.Length;
            double flow = data.m_flowRamp != null ? data.m_flowRamp.ValueAt(time) : m_FlowHandler.FlowNominalProperty.Value ?? 0.0;
            double[] flows = new double[n];
            double rest = 0.0;
            for (int i = 1; i < n; i++)
            {
                RampSegment ramp = i < data.m_gradientRamps.Length ? data.m_gradientRamps[i] : null;
                double part = ramp != null ? ramp.ValueAt(time) : m_FlowHandler.ComponentProperties[i].Value ?? 0.0;
                flows[i] = flow * part / 100.0;
                rest += part;
            }
            flows[0] = flow * Math.Max(0.0, 100.0 - rest) / 100.0;
            return flows;
        }

        /// <summary>Adds the solvent used from m_UsedUntil to the time (midpoints of 1/100 min steps).</summary>
        private void AddUse(FlowHandlerPreflightData data, double minutes)
        {
            if (data.m_Used == null)
                data.m_Used = new double[m_FlowHandler.ComponentProperties.Length];
            int steps = (int)Math.Ceiling((minutes - data.m_UsedUntil) * 100.0);
            double step = steps > 0 ? (minutes - data.m_UsedUntil) / steps : 0.0;
            for (int k = 0; k < steps; k++)
            {
                double[] flows = FlowsAt(data, data.m_UsedUntil + (k + 0.5) * step);
                for (int i = 0; i < flows.Length; i++)
                    data.m_Used[i] += flows[i] * step;
            }
            data.m_UsedUntil = Math.Max(data.m_UsedUntil, minutes);
        }

        /// <summary>The program ends with its last step.</summary>
        private void ProgramEnd(IRunContext runContext)
        {
            FlowHandlerPreflightData data = Data(runContext);
            if (data == null)
                return;
            double end = 0.0;
            foreach (IProgramStep step in runContext.ProgramSteps)
                end = Math.Max(end, step.Retention.Minutes);
            AddUse(data, end);
        }

        /// <summary>The solvent the batch's programs use, and the flow of each component after the last one.</summary>
        private void BatchPreflightEnd(BatchPreflightEventArgs args)
        {
            int n = m_FlowHandler.ComponentProperties.Length;
            double[] used = new double[n];
            double[] after = new double[n];
            double total = 0.0;
            foreach (IBatchEntryPreflight entry in args.BatchPreflight.Entries)
            {
                FlowHandlerPreflightData data = Data(entry.RunContext);
                if (data == null || data.m_Used == null)
                    continue;
                for (int i = 0; i < n; i++)
                {
                    used[i] += data.m_Used[i];
                    total += data.m_Used[i];
                }
                after = FlowsAt(data, data.m_UsedUntil);
            }
            RaiseBatchConsumption(new ConsumptionCalculationArgs(ToChannels(used), ToChannels(after), total));
        }

        /// <summary>Per solvent channel (the eluent consumption modules' index) from per component.</summary>
        protected virtual double[] ToChannels(double[] perComponent)
        {
            return perComponent;
        }

        private void SetTarget(IDoubleProperty property, RampSegment segment)
        {
            lock (m_Lock)
                m_Targets[property] = new KeyValuePair<RampSegment, DateTime>(segment, DateTime.Now);
        }

        /// <summary>Nominal flow and parts follow the values and ramps set (where asked to).</summary>
        private void FollowTargets()
        {
            KeyValuePair<IDoubleProperty, KeyValuePair<RampSegment, DateTime>>[] targets;
            lock (m_Lock)
                targets = System.Linq.Enumerable.ToArray(m_Targets);
            foreach (var target in targets)
            {
                bool isFlow = target.Key == m_FlowHandler.FlowNominalProperty;
                if (isFlow ? !UpdateFlowNominal : !UpdateSolventCompositions)
                    continue;
                RampSegment ramp = target.Value.Key;
                double minutes = ramp.StartTime.Minutes + (DateTime.Now - target.Value.Value).TotalMinutes;
                target.Key.Update(ramp.ValueAt(new RetentionTime(minutes)));
            }
            if (UpdateSolventCompositions && m_FlowHandler.ComponentProperties.Length > 1)
            {
                double rest = 0.0;
                for (int i = 1; i < m_FlowHandler.ComponentProperties.Length; i++)
                    rest += m_FlowHandler.ComponentProperties[i].Value ?? 0.0;
                m_FlowHandler.ComponentProperties[0].Update(Math.Max(0.0, 100.0 - rest));
            }
        }

        public static IFlowRampHandler CreateFlowRampHandler(IFlowHandler flowHandler, int numberOfSolvents, int flowUnitIndex)
        {
            return new FlowRampHandler(flowHandler, flowUnitIndex);
        }

        public event FlowUpdatedEventHandler FlowValuesUpdated;
        public event EventHandler<ConsumptionCalculationArgs> OnBatchPreflightEluentConsumptionUpdate;
        public IIntProperty MotorOnProperty { get; set; }
        public int[] SolventSelectorMask { get; set; }
        public bool UpdateFlowNominal { get; set; }

        /// <summary>The pump's gradient curve: a program's step that sets it is kept as the curve of its time step.</summary>
        public IIntProperty CurveProperty
        {
            get { return m_Curve; }
            set
            {
                m_Curve = value;
                if (value != null)
                    value.OnPreflightSetProperty += args =>
                    {
                        FlowHandlerPreflightData data = Data(args.RunContext);
                        if (data != null)
                            data.nCurveSetAtThisTimeStep = ((SetIntPropertyEventArgs)args).NewValue;
                    };
            }
        }
        public bool UpdateFlowActual { get; set; }
        public bool UpdateSolventCompositions { get; set; }

        public void Connect()
        {
            Disconnect();
            m_Timer = new Timer(state => Step(), null, StepMilliseconds, StepMilliseconds);
        }

        public void Disconnect()
        {
            Timer timer = m_Timer;
            m_Timer = null;
            if (timer != null)
                timer.Dispose();
        }

        /// <summary>One step: the actual flow moves toward the nominal flow (0 with the motor off).</summary>
        public void Step()
        {
            FollowTargets();
            double nominal = m_FlowHandler.FlowNominalProperty.Value ?? 0.0;
            bool motorOn = MotorOnProperty == null || (MotorOnProperty.Value ?? 1) != 0;
            double target = motorOn ? nominal : 0.0;
            if (UpdateFlowActual)
            {
                double maxStep = Math.Max(nominal, 1.0) * RampPerSecond * StepMilliseconds / 1000.0;
                m_Actual = Math.Abs(target - m_Actual) <= maxStep ? target : m_Actual + Math.Sign(target - m_Actual) * maxStep;
                m_FlowHandler.FlowValueProperty.Update(m_Actual);
            }
            else
            {
                m_Actual = m_FlowHandler.FlowValueProperty.Value ?? m_Actual;
            }
            FlowUpdatedEventHandler handler = FlowValuesUpdated;
            if (handler != null)
                handler(this, new FlowUpdatedEventArgs(nominal, m_Actual));
        }

        /// <summary>The solvent a batch preflight worked out is handed to the eluent consumption modules.</summary>
        public void RaiseBatchConsumption(ConsumptionCalculationArgs args)
        {
            EventHandler<ConsumptionCalculationArgs> handler = OnBatchPreflightEluentConsumptionUpdate;
            if (handler != null)
                handler(this, args);
        }
    }

    public class HPGFlowRampHandler : FlowRampHandler, IHPGFlowRampHandler
    {
        private readonly IIntProperty[] m_Selectors;

        /// <summary>An HPG pump has one flow unit here (index 0).</summary>
        private HPGFlowRampHandler(IFlowHandler flowHandler, IIntProperty[] selectors)
            : base(flowHandler, 0)
        {
            m_Selectors = selectors;
        }

        public static IHPGFlowRampHandler CreateHPGFlowRampHandler(IFlowHandler flowHandler, IIntProperty[] selectors, int numberOfSelectors, int numberOfChannels, int numberOfSolvents)
        {
            return new HPGFlowRampHandler(flowHandler, selectors);
        }

        public event SolventNamePropertyCallback OnSolventNamePropertyCallback;

        /// <summary>The channels are A1, B1, A2, B2, A3, B3: each component goes to the channel its selector picks.</summary>
        protected override double[] ToChannels(double[] perComponent)
        {
            double[] channels = new double[3 * perComponent.Length];
            for (int c = 0; c < perComponent.Length && m_Selectors != null && c < m_Selectors.Length; c++)
                if (m_Selectors[c] != null)
                    channels[((m_Selectors[c].Value ?? 1) - 1) * perComponent.Length + c] += perComponent[c];
            return channels;
        }

        /// <summary>The index (0 = A, 1 = B) of a solvent selector property.</summary>
        public int GetSelectorIndexFromProperty(IIntProperty selector)
        {
            if (m_Selectors != null)
                for (int i = 0; i < m_Selectors.Length; i++)
                    if (m_Selectors[i] == selector)
                        return i;
            return -1;
        }

        public IStringProperty SolventNameProperty(int solventIdx)
        {
            SolventNamePropertyCallback callback = OnSolventNamePropertyCallback;
            return callback == null ? null : callback(solventIdx);
        }
    }
}
