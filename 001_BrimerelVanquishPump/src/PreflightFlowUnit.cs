/*
 * Holds small data records for pump flow handling: a pair of nullable pressure limits with boolean
 * flags, a stored audit-log entry that can later be sent to a device, and a flow/pressure
 * footprint given as two flow/pressure pairs.
 */
using System;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump
{
    internal class PreflightFlowUnit
    {
        // Upper and lower pressure limits
        internal Nullable<double> currentUpperPressLimit = null;
        internal Nullable<double> currentLowerPressLimit = null;

        internal bool lowerLimitSetThisTimeStamp = false;
        internal bool upperLimitSetThisTimeStamp = false;

		internal bool issuedPressureError = false;
		internal bool issuedFootprintErrorFlow = false;
		internal bool issuedFootprintErrorPress = false;
		internal bool issuedDoubleFlowError = false;
    }

    internal class LogEquateNameUpdates
    {
        private string m_fullPropName;
        private string m_newValue;
        private AuditLevel m_level;
        private RetentionTime m_retTime;

        internal LogEquateNameUpdates(string name, string value, AuditLevel level, RetentionTime retTime)
        {
            m_fullPropName = name;
            m_newValue = value;
            m_level = level;
            m_retTime = retTime;
        }

        /// <summary>
        /// Sends one audit entry with the stored retention time, level, property name and value; it
        /// does nothing when the device is null or the name is null or empty.
        /// </summary>
        internal void SendLogMessageToDevice(IDevice dev)
        {
            if (dev != null)
            {
                if (!String.IsNullOrEmpty(m_fullPropName))
                {
                    dev.AuditSetProperty(m_retTime, m_level, m_fullPropName, m_newValue);
                }
            }
        }
    }

    internal class PressFlowFootprintDefinition
    {
        internal double m_FlowEndMaxPress;
        internal double m_MaxPress;

        internal double m_FlowStartMinPress;
        internal double m_MinPress;

        /// <summary>
        /// The first flow/pressure pair fills the flow-end and maximum-pressure fields, and the
        /// second pair fills the flow-start and minimum-pressure fields.
        /// </summary>
        internal PressFlowFootprintDefinition(double f1, double p1, double f2, double p2)
        {
            m_FlowEndMaxPress = f1;
            m_MaxPress = p1;

            m_FlowStartMinPress = f2;
            m_MinPress = p2;
        }
    }
} // Namespace
