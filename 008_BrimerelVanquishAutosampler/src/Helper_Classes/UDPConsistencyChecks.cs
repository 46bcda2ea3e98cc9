/*
 * Checks instrument program steps that use UDP_ commands for consistency, before the program runs
 * or when a single command is issued. It looks at where samples are drawn, dispensed or mixed
 * relative to the injection position and to the racks loaded on the carousel and on charger
 * shelves, and at whether the UDP_ commands are ordered correctly. Each check returns true, or an
 * empty message, when nothing is wrong and reports problems as formatted audit messages.
 * UDPStepsConsistency walks the steps once and passes a StateTracker by reference through the
 * three step checkers so that counts and section state build up in program order. Position strings
 * are split into rack, row and column by the private helpers at the end.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.Modules;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    /// <summary>
    /// Holds only static methods and keeps no state between calls; every value it needs arrives
    /// through parameters.
    /// </summary>
    internal class UDPConsistencyChecks
    {
        /// <summary>
        /// Check for Multi-UDP being correct
        /// </summary>

        internal static bool UDPChargerPositionConsistency(string position, bool bSampleTypeBlank, IProgramSteps pSteps, List<RackTypeDefinition> m_currentChargerTypes, out List<string> errorList)
        {
            // The list is created before any early return, so callers always get a non-null list
            // even when the check is skipped.
            errorList = new List<string>();

            // For a blank sample the check only matters if the blank run still injects, which
            // BlankRunInject decides from the first Inject command.
            if (bSampleTypeBlank)
            {
                if (!BlankRunInject(pSteps))
                    return true;
            }

            // A position found in the script replaces the passed-in position, so all later rack
            // comparisons and offset limits refer to where the program actually injects.
            var pos = MethodUtils.InjectPositionFromScript(pSteps);
            if (!string.IsNullOrEmpty(pos))
                position = pos;


            // Only UDP_Draw, UDP_Dispense and UDP_InVialMix are checked, and each one can add up
            // to one Position error and one PosOffset error.
            foreach (var progStep in pSteps)
            {
                var cStep = progStep as ICommandStep;
                if (cStep != null)
                {
                    if (string.Compare(cStep.Command.Name, "UDP_Draw", System.StringComparison.InvariantCulture) == 0 ||
                        string.Compare(cStep.Command.Name, "UDP_Dispense", System.StringComparison.InvariantCulture) == 0 ||
                        string.Compare(cStep.Command.Name, "UDP_InVialMix", System.StringComparison.InvariantCulture) == 0)
                    {
                        // The absolute Position parameter holds an integer whose named value is
                        // the position text, for example "CH01:A3", which the rack helpers below
                        // can parse.
                        var p = cStep.Command.FindParameter("Position") as IIntParameter;
                        if (p != null)
                        {
                            var plist = p.DataType.NamedValues;
                            var pv = cStep.ParameterValue(p) as IIntParameterValue;
                            if (pv != null)
                            {
                                if (pv.Value != null)
                                {
                                    // If the injection is not on a charger rack, a UDP position on
                                    // a charger is rejected. If both are on charger racks, they
                                    // must share the same rack prefix before the colon.
                                    var posString = plist.Find((int)pv.Value).Name;
                                    if (!IsChargerRack(position) && IsChargerRack(posString))
                                    {
                                        var error = string.Format(AuditMessages.Error_UDP_PosAbsolute_NoChargerPos_F, cStep.Command.Name);
                                        errorList.Add(error);
                                    }
                                    else if (IsChargerRack(position) && IsChargerRack(posString) && !IsSameRack(position, posString))
                                    {
                                        var error = string.Format(AuditMessages.Error_UDP_PosAbsolute_ExceedsRack_F, cStep.Command.Name);
                                        errorList.Add(error);
                                    }
                                }
                            }
                        }

                        var po = cStep.Command.FindParameter("PosOffset") as IIntParameter;
                        if (po != null)
                        {
                            var poPv = cStep.ParameterValue(po) as IIntParameterValue;
                            if (poPv != null)
                            {
                                if (poPv.Value != null)
                                {
                                    // The offset limit applies only when injecting from a charger
                                    // rack. Carousel injections are covered by
                                    // UDPCarouselPosOffsetConsistency.
                                    if (IsChargerRack(position))
                                    {
                                        // HotelPosition gives a 1-based shelf slot, so subtracting
                                        // one turns it into an index into the list of current
                                        // charger rack types.
                                        var curChargerRackType = m_currentChargerTypes[HotelPosition(position) - 1];
                                        // Counts the rack positions after the injection position
                                        // in row-major order. For a rack with 3 rows and 4 columns
                                        // and position "CH01:B2" (row 2, column 2), the count is
                                        // (4-2)+(3-2)*4 = 6. An offset of 7 is reported and an
                                        // offset of 6 passes.
                                        if (((curChargerRackType.Columns - RackColumnIndex(position)) + ((curChargerRackType.Rows - RackRowIndex(position)) * curChargerRackType.Columns)) < (int)poPv.Value)
                                        {
                                            var error = string.Format(AuditMessages.Error_UDP_PosOffset_ExceedsRack_F, cStep.Command.Name);
                                            errorList.Add(error);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }

            // Passes only when none of the checked commands added an error.
            return errorList.Count == 0;
        }

        /// <summary>
        /// Check for Multi-UDP being correct
        /// </summary>

        internal static bool UDPCarouselPosOffsetConsistency(string position, bool bSampleTypeBlank, IProgramSteps pSteps, RackTypeDefinition injPosRackType, out List<string> errorList)
        {
            // This is the carousel counterpart of the offset check above. It uses the passed
            // position as given and does not look it up in the script.
            errorList = new List<string>();

            if (bSampleTypeBlank)
            {
                if (!BlankRunInject(pSteps))
                    return true;
            }

            // Charger injection positions are left to UDPChargerPositionConsistency, so they pass
            // here.
            if (IsChargerRack(position))
            {
                return true;
            }

            // A rack type with zero rows or zero columns has no positions to count, so the offset
            // check is skipped. A null rack type also reaches the loop but never adds an error.
            if (injPosRackType != null && injPosRackType.Columns * injPosRackType.Rows == 0)
            {
                return true;
            }

            foreach (var progStep in pSteps)
            {
                var cStep = progStep as ICommandStep;
                if (cStep != null)
                {
                    if (string.Compare(cStep.Command.Name, "UDP_Draw", System.StringComparison.InvariantCulture) == 0 ||
                        string.Compare(cStep.Command.Name, "UDP_Dispense", System.StringComparison.InvariantCulture) == 0 ||
                        string.Compare(cStep.Command.Name, "UDP_InVialMix", System.StringComparison.InvariantCulture) == 0)
                    {
                        var po = cStep.Command.FindParameter("PosOffset") as IIntParameter;
                        if (po != null)
                        {
                            var pv = cStep.ParameterValue(po) as IIntParameterValue;
                            if (pv != null)
                            {
                                if (pv.Value != null)
                                {
                                    if (injPosRackType != null)
                                    {
                                        // This is the same remaining-positions formula as the
                                        // charger check, using the injection rack's own size. For
                                        // a 2 by 5 rack at "X:A1" the count is (5-1)+(2-1)*5 = 9.
                                        if (((injPosRackType.Columns - RackColumnIndex(position)) + ((injPosRackType.Rows - RackRowIndex(position)) * injPosRackType.Columns)) < (int)pv.Value)
                                        {
                                            var error = string.Format(AuditMessages.Error_UDP_PosOffset_ExceedsRack_F, cStep.Command.Name);
                                            errorList.Add(error);
                                        }

                                    }
                                }
                            }
                        }

                    }
                }
            }

            return errorList.Count == 0;
        }

        /// <summary>
        /// This is the single-command form of the absolute Position rule, for one command with an
        /// already resolved integer position. An empty errorMessage means the position is allowed.
        /// </summary>
        internal static bool UDPAbsPositionConsistency(string cmdName, string position, int absUDPPosition, INamedIntList posList, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Converts the integer to its position text through the named-value list, so the rack
            // rules can compare prefixes.
            var posString = posList.Find(absUDPPosition).Name;
            if (!IsChargerRack(position) && IsChargerRack(posString))
            {
                errorMessage = string.Format(AuditMessages.Error_UDP_PosAbsolute_NoChargerPos_F, cmdName);
            }
            else if (IsChargerRack(position) && IsChargerRack(posString) && !IsSameRack(position, posString))
            {
                errorMessage = string.Format(AuditMessages.Error_UDP_PosAbsolute_ExceedsRack_F, cmdName);
            }

            return string.IsNullOrEmpty(errorMessage);
        }


        /// <summary>
        /// Check for rack at position is known and assignable
        /// </summary>

        internal static bool UDPAbsPositionRackAvailableConsistency(bool isSampleTypeBlank, IProgramSteps pSteps,
                                                                    Dictionary<TrayColorIndex, RackTypeDefinition> currentCarouselRackTypeDefinition,
                                                                    List<RackTypeDefinition> currentChargerRackTypeDefinition,
                                                                    out List<string> errorList)
        {
            // Checks that each absolute UDP position points at a rack that is loaded and has a
            // known type. It looks at carousel segments and charger shelves separately.
            errorList = new List<string>();

            if (isSampleTypeBlank)
            {
                if (!BlankRunInject(pSteps))
                    return true;
            }

            foreach (var progStep in pSteps)
            {
                var cStep = progStep as ICommandStep;
                if (cStep != null)
                {
                    if (string.Compare(cStep.Command.Name, "UDP_Draw", System.StringComparison.InvariantCulture) == 0 ||
                        string.Compare(cStep.Command.Name, "UDP_Dispense", System.StringComparison.InvariantCulture) == 0 ||
                        string.Compare(cStep.Command.Name, "UDP_InVialMix", System.StringComparison.InvariantCulture) == 0)
                    {
                        var p = cStep.Command.FindParameter("Position") as IIntParameter;
                        if (p != null)
                        {
                            var pv = cStep.ParameterValue(p) as IIntParameterValue;
                            if (pv != null)
                            {
                                if (pv.Value != null)
                                {
                                    var namedValueList = p.DataType.NamedValues;
                                    var namedValue = namedValueList.Find((int)pv.Value);
                                    var posString = namedValue.Name;
                                    // Positions without the "CH" prefix are treated as carousel
                                    // positions and are mapped to a segment.
                                    if (!IsChargerRack(posString))
                                    {
                                        // A position that matches no carousel segment returns null
                                        // and is not checked further.
                                        TrayColorIndex? segmentIndex = Vanquish_ModuleTrays.GetCarouselSegmentNameByPosition(posString);
                                        if (segmentIndex != null)
                                        {
                                            string error = string.Empty;
                                            // Only Empty and Unknown rack types produce a message.
                                            // Any other rack type in the segment passes.
                                            if (currentCarouselRackTypeDefinition[(TrayColorIndex)segmentIndex].VanquishRackType == VanquishRackTypes.Empty)
                                                error = string.Format(AuditMessages.Error_TrayPositionEmpty_F, posString, AuditMessages.Segment_ + segmentIndex);
                                            else if (currentCarouselRackTypeDefinition[(TrayColorIndex)segmentIndex].VanquishRackType == VanquishRackTypes.Unknown)
                                                error = string.Format(AuditMessages.Error_TrayTypeUnknown_F, posString, AuditMessages.Segment_ + segmentIndex);

                                            // The message text depends only on the position and
                                            // the segment, so repeat commands on the same position
                                            // are reported once.
                                            if (!string.IsNullOrEmpty(error) && !errorList.Contains(error))
                                                errorList.Add(error);
                                        }
                                    }
                                    else
                                    {
                                        // For a charger position, the shelf slot from the position
                                        // text selects the rack definition. Slot 1 maps to index
                                        // 0.
                                        var rDef = currentChargerRackTypeDefinition[HotelPosition(posString) - 1];
                                        // A message is built only when IsValidRack rejects the
                                        // definition. A rejected rack whose type is neither Empty
                                        // nor Unknown leaves error empty, so nothing is added.
                                        if (!RackTypeDefinition.IsValidRack(rDef))
                                        {
                                            string error = string.Empty;
                                            if (rDef.VanquishRackType == VanquishRackTypes.Empty)
                                                error = string.Format(AuditMessages.Error_TrayPositionEmpty_F, posString, AuditMessages.ShelfPosition_ + HotelPosition(posString).ToString());
                                            else if (rDef.VanquishRackType == VanquishRackTypes.Unknown)
                                                error = string.Format(AuditMessages.Error_TrayTypeUnknown_F, posString, AuditMessages.ShelfPosition_ + HotelPosition(posString).ToString());

                                            if (!string.IsNullOrEmpty(error) && !errorList.Contains(error))
                                                errorList.Add(error);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }

            return errorList.Count == 0;
        }

        /// <summary>
        /// Check for rack at position is known and assignable
        /// </summary>

        internal static bool UDPAbsPositionRackAvailableConsistency(bool isSampleTypeBlank, CommandEventArgs args,
                                                                    Dictionary<TrayColorIndex, RackTypeDefinition> currentCarouselRackTypeDefinition,
                                                                    List<RackTypeDefinition> currentChargerRackTypeDefinition,
                                                                    out List<string> errorList)
        {
            // This overload checks a single command taken from CommandEventArgs instead of
            // scanning program steps.
            errorList = new List<string>();

            // Unlike the step-based overload, a blank sample passes at once without checking
            // whether the blank run injects.
            if (isSampleTypeBlank)
                return true;

            {
                // The extra block only limits the scope of these locals. The rules inside match
                // the carousel and charger branches of the step-based overload.
                var p = args.Command.FindParameter("Position") as IIntParameter;
                var pv = args.ParameterValue(p) as IIntParameterValue;
                if (pv != null)
                {
                    if (pv.Value != null)
                    {
                        var namedValueList = p.DataType.NamedValues;
                        var namedValue = namedValueList.Find((int)pv.Value);
                        var posString = namedValue.Name;
                        if (!IsChargerRack(posString))
                        {
                            TrayColorIndex? segmentIndex = Vanquish_ModuleTrays.GetCarouselSegmentNameByPosition(posString);
                            if (segmentIndex != null)
                            {
                                string error = string.Empty;
                                if (currentCarouselRackTypeDefinition[(TrayColorIndex)segmentIndex].VanquishRackType == VanquishRackTypes.Empty)
                                    error = string.Format(AuditMessages.Error_TrayPositionEmpty_F, posString, AuditMessages.Segment_ + segmentIndex);
                                else if (currentCarouselRackTypeDefinition[(TrayColorIndex)segmentIndex].VanquishRackType == VanquishRackTypes.Unknown)
                                    error = string.Format(AuditMessages.Error_TrayTypeUnknown_F, posString, AuditMessages.Segment_ + segmentIndex);

                                if (!string.IsNullOrEmpty(error) && !errorList.Contains(error))
                                    errorList.Add(error);
                            }
                        }
                        else
                        {
                            // Same shelf lookup as before: the 1-based slot from the position text
                            // minus one gives the list index.
                            var rDef = currentChargerRackTypeDefinition[HotelPosition(posString) - 1];
                            if (!RackTypeDefinition.IsValidRack(rDef))
                            {
                                string error = string.Empty;
                                if (rDef.VanquishRackType == VanquishRackTypes.Empty)
                                    error = string.Format(AuditMessages.Error_TrayPositionEmpty_F, posString, AuditMessages.ShelfPosition_ + HotelPosition(posString).ToString());
                                else if (rDef.VanquishRackType == VanquishRackTypes.Unknown)
                                    error = string.Format(AuditMessages.Error_TrayTypeUnknown_F, posString, AuditMessages.ShelfPosition_ + HotelPosition(posString).ToString());

                                if (!string.IsNullOrEmpty(error) && !errorList.Contains(error))
                                    errorList.Add(error);
                            }
                        }
                    }
                }
            }

            return errorList.Count == 0;
        }


        /// <summary>
        /// Check for Multi-UDP being correct
        /// </summary>

        internal static bool UDPChargerPositionOffsetConsistency(string cmdName, string position, int relUDPPosition, INamedIntList posList,
                                                                 List<RackTypeDefinition> currentChargerTypes, out string errorMessage)
        {
            // Checks a relative UDP offset against the positions left on the charger rack holding
            // the injection position. Non-charger positions always pass.
            errorMessage = string.Empty;

            if (IsChargerRack(position))
            {
                var currentRackType = currentChargerTypes[HotelPosition(position) - 1];
                // Worked example: a 4 by 6 rack at "CH02:D6" (row 4, column 6) gives (6-6)+(4-4)*6
                // = 0, so any offset greater than 0 is reported.
                if ((currentRackType.Columns - RackColumnIndex(position) + ((currentRackType.Rows - RackRowIndex(position)) * currentRackType.Columns)) < relUDPPosition)
                {
                    errorMessage = string.Format(AuditMessages.Error_UDP_PosOffset_ExceedsRack_F, cmdName);
                }
            }

            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Check for Multi-UDP being correct
        /// </summary>

        internal static bool UDPCarouselPositionOffsetConsistency(string cmdName, string position, int relUDPPosition, INamedIntList posList,
                                                                  RackTypeDefinition currentInjRackType, out string errorMessage)
        {
            // This is the carousel counterpart of the single-command offset check. Charger
            // injection positions always pass here.
            errorMessage = string.Empty;

            if (!IsChargerRack(position))
            {
                // currentInjRackType is dereferenced with no null test, so it is required whenever
                // the position is not on a charger.
                if ((currentInjRackType.Columns - RackColumnIndex(position) + ((currentInjRackType.Rows - RackRowIndex(position)) * currentInjRackType.Columns)) < relUDPPosition)
                {
                    errorMessage = string.Format(AuditMessages.Error_UDP_PosOffset_ExceedsRack_F, cmdName);
                }
            }

            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Check for Multi-UDP being correct
        /// </summary>

        internal static void UDPStepsConsistency(bool? bSampleTypeBlank, IProgramSteps pSteps,
                                            out List<string> errorList, out List<string> warningList, out IDevice device)
        {
            // All three outputs start empty or null. If the blank shortcut returns early, the
            // caller gets no messages and no device.
            errorList = new List<string>();
            warningList = new List<string>();
            device = null;

            // A null flag is treated like a non-blank sample, so the full check runs.
            if (bSampleTypeBlank != null && (bool)bSampleTypeBlank)
            {
                if (!BlankRunInject(pSteps))
                    return;
            }

            // The tracker collects everything the step checkers learn during the single pass in
            // program order: whether a UDP_Begin section is open, command counts, the last
            // InjectMode and UDP_Begin Mode values seen, and the number of StageChanged
            // broadcasts.
            var st = new StateTracker
            {
                withinUDPSection = false,
                nofUDP_Begin = 0,
                nofUDP_End = 0,
                nofUDP_Execute = 0,
                nofUDP_Actions = 0,
                injectMode = null,
                udpMode = null,
                nofInject = 0,
                nofPrepareThisInjection = 0,
                stageNumber = 0
            };

            // Each step is handled as a command, a property assignment or a broadcast, in that
            // order of precedence. All other step kinds fall to the final branch.
            foreach (var progStep in pSteps)
            {
                var cStep = progStep as ICommandStep;
                var paStep = progStep as IPropertyAssignmentStep;
                var bStep = progStep as IBroadcastStep;

                if (cStep != null)
                {
                    CheckCommandStep(cStep, ref st, ref errorList, ref warningList, ref device);
                }
                else if (paStep != null)
                {
                    CheckPropertyAssignmentStep(paStep, ref st, ref errorList, ref warningList, ref device);
                }
                else if (bStep != null)
                {
                    CheckBroadcastStep(bStep, ref st, ref errorList, ref warningList);
                }
                else
                {
                    // Latch and sync steps are allowed anywhere. Any other unhandled step inside
                    // an open section wipes all earlier messages and leaves only the single
                    // warning.
                    if (!(progStep is ILatchStep || progStep is ISyncStep)) // parallel command exception
                    {
                        if (st.withinUDPSection)
                        {
                            warningList.Clear();
                            errorList.Clear();
                            warningList.Add(AuditMessages.Warning_UDP_NoOtherCommands);
                        }
                    }
                }
            }

            // The summary checks below each clear both lists before adding their own error. When
            // several apply, only the last one that matches survives. For example, a Custom inject
            // mode with no UDP_Begin ends with only Error_UDP_CustomSectionMissing.
            if (st.nofUDP_Begin > st.nofUDP_End)
            {
                warningList.Clear();
                errorList.Clear();
                errorList.Add(AuditMessages.Error_UDP_EndMissing);
            }
            if (st.nofUDP_End > st.nofUDP_Begin)
            {
                warningList.Clear();
                errorList.Clear();
                errorList.Add(AuditMessages.Error_UDP_BeginMissing);
            }
            // Execute and action counts are only judged when exactly one begin/end pair exists.
            // Broken pairs are already reported by the two checks above.
            if (st.nofUDP_Begin == 1 && st.nofUDP_End == 1 && st.nofUDP_Execute < 1)
            {
                warningList.Clear();
                errorList.Clear();
                errorList.Add(AuditMessages.Error_UDP_ExecuteMissing);
            }
            if (st.nofUDP_Begin == 1 && st.nofUDP_End == 1 && st.nofUDP_Actions < 1)
            {
                warningList.Clear();
                errorList.Clear();
                errorList.Add(AuditMessages.Error_UDP_CommandsMissing);
            }

            // In Custom inject mode the program needs exactly one begin/end pair with at least one
            // UDP action inside it.
            if (st.injectMode != null && st.injectMode == (int)UDPInjectTypes.Custom)
            {
                if (st.nofUDP_Begin != 1 || st.nofUDP_End != 1 || st.nofUDP_Actions == 0)
                {
                    warningList.Clear();
                    errorList.Clear();
                    errorList.Add(AuditMessages.Error_UDP_CustomSectionMissing);
                }
            }

            // In Normal inject mode no UDP_Begin, UDP_End or UDP action command may appear at all.
            if (st.injectMode != null && st.injectMode == (int)UDPInjectTypes.Normal)
            {
                if (st.nofUDP_Begin != 0 || st.nofUDP_End != 0 || st.nofUDP_Actions != 0)
                {
                    warningList.Clear();
                    errorList.Clear();
                    errorList.Add(AuditMessages.Error_UDP_NormalCommandsPresent);
                }
            }

            // If UDP_Begin set Single mode, the program must still contain a regular Inject
            // command.
            if (st.udpMode != null && st.udpMode == (int)UDPModes.Single && st.nofInject == 0)
            {
                warningList.Clear();
                errorList.Clear();
                errorList.Add(AuditMessages.Error_UDP_NormalInjectMissing);
            }
        }

        /// <summary>
        /// Returns true as soon as any command name contains "UDP_" anywhere, with a case-sensitive
        /// match. Property assignments and other step kinds are ignored.
        /// </summary>
        internal static bool HasUDPSteps(IProgramSteps pSteps)
        {
            foreach (var progStep in pSteps)
            {
                var cStep = progStep as ICommandStep;
                if (cStep != null)
                    if (cStep.Command.Name.Contains("UDP_"))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the tracker for one command step and appends messages. The order of the branches
        /// matters because UDP_Begin, UDP_End and UDP_Execute return early, before the generic UDP_
        /// branch.
        /// </summary>
        internal static void CheckCommandStep(ICommandStep cStep, ref StateTracker st,
                                              ref List<string> errorList, ref List<string> warningList, ref IDevice device)
        {
            // The device is captured from the first UDP_, Inject or PrepareThisInjection command
            // and is never overwritten afterwards.
            if (cStep.Command.Name.Contains("UDP_") || IsSpecificCommand(cStep, "Inject") || IsSpecificCommand(cStep, "PrepareThisInjection"))
            {
                if (device == null)
                    device = cStep.Command.Device;
            }

            // A second UDP_Begin is reported but still marks the section open, so later actions
            // are treated as inside it.
            if (IsSpecificCommand(cStep, "UDP_Begin"))
            {
                st.nofUDP_Begin++;
                if (st.nofUDP_Begin > 1)
                    errorList.Add(AuditMessages.Error_UDP_MultiplePairs);

                // A PrepareThisInjection seen before UDP_Begin or UDP_End is reported at each of
                // those commands.
                if (st.nofPrepareThisInjection > 0)
                    errorList.Add(AuditMessages.Error_UDP_PrepareWrongPlace);

                st.withinUDPSection = true;

                // The Mode value is kept for the Single-mode check at the end of
                // UDPStepsConsistency. A later UDP_Begin overwrites it.
                var prmMode = cStep.Command.FindParameter("Mode") as IIntParameter;
                if (prmMode != null)
                {
                    var pv = cStep.ParameterValue(prmMode) as IIntParameterValue;
                    if (pv != null)
                        if (pv.Value != null)
                            st.udpMode = (int)pv.Value;
                }

                return;
            }

            if (IsSpecificCommand(cStep, "UDP_End"))
            {
                st.nofUDP_End++;

                // A UDP_End with no open section is reported as wrong order, and the section stays
                // closed.
                if (!st.withinUDPSection)
                    errorList.Add(AuditMessages.Error_UDP_WrongOrder);

                if (st.nofUDP_End > 1)
                    errorList.Add(AuditMessages.Error_UDP_MultiplePairs);

                if (st.nofPrepareThisInjection > 0)
                    errorList.Add(AuditMessages.Error_UDP_PrepareWrongPlace);

                st.withinUDPSection = false;

                return;
            }

            if (IsSpecificCommand(cStep, "UDP_Execute"))
            {
                st.nofUDP_Execute++;

                if (st.nofUDP_Execute > 1)
                    errorList.Add(AuditMessages.Error_UDP_MultipleExecute);

                // UDP_Execute must come after a UDP_End and before any Inject. Both violations add
                // the same message, so it can appear twice.
                if (st.nofUDP_End < 1)
                    errorList.Add(AuditMessages.Error_UDP_ExecuteWrongPlace);

                if (st.nofInject > 0)
                    errorList.Add(AuditMessages.Error_UDP_ExecuteWrongPlace);

                return;
            }

            // Action commands count toward nofUDP_Actions even when they lie outside a section.
            // That count feeds the Normal and Custom mode checks.
            if (IsSpecificCommand(cStep, "UDP_Dispense") || IsSpecificCommand(cStep, "UDP_Draw") || IsSpecificCommand(cStep, "UDP_InVialMix"))
            {
                st.nofUDP_Actions++;

                if (!st.withinUDPSection)
                {
                    errorList.Add(AuditMessages.Error_UDP_NotWithinBeginEnd);
                    return;
                }
            }
            else if (cStep.Command.Name.Contains("UDP_") && !IsSpecificCommand(cStep, "UDP_Begin") && !IsSpecificCommand(cStep, "UDP_End"))
            {
                st.nofUDP_Actions++;

                if (!st.withinUDPSection)
                {
                    errorList.Add(AuditMessages.Error_UDP_NotWithinBeginEnd);
                    return;
                }
            }
            else if (IsSpecificCommand(cStep, "Inject"))
            {
                st.nofInject++;
                if (st.withinUDPSection)
                {
                    warningList.Add(AuditMessages.Warning_UDP_NoOtherCommands);
                    return;
                }
            }
            else if (IsSpecificCommand(cStep, "PrepareThisInjection"))
            {
                st.nofPrepareThisInjection++;

                // PrepareThisInjection must not follow UDP_Execute.
                if (st.nofUDP_Execute > 0)
                    errorList.Add(AuditMessages.Error_UDP_PrepareWrongPlace);

                if (st.withinUDPSection)
                {
                    warningList.Add(AuditMessages.Warning_UDP_NoOtherCommands);
                    return;
                }
            }
            else
            {
                if (st.withinUDPSection)
                {
                    warningList.Add(AuditMessages.Warning_UDP_NoOtherCommands);
                }
            }
        }

        /// <summary>
        /// Any property assignment inside an open section adds a warning. The named properties
        /// below also feed the tracker or the device.
        /// </summary>
        internal static void CheckPropertyAssignmentStep(IPropertyAssignmentStep paStep, ref StateTracker st,
                                                         ref List<string> errorList, ref List<string> warningList, ref IDevice device)
        {
            if (st.withinUDPSection)
            {
                warningList.Add(AuditMessages.Warning_UDP_NoOtherCommands);
            }

            // The exact-name comparison is case-sensitive. A later InjectMode assignment
            // overwrites an earlier one, so the last value in the program decides the mode check.
            if (paStep.Property.Name.CompareTo("InjectMode") == 0)
            {
                if (device == null)
                    device = paStep.Property.Device;

                var pv = paStep.Value as IIntPropertyValue;
                if (pv != null)
                {
                    if (pv.Value != null)
                    {
                        st.injectMode = (int)pv.Value;
                    }
                }
            }
            else if (paStep.Property.Name.CompareTo("Position") == 0 ||
                     paStep.Property.Name.CompareTo("Volume") == 0 ||
                     paStep.Property.Name.CompareTo("DrawSpeed") == 0 ||
                     paStep.Property.Name.CompareTo("DispenseSpeed") == 0 ||
                     paStep.Property.Name.CompareTo("NeedleHeight") == 0 ||
                     paStep.Property.Name.CompareTo("WashTime") == 0)
            {
                if (device == null)
                    device = paStep.Property.Device;

                // Once a PrepareThisInjection and at least one UDP action have been seen,
                // assigning any of these sampling properties is reported.
                if (st.nofPrepareThisInjection > 0 && st.nofUDP_Actions > 0)
                    errorList.Add(AuditMessages.Error_UDP_PrepareNotAfterAssignments);
            }
        }

        /// <summary>
        /// Matches the whole command name exactly and case-sensitively, unlike the Contains("UDP_")
        /// tests used elsewhere.
        /// </summary>
        internal static bool IsSpecificCommand(ICommandStep step, string commandName)
        {
            return string.Compare(step.Command.Name, commandName) == 0;
        }

        /// <summary>
        /// Broadcasts inside an open section add a warning. StageChanged broadcasts are also
        /// counted in the tracker.
        /// </summary>
        internal static void CheckBroadcastStep(IBroadcastStep bStep, ref StateTracker st,
                                                ref List<string> errorList, ref List<string> warningList)
        {
            if (st.withinUDPSection)
            {
                warningList.Add(AuditMessages.Warning_UDP_NoOtherCommands);
            }

            if (bStep.Broadcast == Broadcast.StageChanged)
            {
                st.stageNumber++;
            }
        }

        /// <summary>
        /// Only the first Inject command is checked. A missing Blank value ends the search and
        /// returns false, and a Blank value of 1 returns true.
        /// </summary>
        private static bool BlankRunInject(IProgramSteps pSteps)
        {
            var isBlank = false;

            foreach (var progStep in pSteps)
            {
                var cStep = progStep as ICommandStep;
                if (cStep != null)
                {
                    if (string.Compare(cStep.Command.Name, "Inject", System.StringComparison.InvariantCulture) == 0)
                    {
                        var pv = cStep.ParameterValue(cStep.Command.FindParameter("Blank")) as IIntParameterValue;
                        if (pv == null)
                            break;
                        if (pv.Value == null)
                            break;

                        isBlank = ((int)pv.Value) == 1;

                        break;
                    }
                }
            }
            return isBlank;
        }

        /// <summary>
        /// Position text beginning with "CH" marks a charger shelf position. Anything else is
        /// treated as a carousel position.
        /// </summary>
        private static bool IsChargerRack(string posString)
        {
            return posString.StartsWith("CH");
        }

        /// <summary>
        /// Compares the text before the first colon, so "CH01:A3" and "CH01:B1" count as the same
        /// rack, while "CH02:A1" does not match either. Both strings must contain a colon.
        /// </summary>
        private static bool IsSameRack(string posString1, string posString2)
        {
            var rackString1 = posString1.Substring(0, posString1.IndexOf(':'));
            var rackString2 = posString2.Substring(0, posString2.IndexOf(':'));

            return string.Compare(rackString1, rackString2, System.StringComparison.InvariantCulture) == 0;
        }

        /// <summary>
        /// Reads the two characters after "CH" as the shelf slot, so "CH03:B2" gives 3. The result
        /// is 1-based, which is why callers subtract one before indexing.
        /// </summary>
        private static int HotelPosition(string posString)
        {
            var slot = System.Convert.ToInt32(posString.Substring(2, 2));
            return slot;
        }

        /// <summary>
        /// If more than one character follows the colon, the first is a row letter, so "CH01:C4"
        /// gives row 3. If only one character follows, that digit itself is returned as the row, so
        /// "X:5" gives 5.
        /// </summary>
        private static int RackRowIndex(string posString)
        {
            int colonPos = posString.IndexOf(':');

            if (posString.Substring(colonPos + 1).Length > 1)
            {
                int rowAsInt = posString[colonPos + 1] - 'A' + 1;
                return rowAsInt;
            }

            int row = System.Convert.ToInt32(posString.Substring(colonPos + 1));
            return row;
        }

        /// <summary>
        /// In the multi-character form, the digits after the row letter are the column, so
        /// "CH01:C4" gives 4 and "CH01:B12" gives 12. The single-character form always reports
        /// column 1.
        /// </summary>
        private static int RackColumnIndex(string posString)
        {
            int colonPos = posString.IndexOf(':');

            if (posString.Substring(colonPos + 1).Length > 1)
            {
                int col = System.Convert.ToInt32(posString.Substring(colonPos + 2));
                return col;
            }

            return 1;
        }
    }
}
