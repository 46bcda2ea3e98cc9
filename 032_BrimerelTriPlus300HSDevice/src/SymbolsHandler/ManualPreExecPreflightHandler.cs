using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Device.Properties;
using MSCL = MasterSHSControlLib;
using System.Globalization;

namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    /// <summary>
    /// This class pays attention only to the OnSetProperty event.
    /// </summary>
    internal class ManualPreExecPreflightHandler : IPreflightHandler
    {
        #region Preflight Methods

        /// <summary>
        /// Raise a preflight message event notifying that an audit event set has occurred.
        /// </summary>
        /// <param name="level"><see cref="AuditLevel"/> of the message</param>
        /// <param name="message">Message that describe the audit</param>
        public void OnPreflightMessage(AuditLevel level, string message)
        {
            // With no subscribers the message is dropped and nothing else records it.
            if (PreflightMessage != null)
            {
                PreflightMessage(this, new PreflightMessageEventArgs(level, message));
            }
        }
        #endregion

        #region Preflight Members

        /// <summary>
        /// The manual pre-exec handler Constructor.
        /// </summary>
        /// <param name="allProperties">Pass the Properties container reference.</param>
        public ManualPreExecPreflightHandler(ITriPlus300HSAllProperties allProperties)
        {
            m_AllProperties = allProperties;

            // Allow-list fixed at construction: the three nominal temperatures and the three
            // temperature-control switches. Setting any property not listed here during manual
            // pre-execution produces an error. An entry has to match the property objects that set
            // events pass in, because List.Contains does the lookup.
            m_PropertiesAllowingManualExec = new List<IProperty>()
            { 
                m_AllProperties.ManifoldTemperatureNominalProperty,
                m_AllProperties.OvenTemperatureNominalProperty,
                m_AllProperties.TransferLineTemperatureNominalProperty,

                m_AllProperties.OvenTemperatureControlProperty,
                m_AllProperties.ManifoldTemperatureControlProperty,
                m_AllProperties.TransferLineTemperatureControlProperty
            };
        }

        /// <summary>
        /// Verifies set property events.
        /// Reports an error for every property that may not be set manually.
        /// </summary>
        /// <param name="args"><see cref="SetPropertyEventArgs"/></param>
        public void OnSetProperty(SetPropertyEventArgs args)
        {
            // One error is raised per rejected set, so setting the same disallowed property twice
            // reports it twice. Allowed properties pass with no message and no range check here.
            if (!m_PropertiesAllowingManualExec.Contains(args.Property))
            {
                // The resource text is expected to have a single placeholder for the property
                // name. InvariantCulture keeps the formatting independent of the machine locale.
                OnPreflightMessage(AuditLevel.Error, string.Format(CultureInfo.InvariantCulture,Resources.XXXCanNotBeSetManually,
                                                        TriPlus300HSAllProperties.GeneratePropertyName(args.Property)));
            }

        }
        
        /// <summary>
        /// Required to implement IPreflightHandler
        /// </summary>
        public void OnPreflightEnd()
        {
        }

        /// <summary>
        /// Required to implement IPreflightHandler
        /// </summary>
        /// <param name="timeInMinutes">The time</param>
        public void OnDisconnect(double timeInMinutes)
        {
        }

        /// <summary>
        /// Required to implement IPreflightHandler
        /// </summary>
        /// <param name="broadcast">The Broadcast</param>
        public void OnBroadcast(Broadcast broadcast)
        {
        }

        /// <summary>
        /// Required to implement IPreflightHandler
        /// </summary>
        public void OnTransferPreflightToRun()
        {
        }

        /// <summary>
        /// Stores the settings for LoopFillMode.
        /// </summary>
        public int LoopFillMode
        {
            get;
            set;
        }

        /// <summary>
        /// Stores the settings for InjectMode.
        /// </summary>
        public int InjectionMode
        {
            get;
            set;
        }

        /// <summary>
        /// Stores the settings for PressurizationMode.
        /// </summary>
        public int PressurizationMode
        {
            get;
            set;
        }

        /// <summary>
        /// Stores the settings for OvenControl.
        /// </summary>
        public int OvenControl
        {
            get;
            set;
        }

        /// <summary>
        /// Stores the settings for ManifoldControl.
        /// </summary>
        public int ManifoldControl
        {
            get;
            set;
        }

        /// <summary>
        /// Stores the settings for TransferLineControl.
        /// </summary>
        public int TransferLineControl
        {
            get;
            set;
        }

        /// <summary>
        /// Stores the settings for CarrierGasControl.
        /// </summary>
        public int CarrierGasControl
        {
            get;
            set;
        }


        /// <summary>
        /// Stores the enable / disable state for the Barcode device.
        /// </summary>
        public Boolean Barcode
        {
            get;
            set;
        }
        #endregion

        #region Preflight Events
        /// <summary>
        /// Occurs when an <see cref="OnPreflightMessage"/> is called.
        /// </summary>
        public event EventHandler<PreflightMessageEventArgs>
            PreflightMessage;
        #endregion

        #region Working Properties

        /// <summary>
        /// Indicates whether or not an inject command was encountered.
        /// </summary>
        public Boolean SawInjectCmd { get; set; }

        /// <summary>
        /// Keep track of the current inject position
        /// </summary>
        public Int32? InjectPosition { get; set; }

        /// <summary>
        /// Keep track of the current inject volume
        /// </summary>
        public Double? InjectVolume { get; set; }

        /// <summary>
        /// Indicates whether an error in Blank Run mode has already been reported.
        /// </summary>
        public Boolean BlankRunErrorReported { get; set; }

        #endregion
        #region Private Fields

        /// <summary>
        /// Kept only for building the allow-list in the constructor.
        /// </summary>
        private readonly ITriPlus300HSAllProperties m_AllProperties;
        /// <summary>
        /// Readonly and never modified after construction, so the allowed set cannot change while a
        /// check runs.
        /// </summary>
        private readonly List<IProperty> m_PropertiesAllowingManualExec;
        #endregion
    }
}
