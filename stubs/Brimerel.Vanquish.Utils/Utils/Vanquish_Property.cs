// Stand-in for the Vanquish framework's device-backed properties: a host property that follows the device value
// "internalName[=v0,v1,...]" (raw = factor * (value + offset)), and sends a new value to the device when the host sets it.
using System;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Pump4000Utils;

namespace Brimerel.Vanquish.Utils
{
    public abstract class Vanquish_Property : IVanquish_Property
    {
        protected IVanquish_CommunicationLink m_CommLink;
        protected string m_InternalName;
        protected int m_IndexInList = -1;
        protected double m_Factor = 1.0;
        protected double m_Offset;
        protected bool m_useRounding;
        private bool m_Unsolicited;

        public event ValueUpdatedEventHandler ValueUpdated;
        /// <summary>Raised when the host sets a new value, before it is sent to the device.</summary>
        public event ValueUpdatedEventHandler ValueToUpdate;

        public string InternalSymbolName { get { return m_InternalName; } }
        /// <summary>Raised when a preflight sets the value (the value the run will give it).</summary>
        public event ValueUpdatedEventHandler PreflightValueToUpdate;

        public bool UseRounding
        {
            get { return m_useRounding; }
            set { m_useRounding = value; }
        }

        protected abstract IProperty BaseProperty { get; }

        protected static void AddNamedValues(ITypeInt type, Type enumType)
        {
            if (enumType == null)
                return;
            foreach (object value in Enum.GetValues(enumType))
                type.AddNamedValue(Enum.GetName(enumType, value), Convert.ToInt32(value, CultureInfo.InvariantCulture));
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string internalName)
        {
            InitSymbol(link, internalName, -1, true, 0.0, 1.0);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string internalName, bool readOnly)
        {
            InitSymbol(link, internalName, -1, readOnly, 0.0, 1.0);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string internalName, int index, bool readOnly)
        {
            InitSymbol(link, internalName, index, readOnly, 0.0, 1.0);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string internalName, bool readOnly, double offset, double factor)
        {
            InitSymbol(link, internalName, -1, readOnly, offset, factor);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string internalName, int index, bool readOnly, double offset, double factor)
        {
            m_CommLink = link;
            m_InternalName = internalName;
            m_IndexInList = index;
            m_Offset = offset;
            m_Factor = factor == 0 ? 1.0 : factor;
            BaseProperty.Writeable = !readOnly;
            if (!readOnly)
                BaseProperty.OnSetProperty += OnSetProperty;
            BaseProperty.OnPreflightSetProperty += args =>
            {
                ValueUpdatedEventArgs update = PreflightArgs(args);
                update.RunContext = args.RunContext;
                RaisePreflightValueToUpdate(update);
            };
        }

        /// <summary>The value a preflight sets, as the ValueUpdated arguments of this type.</summary>
        protected abstract ValueUpdatedEventArgs PreflightArgs(SetPropertyEventArgs args);

        private void OnSetProperty(SetPropertyEventArgs args)
        {
            ValueUpdatedEventArgs update = PreflightArgs(args);
            update.RunContext = args.RunContext;
            ValueToUpdate?.Invoke(this, update);
            SetFromHost(args);
        }

        protected abstract void SetFromHost(SetPropertyEventArgs args);

        /// <summary>The device's raw text of this property in a reply or status, or null.</summary>
        protected string RawValue(VanquishCommPackage package)
        {
            if (package == null || m_InternalName == null || !package.IsStatusFromProperty(m_InternalName))
                return null;
            m_Unsolicited = package.IsUnsolicited;
            string response = package.Response;
            int equals = response.IndexOf('=');
            if (equals < 0)
                return null;
            string[] values = response.Substring(equals + 1).Split(',');
            int index = m_IndexInList < 0 ? 0 : m_IndexInList;
            if (index >= values.Length)
                return null;
            string value = values[index].Trim();
            if (value == "OK" || value == "." || value.StartsWith("!"))
                return null;
            return value;
        }

        public abstract bool UpdateParameter(VanquishCommPackage package);

        protected void RaiseValueUpdated(ValueUpdatedEventArgs args)
        {
            args.Unsolicited = m_Unsolicited;
            m_Unsolicited = false;
            ValueUpdatedEventHandler handler = ValueUpdated;
            if (handler != null)
                handler(this, args);
        }

        protected void RaisePreflightValueToUpdate(ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventHandler handler = PreflightValueToUpdate;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>Sends the raw value (at its place in the list) to the device.</summary>
        protected void Send(string raw, VanquishCommandCallback callback)
        {
            string parameter = m_IndexInList <= 0 ? raw : new string(',', m_IndexInList) + raw;
            m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, parameter, callback));
        }

