using System.ServiceModel;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the VI extension callback
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class VIExtensionCallbackImp : IVIExtensionCallback
    {
        #region Methods

        /// <summary>
        /// Raised when a message from the message bus arrives
        /// </summary>
        /// <param name="originator">The message bus that originated the message</param>
        public void OnPinged(string originator)
        {
        }

        /// <summary>
        /// Raised when a message from the message bus arrives
        /// </summary>
        /// <param name="originator">The message bus that originated the message</param>
        /// <param name="xmlMessage">The message contents</param>
        public virtual void OnMessageReceived(string originator, string xmlMessage)
        {
        }

        #endregion
    }
}
