// Stand-in for the host kit's DataFinishedEventArgs: the host has all the data of a channel's acquisition.
using System;

namespace Mivotor.Chromeleon.Symbols
{
    public class DataFinishedEventArgs : EventArgs
    {
    }
}
