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

        int? IIntProperty.Value { get { return (int?)Value; } }
        ITypeInt IIntProperty.DataType { get { return (IntType)Type; } }

        public void Update(int? value)
        {
            Store(value);
        }

        protected override SetPropertyEventArgs CreateArgs(object value)
        {
            return new SetIntPropertyEventArgs((int?)value);
        }

        public override IPropertyValue ToPropertyValue(object value)
        {
            return new IntValue((int?)value) { Property = this };
        }
    }
}
