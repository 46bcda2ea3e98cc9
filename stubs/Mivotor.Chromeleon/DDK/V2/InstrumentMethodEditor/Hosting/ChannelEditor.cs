// Stand-in for the host program's channel editor (V2 editor): a channel's row in a channel grid; switching it writes the method.
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class ChannelEditor : IChannelEditor
    {
        private readonly EditMethod m_Method;

        internal ChannelEditor(EditMethod method, IChannelDescription channel)
        {
            m_Method = method;
            ChannelDescription = channel;
        }


        public IChannelDescription ChannelDescription { get; private set; }
        public string Name { get { return ((Symbol)ChannelDescription.Symbol).Name; } }
        public event EventHandler<EventArgs> ActivatedChanged;
        public event EventHandler<EventArgs> ActivatedChanging;
        public IAcquisitionTimeEditor AcquisitionOnEditor { get { return new AcquisitionTimeEditor(m_Method, ChannelDescription, "AcqOn"); } }
        public IAcquisitionTimeEditor AcquisitionOffEditor { get { return new AcquisitionTimeEditor(m_Method, ChannelDescription, "AcqOff"); } }

        /// <summary>Setting it switches the channel's acquisition in the method (EditMethod.SetChannelActivated).</summary>
        public bool Activated
        {
            get { return m_Method.IsChannelActivated(ChannelDescription); }
            set
            {
                if (value == Activated)
                    return;
                ActivatedChanging?.Invoke(this, EventArgs.Empty);
                m_Method.SetChannelActivated(ChannelDescription, value);
                Switched?.Invoke(this, EventArgs.Empty);
                ActivatedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Raised before ActivatedChanged, for the grid to renew the channel's values.</summary>
        internal event EventHandler Switched;
    }
}
