// Stand-in for the host kit's column of a channel grid (V2 editor components): a property of each channel.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class ChannelGridColumnInfo
    {
        public ChannelGridColumnInfo(string propertyName, string displayName)
            : this(propertyName, displayName, true)
        {
        }

        public ChannelGridColumnInfo(string propertyName, string displayName, bool editable)
        {
            PropertyName = propertyName;
            DisplayName = displayName;
            Editable = editable;
        }

        /// <summary>Name of the property below each channel symbol.</summary>
        public string PropertyName { get; private set; }
        public string DisplayName { get; private set; }
        public bool Editable { get; private set; }
    }
}
