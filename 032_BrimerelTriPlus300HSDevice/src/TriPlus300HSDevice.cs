/*
 * Adapts the device interface onto a state machine proxy and a symbols handler. Connection and
 * configuration calls go straight to the proxy, while tray updates and configuration messages go
 * to the symbols handler that InitializeSymbolTable creates. That handler exists only after
 * InitializeSymbolTable runs, so that call must come before LogConfigurationMessage, and
 * GetConfiguration updates the tray only once the handler exists. Debug lines reach the driver's
 * dump file only when a driver was passed to the constructor.
 */
using System;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.Properties;
using Brimerel.TriPlus300HS.Device.StatusParameters;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Device.SymbolsHandler;
using Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine;

namespace  Brimerel.TriPlus300HS.Device
{
    public class TriPlus300HSDevice : ITriPlus300HSDevice, IDisposable
    {
        /// <summary>
        /// Builds its own proxy from the configuration. The internal constructor runs first, so
        /// mConfiguration is set afterwards, and Driver stays null, which makes LogDebugMessage do
        /// nothing.
        /// </summary>
        public TriPlus300HSDevice(ParametersProvider<ConfigurationParameters> configuration)
            : this(new TriPlus300HSStateMachineProxy(configuration))
        {
            mConfiguration = configuration;
        }

        public TriPlus300HSDevice(ParametersProvider<ConfigurationParameters> configuration, TriPlus300HSDriver driver)
            : this(configuration)
        {
            this.Driver = driver;
        }

        /// <summary>
        /// Takes an existing proxy and sets nothing else, so mConfiguration stays null and
        /// InitializeSymbolTable passes that null on to the symbols handler.
        /// </summary>
        internal TriPlus300HSDevice(ITriPlus300HSStateMachineProxy triPlusStateMachineProxy)
        {
            mStateMachineProxy = triPlusStateMachineProxy;
        }

        #region ITriPlus300HS Members

        public void InitializeSymbolTable(IDDK ddk)
        {
            mSymbolsHandler = new TriPlus300HSSymbolsHandler(ddk, mConfiguration, mStateMachineProxy, this);
            mSymbolsHandler.Initialize();
        }

        public void Connect(string ipAddress)
        {
            mStateMachineProxy.Connect(ipAddress);
        }

        public void Disconnect()
        {
            mStateMachineProxy.Disconnect();        
        }

        public bool IsConnected()
        {
            return mStateMachineProxy.IsConnected();
        }
        
        /// <summary>
        /// The proxy fills the caller's object in place. The same object is then wrapped in a new
        /// provider so the symbols handler can refresh its tray settings from what the instrument
        /// reported.
        /// </summary>
        public void GetConfiguration(ConfigurationParameters configuration)
        {
            mStateMachineProxy.GetConfiguration(configuration);
            if (mSymbolsHandler != null && configuration != null)
            {
                mSymbolsHandler.UpdateTrayConfiguration(new ParametersProvider<ConfigurationParameters>(configuration));
            }
        }

        public void SendConfiguration(ConfigurationParameters configuration)
        {
            mStateMachineProxy.SendConfiguration(configuration);
        }
        #endregion

        public void LogDebugMessage(string line, params object[] args)
        {
            if (Driver != null)
            {
                Driver.DumpWithTime(line, args);
            }
        }

        public void LogConfigurationMessage(AuditLevel level, string message)
        {
            // Uses mSymbolsHandler without a null check, so InitializeSymbolTable must have run
            // first.
            mSymbolsHandler.LogConfigurationMessage(level, message);
        }

        private TriPlus300HSDriver Driver { get; set; }

        #region IDisposable Members
        ~TriPlus300HSDevice()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path (false) releases nothing. With true, the proxy is disposed, and so is
        /// the symbols handler if it was created; m_disposed makes any later call do nothing.
        /// </summary>
        private void Dispose(bool cleanManaged)
        {
            if (cleanManaged == true && m_disposed == false)
            {
                mStateMachineProxy.Dispose();

                if (mSymbolsHandler != null)
                {
                    mSymbolsHandler.Dispose();
                }
                
                m_disposed = true;
            }
        }
        #endregion

        private bool m_disposed = false;

        private ITriPlus300HSStateMachineProxy mStateMachineProxy;
        private ITriPlus300HSSymbolsHandler mSymbolsHandler;
        private ParametersProvider<ConfigurationParameters> mConfiguration;
    }
}
