// Stand-in for the host kit's DataFinishedEventHandler.
namespace Mivotor.Chromeleon.Symbols
{
    public delegate void DataFinishedEventHandler(DataFinishedEventArgs e);
}
