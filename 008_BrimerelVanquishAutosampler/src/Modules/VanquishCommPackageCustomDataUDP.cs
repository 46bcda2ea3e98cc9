using Brimerel.Vanquish.Autosampler.Helper_Classes;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    /// <summary>
    /// Both values are optional; null means the command package carries no position or no injection
    /// reference.
    /// </summary>
    internal class VanquishCommPackageCustomDataUDP
    {
        /// <summary>
        /// Unlike InjectionReference, this is a writable field, so holders of the object can still
        /// change it after construction.
        /// </summary>
        internal int? PositionValue;

        #region Public Constructors

        /// <summary>
        /// Constructs and initializes an instance of 
        /// <see cref="Brimerel.Vanquish.Autosampler.Modules.VanquishCommPackageCustomDataUDP"/> with a given position value
        /// and injection reference.
        /// </summary>
        /// <param name="positionValue">
        /// The position value that will be used for initialization.
        /// </param>
        /// <param name="injectionReference">
        /// The injection reference that will be used for initialization.
        /// </param>
        internal VanquishCommPackageCustomDataUDP(int? positionValue = null,
                                                  InjectionReference? injectionReference = null)
        {
            PositionValue = positionValue;
            InjectionReference = injectionReference;
        }

        /// <summary>
        /// Constructs and initializes an instance of 
        /// <see cref="Brimerel.Vanquish.Autosampler.Modules.VanquishCommPackageCustomDataUDP"/> with a given injection reference.
        /// </summary>
        /// <param name="injectionReference">
        /// The injection reference that will be used for initialization.
        /// </param>
        internal VanquishCommPackageCustomDataUDP(InjectionReference injectionReference)
        {
            // A call that passes only an injection reference binds to this overload, so
            // PositionValue stays null.
            InjectionReference = injectionReference;
        }

        #endregion Public Constructors


        #region Public Properties

        /// <summary>
        /// Gets the injection reference.
        /// </summary>
        internal InjectionReference? InjectionReference
        {
            get;
            // Only the constructors set this; code outside the class cannot replace it.
            private set;
        }

        #endregion Public Properties
    }
}
