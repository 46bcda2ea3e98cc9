// Stand-in for the host kit's arguments of a symbol value's OnValidation event (V2).
using System;

namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public class ValidationEventArgs : EventArgs
    {
    }
}
