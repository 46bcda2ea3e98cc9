// Stand-in for the host kit's SetPropertyEventArgs: the base of what OnSetProperty receives.
using System;

namespace Mivotor.Chromeleon.Symbols
{
    public class SetPropertyEventArgs : EventArgs
    {
    }
}
