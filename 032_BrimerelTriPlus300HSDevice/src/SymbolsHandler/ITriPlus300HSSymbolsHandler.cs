using System;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;

namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    #region ITriPlus300HSSymbolsHandler
    /// <summary>
    /// Inteface
    /// </summary>
    internal interface ITriPlus300HSSymbolsHandler : IDisposable
    {        
        /// <summary>
        /// Initializes symbol table
        /// </summary>
        void Initialize();

        /// <summary>
        /// Update tray configuration
        /// </summary>
        /// <param name="configuration"></param>
        void UpdateTrayConfiguration(ParametersProvider<ConfigurationParameters> configuration);

        /// <summary>
        /// LogConfigurationMessage
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        void LogConfigurationMessage(AuditLevel level, string message);
    }
    #endregion
}
