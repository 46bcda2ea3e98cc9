// Stand-in for the host kit's ICommand: a command symbol; the host calls OnCommand when it is run.
namespace Mivotor.Chromeleon.Symbols
{
    public interface ICommand : ISymbol
    {
        bool ImmediateNotReady { get; set; }
        event CommandEventHandler OnCommand;
    }
}
