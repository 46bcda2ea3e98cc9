// Stand-in for the host kit's IDoubleProperty.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IDoubleProperty : IProperty
    {
        void Update(double value);
    }
}
