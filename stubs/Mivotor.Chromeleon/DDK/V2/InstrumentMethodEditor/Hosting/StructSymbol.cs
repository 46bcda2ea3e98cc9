// Stand-in for the host program's structure and device symbols (V2 symbol table): a group of properties; setting or reading the structure itself goes to one of them.
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class StructSymbol : Symbol, IStruct
    {
        public StructSymbol(string name, SymbolType type, Symbol parent, AuditLevel auditLevel)
            : base(name, type, parent, auditLevel)
        {
        }

        /// <summary>Name of the child that setting the structure sets (the symbols file's set=), or null.</summary>
        public string DefaultSetName { get; set; }
        /// <summary>Name of the child that reading the structure reads (the symbols file's get=), or null.</summary>
        public string DefaultGetName { get; set; }

        public IProperty DefaultSetProperty { get { return DefaultSetName == null ? null : Child(DefaultSetName) as IProperty; } }
        public IProperty DefaultGetProperty { get { return DefaultGetName == null ? null : Child(DefaultGetName) as IProperty; } }
    }

    public class DeviceSymbol : StructSymbol, IDevice
    {
        public DeviceSymbol(string name, Symbol parent, AuditLevel auditLevel)
            : this(name, parent, auditLevel, SymbolType.Device)
        {
        }

        /// <param name="type">Device, or StandaloneDevice for a module of its own below the main device.</param>
        public DeviceSymbol(string name, Symbol parent, AuditLevel auditLevel, SymbolType type)
            : base(name, type, parent, auditLevel)
        {
        }
    }

    public class CommandSymbol : Symbol, ICommand
    {
        public CommandSymbol(string name, Symbol parent, AuditLevel auditLevel)
            : base(name, SymbolType.Command, parent, auditLevel)
        {
        }

        public ISymbol FindParameter(string name)
        {
            return Child(name);
        }
    }

    /// <summary>A numeric parameter of a command.</summary>
    public class NumericParameter : Symbol, INumericParameter
    {
        public NumericParameter(string name, Symbol parent, NumericType dataType)
            : base(name, SymbolType.Property, parent, default(AuditLevel))
        {
            DataType = dataType;
        }

        public NumericType DataType { get; private set; }
        ITypeNumeric INumericParameter.DataType { get { return DataType; } }
        public IType ValueType { get { return DataType; } }
        /// <summary>The symbols file's required= (default true).</summary>
        public bool Required { get; set; } = true;
    }

    public class StringProperty : Symbol, IStringProperty
    {
        public StringProperty(string name, Symbol parent, AuditLevel auditLevel)
            : base(name, SymbolType.Property, parent, auditLevel)
        {
        }

        public string OnlineValue { get; set; }
        /// <summary>The symbol table holds the value the device reported.</summary>
        public string Value { get { return OnlineValue; } }
        public IType ValueType { get { return StringType.Instance; } }
    }

    public class StringType : ITypeString
    {
        public static readonly StringType Instance = new StringType();
    }
}
