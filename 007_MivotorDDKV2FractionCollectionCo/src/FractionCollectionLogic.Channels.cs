using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    public partial class FractionCollectionLogic
    {
        /// <summary>
        /// Gets the names of the channels the instrument can acquire: every channel of the devices in the
        /// method's symbol table (those standing alone, then those in device lists), in symbol table order.
        /// </summary>
        /// <returns>A list of channel names; empty when no device has a channel.</returns>
        public IList<string> GetAvailableChannels()
        {
            var devices = _editMethod.SymbolTable.ChildrenOfType(SymbolType.Device)
                .Concat(_editMethod.SymbolTable.ChildrenOfType(SymbolType.DeviceList).SelectMany(list => list.ChildrenOfType(SymbolType.Device)));
            return devices.SelectMany(device => device.ChildrenOfType(SymbolType.Channel)).Select(channel => channel.Name).ToList();
        }
    }
}
