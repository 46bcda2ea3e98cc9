using Mivotor.Chromeleon.DDK;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary> A connected sampler can have reserved racks with IDs and positions. </summary>
    /// <remarks>
    /// An empty ReservedRackInformation class instance can be created; it reports IsEmpty.
    /// </remarks>
    internal class ReservedRackInformation
    {
        InstrumentID m_instrumentId;
        int m_positionInShelf;
        bool m_bEmpty;

        /// <summary>
        /// An empty instance has a default instrument ID and position 0. Test IsEmpty rather than
        /// reading those as a real reservation.
        /// </summary>
        internal ReservedRackInformation()
        {
            m_bEmpty = true;
            m_instrumentId = default(InstrumentID);
            m_positionInShelf = 0;
        }

        /// <summary>
        /// Any ID, including the default one, gives a non-empty instance.
        /// </summary>
        internal ReservedRackInformation(InstrumentID id, int positionInShelf)
        {
            m_instrumentId = id;
            m_positionInShelf = positionInShelf;
            m_bEmpty = false;
        }

        internal bool IsEmpty
        {
            get
            {
                return m_bEmpty;
            }
        }

        internal Mivotor.Chromeleon.DDK.InstrumentID UsedOnInstrument
        {
            get
            {
                return m_instrumentId;
            }
        }

        internal int PositionInShelf
        {
            get
            {
                return m_positionInShelf;
            }
        }
    }
}
