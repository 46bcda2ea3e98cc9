// Stand-in for the host kit's PreflightEventHandler.
namespace Mivotor.Chromeleon.Symbols
{
    public delegate void PreflightEventHandler(PreflightEventArgs e);
}
