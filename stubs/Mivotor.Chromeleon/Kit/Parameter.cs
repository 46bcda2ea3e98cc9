// Stand-in for the host program's command parameters (behind IIntParameter, IDoubleParameter) and their values.
using System.Globalization;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public abstract class Parameter : IParameter
    {
        protected Parameter(string name, DataType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public DataType Type { get; private set; }

        public abstract IParameterValue Parse(string text);
    }

    public class IntParameter : Parameter, IIntParameter
    {
        public IntParameter(string name, IntType type) : base(name, type) { }

        public override IParameterValue Parse(string text)
        {
            return new IntParameterValue((int)Type.Parse(text));
        }
    }

    public class DoubleParameter : Parameter, IDoubleParameter
    {
        public DoubleParameter(string name, DoubleType type) : base(name, type) { }

        public override IParameterValue Parse(string text)
        {
            return new DoubleParameterValue((double)Type.Parse(text));
        }
    }

    public class IntParameterValue : IIntParameterValue
    {
        public IntParameterValue(int? value) { Value = value; }
        public int? Value { get; private set; }
        public override string ToString() { return Value.HasValue ? Value.Value.ToString(CultureInfo.InvariantCulture) : ""; }
    }

    public class DoubleParameterValue : IDoubleParameterValue
    {
        public DoubleParameterValue(double? value) { Value = value; }
        public double? Value { get; private set; }
        public override string ToString() { return Value.HasValue ? Value.Value.ToString(CultureInfo.InvariantCulture) : ""; }
    }
}
