// Stand-in for the host program's device (behind IDevice): keeps the device's symbols, prints its audit trail, runs its preflight.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class Device : Symbol, IDevice
    {
        private readonly List<Symbol> m_Symbols = new List<Symbol>();
        private IntProperty m_Ready;

        public Device(Ddk ddk, string name, string helpText)
            : base(null, name, helpText)
        {
            SetDevice(this);
            Ddk = ddk;
        }

        public Ddk Ddk { get; private set; }
        public event PreflightEventHandler OnPreflightEnd;

        /// <summary>Shown in the symbol table (a channel may be excluded).</summary>
        public virtual bool Visible { get { return true; } }

        /// <summary>Properties, commands and structs, in the order the driver created them.</summary>
        public IList<Symbol> Symbols
        {
            get { lock (Ddk.Lock) return m_Symbols.ToArray(); }
        }

        public Symbol Find(string name)
        {
            foreach (Symbol s in Symbols)
                if (s.Name == name)
                    return s;
            return null;
        }

        public IStringProperty CreateProperty(string name, string helpText, ITypeString dataType)
        {
            return Add(new StringProperty(this, this, name, helpText, (StringType)dataType));
        }

        public IIntProperty CreateProperty(string name, string helpText, ITypeInt dataType)
        {
            return Add(new IntProperty(this, this, name, helpText, (IntType)dataType));
        }

        public IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble dataType)
        {
            return Add(new DoubleProperty(this, this, name, helpText, (DoubleType)dataType));
        }

        public IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString dataType)
        {
            return Add(new StringProperty(this, this, StandardName(id), "", (StringType)dataType));
        }

        public IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt dataType)
        {
            IntProperty property = Add(new IntProperty(this, this, StandardName(id), "", (IntType)dataType));
            if (id == StandardPropertyID.IntControl_Ready)
                m_Ready = property;
            return property;
        }

        public ICommand CreateCommand(string name, string helpText)
        {
            return Add(new Command(this, name, helpText));
        }

        public IStruct CreateStruct(string name, string helpText)
        {
            return Add(new Struct(this, name, helpText));
        }

        public void AuditMessage(AuditLevel level, string text)
        {
            Ddk.Audit(this, level, text);
        }

        /// <summary>A ready-offending property or command was used: the host takes the device as not ready until the driver says so.</summary>
        internal void MarkNotReady()
        {
            if (m_Ready != null)
                m_Ready.Update(0);
        }

        public void RunPreflight(IRunContext runContext)
        {
            PreflightEventHandler handler = OnPreflightEnd;
            if (handler != null)
                handler(new PreflightEventArgs(runContext));
        }

        internal T Add<T>(T symbol) where T : Symbol
        {
            lock (Ddk.Lock)
                m_Symbols.Add(symbol);
            return symbol;
        }

        internal static string StandardName(StandardPropertyID id)
        {
            switch (id)
            {
                case StandardPropertyID.Elements_ModelNo: return "ModelNo";
                case StandardPropertyID.IntControl_Ready: return "Ready";
                case StandardPropertyID.CurrentLimitValueRO: return "Nominal";
                case StandardPropertyID.CurrentReadbackRO: return "Value";
                default: throw new ArgumentOutOfRangeException("id");
            }
        }
    }
}
