/*
 * Builds the sampler's device control and takes it apart again. The constructor reads the demo
 * flag from the configuration to choose between the demo device and the COM device. It then fills
 * the lookup tables for direct-control commands, analysis states and abort messages, and
 * subscribes to valueChanged on three monitor parameters of the chosen device. Dispose must remove
 * exactly those subscriptions before disconnecting, so a handler added in the constructor needs a
 * matching removal there.
 */
using System.Collections.Generic;
using MasterSHSControlLib;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DemoMode;
using Brimerel.TriPlus300HS.Device.Properties;
using Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine;

namespace Brimerel.TriPlus300HS.Device.DeviceControl
{
    /// <summary>The construction and teardown of the device control: which device it talks to, and its tables.</summary>
    internal partial class TriPlus300HS
    {
        /// <summary>
        /// Talks to the driver's own demo device when the configuration asks for demo mode, else to the
        /// sampler's COM device.
        /// </summary>
        public TriPlus300HS(ParametersProvider<ConfigurationParameters> configuration, ITriPlus300HSStateSideStateMachine owner)
        {
            // The flag is read once, under the configuration lock. Turning demo mode on or off
            // later does not change the device this instance uses.
            bool demo;
            using (var accessor = configuration.Lock)
                demo = accessor.Parameters.IsDemoModeActive;
            // In demo mode the owner is cast to the concrete TriPlus300HSStateMachine, so any
            // other implementation of the interface throws InvalidCastException here.
            m_MasterDevice = demo
                ? (IMasterDevice)new DemoMasterDevice(configuration, (TriPlus300HSStateMachine.TriPlus300HSStateMachine)owner)
                : new MasterDeviceClass();

            // A command not listed here has no handler in this table.
            m_DirectControlDictionary = new Dictionary<DirectControlCommand, DoDirectControlDelegate>
            {
                { DirectControlCommand.SetOvenTemperature, SetOvenTemperature },
                { DirectControlCommand.SetManifoldTemperature, SetManifoldTemperature },
                { DirectControlCommand.SetTransferLineTemperature, SetTransferLineTemperature },
                { DirectControlCommand.SetOvenTemperatureController, SetOvenTemperatureController },
                { DirectControlCommand.SetManifoldTemperatureController, SetManifoldTemperatureController },
                { DirectControlCommand.SetTransferLineTemperatureController, SetTransferLineTemperatureController },
            };
            // Only these three analysis states have entries. Any other analysisStateConstants
            // value is absent from the table.
            m_AnalysisStatus = new Dictionary<analysisStateConstants, AnalysisStatus>
            {
                { analysisStateConstants.analysisStateNone, AnalysisStatus.Idle },
                { analysisStateConstants.analysisStateStartingAnalysis, AnalysisStatus.Starting },
                { analysisStateConstants.analysisStateAnalyze, AnalysisStatus.Running },
            };
            // The texts are fetched from Resources once, while the table is built. A later change
            // of culture does not change them.
            m_AbortTypesErrorMessages = new Dictionary<AbortTypes, string>
            {
                { AbortTypes.FromUser, Resources.AbortDueToUser },
                { AbortTypes.VialNoReleased, Resources.AbortDueToVialNotReleased },
                { AbortTypes.StopTestMotor, Resources.AbortDueToStopTestMotor },
                { AbortTypes.CarrierTooLow, Resources.AbortDueToLowCarrier },
                { AbortTypes.FlowNotReady, Resources.AbortDueToFlowNotReady },
                { AbortTypes.WrongVialSize, Resources.AbortDueToWrongVialSize },
                { AbortTypes.PressurizationFailed, Resources.AbortDueToPressurizationError },
                { AbortTypes.MissingVial, Resources.AbortDueToMissingVial },
                { AbortTypes.BarcodeReadError, Resources.AbortDueToBarCodeReadError },
                { AbortTypes.RemoteNotReady, Resources.AbortDueToGcNotReady },
                { AbortTypes.LoopFillTooLong, Resources.AbortDueToLoopFillTooLong },
            };

            // The cast references are kept in fields so that Dispose removes the handlers from the
            // same event objects it added them to.
            m_IsRemoteStartingOutParamChanged = (_IParameterEvents_Event)m_MasterDevice.Monitor.IsRemoteStartingOut;
            m_IsPurgingStatusParamChanged = (_IParameterEvents_Event)m_MasterDevice.Monitor.IsPurging;
            m_IsAbortingStatusParamChanged = (_IParameterEvents_Event)m_MasterDevice.Monitor.IsAborting;
            // The subscriptions come last, so every field above is already set before any handler
            // can run.
            m_IsRemoteStartingOutParamChanged.valueChanged += isRemoteStartingOut_valueChanged;
            m_IsPurgingStatusParamChanged.valueChanged += isPurgingState_valueChanged;
            m_IsAbortingStatusParamChanged.valueChanged += isAbortingStatus_valueChanged;
        }

        /// <summary>Undoes the subscriptions and disconnects the device, once.</summary>
        private void Dispose(bool disposing)
        {
            // The m_disposed guard turns a second call into a no-op, so the handlers are removed
            // and Disconnect runs only once.
            if (m_disposed)
                return;
            m_disposed = true;
            m_IsRemoteStartingOutParamChanged.valueChanged -= isRemoteStartingOut_valueChanged;
            m_IsPurgingStatusParamChanged.valueChanged -= isPurgingState_valueChanged;
            m_IsAbortingStatusParamChanged.valueChanged -= isAbortingStatus_valueChanged;
            // The disposing flag is not checked: both paths remove the handlers and disconnect.
            m_MasterDevice.Disconnect();
        }
    }
}
