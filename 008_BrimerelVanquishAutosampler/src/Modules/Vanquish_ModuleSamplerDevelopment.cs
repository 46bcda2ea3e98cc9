/*
 * Adds a service-level Init command to the device that asks the sampler hardware to run its
 * initialization, once per injection unit. Init stores the driver info and the communication link
 * that the command handler needs later, so it has to run before the command can fire. The handler
 * sends a Sampler.Init package and, when the configuration has more than one injection unit, a
 * second Sampler2.Init package. Both report back through OnInitCommandCallback, which passes an
 * error response on to ParseErrorMessage. The remaining module members do no work and report
 * success.
 */
using System.Collections.Generic;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    #region ModuleSamplerDevelopment

    /// <summary>
    /// This driver module handles all pure development related device functionality.
    /// Development related means that those properties are not necessarily existing for the final solution.
    /// </summary>
    ///
    internal class Vanquish_ModuleSamplerDevelopment : IVanquish_Module
    {
        #region Attributes

        // Driver
        //
        private IVanquishSampler_DriverInfo m_DriverInfo = null;

        // DDK Device
        //
        private IDevice m_DDKDevice = null;

        // communication link
        //
        private IVanquish_CommunicationLink m_CommLink = null;

        // Vanquish Properties handled by this module
        //
        private Queue<IVanquish_Property> m_PropertyQueue;

        // Sub modules
        //
        private Queue<IVanquish_Module> m_ModuleQueue = null;

        // symbols
        //
        private ICommand m_cmd_Init;
        #endregion

        #region Constructor
        public Vanquish_ModuleSamplerDevelopment()
        {
            m_PropertyQueue = new Queue<IVanquish_Property>();
            m_ModuleQueue = new Queue<IVanquish_Module>();
        }
        #endregion

        #region IVanquish_Module

        public void   Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driver as IVanquishSampler_DriverInfo;
            m_CommLink   = commLink;

            m_DDKDevice    = owner;

            // Init Commands
            //
            m_cmd_Init = m_DDKDevice.CreateCommand("Init", "Triggers the sampler's initialization procedure");
            m_cmd_Init.AuditLevel = AuditLevel.Service;
            m_cmd_Init.OnCommand += new CommandEventHandler(m_cmd_Init_OnCommand);
        }

        public bool Connect()
        {
            return true;
        }


        public bool Disconnect()
        {
            return true;
        }


        public bool ReadyForInject()
        {
            return true;
        }


        public string ModuleName()
        {
            return "Test";
        }


        public IDevice DDKDevice
        {
            get { return m_DDKDevice; }
        }


        /// <summary>
        /// One of the currently (!) subscribed RTP has just send a status update package for this module
        /// </summary>
        /// <param name="package"></param>
        ///
        public void OnStatusChange(VanquishCommPackage package)
        {
            // First-match routing: the first property whose symbol matches gets the package, and
            // the scan stops there.
            foreach (var prop in m_PropertyQueue)
                if (package.IsStatusFromProperty(prop.InternalSymbolName))
                {
                    prop.UpdateParameter(package);
                    break;
                }
        }

        public void OnRevoked(IPort_User port)
        {
        }

        #endregion

        #region IVanquish_ModuleParent

        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return m_ModuleQueue; }
        }

        #endregion

        #region Event Handling

        void m_cmd_Init_OnCommand(CommandEventArgs args)
        {
            VanquishCommPackage senderRTP = new VanquishCommPackage("Sampler.Init", OnInitCommandCallback);
            m_CommLink.TaskSend(senderRTP);

            // A one-unit system gets only Sampler.Init. The second package, using the Sampler2
            // prefix that the status module uses for any unit other than 1, is sent only when
            // Cfg.NumberOfInjectionUnits is 2 or more.
            if (m_DriverInfo.Cfg.NumberOfInjectionUnits > 1)
            {
                VanquishCommPackage senderRTP2 = new VanquishCommPackage("Sampler2.Init", OnInitCommandCallback);
                m_CommLink.TaskSend(senderRTP2);

            }
        }

        /// <summary>
        /// Shared by both Init packages. Only an Error result is acted on, and its text comes from
        /// the package's response; any other result is ignored.
        /// </summary>
        private void OnInitCommandCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Error)
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
        }
        #endregion
    }
    #endregion
}
