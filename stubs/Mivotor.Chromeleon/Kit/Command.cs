// Stand-in for the host program's command symbol (behind ICommand): calls OnCommand when the host runs it.
using System;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class Command : Symbol, ICommand
    {
        public Command(Device device, string name, string helpText)
            : base(device, name, helpText)
        {
        }

        public bool ImmediateNotReady { get; set; }
        public event CommandEventHandler OnCommand;

        /// <summary>What the host itself does before and after the driver's handler (e.g. a channel's data).</summary>
        internal Action Before;
        internal Action After;

        public void Run(RetentionTime retentionTime)
        {
            if (ImmediateNotReady)
                Device.MarkNotReady();
            if (Before != null)
                Before();
            CommandEventHandler handler = OnCommand;
            if (handler != null)
                handler(new CommandEventArgs(retentionTime));
            if (After != null)
                After();
        }
    }
}
