using Brimerel.Vanquish.Autosampler.Helper_Classes;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary>
    ///     Keeps module UDP execute thread information.
    /// </summary>
    internal class UDPExecuteThreadInformation
    {
        #region Fields

        /// <summary>
        /// Stores the used injection reference.
        /// </summary>
        private InjectionReference m_InjectionReference;

        #endregion Fields


        #region Public Constructors

        /// <summary>
        /// Constructs an instance of <see cref="Brimerel.Vanquish.Autosampler.Modules.UDPExecuteThreadInformation"/> and initializes it with
        /// a given InjectionReference value..
        /// </summary>
        /// <param name="injectionReference">
        /// The InjectionReference value that is used for initialization.
        /// </param>
        public UDPExecuteThreadInformation(InjectionReference injectionReference)
        {
            // The field is assigned only here and the class has no setter, so a worker thread
            // reads exactly the injection reference given at construction.
            m_InjectionReference = injectionReference;
        }

        #endregion Public Constructors


        #region Public Properties

        /// <summary>
        /// Gets the InjectionReference value.
        /// </summary>
        internal InjectionReference InjectionReference
        {
            get
            {
                // Returns the constructor argument unchanged; nothing in this class checks or
                // replaces it.
                return m_InjectionReference;
            }
        }

        #endregion Public Properties
    }
}
