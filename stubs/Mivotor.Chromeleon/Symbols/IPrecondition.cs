// Stand-in for the host kit's precondition of a device: the property values a program starts from.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IPrecondition
    {
        IPropertyValue PropertyValue(IProperty property);
    }
}
