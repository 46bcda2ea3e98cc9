/*
 * Plain holder that implements ISmartStartupTask; both properties can be set and start as null.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Tasks
{
    public class SmartStartupTask : ISmartStartupTask
    {
        #region ISmartStartupTask
        #region Implementation of ISmartXTask

        public ISmartXTask SmartXTask { get; set; }

        #endregion

        #region Implementation of ISmartStartupTask

        /// <summary>
        /// Nullable, so "no scope given" is told apart from every StartupScope value.
        /// </summary>
        public StartupScope? StartupScope { get; set; }

        #endregion
        #endregion
    }
}
