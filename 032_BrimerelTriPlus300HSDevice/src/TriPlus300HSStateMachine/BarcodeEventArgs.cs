/*
 * Event data carrying a single barcode string, fixed when the object is constructed.
 */
using System;

namespace Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine
{
    public class BarcodeEventArgs : EventArgs
    {
        public BarcodeEventArgs(string barcode)
        {
            Barcode = barcode;
        }

        public string Barcode { get; private set; }
    }
}
