// Stand-in for the host program's double value of a program step or precondition (behind IDoublePropertyValue).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class DoubleValue : IDoublePropertyValue
    {
        public IProperty Property { get; set; }

        public DoubleValue(double? value)
        {
            Value = value;
        }

        public double? Value { get; private set; }
    }
}
