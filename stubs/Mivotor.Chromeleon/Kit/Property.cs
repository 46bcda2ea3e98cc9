// Stand-in for the host program's property symbol (behind IProperty): keeps the value the driver updates and calls OnSetProperty when the host sets one.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public abstract class Property : Symbol, IProperty
    {
        private object m_Value;

        protected Property(Device device, ISymbol owner, string name, string helpText, DataType dataType)
            : base(device, name, helpText)
        {
            Owner = owner;
            Type = dataType;
            AuditLevel = AuditLevel.Normal;
            Writeable = true;
        }

        public DataType Type { get; private set; }
        IDataType IProperty.DataType { get { return Type; } }
        public AuditLevel AuditLevel { get; set; }
        public bool ImmediateNotReady { get; set; }
        public bool Writeable { get; set; }
        public event SetPropertyEventHandler OnSetProperty;
        public event SetPropertyEventHandler OnPreflightSetProperty;
        public event SetRampEventHandler OnPreflightSetRamp;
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
            object value = Type.Parse(text);
            if (ImmediateNotReady)
                Device.MarkNotReady();
            SetPropertyEventArgs args = CreateArgs(value);
            args.Property = this;
            // A value set by hand comes with a manual run context of no steps.
            args.RunContext = new RunContext(false, false, false, true, new List<IProgramStep>());
            args.RetentionTime = new RetentionTime(0);
            OnSetProperty(args);
        }

        /// <summary>A program being checked assigns the property (or ramps it) at a time.</summary>
        internal void Preflight(IRunContext runContext, RetentionTime time, object value, SetRampEventArgs ramp)
        {
            SetPropertyEventArgs args = ramp ?? CreateArgs(value);
            args.Property = this;
            args.RunContext = runContext;
            args.RetentionTime = time;
            if (ramp != null)
            {
                SetRampEventHandler handler = OnPreflightSetRamp;
                if (handler != null)
                    handler(ramp);
            }
            else
            {
                SetPropertyEventHandler handler = OnPreflightSetProperty;
                if (handler != null)
                    handler(args);
            }
        }

        protected abstract SetPropertyEventArgs CreateArgs(object value);

        /// <summary>The value as a program step or a precondition holds it.</summary>
        public abstract IPropertyValue ToPropertyValue(object value);
    }
}
