/*
 * Holds a source channel's name and path plus an acquisition flag, which the method-transfer code
 * sets when the edited method turns acquisition on and then uses to drop channels that were never
 * acquired.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    class Channel
    {
        internal Channel(string path, string name, bool isAcquired)
        {
            this.Name = name;
            this.Path = path;
            this.IsAcquired = isAcquired;
        }

        internal Channel(ISymbol symbol, bool isAcquired)
        {
            this.Name = symbol.Name;
            this.Path = symbol.Path;
            this.IsAcquired = isAcquired;
        }

        internal string Name { get; private set; }

        internal string Path { get; private set; }

        internal bool IsAcquired { get; set; }
    }
}
