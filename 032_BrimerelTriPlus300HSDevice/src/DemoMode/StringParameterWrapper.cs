/*
 * Holds a string parameter value in memory, starting empty, and exposes it through
 * IStringParameter.
 */
using MasterSHSControlLib;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    internal class StringParameterWrapper : StringParameter, IStringParameter
    {
        internal StringParameterWrapper()
        {
            Value = string.Empty;
        }

        #region Public Properties

        public string Value {get; set;}

        #endregion
    }
}
