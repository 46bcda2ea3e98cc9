// Stand-in for the host kit's IPropertyAssignmentStep: a program line that sets a property.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IPropertyAssignmentStep : IProgramStep
    {
        IProperty Property { get; }
        IPropertyValue Value { get; }
    }
}
