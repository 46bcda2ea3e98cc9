// Stand-in for the host kit's IDoubleProperty.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IDoubleProperty : IProperty
    {
        void Update(double value);
        /// <summary>Null makes the value undefined.</summary>
        void Update(double? value);
        double? Value { get; }
        new ITypeDouble DataType { get; }
        /// <summary>The property may be ramped in a program.</summary>
        bool RampSyntax { get; set; }
    }
}
