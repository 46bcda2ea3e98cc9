// Stand-in for the host kit's SetPropertyEventHandler.
namespace Mivotor.Chromeleon.Symbols
{
    public delegate void SetPropertyEventHandler(SetPropertyEventArgs e);
}
