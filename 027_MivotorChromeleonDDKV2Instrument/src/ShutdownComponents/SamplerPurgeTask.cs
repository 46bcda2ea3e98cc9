using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents {
    /// <summary>
    /// Purges the sampler
    /// </summary>
    public class SamplerPurgeTask : ISmartXTask {
        // symbol names
        private const string IVToInjectSymbolName = "InjectValveToInject";
        private const string IVToLoadSymbolName = "InjectValveToLoad";
        private const string ReadySymbolName = "Ready";
        private const string WaitSymbolName = "Wait";

        private ISymbol DeviceSymbol { get; set; }
        private ISmartXValueNode PurgeDurationSetting { get; set; }
        private ICommand IVToInjectCommand { get; set; }
        private ICommand IVToLoadCommand { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="SamplerPurgeTask"/>.
        /// </summary>
        /// <param name="deviceSymbol">the sampler device symbol</param>
        /// <param name="purgeDurationSetting">the purge duration</param>
        public SamplerPurgeTask(ISymbol deviceSymbol, ISmartXValueNode purgeDurationSetting) {
            if (deviceSymbol == null) {
                throw new ArgumentNullException(nameof(deviceSymbol));
            }
            if (purgeDurationSetting == null) {
                throw new ArgumentNullException(nameof(purgeDurationSetting));
            }
            DeviceSymbol = deviceSymbol;
            PurgeDurationSetting = purgeDurationSetting;
            // The commands may be null here. CanUseTask must hold for this device, because
            // OnCreateSteps builds steps from both commands.
            IVToInjectCommand = DeviceSymbol.Child(IVToInjectSymbolName) as ICommand;
            IVToLoadCommand = DeviceSymbol.Child(IVToLoadSymbolName) as ICommand;
        }

        /// <summary>
        /// Checks that the sampler device has the commands used by the task
        /// </summary>
        /// <returns>if all necessary commands are present</returns>
        public static bool CanUseTask(ISymbol samplerDevice) {
            if (samplerDevice == null) {
                return false;
            }
            var ivToInject = samplerDevice.Child(IVToInjectSymbolName) as ICommand;
            var ivToLoad = samplerDevice.Child(IVToLoadSymbolName) as ICommand;
            return (ivToInject != null) && (ivToLoad != null);
        }

        /// <summary>
        /// Called by the shutdown task to register the stage durations
        /// </summary>
        /// <param name="args">stuff</param>
        public void OnDefineStages(SmartXDefineStageArgs args) {
            // The setting must hold a value. The stage length equals the purge time; for example,
            // 2 gives 2 minutes.
            var duration = MethodTime.FromMinutes(PurgeDurationSetting.ValueAsDouble.Value);
            args.RegisterStage(SmartShutdownStage.Purge, duration);
        }

        /// <summary>
        /// Called by the shutdown task to create its steps
        /// </summary>
        /// <param name="args">stuff</param>
        public void OnCreateSteps(SmartXCreateStepsArgs args) {
            var stage = args.Stage;

            // add the wait-on-ready at the beginning
            var readySymbol = string.Format("{0}.{1}", DeviceSymbol.Path, ReadySymbolName);
            // Waits for the sampler's Ready symbol, such as "Sampler.Ready" for the path
            // "Sampler". The stage must already hold a time step at index 0.
            args.Method.AddSystemCommandStep(stage.TimeSteps[0], WaitSymbolName, readySymbol);

            // add the inject-valve-position command
            var ivStep = args.Method.CreateStep(IVToInjectCommand) as ICommandStep;
            // Goes into the same first time step, after the wait.
            stage.TimeSteps[0].SymbolSteps.Add(ivStep);

            var duration = MethodTime.FromMinutes(PurgeDurationSetting.ValueAsDouble.Value);
            var ivToLoadStep = args.Method.CreateStep(IVToLoadCommand) as ICommandStep;
            // The valve returns to load purge-duration minutes after the stage start, which is the
            // stage end.
            stage.TimeSteps.GetOrCreateTimeStep(stage.Time + duration).SymbolSteps.Add(ivToLoadStep);
        }

        /// <summary>
        /// Determines is this task can create any method steps
        /// </summary>
        public bool CanCreateSteps {
            get {
                return PurgeDurationSetting.CanCreateSteps;
            }
        }
    }
}
