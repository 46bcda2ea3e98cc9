// Stand-in for the host kit's IPropertyValue: a property value in a program.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IPropertyValue
    {
        /// <summary>The property the value is for (null where the host doesn't say).</summary>
        IProperty Property { get; }
    }
}
