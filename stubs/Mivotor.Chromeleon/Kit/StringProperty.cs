// Stand-in for the host program's string property (behind IStringProperty).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class StringProperty : Property, IStringProperty
    {
        public StringProperty(Device device, ISymbol owner, string name, string helpText, StringType dataType)
            : base(device, owner, name, helpText, dataType)
        {
        }

        string IStringProperty.Value { get { return (string)Value; } }
        ITypeString IStringProperty.DataType { get { return (StringType)Type; } }

        public void Update(string value)
        {
            Store(value);
        }

        protected override SetPropertyEventArgs CreateArgs(object value)
        {
            return new SetStringPropertyEventArgs((string)value);
        }

        public override IPropertyValue ToPropertyValue(object value)
        {
            return null;
        }
    }
}
