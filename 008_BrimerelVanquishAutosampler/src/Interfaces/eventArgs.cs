/*
 * Event data for a rack transfer, giving the shelf position and tray colour, and a result that
 * pairs a success flag with that data.
 */
using System;
using Brimerel.Vanquish.Autosampler.Helper_Classes;

namespace Brimerel.Vanquish.Autosampler.Interfaces
{
    #region RackTransfer

    internal class RackTransferArgs : EventArgs
    {
        internal RackTransferArgs(int shelfPosition, TrayColorIndex trayColor)
        {
            ShelfPosition = shelfPosition;
            TrayColor = trayColor;
        }

        internal int ShelfPosition { get; private set; }
        internal TrayColorIndex TrayColor { get; private set; }
        /// <summary>
        /// The tray colour's integer value is the one-based tray index, so colour value 1 gives
        /// zero-based index 0.
        /// </summary>
        internal int TrayZeroBasedIdx => (int)TrayColor - 1;
        internal int TrayOneBasedIdx => (int)TrayColor;
    }



    internal class RackTransferResult
    {
        internal RackTransferResult(bool success, RackTransferArgs rackTransferInfo)
        {
            Success = success;
            RackTransferInfo = rackTransferInfo;
        }

        internal bool Success { get; private set; }
        internal RackTransferArgs RackTransferInfo { get; private set; }
    }
    #endregion
}
