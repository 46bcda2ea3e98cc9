// Stand-in for the host kit's arguments of a channel grid's property change (V2 editor components).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class ChannelGridPropertyChangedArgs : EventArgs
    {
        public ChannelGridPropertyChangedArgs(int channelIndex, string propertyName)
        {
            ChannelIndex = channelIndex;
            PropertyName = propertyName;
        }

        public int ChannelIndex { get; private set; }
        public string PropertyName { get; private set; }
    }
}
