// Stand-in for the host kit's step of a method (V2): what a time step holds.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IStep
    {
    }
}
