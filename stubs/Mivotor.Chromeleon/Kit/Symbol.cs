// Stand-in for the host program's symbol-tree node (behind ISymbol): a named symbol of one device.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public abstract class Symbol : ISymbol
    {
        protected Symbol(Device device, string name, string helpText)
        {
            Device = device;
            Name = name;
            HelpText = helpText;
        }

        public string Name { get; private set; }
        public virtual ISymbol Owner { get { return Device == this ? null : Device; } }
        SymbolType ISymbol.Type
        {
            get { return this is Device ? SymbolType.DEVICE : this is Property ? SymbolType.PROPERTY : this is Command ? SymbolType.COMMAND : SymbolType.STRUCT; }
        }
        public string HelpText { get; set; }
        /// <summary>The device the symbol belongs to (for a device, itself).</summary>
        public Device Device { get; private set; }

        public virtual void AuditMessage(AuditLevel level, string text)
        {
            Device.Ddk.Audit(Device, level, text);
        }

        internal void SetDevice(Device device)
        {
            Device = device;
        }
    }
}
