// Stand-in for the host program's double value of a program step or precondition (behind IDoublePropertyValue).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class DoubleValue : IDoublePropertyValue
    {
        public DoubleValue(double? value)
            : this(value, null)
        {
        }

        public DoubleValue(double? value, IProperty property)
        {
            Value = value;
            Property = property;
        }

        public double? Value { get; private set; }
        public IProperty Property { get; private set; }
    }
}
