using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    /// <summary>
    /// Reads the method once at construction; the results are fixed afterwards, so the method must
    /// be fully built before this object is created.
    /// </summary>
    internal class MethodAnalyzer
    {
        /// <summary>
        /// Scans through the specified method looking for the following:
        ///     IdleVolume - Placed at the beginning of the method by the tool
        ///     PrepareNextInjection - Inserted automatically by the tool when overlap injections are configured.
        /// </summary>
        internal MethodAnalyzer(IProgramSteps steps, IDevice samplerDevice)
        {
            // IdleVolume stays null when the method never assigns it, so callers can tell "not
            // set" apart from a volume of zero.
            IdleVolume = null;
            IsOverlappingMethod = false;

            // Loop through all steps in the method
            foreach (var step in steps)
            {
                var commandStep = step as ICommandStep;
                var propertyAssignmentStep = step as IPropertyAssignmentStep;

                // If we find a PrepareNextInjection command this method is for overlapped injections
                if (commandStep != null &&
                    commandStep.Command != null &&
                    commandStep.Command.Device == samplerDevice &&
                    commandStep.Command.Name == "PrepareNextInjection")
                {
                    // Only commands on the given sampler device count; the same command name on
                    // another device leaves the flag false.
                    IsOverlappingMethod = true;
                }

                // If we find an IdleVolume step, store it.
                if (propertyAssignmentStep != null &&
                    propertyAssignmentStep.Property.Device == samplerDevice &&
                    propertyAssignmentStep.Property.Name == "IdleVolume")
                {
                    var doubleValue = propertyAssignmentStep.Value as IDoublePropertyValue;
                    if (doubleValue != null)
                    {
                        // If IdleVolume is assigned more than once, the last assignment wins; a
                        // value that is not a double keeps the earlier one.
                        IdleVolume = doubleValue.Value;
                    }
                }
            }
        }

        internal bool IsOverlappingMethod { get; private set; }

        internal double? IdleVolume { get; private set; }
    }
}
