// Stand-in for the host kit's IIntProperty.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IIntProperty : IProperty
    {
        void Update(int value);
    }
}
