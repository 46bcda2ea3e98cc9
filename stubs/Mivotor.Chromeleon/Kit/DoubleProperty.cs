// Stand-in for the host program's double property (behind IDoubleProperty).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class DoubleProperty : Property, IDoubleProperty
    {
        public DoubleProperty(Device device, ISymbol owner, string name, string helpText, DoubleType dataType)
            : base(device, owner, name, helpText, dataType)
        {
        }

        double? IDoubleProperty.Value { get { return (double?)Value; } }
        ITypeDouble IDoubleProperty.DataType { get { return (DoubleType)Type; } }
        public void Update(double? value)
        {
            Store(value);
        }

        protected override SetPropertyEventArgs CreateArgs(object value)
        {
            return new SetDoublePropertyEventArgs((double?)value);
        }

        public override IPropertyValue ToPropertyValue(object value)
        {
            return new DoubleValue((double?)value) { Property = this };
        }
    }
}
