// Stand-in for the host program's numeric property symbol (V2 symbol table), with the default a new method gives it.
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class NumericProperty : Symbol, INumericProperty
    {
        public NumericProperty(string name, Symbol parent, AuditLevel auditLevel, NumericType dataType)
            : base(name, SymbolType.Property, parent, auditLevel)
        {
            DataType = dataType;
        }

        public NumericType DataType { get; private set; }
        ITypeNumeric INumericProperty.DataType { get { return DataType; } }
        public double? Default { get; set; }
        public bool Writeable { get; set; } = true;
        /// <summary>The value the device reports now (the symbols file's online=), or null.</summary>
        public double? OnlineValue { get; set; }
        /// <summary>The symbol table holds no value of its own: the present value is the one reported.</summary>
        public double? Value { get { return OnlineValue; } }
        IType IProperty.ValueType { get { return DataType; } }
    }
}
