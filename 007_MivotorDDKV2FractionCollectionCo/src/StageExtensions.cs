/*
 * Turns an instrument method stage into its SeparationMethodStage value by matching the stage's
 * Name against a fixed set of strings. Any name outside that set throws instead of falling back to
 * a default.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.FractionCollection.Components.Properties;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    public static class StageExtensions
    {
        public static SeparationMethodStage StageType(this IStage stage)
        {
            if (stage == null) { throw new ArgumentNullException("stage"); }

            // The match is exact and case-sensitive, so "inject" or a name with spaces around it
            // falls through to the exception.
            switch (stage.Name)
            {
                // This is the one case where the stage name and the enum member differ.
                case "InstrumentSetup":
                    return SeparationMethodStage.DeviceCommands;

                case "Equilibration":
                    return SeparationMethodStage.Equilibration;

                case "MassSpectrometerSync":
                    return SeparationMethodStage.MSSync;

                case "InjectPreparation":
                    return SeparationMethodStage.InjectPreparation;

                case "Inject":
                    return SeparationMethodStage.Inject;

                case "StartRun":
                    return SeparationMethodStage.StartRun;

                case "TimeProgram":
                    return SeparationMethodStage.TimeProgram;

                case "StopRun":
                    return SeparationMethodStage.StopRun;

                case "PostRun":
                    return SeparationMethodStage.PostRun;

                // The message includes the unmatched name.
                default:
                    throw new ArgumentException(string.Format(Resources.UnknownSeparationMethodStage, stage.Name));
            }
        }
    }
}
