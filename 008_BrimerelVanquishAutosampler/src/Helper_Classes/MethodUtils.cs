using Mivotor.Chromeleon.Symbols;
using System;
using System.Collections.Generic;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    using System.Linq;
    using Brimerel.Vanquish.Autosampler.Properties;

    /// <summary>
    /// Static helpers that read program steps in script order. None of them change the steps.
    /// </summary>
    internal class MethodUtils
    {
        #region Properties
        /// <summary>
        /// Field for the properties to check the PrepareNextInjection method for.
        /// </summary>
        private static readonly List<string> m_PropertiesToCheckForInjectionOverlapping =
            new List<string> {
                "DrawSpeed",
                "DispenseSpeed",
                "InjectWashMode",
                "WashSpeed",
                "WashTime",
                "PunctureOffset",
                "Pump",
                "NeedleHeight",
                "Position",
                "Volume"
            };
        #endregion

        #region Methods

        /// <summary>
        /// Checks the method properties for overlapping injections. The "PrepareNextInjection" command must specify all properties in the
        /// 'Inject' command that are configurable. This method will make sure that all of these properties are set.
        /// </summary>
        internal static void UnspecifiedSamplingPropertyConsistency(IProgramSteps pSteps, out List<string> errors)
        {
            // The list is never null on return; an empty list means every checked property was
            // specified before the stop command.
            errors = new List<string>();

            // Each property scans the whole step list again, so the cost is the number of
            // properties times the number of steps. Errors are added in the order of the property
            // list.
            foreach (string propertyName in m_PropertiesToCheckForInjectionOverlapping)
            {
                List<string> tmpErrors;
                if (HasUnspecifiedProperty(pSteps, propertyName, out tmpErrors))
                {
                    errors.AddRange(tmpErrors);
                }
            }
        }
        
        /// <summary>
        /// Defines the command of the method program that stops further examination of the properties
        /// to prevent false positives.
        /// </summary>
        private static string StoppingCommandForCheckUnspecifiedProperty(IProgramSteps pSteps)
        {
            // Any Inject in the method takes precedence and ends the search. UDP_Execute is
            // returned only when no Inject appears at all. If neither appears, the result stays
            // empty.
            string commandName = string.Empty;

            foreach (var step in pSteps)
            {
                var commandStep = step as ICommandStep;
                if (commandStep != null)
                {
                    if (string.Compare(commandStep.Command.Name, "UDP_Execute", StringComparison.InvariantCulture) == 0)
                    {
                        commandName = "UDP_Execute";
                    }
                    if (string.Compare(commandStep.Command.Name, "Inject", StringComparison.InvariantCulture) == 0)
                    {
                        commandName = "Inject";
                        break;
                    }
                }
            }

            return commandName;
        }

        /// <summary>
        /// Returns true if and only if the given property has an unspecified value. Note that properties that are unspecified
        /// will still have values based on their device settings.
        /// </summary>
        private static bool HasUnspecifiedProperty(IProgramSteps pSteps, string propertyName, out List<string> errors)
        {
            errors = new List<string>();

            string stopCommand = StoppingCommandForCheckUnspecifiedProperty(pSteps);
            if (string.IsNullOrEmpty(stopCommand))
            {
                // Without Inject or UDP_Execute there is no point at which to judge the settings,
                // so nothing is reported.
                return false;
            }

            var hasUnspecifiedProperty = false;
            foreach (IProgramStep step in pSteps)
            {
                var propertyAssignmentStep = step as IPropertyAssignmentStep;
                if (propertyAssignmentStep != null)
                {
                    // Matching is by name only, so an assignment of the same property name on any
                    // device counts.
                    if (string.Compare(propertyAssignmentStep.Property.Name, propertyName, StringComparison.InvariantCulture) == 0)
                    {
                        // The checked properties mix integer and double types, so both value kinds
                        // are tried. A value of any other kind is never treated as unspecified.
                        var pos95Property = propertyAssignmentStep.Value as IIntPropertyValue;
                        if (pos95Property != null)
                        {
                            if (!pos95Property.Value.HasValue)
                            {
                                hasUnspecifiedProperty = true;
                                // We cannot break here since the bottle position could be specified after this statement in the script.
                            }
                        }
                        
                        var syringeVolumeProperty = propertyAssignmentStep.Value as IDoublePropertyValue;
                        if (syringeVolumeProperty != null)
                        {
                            if (!syringeVolumeProperty.Value.HasValue)
                            {
                                hasUnspecifiedProperty = true;
                                // We cannot break here since the bottle position could be specified after this statement in the script.
                            }
                        }
                    }
                }

                
                var commandStep = step as ICommandStep;
                if (commandStep != null)
                {
                    // Only the first step carrying the stop command's name is used; assignments
                    // after it are not examined.
                    if (string.Compare(commandStep.Command.Name, stopCommand, StringComparison.InvariantCulture) == 0) // If the command matched the stopCommand we stop checking
                    {
                        if (stopCommand.Equals("Inject"))
                        {
                            // Only an integer parameter is examined here. If the parameter is
                            // absent or of another type, the result rests on the assignments
                            // alone.
                            var lnParameter = commandStep.ParameterValue(commandStep.Command.FindParameter(propertyName)) as IIntParameterValue;
                            if (lnParameter != null)
                            {
                                if (!lnParameter.Value.HasValue)
                                {
                                    hasUnspecifiedProperty = true;
                                    // We cannot break here since the bottle position could be specified after this statement in the script.
                                }
                            }
                        }

                        
                        // No unspecified value was seen before the stop command, so the scan ends
                        // without an error.
                        if (!hasUnspecifiedProperty)
                        {
                            break;
                        }
                        // At most one error is added per property, however many unspecified
                        // assignments occurred.
                        var pos95Error = string.Format(AuditMessages.Error_PrepareNextInjection_UnspecifiedProperty_F, propertyName);
                        errors.Add(pos95Error);
                        break;
                    }
                }
            }
            // The stop command always exists in these steps, so the loop reaches it. True
            // therefore means exactly one error was added.
            return errors.Count > 0;
        }

        /// <summary>
        /// Checks and returns if the method has a 'Inject' command in its step list
        /// with the 'Blank'-Parameter set to 1.
        /// </summary>
        /// <param name="programSteps">method program</param>
        /// <returns>TRUE if a Blank-Inject exists, otherwise FALSE</returns>
        internal static Boolean HasBlankInjectOption(IProgramSteps programSteps)
        {
            // A null program yields false instead of throwing. Only a value of exactly 1 counts;
            // an unset value or any other number is ignored.
            var result = false;
            if (programSteps != null)
            {
                foreach (var step in programSteps)
                {
                    var cmdStep = step as ICommandStep;
                    if (cmdStep != null)
                    {
                        if (cmdStep.Command.Name == "Inject")
                        {
                            var param = cmdStep.Command.FindParameter("Blank");
                            var val = cmdStep.ParameterValue(param) as IIntParameterValue;
                            if (val != null)
                            {
                                if ((val.Value != null) && (val.Value == 1))
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Searches the method program for the symbol of the given name.
        /// </summary>
        internal static Boolean MethodContainsCommand(IProgramSteps programSteps, String symbolName)
        {
            // Name matching uses ordinal, case-sensitive comparison and ignores the device. Unlike
            // HasBlankInjectOption, a null program throws here.
            return programSteps.Cast<IProgramStep>().OfType<ICommandStep>().Any(step => step.Command.Name.Equals(symbolName));
        }

        /// <summary>
        /// Searches a method program for the 'Position' AssignmentStep and returns its value as string.
        /// </summary>
        /// <param name="pSteps">method program</param>
        /// <returns>Position value as recognized in Inject command (empty if no position found)</returns>
        internal static String InjectPositionFromScript(IProgramSteps pSteps)
        {
            // Later Position assignments overwrite earlier ones. A specified Position on the first
            // Inject overrides all of them and ends the scan.
            String position = string.Empty;
            foreach (var step in pSteps)
            {
                var propertyAssignmentStep = step as IPropertyAssignmentStep;
                if (propertyAssignmentStep != null)
                {
                    if (string.Compare(propertyAssignmentStep.Property.Name, "Position",
                                       StringComparison.InvariantCulture) == 0)
                    {
                        var val = propertyAssignmentStep.Value as IIntPropertyValue;
                        if (val != null)
                        {
                            if (val.Value != null)
                            {
                                // The cast is safe only because of the null check above.
                                position = GetPositionStringFromPos(
                                    val.Property.ValueType as ITypeInt, (int)val.Value);
                            }
                        }
                    }
                }

                var commandStep = step as ICommandStep;
                if (commandStep != null)
                {
                    if (string.Compare(commandStep.Command.Name, "Inject",
                                       StringComparison.InvariantCulture) == 0) // If the command matched any of them we stop checking
                    {
                        var kk = commandStep.Command.FindParameter("Position");
                        if (kk != null)
                        {
                            var val = commandStep.ParameterValue(kk) as IIntParameterValue;
                            if (val == null)
                            {
                                // An unspecified Inject parameter keeps the position taken from
                                // the assignments made so far.
                                break;
                            }
                            if (val.Value == null)
                            {
                                break;
                            }
                            position = GetPositionStringFromPos(val.Parameter.ValueType as ITypeInt, (int)val.Value);
                            break;
                        }
                    }
                }
            }
            return position;
        }

        /// <summary>
        /// Checks the position from script by looking at the device_model of the
        /// symbolic int type (actually at its integer representation, since indexing
        /// starts at zero).
        /// </summary>
        /// <param name="iType">ITypeInt that represents the value valid for Inject command property</param>
        /// <param name="pos">integer representation of the positional value</param>
        /// <returns>string that represents the position in the lcg</returns>
        private static String GetPositionStringFromPos(ITypeInt iType, Int32 pos)
        {
            // Only indices 1 through Count-1 yield a name. For example, with 5 named values, 1 to
            // 4 return names while 0, 5 and negative values return an empty string, the same as
            // "no position found".
            INamedIntList namedPositions = iType.NamedValues;
            // compare with range of indizes, since they equal to the positional values
            if (pos > 0 && pos < namedPositions.Count)
            {
                return namedPositions[pos].Name;
            }
            else
            {
                return String.Empty;
            }
        }

        #endregion
    }
}
