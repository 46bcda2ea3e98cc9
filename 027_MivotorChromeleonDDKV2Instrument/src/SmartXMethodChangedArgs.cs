using System;
using CmSmartXMethodChangedArgs = Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX.SmartXMethodChangedArgs;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    #region SmartXMethodChangedArgs class

    /// <summary>
    /// This class holds an argument data structure for the event which is triggered at any changes of content of a Smart X method.
    /// </summary>
    public class SmartXMethodChangedArgs : EventArgs
    {
        #region Fields

        private IBaseMethod                 m_BaseMethod;
        private CmSmartXMethodChangedArgs   m_CoArgs;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an instance of this class.
        /// </summary>
        public SmartXMethodChangedArgs(IBaseMethod baseMethod, CmSmartXMethodChangedArgs coArgs)
        {
            // Neither argument is checked for null, so handlers reading Method must allow for a
            // null method.
            m_BaseMethod = baseMethod;
            m_CoArgs     = coArgs;
        } // ctor

        #endregion

        #region Operations
        #endregion

        #region Properties

        /// <summary>
        /// Returns the Smart X method instance.
        /// </summary>
        public IBaseMethod Method
        {
            get { return m_BaseMethod; }
        }
        #endregion
    }

    #endregion
}
