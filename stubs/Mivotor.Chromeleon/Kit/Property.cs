// Stand-in for the host program's property symbol (behind IProperty): keeps the value the driver updates and calls OnSetProperty when the host sets one.
using System;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public abstract class Property : Symbol, IProperty
    {
        private object m_Value;

        protected Property(Device device, ISymbol owner, string name, string helpText, DataType dataType)
            : base(device, name, helpText)
        {
            m_Owner = owner;
            Type = dataType;
            AuditLevel = AuditLevel.Normal;
            Writeable = true;
        }

        public DataType Type { get; private set; }
        IDataType IProperty.DataType { get { return Type; } }
        private ISymbol m_Owner;
        public override ISymbol Owner { get { return m_Owner; } }
        public AuditLevel AuditLevel { get; set; }
        public bool ImmediateNotReady { get; set; }
        public bool Writeable { get; set; }
        public event SetPropertyEventHandler OnSetProperty;
        public event SetPropertyEventHandler OnPreflightSetProperty;
        IDataType IProperty.ValueType { get { return Type; } }
        IDevice IProperty.Device { get { return Device; } }
        public bool RampSyntax { get; set; }
        public event SetRampEventHandler OnSetRamp;
        public event SetRampEventHandler OnPreflightSetRamp;

        /// <summary>The host sets a ramp (from start to end over minutes) on the property, by hand, in a preflight or at a running program's time.</summary>
        public void SetRamp(double start, double end, double minutes, IRunContext runContext, bool preflight, RetentionTime time = null)
        {
            SetRampEventArgs args = new SetDoubleRampEventArgs(start, end, new RetentionTime(minutes));
            args.Property = this;
            args.RunContext = runContext;
            args.RetentionTime = time ?? (runContext == null ? null : runContext.ProgramTime);
            SetRampEventHandler handler = preflight ? OnPreflightSetRamp : OnSetRamp;
            if (handler != null)
                handler(args);
        }



        /// <summary>The value last updated by the driver (null before the first update).</summary>
        public object Value
        {
            get { lock (Device.Ddk.Lock) return m_Value; }
        }

        public string Text { get { return Type.Format(Value); } }

        /// <summary>The host may set it: writeable and handled by the driver.</summary>
        public bool Settable { get { return Writeable && OnSetProperty != null; } }

        protected void Store(object value)
        {
            lock (Device.Ddk.Lock)
                m_Value = value;
        }

        /// <summary>The host sets the property: the driver's handler decides and updates the value itself.</summary>
        public void Set(string text)
        {
            if (!Settable)
                throw new InvalidOperationException(Name + " is read-only.");
            Set(Type.Parse(text), new RetentionTime(0), RunContext.Manual());
        }

        /// <summary>The host sets the property, by hand or in a running program; the time's sync follows.</summary>
        internal void Set(object value, RetentionTime time, IRunContext runContext)
        {
            if (ImmediateNotReady)
                Device.MarkNotReady();
            SetPropertyEventArgs args = CreateArgs(value);
            args.Property = this;
            args.RunContext = runContext;
            args.RetentionTime = time;
            SetPropertyEventHandler handler = OnSetProperty;
            if (handler != null)
                handler(args);
            Device.RaiseSync(time, runContext);
        }

        protected abstract SetPropertyEventArgs CreateArgs(object value);

        /// <summary>A preflight meets a step that sets the property.</summary>
        internal void Preflight(IPropertyValue value, RetentionTime time, IRunContext runContext)
        {
            SetPropertyEventHandler handler = OnPreflightSetProperty;
            if (handler == null)
                return;
            SetPropertyEventArgs args = CreateArgs(ValueOf(value));
            args.Property = this;
            args.RunContext = runContext;
            args.RetentionTime = time;
            handler(args);
        }

        internal static object ValueOf(IPropertyValue value)
        {
            if (value is IIntPropertyValue)
                return ((IIntPropertyValue)value).Value;
            if (value is IDoublePropertyValue)
                return ((IDoublePropertyValue)value).Value;
            return value == null ? null : value.ToString();
        }

        /// <summary>The value as a program step or a precondition holds it.</summary>
        public abstract IPropertyValue ToPropertyValue(object value);
    }
}
