/*
 * Adds a wavelength verification to the start-up sequence once the device is ready. OnDefineStages
 * reserves a DeviceReady stage of 0.2 minutes (12 seconds). OnCreateSteps adds steps at two times.
 * In the stage's first time step it waits for Ready and then runs WavelengthValidation. At the end
 * of the window it waits for Ready again and then logs the WavelengthVerTestResult symbol. The
 * Enabler callback decides whether any steps are created.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
    internal class WavelengthVerificationTask : ISmartXTask
    {
        // 10 seconds to perform the calibration verification test & log the results, plus 10 secconds 
        // for Ready to go to 1
        private const double CalibrationDurationMinutes = 0.2d;

        private ISymbol DeviceSymbol { get; set; }
        private Func<bool> Enabler { get; set; }

        public WavelengthVerificationTask(ISymbol deviceSymbol, Func<bool> enabler)
        {
            DeviceSymbol = deviceSymbol;
            Enabler = enabler;
        }

        public bool CanCreateSteps => Enabler.Invoke();

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            var stage = args.Stage;
            // The first existing time step of the stage holds the initial wait and the validation
            // command, so validation starts only after the device reports Ready.
            var timeStep = stage.TimeSteps[0];
            AddWaitCommand(args, timeStep);
            var command = DeviceSymbol.Child("WavelengthValidation") as ICommand;
            var wavelengthVerificationStep = args.Method.CreateStep(command) as ICommandStep;
            timeStep.SymbolSteps.Add(wavelengthVerificationStep);

            // Wait 0.2 min and until the device becomes ready. Create a new time step 0.2 min from start.
            MethodTime endStageDelayTime = stage.Time + MethodTime.FromMinutes(CalibrationDurationMinutes);
            // Adds 0.2 minutes to the stage start. For example, a start at 1.0 min gives a step at
            // 1.2 min, or an existing step is reused if there is one at that time.
            var endStageTimeStep = stage.TimeSteps.GetOrCreateTimeStep(endStageDelayTime);
            AddWaitCommand(args, endStageTimeStep);

            // Log the wavelength calibration test results
            var symbol = DeviceSymbol.Child("WavelengthVerTestResult");
            // Inserted after the second wait, so the result is logged only once Ready has been
            // reached again.
            args.Method.AddSystemCommandStep(endStageTimeStep, "Log", symbol.Path);
        }

        private void AddWaitCommand(SmartXCreateStepsArgs args, ITimeStep timeStep)
        {
            var readyParameter = DeviceSymbol.Child(SymbolName.Ready) as INumericProperty;
            var commandWait = args.Method.SymbolTable.Child("Wait") as ICommand;
            var waitStep = args.Method.CreateStep(commandWait) as ICommandStep;
            // Each call creates a new Wait step whose parameter is the path of the device's Ready
            // property.
            waitStep.ParameterListExpression.Parse(readyParameter.Path, false);
            timeStep.SymbolSteps.Add(waitStep);
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(SmartStartupStage.DeviceReady, MethodTime.FromMinutes(CalibrationDurationMinutes));
        }
    }
}
