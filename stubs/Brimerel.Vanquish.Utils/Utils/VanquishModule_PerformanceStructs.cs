// Stand-in for the Vanquish framework's predictive-performance structs: a struct "structName" whose Value follows a
// device counter (raw / factor), with its limits, the date of the last change and a reset command sent to the device.
using System;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils
{
    public struct PerformanceCounterConfig
    {
        public string wearPart;
        public string checkedPropertyInternalName;
        /// <summary>Device counts per unit of the struct's value (0: 1).</summary>
        public double factor;
        public string lastDateHelp;
        public string lastDateName;
        public string resetCmdHelp;
        public string resetCmdInternalName;
        public string resetCmdName;
        public string structHelp;
        public string structInternalName;
        public string structName;
        public PredPerfCounterType type;
        public bool canUpdateLimits;
        public string serviceIdentifier;
    }

    /// <summary>The configuration of an interval struct: the counter's fields, and the text added to its warning.</summary>
    public struct PerformanceIntervalConfig
    {
        public string wearPart;
        public string checkedPropertyInternalName;
        public double factor;
        public string lastDateHelp;
        public string lastDateName;
        public string resetCmdHelp;
        public string resetCmdInternalName;
        public string resetCmdName;
        public string structHelp;
        public string structInternalName;
        public string structName;
        public PredPerfCounterType type;
        public bool canUpdateLimits;
        public string serviceIdentifier;
        public string additionalMessage;

        internal PerformanceCounterConfig AsCounter()
        {
            return new PerformanceCounterConfig
            {
                wearPart = wearPart, checkedPropertyInternalName = checkedPropertyInternalName, factor = factor,
                lastDateHelp = lastDateHelp, lastDateName = lastDateName, resetCmdHelp = resetCmdHelp,
                resetCmdInternalName = resetCmdInternalName, resetCmdName = resetCmdName, structHelp = structHelp,
                structInternalName = structInternalName, structName = structName, type = type,
                canUpdateLimits = canUpdateLimits, serviceIdentifier = serviceIdentifier,
            };
        }
    }

    public enum PredPerfCounterType
    {
        Manual = 0,
        Automatic = 1,
        WarnAndError = 2,
        Count = 3,
        Hours = 4,
    }

    public class VanquishModule_LimitStruct : VanquishModule_Base
    {
        protected readonly PerformanceCounterConfig m_Config;
        private readonly AuditLevel m_AuditLevel;
        private readonly IDataType m_Type;
        private IStruct m_Struct;
        private Vanquish_PropertyDouble m_Value;
        private Vanquish_PropertyDouble m_Limit;
        private Vanquish_PropertyDouble m_Warning;
        private IStringProperty m_LastDate;

        public VanquishModule_LimitStruct(PerformanceCounterConfig config, AuditLevel auditLevel, IDataType type)
        {
            m_Config = config;
            m_AuditLevel = auditLevel;
            m_Type = type;
        }

        /// <summary>The struct has a grace period after its limit, an operator, is a qualification or a service interval.</summary>
        public bool HasGrace { get; set; }
        public bool HasOperator { get; set; }
        public bool IsQualification { get; set; }
        public bool IsService { get; set; }

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            m_Struct = owner.CreateStruct(m_Config.structName, m_Config.structHelp);
            ITypeDouble type = m_Type as ITypeDouble ?? driverInfo.DDK.CreateDouble(0, 1e9, 3);
            m_Value = new Vanquish_PropertyDouble(m_Struct.CreateStandardProperty(StandardPropertyID.Value, type));
            m_Value.Property.AuditLevel = m_AuditLevel;
            m_Value.InitSymbol(commLink, m_Config.checkedPropertyInternalName, true, 0.0, m_Config.factor);
            m_Limit = new Vanquish_PropertyDouble(m_Struct.CreateStandardProperty(StandardPropertyID.ErrorLimit, type));
            m_Limit.InitSymbol(commLink, m_Config.structInternalName, 4, !m_Config.canUpdateLimits && false, 0.0, m_Config.factor);
            m_Warning = new Vanquish_PropertyDouble(m_Struct.CreateStandardProperty(StandardPropertyID.WarningLimit, type));
            m_Warning.InitSymbol(commLink, m_Config.structInternalName, 5, false, 0.0, m_Config.factor);
            m_Struct.DefaultGetProperty = m_Value.Property;
            m_Properties.Add(m_Value);
            m_Properties.Add(m_Limit);
            m_Properties.Add(m_Warning);
            if (m_Config.lastDateName != null)
                m_LastDate = owner.CreateProperty(m_Config.lastDateName, m_Config.lastDateHelp, driverInfo.DDK.CreateString(64));
            else if (m_Config.checkedPropertyInternalName == null)
            {
                // An interval (no counter): the struct reads as the date of its last reset, its Value is the time since.
                m_LastDate = m_Struct.CreateProperty("LastDate", m_Config.structHelp, driverInfo.DDK.CreateString(64));
                m_Struct.DefaultGetProperty = m_LastDate;
            }
            if (!string.IsNullOrEmpty(m_Config.resetCmdName))
            {
                ICommand reset = owner.CreateCommand(m_Config.resetCmdName, m_Config.resetCmdHelp);
                reset.OnCommand += args => commLink.TaskSend(new VanquishCommPackage(m_Config.resetCmdInternalName, OnReset));
            }
        }

        private void OnReset(VanquishCommPackage cmd)
        {
            if (cmd.Result != ECommunicationResults.Success)
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
        }

        public override void OnStatusChange(VanquishCommPackage package)
        {
            base.OnStatusChange(package);
            if (m_LastDate == null || package == null || !package.IsStatusFromProperty(m_Config.structInternalName))
                return;
            string[] values = package.Response.Substring(package.Response.IndexOf('=') + 1).Split(',');
            long seconds;
            if (values.Length == 0 || !long.TryParse(values[0], out seconds) || seconds <= 0)
                return;
            // The device counts whole seconds: the time since its date is taken in whole seconds too.
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
            m_LastDate.Update(date.ToLocalTime().ToString("g"));
            if (m_Config.checkedPropertyInternalName == null)
                m_Value.Property.Update(Math.Floor(Math.Round((DateTime.UtcNow - date).TotalSeconds) / (m_Config.factor == 0 ? 1.0 : m_Config.factor)));
        }
    }

    public class VanquishModule_IntervalStruct : VanquishModule_LimitStruct
    {
        public VanquishModule_IntervalStruct(PerformanceIntervalConfig config, AuditLevel auditLevel, IDataType type)
            : base(config.AsCounter(), auditLevel, type)
        {
        }
    }

    /// <summary>The LED bar of a flow unit ("LedBar.Status").</summary>
    public class VanquishModule_LedBar : VanquishModule_Base
    {
        private readonly string m_Prefix;
        private readonly int m_Index;
        private readonly bool m_Settable;
        private Vanquish_PropertyInt m_Status;

        /// <summary>An LED bar whose status the module shows without properties of its own.</summary>
        public VanquishModule_LedBar(string prefix)
            : this(prefix, 0, false)
        {
        }

        public VanquishModule_LedBar(string prefix, int index, bool settable)
        {
            m_Prefix = prefix;
            m_Index = index;
            m_Settable = settable;
        }

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            m_Status = new Vanquish_PropertyInt(driverInfo.DDK, owner, m_Prefix + "LedBarStatus", "Status shown by the LED bar", AuditLevel.Normal, -1, 16);
            m_Status.InitSymbol(commLink, "LedBar.Status", !m_Settable);
            m_Properties.Add(m_Status);
        }
    }
}
