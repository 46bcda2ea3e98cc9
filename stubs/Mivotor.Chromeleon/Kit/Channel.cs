// Stand-in for the host program's signal channel (behind IChannel): a device of its own that collects the driver's data points.
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    /// <summary>
    /// Collects a channel's data points in memory under the Ddk lock and prints summaries of them
    /// on the host's output. The constructor makes the channel's properties and its AcqOn and
    /// AcqOff commands. AcqOn clears the points and sets AcquisitionState to 1 before the driver's
    /// handler runs. AcqOff sets it to 0 afterwards, raises OnDataFinished and prints the point
    /// count, the time span and the highest value, scaled by SignalFactor once that holds a double.
    /// The two calculator methods only append a note to Calculations.
    /// </summary>
    public class Channel : Device, IChannel
    {
        private readonly List<DataPoint> m_Data = new List<DataPoint>();
        private bool m_Excluded;

        public Channel(Ddk ddk, string name, string helpText, DoubleType signalType)
            : base(ddk, name, helpText)
        {
            SignalType = signalType;
            SignalFactorProperty = CreateProperty("SignalFactor", "", ddk.CreateDouble(0, double.MaxValue, 12));
            TimeStepFactorProperty = CreateProperty("TimeStepFactor", "", ddk.CreateInt(1, int.MaxValue));
            TimeStepDivisorProperty = CreateProperty("TimeStepDivisor", "", ddk.CreateInt(1, int.MaxValue));
            AcquisitionStateProperty = CreateProperty("AcquisitionState", "", ddk.CreateInt(0, 1));
            AverageProperty = CreateProperty("Average", "", ddk.CreateInt(0, 1));
            StepProperty = CreateProperty("Step", "", ddk.CreateDouble(0, double.MaxValue, 3));
            MaxAutoStepProperty = CreateProperty("MaxAutoStep", "", ddk.CreateDouble(0, double.MaxValue, 3));
            Command on = Add(new Command(this, "AcqOn", ""));
            on.Before = () => { lock (Ddk.Lock) m_Data.Clear(); AcquisitionStateProperty.Update(1); };
            Command off = Add(new Command(this, "AcqOff", ""));
            off.After = () => { AcquisitionStateProperty.Update(0); DataFinished(); };
            AcquisitionOnCommand = on;
            AcquisitionOffCommand = off;
        }

        public DoubleType SignalType { get; private set; }
        public new IDevice Owner { get; private set; }
        public string PhysicalQuantity { get; set; }
        public IDoubleProperty SignalFactorProperty { get; private set; }
        public IIntProperty TimeStepFactorProperty { get; private set; }
        public IIntProperty TimeStepDivisorProperty { get; private set; }
        public IIntProperty AcquisitionStateProperty { get; private set; }
        public IIntProperty AverageProperty { get; private set; }
        public IDoubleProperty StepProperty { get; private set; }
        public IDoubleProperty MaxAutoStepProperty { get; private set; }
        public ICommand AcquisitionOnCommand { get; private set; }
        public ICommand AcquisitionOffCommand { get; private set; }
        public event DataFinishedEventHandler OnDataFinished;

        public bool ExcludeFromSymbolTable
        {
            get { lock (Ddk.Lock) return m_Excluded; }
            set { lock (Ddk.Lock) m_Excluded = value; }
        }

        public override bool Visible { get { return !ExcludeFromSymbolTable; } }

        /// <summary>The points of the last acquisition.</summary>
        public DataPoint[] Data
        {
            get { lock (Ddk.Lock) return m_Data.ToArray(); }
        }

        public new void SetOwner(IDevice owner)
        {
            base.SetOwner(owner);
            Owner = owner;
        }

        public bool NeedsIntegration { get; set; } = true;

        /// <summary>The report calculations the driver asked for on this channel.</summary>
        public string Calculations { get; private set; } = "";

        public void CreatePumpRippleCalculator(double thresholdPressure, double eluentB, double x, double y, int decimalPlaces)
        {
            Calculations += string.Format(System.Globalization.CultureInfo.InvariantCulture, "ripple(threshold {0}) ", thresholdPressure);
        }

        public void CreatePressureChannelLinearityCalculator(double eluentB, double pressureDeviation, int reverseDigits, double maxFlowLimit, double flow, int decimalPlaces, double noiseMultiplier, int maxIterations)
        {
            Calculations += string.Format(System.Globalization.CultureInfo.InvariantCulture, "linearity(flow {0}) ", flow);
        }

        public void UpdateData(DataPoint[] data)
        {
            lock (Ddk.Lock)
                m_Data.AddRange(data);
        }

        public void UpdateData(int index, int[] values)
        {
            lock (Ddk.Lock)
            {
                int time = m_Data.Count == 0 ? 0 : m_Data[m_Data.Count - 1].Time + 1;
                for (int i = 0; i < values.Length; i++)
                    m_Data.Add(new DataPoint(time + index + i, values[i]));
            }
        }

        public void NoMoreData()
        {
            Ddk.Write(Name + ": no more data, " + Summary());
        }

        /// <summary>After AcqOff the host has the channel's data: it tells the driver and shows what it got.</summary>
        private void DataFinished()
        {
            DataFinishedEventHandler handler = OnDataFinished;
            if (handler != null)
                handler(new DataFinishedEventArgs());
            Ddk.Write(Name + ": data finished, " + Summary());
        }

        private string Summary()
        {
            DataPoint[] data = Data;
            if (data.Length == 0)
                return "0 points";
            int max = int.MinValue;
            foreach (DataPoint p in data)
                if (p.Value > max)
                    max = p.Value;
            object factor = ((Property)SignalFactorProperty).Value;
            string signal = factor is double
                ? ((double)factor * max).ToString("F3", CultureInfo.InvariantCulture) + " " + SignalType.Unit
                : max.ToString(CultureInfo.InvariantCulture);
            return string.Format(CultureInfo.InvariantCulture, "{0} points, time {1}..{2}, highest {3}",
                data.Length, data[0].Time, data[data.Length - 1].Time, signal);
        }
    }
}
