// Stand-in for the host kit's IPropertyValue: a property value in a program.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IPropertyValue
    {
    }
}
