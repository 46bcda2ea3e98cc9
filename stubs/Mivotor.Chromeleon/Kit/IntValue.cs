// Stand-in for the host program's int value of a program step or precondition (behind IIntPropertyValue).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class IntValue : IIntPropertyValue
    {
        public IProperty Property { get; set; }

        public IntValue(int? value)
        {
            Value = value;
        }

        public int? Value { get; private set; }
    }
}
