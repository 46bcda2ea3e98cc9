/*
 * Holds a dotted path that identifies a device setting. The path is taken either from a property
 * or built from a device symbol and an id.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    /// <summary>
    /// Helps in handling paths of devices and settings.
    /// </summary>
    public struct SettingsID
    {
        /// <summary>
        /// In a default(SettingsID) this field is null, so Valid reports false.
        /// </summary>
        private string m_Path;

        /// <exception cref="ArgumentNullException"><paramref name="property"/> is <c>null</c>.</exception>
        public SettingsID(IProperty property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            // The path is copied as is; a null or empty Path gives an instance whose Valid is
            // false.
            m_Path = property.Path;
        }

        /// <exception cref="ArgumentNullException"><paramref name="deviceSymbol"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="userId"/> is <c>null</c> or <see cref="String.Empty"/>.</exception>
        public SettingsID(ISymbol deviceSymbol, string userId)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");

            if (String.IsNullOrEmpty(userId))
                throw new ArgumentException("Must not be null or empty", "userId");

            // Leading and trailing dots of the id are trimmed first, so device path "A" with id
            // ".B." gives "A.B". An id made only of dots trims to empty and gives "A.".
            m_Path = String.Format("{0}.{1}", deviceSymbol.Path, TrimPath(userId));
        }

        public string UniquePath
        {
            get { return m_Path; }
        }

        public bool Valid
        {
            // Only checks that the path is non-empty; it does not check the path's format.
            get { return !String.IsNullOrEmpty(m_Path); }
        }

        private static string TrimPath(string path)
        {
            return path.Trim(new char[] {'.'});
        }
    }
}
