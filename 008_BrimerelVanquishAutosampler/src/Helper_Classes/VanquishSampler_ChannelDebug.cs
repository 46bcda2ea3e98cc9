using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler
{
    /// <summary>
    /// A debug channel of the sampler: records the device value its configuration names ("Monitor": Property[,index]),
    /// as the pump's debug channels do; the channel's name is given the device's prefix.
    /// </summary>
    internal class VanquishSampler_ChannelDebug : VanquishModule_ChannelDebug
    {
        public VanquishSampler_ChannelDebug(SamplerConfigurationParser cfg, string internalName, string devNamePrefix, long instrumentMap)
        {
            m_channelName = devNamePrefix + cfg.ChannelName(internalName);
            string monitor = cfg.ChannelParameter(internalName, "Monitor", string.Empty);
            int comma = monitor.IndexOf(',');
            m_propertyNameToMonitor = comma < 0 ? monitor : monitor.Substring(0, comma);
            if (comma < 0 || !int.TryParse(monitor.Substring(comma + 1), out m_indexToMonitor))
                m_indexToMonitor = comma < 0 ? -1 : 0;
            m_unit = cfg.ChannelUnit(internalName, string.Empty);
            m_signalFactor = cfg.ChannelFactor(internalName);
            m_digits = cfg.ChannelDigits(internalName);
            m_instrumentMap = instrumentMap;
        }
    }
}
