// Stand-in for the Vanquish framework's debug channel: a signal channel that records a device value ("Property[,index]")
// while its acquisition is on, one data point per status of that value.
using System;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils
{
    public class VanquishModule_ChannelDebug : VanquishModule_Base
    {
        protected string m_channelName;
        protected string m_propertyNameToMonitor;
        protected int m_indexToMonitor = -1;
        protected string m_unit;
        protected double? m_signalFactor;
        protected int? m_digits;
        protected double? m_min;
        protected double? m_max;
        protected long m_instrumentMap;
        protected double m_currentValue;
        private IChannel m_Channel;
        private DateTime m_Start;

        public VanquishModule_ChannelDebug()
        {
        }

        public VanquishModule_ChannelDebug(string name, string valueToMonitor, string unit, double? signalFactor, int? digits, double? min, double? max, long instrumentMap)
        {
            m_channelName = name;
            m_propertyNameToMonitor = valueToMonitor;
            m_unit = unit;
            m_signalFactor = signalFactor;
            m_digits = digits;
            m_min = min;
            m_max = max;
            m_instrumentMap = instrumentMap;
        }

        public IChannel Channel { get { return m_Channel; } }

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            ITypeDouble type = driverInfo.DDK.CreateDouble(m_min ?? -1e9, m_max ?? 1e9, m_digits ?? 3);
            type.Unit = m_unit ?? "";
            m_Channel = driverInfo.DDK.CreateChannel(m_channelName, "Debug channel of " + m_propertyNameToMonitor, type);
            m_Channel.SetOwner(owner);
            m_Channel.SignalFactorProperty.Update(m_signalFactor ?? 1.0);
            m_Channel.AcquisitionOnCommand.OnCommand += args => { m_Start = DateTime.Now; m_Channel.AcquisitionStateProperty.Update(1); };
            m_Channel.AcquisitionOffCommand.OnCommand += args => m_Channel.AcquisitionStateProperty.Update(0);
            m_DDKDevice = m_Channel;
        }

        public bool isAcqRunning()
        {
            return m_Channel != null && m_Channel.AcquisitionStateProperty.Value == 1;
        }

        public override void OnStatusChange(VanquishCommPackage package)
        {
            if (package == null || !package.IsStatusFromProperty(m_propertyNameToMonitor))
                return;
            int equals = package.Response.IndexOf('=');
            string[] values = package.Response.Substring(equals + 1).Split(',');
            int index = m_indexToMonitor < 0 ? 0 : m_indexToMonitor;
            double value;
            if (index < values.Length && double.TryParse(values[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                m_currentValue = value;
            if (isAcqRunning())
            {
                int time = (int)((DateTime.Now - m_Start).TotalMilliseconds / 10);
                m_Channel.UpdateData(new[] { new DataPoint(time, (int)m_currentValue) });
            }
        }
    }
}
