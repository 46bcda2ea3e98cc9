// Stand-in for the host kit's CommandEventHandler.
namespace Mivotor.Chromeleon.Symbols
{
    public delegate void CommandEventHandler(CommandEventArgs e);
}
