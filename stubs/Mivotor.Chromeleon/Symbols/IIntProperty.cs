// Stand-in for the host kit's IIntProperty.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IIntProperty : IProperty
    {
        void Update(int value);
        /// <summary>Null makes the value undefined.</summary>
        void Update(int? value);
        int? Value { get; }
    }
}
