// Stand-in for the host kit's extension of an edited method (V2 editor): more about the method.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions
{
    public interface IEditMethodExtensions
    {
        IEditMethodInfo EditMethodInfo { get; }
    }
}
