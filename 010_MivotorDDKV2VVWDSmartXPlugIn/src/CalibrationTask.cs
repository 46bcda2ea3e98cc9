/*
 * Builds the start-up steps that run a wavelength calibration during device initialization.
 * OnDefineStages reserves a 0.5-minute DeviceInitialization stage. OnCreateSteps then fills one
 * time step at the end of that window. That step holds a wait for the device's Ready property,
 * then the WavelengthCalibration command, then a second wait for Ready. The Enabler callback
 * supplied by the caller decides whether steps are created at all.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
    internal class CalibrationTask : ISmartXTask
    {
        // 30 seconds to perform the calibration
        private const double CalibrationDurationMinutes = 0.5d;

        private ISymbol DeviceSymbol { get; set; }
        private Func<bool> Enabler { get; set; }

        public CalibrationTask(ISymbol deviceSymbol, Func<bool> enabler)
        {
            DeviceSymbol = deviceSymbol;
            Enabler = enabler;
        }

        /// <summary>
        /// Delegates to the caller's callback each time it is read, so the decision reflects
        /// whatever state the callback checks at that moment.
        /// </summary>
        public bool CanCreateSteps => Enabler.Invoke();

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            var stage = args.Stage;
            var command = DeviceSymbol.Child("WavelengthCalibration") as ICommand;
            var wavelengthCalibrationStep = args.Method.CreateStep(command) as ICommandStep;

            // Wait 30 sec and until the device become Ready. Create a new time step 0.5 min from start.
            MethodTime endStageDelayTime = stage.Time + MethodTime.FromMinutes(CalibrationDurationMinutes);
            // Reuses an existing time step at that time if there is one. For example, a stage
            // starting at 2.0 min gives a step at 2.5 min.
            var timeEventAt30s = stage.TimeSteps.GetOrCreateTimeStep(endStageDelayTime);
            // The steps run in the order they are added: wait, calibrate, wait. The calibration
            // step was created earlier but is only inserted here, after the first wait.
            AddWaitCommand(args, timeEventAt30s);
            // Perform calibration
            timeEventAt30s.SymbolSteps.Add(wavelengthCalibrationStep);
            // Wait again until the device is Ready after the calibration
            AddWaitCommand(args, timeEventAt30s);
        }

        private void AddWaitCommand(SmartXCreateStepsArgs args, ITimeStep timeStep)
        {
            var readyParameter = DeviceSymbol.Child(SymbolName.Ready) as INumericProperty;
            var commandWait = args.Method.SymbolTable.Child("Wait") as ICommand;
            var waitStep = args.Method.CreateStep(commandWait) as ICommandStep;
            // The Wait command's parameter is the path of the device's Ready property, so the step
            // blocks on that property.
            waitStep.ParameterListExpression.Parse(readyParameter.Path, false);
            timeStep.SymbolSteps.Add(waitStep);
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(SmartStartupStage.DeviceInitialization, MethodTime.FromMinutes(CalibrationDurationMinutes));
        }
    }
}
