/*
 * Event data carrying one new tray description string: the constructor stores it as given, null
 * included, and NewTrayDescription returns it unchanged, with no way to alter it afterward.
 */
using System;
using Brimerel.Vanquish.Autosampler.Helper_Classes;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Autosampler.Interfaces;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    #region various attributes


    public class TrayDescriptionUpdateEventArgs : EventArgs
    {
        private string m_newDesc;

        public TrayDescriptionUpdateEventArgs(string newDesc)
        {
            m_newDesc = newDesc;
        }

        public string NewTrayDescription
        {
            get
            {
                return m_newDesc;
            }
        }
    }

    #endregion // various attributes
}
