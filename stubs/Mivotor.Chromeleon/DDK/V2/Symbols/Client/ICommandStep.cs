// Stand-in for the host kit's command step (V2): a command in a time step.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ICommandStep : ISymbolStep
    {
    }
}
