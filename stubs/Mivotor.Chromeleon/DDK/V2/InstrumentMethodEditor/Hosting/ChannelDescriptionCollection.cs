// Stand-in for the host program's channel list (V2 editor) and its channel description.
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class ChannelDescriptionCollection : IChannelDescriptionCollection
    {
        private readonly List<IChannelDescription> m_Channels = new List<IChannelDescription>();

        public int Count { get { return m_Channels.Count; } }
        public IChannelDescription this[int index] { get { return m_Channels[index]; } }

        public IChannelDescription Add(ISymbol symbol)
        {
            var channel = new ChannelDescription { Symbol = symbol };
            m_Channels.Add(channel);
            return channel;
        }

        public IEnumerator<IChannelDescription> GetEnumerator()
        {
            return m_Channels.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class ChannelDescription : IChannelDescription
        {
            public ISymbol Symbol { get; set; }
            public bool InitiallyActivated { get; set; }
            public ICommand AcquisitionOnCommand { get { return Symbol.Child("AcqOn") as ICommand; } }
            public string Name { get { return Symbol.Name; } }

            public IChannelEditor CreateChannelEditor(IEditorComponent component)
            {
                return new ChannelEditor((EditMethod)component.EditMethod, this);
            }
        }
    }
}
