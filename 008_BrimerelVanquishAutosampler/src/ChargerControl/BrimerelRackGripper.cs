/*
 * Carries data for inventory and rack-transfer events as read-only objects.
 * InventoryChangedEventArgs hands a list of inventory positions to event handlers.
 * TransferRackEventArgs wraps a RackTransferInformation, which pairs an inventory position with an
 * index in the hotel and a sampler tray color. Every value is fixed at construction and is exposed
 * only through getters.
 */
using System;
using System.Collections.Generic;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.LightweightControllerClient;
using Brimerel.Vanquish.Autosampler.ChargerControl;

namespace Brimerel.Vanquish.Autosampler.ChargerControl {
    #region Class InventoryChangedEventArgs
    class InventoryChangedEventArgs : System.EventArgs {
        private System.Collections.Generic.List<InventoryPosition> m_newPositionList;

        internal InventoryChangedEventArgs(System.Collections.Generic.List<InventoryPosition> newList) :
            base() {
            // The list reference is stored as passed, so later changes the caller makes to that
            // list show through InventoryList. A null list is accepted and is handed back as null.
            m_newPositionList = newList;
        }
        internal System.Collections.Generic.List<InventoryPosition> InventoryList {
            get {
                return m_newPositionList;
            }
        }
    }
    #endregion Class InventoryChangedEventArgs

    #region Helper classes
    internal class RackTransferInformation {
        private InventoryPosition m_posDefinition;
        private int m_hotelPosIndex;
        private Brimerel.Vanquish.Autosampler.Helper_Classes.TrayColorIndex m_samplerColorIdx;

        internal RackTransferInformation(InventoryPosition posDefinition, int hotelPosIdx) {
            m_posDefinition = posDefinition;
            m_hotelPosIndex = hotelPosIdx;
            // When no color is given, the two-argument constructor sets the sampler tray color to
            // Yellow. A caller that needs another tray must use the three-argument form.
            m_samplerColorIdx = Autosampler.Helper_Classes.TrayColorIndex.Yellow;
        }

        internal RackTransferInformation(InventoryPosition posDefinition, int hotelPosIdx, Autosampler.Helper_Classes.TrayColorIndex samplerColIdx) {
            m_posDefinition = posDefinition;
            m_hotelPosIndex = hotelPosIdx;
            m_samplerColorIdx = samplerColIdx;
        }

        internal InventoryPosition PositionDefinition {
            get {
                return m_posDefinition;
            }
        }

        internal int IndexInHotel {
            get {
                return m_hotelPosIndex;
            }
        }

        internal Autosampler.Helper_Classes.TrayColorIndex IndexInSampler {
            get {
                return m_samplerColorIdx;
            }
        }
    }

    internal class TransferRackEventArgs : System.EventArgs {
        private RackTransferInformation m_transferInfo;

        internal TransferRackEventArgs(RackTransferInformation info) {
            m_transferInfo = info;
        }

        internal RackTransferInformation TransferInformation {
            get {
                return m_transferInfo;
            }
        }
    }//class TransferRackEventArgs
    #endregion Helper classes
}
