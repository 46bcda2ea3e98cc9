// Stand-in for the host kit's method transfer action (V2 method transfer): a change the plug-in asks for, shown by its description.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer
{
    public interface IMethodTransferAction
    {
        string Description { get; }
    }
}
