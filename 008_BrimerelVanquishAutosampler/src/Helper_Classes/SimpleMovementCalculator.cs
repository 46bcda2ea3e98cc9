/*
 * Keeps at most one yellow-tray plate in the sampler and moves plates between charger and sampler
 * by raising the TransferToSampler and TransferFromSampler events. m_HotelIdxInSampler records
 * which charger shelf is in the sampler, and 0 means none. RequestPosition raises the events and
 * blocks on two AutoResetEvents until OnRackTransferCompleted or OnRackTransferBackCompleted
 * signals the move, so those callbacks must arrive on another thread. SequenceUpdate tracks
 * sequences per instrument and sends the plate back once none remain.
 */
using System.Collections.Generic;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.ChargerControl;
using Brimerel.Vanquish.Autosampler.Interfaces;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    /// <summary>
    /// Moves a plate between the charger and the sampler on request.
    /// </summary>
    internal class SimpleMovementCalculator : IPendingMovementCalculator
    {
        /// <summary>
        /// Set from the completed transfer's shelf position and cleared to 0 after a transfer back.
        /// IsYellowOccupied treats any positive value as a plate in the sampler.
        /// </summary>
        private int m_HotelIdxInSampler;

        /// <summary>
        /// Calculator uses only one color at a time.
        /// </summary>
        private readonly TrayColorIndex m_TrayColorIndex = TrayColorIndex.Yellow;

        /// <summary>
        /// Each event is waited on by RequestPosition and set by the matching completion callback.
        /// Each callback also resets the other event, so a stale signal cannot release a later wait
        /// early.
        /// </summary>
        private readonly AutoResetEvent m_MovementToChargerDoneHandler = new AutoResetEvent(false);
        private readonly AutoResetEvent m_MovementToSamplerDoneHandler = new AutoResetEvent(false);
        /// <summary>
        /// Holds only instruments that have at least one pending injection.
        /// </summary>
        private readonly Dictionary<InstrumentID, ISequenceData> m_Sequences = new Dictionary<InstrumentID, ISequenceData>();

        internal INamedIntList NamedPositions { get; set; }

        #region Interface ILocalAgent

        public void OnBroadcast(InstrumentID instrumentId, Broadcast broadcast)
        {
            // leave alone
        }

        #endregion
        #region Interface ISamplerMgrLocalAgent

        public void SequenceUpdate(InstrumentID instrumentId, ISequenceData sequenceData)
        {
            if (sequenceData.Injections.Count > 0)
            {
                m_Sequences[instrumentId] = sequenceData;
            }
            else
            {
                m_Sequences.Remove(instrumentId);
            }

            // if no other sequence is running, and yellow is occupied, then: reset plate position to the charger
            if (m_Sequences.Count == 0 && IsYellowOccupied())
            {
                // Raised without waiting for completion. m_HotelIdxInSampler stays set until
                // OnRackTransferBackCompleted clears it.
                if (TransferFromSampler != null)
                {
                    var e = new RackTransferArgs(m_HotelIdxInSampler, m_TrayColorIndex);
                    TransferFromSampler(this, e);
                }
            }
        }

        public void DriverConnectStateUpdate(bool isConnected)
        {
            // leave alone
        }

        #endregion
        #region Interface IAutosamplerLocalAgent

        public void SamplingDone(int injectionUnitIdx)
        {
            // leave alone
        }

        public void OnInventoryChanging(object sender, System.EventArgs e)
        {
            // leave alone
        }

        public void OnInventoryChanged(object sender, InventoryChangedEventArgs e)
        {
            // leave alone
        }

        #endregion
        #region Hard-Pulling (TransferToSampler(...) and TransferFromSampler(...)

        public void OnRackTransferCompleted(object sender, RackTransferResult e)
        {
            // called when plate has been transferred to the sampler
            m_HotelIdxInSampler = e.RackTransferInfo.ShelfPosition;
            m_MovementToChargerDoneHandler.Reset();
            m_MovementToSamplerDoneHandler.Set();
        }

        public void OnRackTransferBackCompleted(object sender, RackTransferResult e)
        {
            // called when plate has been transferred to the charger
            m_HotelIdxInSampler = 0;
            m_MovementToChargerDoneHandler.Set();
            m_MovementToSamplerDoneHandler.Reset();
        }

        public event TransferRequest TransferToSampler;
        public event TransferRequest TransferFromSampler;

        #endregion

        public bool InRackTransferBackDelay
        {
            // Always reports that no transfer-back delay is in progress.
            get { return false; }
        }

        #region Request / Response (soft-pulling)

        /// <summary>
        /// Returns null for positions that do not start with CH. For example, "CH3:A1" keeps the
        /// text before the first colon, drops the two-letter prefix and parses shelf 3. int.Parse
        /// throws if that part is not an integer.
        /// </summary>
        public RackTransferResult RequestPosition(int smplIdx, string requiredPosition)
        {
            RackTransferResult result = null;
            if (requiredPosition.StartsWith("CH"))
            {
                int shelfPosition = int.Parse(requiredPosition.Split(new char[]{':'})[0].Substring(2)); // chop off the leading CH

                var args = new RackTransferArgs(shelfPosition, m_TrayColorIndex);

                // A different plate already in the sampler is sent back first, and the call waits
                // until it is in the charger.
                if (IsYellowOccupied() && !IsPlateInSampler(requiredPosition))
                {
                    if (TransferFromSampler != null)
                    {
                        TransferFromSampler(this, new RackTransferArgs(m_HotelIdxInSampler, m_TrayColorIndex));
                        m_MovementToChargerDoneHandler.WaitOne();
                    }
                }

                if (!IsPlateInSampler(requiredPosition))
                {
                    if (TransferToSampler != null)
                    {
                        TransferToSampler(this, args);
                        m_MovementToSamplerDoneHandler.WaitOne();
                    }
                }
                // Reports success with the requested shelf even when no handler was attached and
                // nothing moved.
                result = new RackTransferResult(true, new RackTransferArgs(shelfPosition, m_TrayColorIndex));
            }
            return result;
        }

        #endregion
        #region Noop

        public void DoWork()
        {
            // do nothing
        }

        public void Reset()
        {
            // do nothing
        }
        #endregion
        #region Helper methods

        private bool IsPlateInSampler(string position)
        {
            // Uses the same parsing as RequestPosition, so "CH3:A1" gives 3, which is then
            // compared with the shelf now in the sampler.
            int shelfPosition = int.Parse(position.Split(new char[]{':'})[0].Substring(2)); // chop off the leading CH
            return shelfPosition == m_HotelIdxInSampler;
        }

        private bool IsYellowOccupied()
        {
            return m_HotelIdxInSampler > 0;
        }

        #endregion
    }
}
