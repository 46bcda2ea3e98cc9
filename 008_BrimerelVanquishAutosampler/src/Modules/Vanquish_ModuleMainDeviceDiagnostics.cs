/*
 * Adds a diagnostics device named after the owner with the suffix "_Diagnostics", owned by that
 * device, which offers an InterlinkInfo command sending "Interlink.Info=1" over the communication
 * link. Incoming status packages go to each queued property whose internal symbol name matches.
 * Connect, Disconnect and ReadyForInject return true without further action.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    internal class Vanquish_ModuleMainDeviceDiagnostics
        : IVanquish_Module
    {
        private IVanquishSampler_DriverInfo m_DriverInfo;
        private IDevice m_DDKDevice;

        private IDevice m_DDKMainDevice;
        private IVanquish_CommunicationLink m_CommLink;

        private readonly Queue<IVanquish_Property> m_PropertyQueue = new Queue<IVanquish_Property>();
        private readonly List<IVanquish_Module> m_subModules = new List<IVanquish_Module>();

        private ICommand m_cmd_Diagnostics_InterlinkInfo;

        #region IVanquish_Module Member

        public System.Collections.Generic.IEnumerable<IVanquish_Module> ChildModules
        {
            get { return m_subModules; }
        }

        public bool Connect()
        {
            return true;
        }

        public IDevice DDKDevice
        {
            get { return m_DDKDevice; }
        }

        public bool Disconnect()
        {
            return true;
        }

        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driver as IVanquishSampler_DriverInfo;

            m_CommLink = commLink;
            m_DDKMainDevice = owner;

            // This device is what DDKDevice returns and whose name ModuleName returns, so both
            // need Init to have run first.
            m_DDKDevice = driver.DDK.CreateDevice(owner.Name + "_Diagnostics", Resources.HID_MainDiagnosticsDevice);
            m_DDKDevice.AuditLevel = (AuditLevel)(Symbol.AC_Control | Symbol.AC_FYI | Symbol.AC_UI);
            m_DDKDevice.SetOwner(owner);

            m_cmd_Diagnostics_InterlinkInfo = m_DDKDevice.CreateCommand("InterlinkInfo", Resources.hidDiagnostics_InterlinkInfo);
            m_cmd_Diagnostics_InterlinkInfo.OnCommand += new CommandEventHandler(On_Diagnostics_InterlinkInfo);
            m_cmd_Diagnostics_InterlinkInfo.AuditLevel = (AuditLevel)(Symbol.AC_Control | Symbol.AC_FYI | Symbol.AC_UI);
        }

        public string ModuleName()
        {
            return m_DDKDevice.Name;
        }

        public void OnRevoked(IPort_User port)
        {

        }

        /// <summary>
        /// Each status package is offered to every queued property, and only those whose
        /// InternalSymbolName the package matches take the update.
        /// </summary>
        public void OnStatusChange(VanquishCommPackage package)
        {

            foreach (IVanquish_Property eachProperty in m_PropertyQueue)
            {
                if (package.IsStatusFromProperty(eachProperty.InternalSymbolName))
                {
                    eachProperty.UpdateParameter(package);
                }
            }
        }

        public bool ReadyForInject()
        {
            return true;
        }

        #endregion


        /// <summary>
        /// The package is built without a callback, so any reply is not handled here.
        /// </summary>
        private void On_Diagnostics_InterlinkInfo(CommandEventArgs e)
        {
            m_CommLink.TaskSend(new VanquishCommPackage("Interlink.Info=1"));
        }
    }
}
