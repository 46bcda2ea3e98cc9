/*
 * Exposes a sampler driver to the Chromeleon DDK by forwarding every lifecycle, configuration,
 * send-receive and port call to one VanquishSampler_Driver. The constructor builds that driver
 * from this wrapper, a default configuration resource and the ID from this class's
 * DriverIDAttribute, and the wrapper keeps no other state.
 */
using Mivotor.Chromeleon.DDK;
using System.Reflection;

namespace Brimerel.Vanquish.Autosampler
{
    /// <summary>
    /// The constructor reads this ID back by reflection, so changing it changes the ID given to the
    /// shared driver.
    /// </summary>
    [DriverIDAttribute("Brimerel.Vanquish.Autosampler")]
    public class VanquishSampler : IDriver, IPortProvidingDriver, IPortUsingDriver, IDriverSendReceive
    {
        #region SamplerDriver VARS

        /// <summary>
        /// Assigned once in the constructor and never replaced, so every member acts on the same
        /// instance.
        /// </summary>
        VanquishSampler_Driver m_commonDriverClass;

        #endregion
        #region SamplerDriver required definitions

        public VanquishSampler()
        {
            // With inherit false only this class's attribute is read; without one, the
            // null-conditional passes null as the ID.
            m_commonDriverClass = new VanquishSampler_Driver(this, Brimerel.Vanquish.Autosampler.Properties.Resources.Sampler_DefaultConfig, (GetType().GetCustomAttribute<DriverIDAttribute>(false))?.ID);
        }

        public string Configuration
        {
            get { return m_commonDriverClass.Configuration; }
            // The value passes through unchanged, with no check here.
            set { m_commonDriverClass.Configuration = value; }
        }

        public void Connect()
        {
            m_commonDriverClass.Connect();
        }

        public void Disconnect()
        {
            m_commonDriverClass.Disconnect();
        }

        public void Exit()
        {
            m_commonDriverClass.Exit();
        }

        public void Init(IDDK ddk)
        {
            m_commonDriverClass.Init(ddk);
        }

        #endregion

        #region SamplerDriver::Implementation of IDriverSendReceive_Specific members

        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            // outputString is whatever the shared driver assigns.
            m_commonDriverClass.OnSendReceive(cmDDK, inputString, out outputString);
        }

        #endregion

        #region SamplerDriver::IPortProvidingDriver_Specific members

        // Implementation of IPortProvidingDriver members
        public void InitPorts(IDDK ddk)
        {
            m_commonDriverClass.InitPorts(ddk);
        }

        // Implementation of IPortUsingDriver members
        public void OnRevoked(IPort_User port)
        {
            m_commonDriverClass.OnRevoked(port);
        }

        #endregion
   }
}
