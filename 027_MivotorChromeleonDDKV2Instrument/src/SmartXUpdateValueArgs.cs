using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    /// <summary>
    /// Arguments for update value event related to Smart X method.
    /// </summary>
    public class SmartXUpdateValueArgs : EventArgs
    {
        /// <summary>
        /// Handled starts false. A handler sets it true once it has applied the value.
        /// </summary>
        public SmartXUpdateValueArgs()
        {
        }

        /// <summary>
        /// Specifies whether the event was handled and processed properly or not.
        /// </summary>
        public bool Handled { get; set; }
    }
}
