// Stand-in for the host program's symbol-tree node (behind ISymbol): a named symbol of one device.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public abstract class Symbol : ISymbol
    {
        protected Symbol(Device device, string name, string helpText)
        {
            Device = device;
            Owner = device;
            Name = name;
            HelpText = helpText;
        }

        public string Name { get; private set; }
        public string HelpText { get; set; }
        public ISymbol Owner { get; internal set; }
        /// <summary>The device the symbol belongs to (for a device, itself).</summary>
        public Device Device { get; private set; }

        internal void SetDevice(Device device)
        {
            Device = device;
        }
    }
}
