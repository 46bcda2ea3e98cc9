// Stand-in for the host program's command parameters (behind IIntParameter etc.) and their values.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class Parameter : IIntParameter, IDoubleParameter, IStringParameter
    {
        public Parameter(string name, string helpText, DataType dataType)
        {
            Name = name;
            HelpText = helpText;
            ValueType = dataType;
        }

        public string Name { get; private set; }
        public string HelpText { get; private set; }
        public DataType ValueType { get; private set; }
        public IDataType DataType { get { return ValueType; } }
        public ISymbol Owner { get { return null; } }
        public void AuditMessage(AuditLevel level, string text) { }
        public SymbolType Type { get { return SymbolType.PROPERTY; } }
        public bool Required { get; set; }
        public AuditLevel AuditLevel { get; set; }
        IDataType IParameter.ValueType { get { return ValueType; } }

        /// <summary>The value of a "name=text" of a command line.</summary>
        public IParameterValue ToValue(string text)
        {
            object value = ValueType.Parse(text);
            if (value is int)
                return new ParameterValue(this, value);
            if (value is double)
                return new ParameterValue(this, value);
            return new ParameterValue(this, value);
        }
    }

    public class ParameterValue : IIntParameterValue, IDoubleParameterValue, IStringParameterValue
    {
        private readonly object m_Value;

        public ParameterValue(IParameter parameter, object value)
        {
            Parameter = parameter;
            m_Value = value;
        }

        public IParameter Parameter { get; private set; }
        int? IIntParameterValue.Value { get { return m_Value as int?; } }
        double? IDoubleParameterValue.Value { get { return m_Value is int ? (int)m_Value : m_Value as double?; } }
        string IStringParameterValue.Value { get { return m_Value as string; } }
    }
}
