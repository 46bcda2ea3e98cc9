/*
 * Builds a pump debug channel from configuration (monitored property, optional index, unit, factor
 * and digits), then updates its value from incoming status packages. A package whose status comes
 * from the monitored property goes to the base handler. Otherwise, a gradient composition response
 * can supply the value for one channel letter.
 */
namespace Brimerel.Vanquish.Pump
{
    using System;
    using System.Linq;
    using Brimerel.Vanquish.Utils;

    internal class VanquishPump_ChannelDebug : VanquishModule_ChannelDebug
    {
        #region //-----Constructors-----
        public VanquishPump_ChannelDebug(string name, string valueToMonitor, string unit, double? signalFactor, int? digits, double? min, double? max, long instrumentMap)
            : base(name, valueToMonitor, unit, signalFactor, digits, min, max, instrumentMap)
        {
        }

        public VanquishPump_ChannelDebug(VanquishPump_ConfigurationParser Cfg, string internalName, long instrumentMap)
        {
            m_channelName = Cfg.ChannelName(internalName);
            string monitor = Cfg.ChannelParameter(internalName, "Monitor", string.Empty);
            // A Monitor entry such as "Prop,2" selects index 2. A non-numeric or empty index after
            // the comma falls back to 0, and an entry with no comma gives -1.
            if (monitor.Contains(","))
            {
                string[] infos = monitor.Split(',');
                m_propertyNameToMonitor = infos[0];
                if (!int.TryParse(infos[1], out m_indexToMonitor))
                {
                    m_indexToMonitor = 0;
                }
            }
            else
            {
                m_propertyNameToMonitor = monitor;
                m_indexToMonitor = -1;
            }
            m_unit = Cfg.ChannelUnit(internalName, string.Empty);
            m_signalFactor = Cfg.ChannelFactor(internalName);
            m_digits = Cfg.ChannelDigits(internalName);
            m_instrumentMap = instrumentMap;
        }
        #endregion //Constructors

        public override void OnStatusChange(VanquishCommPackage package)
        {
            // With no configured property, the channel ignores every package.
            if (string.IsNullOrEmpty(m_propertyNameToMonitor))
            {
                return;
            }
            if ((package != null) && package.HasResponse)
            {
                if (package.IsStatusFromProperty(m_propertyNameToMonitor))
                {
                    base.OnStatusChange(package);

                    return;
                }

                // Only an 11-character name reaches this branch, so position 10 used below is
                // always its last character.
                if ((m_propertyNameToMonitor.Length == 11)
                    && (package.Response.Length > 5)
                    && (m_propertyNameToMonitor[4] == package.Response[5])  //to be from system
                    && m_propertyNameToMonitor.Contains(".Grad")
                    && package.Response.Contains("GradBCD"))  
                {
                    double[] values = VanquishUtilities.GetCompositionFromResponse(package.Response, VanquishPump_Constants.c_gradFactor);
                    // For example, a last letter 'C' (code 67) gives index 2, the third
                    // composition value. A non-uppercase letter falls outside 0–25 and leaves the
                    // current value unchanged.
                    int index = m_propertyNameToMonitor[10] - 65;   //convert A ~ Z to 0 ~ ...
                    if ((index >= 0) && (index <= 25))
                    {
                        // Convert.ToInt32 rounds the scaled composition to the nearest integer,
                        // with ties going to even.
                        m_currentValue = Convert.ToInt32(values[index] * VanquishPump_Constants.c_gradFactor);
                    }
                }
            }
        }
    }
}