        /// <summary>The device's answer to a value sent: an echo updates the property, an error goes to the audit trail.</summary>
        protected void OnSetParameterCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Success)
                UpdateParameter(cmd);
            else if (cmd.Response != null && m_CommLink != null)
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
        }

        protected int ToRaw(double value)
        {
            double raw = m_Factor * (value + m_Offset);
            return Convert.ToInt32(m_useRounding ? Math.Round(raw, MidpointRounding.AwayFromZero) : raw);
        }

        protected double FromRaw(double raw)
        {
            return raw / m_Factor - m_Offset;
        }
    }

    public class Vanquish_PropertyInt : Vanquish_Property
    {
        protected IIntProperty m_MyProperty;

        public Vanquish_PropertyInt(IIntProperty property)
        {
            m_MyProperty = property;
        }

        public Vanquish_PropertyInt(Mivotor.Chromeleon.DDK.IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, int min, int max)
            : this(ddk, device, name, helpText, auditLevel, min, max, null, null)
        {
        }

        public Vanquish_PropertyInt(Mivotor.Chromeleon.DDK.IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, int min, int max, string unit)
            : this(ddk, device, name, helpText, auditLevel, min, max, unit, null)
        {
        }

        public Vanquish_PropertyInt(Mivotor.Chromeleon.DDK.IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, Type enumType)
            : this(ddk, device, name, helpText, auditLevel, MinOf(enumType), MaxOf(enumType), null, enumType)
        {
        }

        public Vanquish_PropertyInt(Mivotor.Chromeleon.DDK.IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, int min, int max, string unit, Type enumType)
        {
            ITypeInt type = ddk.CreateInt(min, max);
            if (unit != null)
                type.Unit = unit;
            AddNamedValues(type, enumType);
            m_MyProperty = device.CreateProperty(name, helpText, type);
            m_MyProperty.AuditLevel = auditLevel;
        }

        private static int MinOf(Type enumType)
        {
            int min = int.MaxValue;
            foreach (object v in Enum.GetValues(enumType))
                min = Math.Min(min, Convert.ToInt32(v, CultureInfo.InvariantCulture));
            return min;
        }

        private static int MaxOf(Type enumType)
        {
            int max = int.MinValue;
            foreach (object v in Enum.GetValues(enumType))
                max = Math.Max(max, Convert.ToInt32(v, CultureInfo.InvariantCulture));
            return max;
        }

        public IIntProperty Property { get { return m_MyProperty; } }
        protected override IProperty BaseProperty { get { return m_MyProperty; } }
        public int? Value { get { return m_MyProperty.Value; } }

        protected override void SetFromHost(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs intArgs = (SetIntPropertyEventArgs)args;
            if (intArgs.NewValue.HasValue)
                SendNewValue(intArgs.NewValue.Value);
        }

        public virtual void SendNewValue(int value)
        {
            if (m_CommLink != null && !string.IsNullOrEmpty(m_InternalName))
                Send(ToRaw(value).ToString(CultureInfo.InvariantCulture), OnSetIntParameterCallback);
            else
                Update(value);
        }

        public void OnSetIntParameterCallback(VanquishCommPackage cmd)
        {
            OnSetParameterCallback(cmd);
        }

        public override bool UpdateParameter(VanquishCommPackage package)
        {
            string raw = RawValue(package);
            double number;
            if (raw == null || !double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;
            Update((int)Math.Round(FromRaw(number)));
            return true;
        }

        private void Update(int value)
        {
            int? old = m_MyProperty.Value;
            m_MyProperty.Update(value);
            RaiseValueUpdated(new ValueUpdatedEventArgsInt(old, value));
        }

        protected override ValueUpdatedEventArgs PreflightArgs(SetPropertyEventArgs args)
        {
            return new ValueUpdatedEventArgsInt(m_MyProperty.Value, ((SetIntPropertyEventArgs)args).NewValue.GetValueOrDefault());
        }
    }

    public class Vanquish_PropertyDouble : Vanquish_Property
    {
        protected IDoubleProperty m_MyProperty;

        public Vanquish_PropertyDouble(IDoubleProperty property)
        {
            m_MyProperty = property;
        }

        public Vanquish_PropertyDouble(Mivotor.Chromeleon.DDK.IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, double min, double max, int digits)
            : this(ddk, device, name, helpText, auditLevel, min, max, digits, null, null)
        {
        }

        public Vanquish_PropertyDouble(Mivotor.Chromeleon.DDK.IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, double min, double max, int digits, string unit)
            : this(ddk, device, name, helpText, auditLevel, min, max, digits, unit, null)
        {
        }

        public Vanquish_PropertyDouble(Mivotor.Chromeleon.DDK.IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, double min, double max, int digits, string unit, Type enumType)
        {
            ITypeDouble type = ddk.CreateDouble(min, max, digits);
            if (unit != null)
                type.Unit = unit;
            if (enumType != null)
                foreach (object v in Enum.GetValues(enumType))
                    type.AddNamedValue(Enum.GetName(enumType, v), Convert.ToDouble(v, CultureInfo.InvariantCulture));
            m_MyProperty = device.CreateProperty(name, helpText, type);
            m_MyProperty.AuditLevel = auditLevel;
        }

        public IDoubleProperty Property { get { return m_MyProperty; } }
        protected override IProperty BaseProperty { get { return m_MyProperty; } }
        public double? Value { get { return m_MyProperty.Value; } }

        protected override void SetFromHost(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs doubleArgs = (SetDoublePropertyEventArgs)args;
            if (doubleArgs.NewValue.HasValue)
                SendNewValue(doubleArgs.NewValue.Value);
        }

        public virtual void SendNewValue(double value)
        {
            if (m_CommLink != null && !string.IsNullOrEmpty(m_InternalName))
                Send(ToRaw(value).ToString(CultureInfo.InvariantCulture), OnSetDoubleParameterCallback);
            else
                Update(value);
        }

        protected void OnSetDoubleParameterCallback(VanquishCommPackage cmd)
        {
            OnSetParameterCallback(cmd);
        }

        public override bool UpdateParameter(VanquishCommPackage package)
        {
            string raw = RawValue(package);
            double number;
            if (raw == null || !double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;
            Update(FromRaw(number));
            return true;
        }

        private void Update(double value)
        {
            double? old = m_MyProperty.Value;
            m_MyProperty.Update(value);
            RaiseValueUpdated(new ValueUpdatedEventArgsDouble(old, value));
        }

        protected override ValueUpdatedEventArgs PreflightArgs(SetPropertyEventArgs args)
        {
            return new ValueUpdatedEventArgsDouble(m_MyProperty.Value, ((SetDoublePropertyEventArgs)args).NewValue.GetValueOrDefault());
        }
    }

    public class Vanquish_PropertyString : Vanquish_Property
    {
        protected IStringProperty m_MyProperty;

        public Vanquish_PropertyString(IStringProperty property)
        {
            m_MyProperty = property;
        }

        public Vanquish_PropertyString(Mivotor.Chromeleon.DDK.IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, int maxLength)
        {
            m_MyProperty = device.CreateProperty(name, helpText, ddk.CreateString(maxLength));
            m_MyProperty.AuditLevel = auditLevel;
        }

        public IStringProperty Property { get { return m_MyProperty; } }
        protected override IProperty BaseProperty { get { return m_MyProperty; } }
        public string Value { get { return m_MyProperty.Value; } }

        protected override void SetFromHost(SetPropertyEventArgs args)
        {
            SendNewValue(((SetStringPropertyEventArgs)args).NewValue);
        }

        public virtual void SendNewValue(string value)
        {
            if (m_CommLink != null && !string.IsNullOrEmpty(m_InternalName))
                Send("\"" + Pump4000Utilities.EncodeString(value, m_Encoding) + "\"", OnSetParameterCallback);
            else
                Update(value);
        }

        private Pump4000Utilities.StringEncodingMode m_Encoding = Pump4000Utilities.StringEncodingMode.TokenInData;

        public void InitSymbol(IVanquish_CommunicationLink link, string internalName, int index, bool readOnly, Pump4000Utilities.StringEncodingMode encoding)
        {
            m_Encoding = encoding;
            InitSymbol(link, internalName, index, readOnly);
        }

        public override bool UpdateParameter(VanquishCommPackage package)
        {
            string raw = RawValue(package);
            if (raw == null)
                return false;
            Update(Pump4000Utilities.DecodeString(raw.Trim('"'), m_Encoding));
            return true;
        }

        private void Update(string value)
        {
            string old = m_MyProperty.Value;
            m_MyProperty.Update(value);
            RaiseValueUpdated(new ValueUpdatedEventArgsString(old, value));
        }

        protected override ValueUpdatedEventArgs PreflightArgs(SetPropertyEventArgs args)
        {
            return new ValueUpdatedEventArgsString(m_MyProperty.Value, ((SetStringPropertyEventArgs)args).NewValue);
        }
    }
}
