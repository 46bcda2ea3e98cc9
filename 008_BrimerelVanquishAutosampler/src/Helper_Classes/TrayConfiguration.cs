/*
 * Keeps the list of tray generators for the current setup and combines their results. The vial
 * total sums each tray's count. The description writes a fixed leading dummy tray and then each
 * generator's substring in list order. UpdateTrayList replaces the whole list at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimerel.Vanquish.Autosampler.Modules;
using Brimerel.Vanquish.Utils;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    class TrayConfiguration
    {
        List<TrayDescriptionGenerator> m_trayList;

        internal TrayConfiguration()
        {
            m_trayList = new List<TrayDescriptionGenerator>();
        }

        internal int TotalNumberOfVials
        {
            get
            {
                int total = 0;
                foreach (TrayDescriptionGenerator t in m_trayList)
                {
                    total += t.Vials;
                }
                return (total);
            }
        }

        internal string TrayDescription
        {
            get
            {
                StringBuilder s = new StringBuilder();

                 // dummy to reset the 3D view default
                 s.Append("tray{\"\"; pos{0.0;0.0}; form{elli;-16.0;-16.0;16.0;16.0}}; ");                       

                // Each substring ends with its own ';' separator, so they are appended with no
                // delimiter in between.
                foreach (TrayDescriptionGenerator t in m_trayList)
                {
                    s.Append(t.TrayDescriptionSubString);
                }
                return (s.ToString());
            }
        }

        internal void UpdateTrayList(List<TrayDescriptionGenerator> newList)
        {
            // The list is stored by reference, not copied, so later changes by the caller show up
            // here; passing null makes both getters throw when they enumerate it.
            m_trayList = newList;
        }
    }
}
