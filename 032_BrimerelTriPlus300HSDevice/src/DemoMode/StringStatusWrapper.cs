/*
 * Holds a read-only string status, starting empty. Readers see it through Value, and only
 * SetValue, which is internal to the assembly, changes it.
 */
using MasterSHSControlLib;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    internal class StringStatusWrapper : StringStatus, IStringStatus
    {
        private string m_CurrentValue;

        internal StringStatusWrapper()
        {
            m_CurrentValue = string.Empty;
        }

        #region Public Properties

        /// <summary>
        /// Gets the value of the status parameter.
        /// </summary>
        public string Value
        {
            get { return m_CurrentValue; }
        }

        #endregion

        #region Internal Methods

        internal void SetValue(string newValue)
        {
            m_CurrentValue = newValue;
        }

        #endregion
    }
}
