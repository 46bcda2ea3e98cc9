// Stand-in for the host program's int property (behind IIntProperty).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class IntProperty : Property, IIntProperty
    {
        public IntProperty(Device device, ISymbol owner, string name, string helpText, IntType dataType)
            : base(device, owner, name, helpText, dataType)
        {
        }

        public void Update(int value)
        {
            Store(value);
        }

        public void Update(int? value)
        {
            Store(value);
        }

        int? IIntProperty.Value { get { return (int?)Value; } }

        protected override SetPropertyEventArgs CreateArgs(object value)
        {
            return new SetIntPropertyEventArgs((int?)value);
        }

        public override IPropertyValue ToPropertyValue(object value)
        {
            return new IntValue((int?)value);
        }
    }
}
