using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimerel.Vanquish.VWD;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    /// <summary>
    /// Stateless helpers for the detector method editor. All checks read the method's current steps
    /// on each call and cache nothing.
    /// </summary>
    internal class Utils
    {
        internal enum ErrorIdWavelengthSwitching
        {
            Err_OneChannel_WavelengthSwitchTimeDistance_TooLow,
            Err_MoreThanOneFirmwareChannel_Activated_RemoveMeasRefChannels,
            Err_MoreThanOneChannel_OneIncludedWavelengthSwitching,
            Msg_GeneralOk
        }

        /// <summary>
        /// Rules: with no acquiring channel, switching is not checked at all. With exactly one
        /// acquiring channel, its run-stage switches must be far enough apart. With more than one,
        /// any run-stage wavelength switch is an error.
        /// </summary>
        internal static ErrorIdWavelengthSwitching CheckWavelengthSwitching(IDetector detector, IEditMethod editMethod)
        {
            List<IChannelDescription> channelOfWavelengthSwitchInRunStage = GetChannelOfWavelengthSwitchInRunStage(detector, editMethod);
            List<IChannelDescription> acOnChannels = GetChannelsWithAcqOn(detector, editMethod);

            if (acOnChannels.Count < 1)
            {
                // Nothing to check here.
                return ErrorIdWavelengthSwitching.Msg_GeneralOk;
            }

            if (acOnChannels.Count == 1)
            {
                // This loop runs once, for the only acquiring channel.
                foreach (IChannelDescription channel in acOnChannels)
                {
                    if (channelOfWavelengthSwitchInRunStage.Contains(channel))
                    {
                        // The gap check reads wavelength steps from all stages, not only the run
                        // stage, so an initial wavelength step is the reference point for the
                        // first run-stage switch.
                        if (!IsEnoughTimeDistanceSwitchingWavelengths(detector.Symbol.Name + "." + channel.Symbol.Name + ".Wavelength", editMethod))
                        {
                            return ErrorIdWavelengthSwitching.Err_OneChannel_WavelengthSwitchTimeDistance_TooLow;
                        }
                    }
                }
            }
            else if (acOnChannels.Count > 1)
            {
                // This counts switching on any detector channel, not only on acquiring ones. Two
                // acquiring channels plus a switch on a third, non-acquiring channel still fail.
                if (channelOfWavelengthSwitchInRunStage.Count > 0)

                {
                    return ErrorIdWavelengthSwitching.Err_MoreThanOneChannel_OneIncludedWavelengthSwitching;
                }
            }
            return ErrorIdWavelengthSwitching.Msg_GeneralOk;
        }

        /// <summary>
        /// Checks if time distance between consecutive programmed steps is large enough.
        /// </summary>
        /// <param name="editMethod"> </param>
        /// <param name="symbolName"> </param>
        /// <returns> true, if all checked steps have enough time distance.</returns>
        private static bool IsEnoughTimeDistanceSwitchingWavelengths(string symbolName, IEditMethod editMethod)
        {
            bool bOk = true;
            // Get all wavelength switches of the channel
            List<ISymbolStep> symbolSteps = ScriptGetAllSymbolSteps(editMethod, symbolName);
            ISymbolStep previewsStep = null;

            // Set or Reset constraint error for each wavelength switching and cumulate result
            foreach (ISymbolStep symbolStep in symbolSteps)
            {
                bool bCheckPassed = true;

                if (previewsStep != null)
                {
                    // Steps at MethodTime.Initial count as time 0, so a switch at 50 ticks after
                    // an initial step gives 50 - 0 = 50, below 100, and fails. The threshold of
                    // 100 is in the units of Time.Ticks. Steps are compared in the order the
                    // method returns them, so a negative difference also fails.
                    double previewsTimeInMs = (previewsStep.TimeStep.Time == MethodTime.Initial) ? 0 : previewsStep.TimeStep.Time.Ticks;

                    double timeNowInMs = (symbolStep.TimeStep.Time == MethodTime.Initial) ? 0 : symbolStep.TimeStep.Time.Ticks;

                    if ((timeNowInMs - previewsTimeInMs) < 100)
                    {
                        // Error: time distance is too low
                        bCheckPassed = false;
                    }
                }

                // Each step's constraint error is set or reset on its own. Resetting clears errors
                // left from an earlier check once the steps are far enough apart again. The first
                // step never fails. A step that is not an IPropertyStep still becomes the previous
                // step and still counts toward the result.
                IPropertyStep propStep = symbolStep as IPropertyStep;
                if (propStep != null)
                {
                    if (bCheckPassed)
                    {
                        // Reset old error
                        propStep.SymbolValue.ConstraintError.ResetError();

                    }
                    else
                    {
                        // Set new error
                        propStep.SymbolValue.ConstraintError.SetError(String.Format(CultureInfo.CurrentCulture,
                                                                                    Properties.Resources.
                                                                                        Err_WavelengthSwitching_TimeDistance_TooLow));
                    }
                }

                previewsStep = symbolStep;
                // Failures are accumulated instead of returning early, so every step gets its
                // error set or cleared in a single pass.
                bOk &= bCheckPassed;
            }

            return bOk;
        }

        /// <summary>
        /// Get symbol steps in all time steps for the specified symbol.
        /// </summary>
        /// <param name="editMethod"> The edit method for script. </param>
        /// <param name="symbolNamePaths"> The symbols in the method with path </param>
        /// <returns> A list of corresponding step objects. </returns>
        internal static List<ISymbolStep> ScriptGetSymbols(IEditMethod editMethod, List<string> symbolNamePaths)
        {
            var steps = new List<ISymbolStep>();
            foreach (string symbolNamePath in symbolNamePaths)
            {
                List<ISymbolStep> curSteps = ScriptGetAllSymbolSteps(editMethod, symbolNamePath);
                if (curSteps != null)
                {
                    steps.AddRange(curSteps);
                }
            }
            return steps;
        }

        /// <summary>
        /// Get symbol steps in all time steps for the specified symbol.
        /// </summary>
        /// <param name="editMethod"> The edit method for script. </param>
        /// <param name="parentSymbolPath"> The symbol path to parent parameter object. </param>
        /// <param name="symbolNames"> The symbol names of the childs in method. </param>
        /// <returns> A list of corresponding step objects. </returns>
        internal static List<ISymbolStep> ScriptGetSymbols(IEditMethod editMethod, string parentSymbolPath,
                                                           List<string> symbolNames)
        {
            var steps = new List<ISymbolStep>();
            foreach (string symbolName in symbolNames)
            {
                string symbolNamePath = parentSymbolPath + "." + symbolName;
                List<ISymbolStep> curSteps = ScriptGetAllSymbolSteps(editMethod, symbolNamePath);
                if (curSteps != null)
                {
                    steps.AddRange(curSteps);
                }
            }
            return steps;
        }

        /// <summary>
        /// Removes all symbol steps in all time steps for the specified symbol.
        /// </summary>
        /// <param name="editMethod"> The edit method for script. </param>
        /// <param name="symbolName"> The name of the symbol to remove the steps for. </param>
        internal static void ScriptRemoveSymbols(IEditMethod editMethod, string symbolName)
        {
            // Removal only happens while a device view session is open; otherwise the call does
            // nothing. Steps already marked removed are skipped so none is removed twice.
            if (editMethod != null && editMethod.IsDeviceViewSessionOpen)
            {
                foreach (ISymbolStep symbolStep in ScriptGetAllSymbolSteps(editMethod, symbolName))
                {
                    if (symbolStep.Removed == false)
                    {
                        symbolStep.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Removes all wavelengths of the detector channels in the stage RUN.
        /// </summary>
        /// <param name="detector"> The detector </param>
        /// <param name="editMethod"> The edit method for script. </param>
        internal static void ScriptRemoveStageRunWavelengths(IDetector detector, IEditMethod editMethod)
        {
            // The same session rule applies here as in ScriptRemoveSymbols.
            if (editMethod != null && editMethod.IsDeviceViewSessionOpen == true)
            {
                foreach (IChannelDescription chanDesc in detector.Channels)
                {
                    // Only run-stage wavelength steps are removed. Wavelengths set in other stages
                    // stay.
                    string symbolNamePath = chanDesc.Symbol.Child("Wavelength").Path;
                    foreach (ISymbolStep step in ScriptGetAllSymbolSteps(editMethod, symbolNamePath, SeparationMethodStage.TimeProgram))
                    {
                        if (step.Removed == false)
                        {
                            step.Remove();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the help text of the symbol.
        /// </summary>
        /// <param name="detector"> The detector </param>
        /// <param name="cmSymbolName"> The symbol to get the help text for </param>
        /// <returns> The help text, or an empty string if the symbol is not found. </returns>
        internal static string SymbolGetHelpText(IDetector detector, string cmSymbolName)
        {
            ISymbol chan1AutoOffset = detector.Symbol.Child(cmSymbolName);
            // A symbol missing from the detector gives an empty help text instead of null.
            if (chan1AutoOffset != null)
            {
                return chan1AutoOffset.HelpText;
            }
            return String.Empty;
        }

        /// <summary>
        /// Checks, if wavelength switching is used on at least one of the channel.
        /// </summary>
        /// <param name="detector"> The detector </param>
        /// <param name="editMethod"> </param>
        /// <returns> true, if found </returns>
        internal static bool IsWavelengthSwitchingOnAnyChannel(IDetector detector, IEditMethod editMethod)
        {
            int ct = 0;
            foreach (IChannelDescription channelDescr in detector.Channels)
            {
                ct += CountStageRunWavelength(detector, channelDescr, editMethod); 
            }

            // True as soon as any channel has a run-stage wavelength step.
            return ct > 0;
        }

        /// <summary>
        /// Count wavelength switches in the run stage. 0 = no wavelength switch programmed >0 count of wavelength switches programmed.
        /// </summary>
        /// <param name="detector"> The detector </param>
        /// <param name="channelDescr"> The channel description </param>
        /// <param name="editMethod"> </param>
        /// <returns> </returns>
        internal static int CountStageRunWavelength(IDetector detector, IChannelDescription channelDescr, IEditMethod editMethod)
        {
            string symbolNamePath = channelDescr.Symbol.Child("Wavelength").Path;
            List<ISymbolStep>  steps = ScriptGetAllSymbolSteps(editMethod, symbolNamePath, SeparationMethodStage.TimeProgram);
            return steps.Count;
        }

        /// <summary>
        /// Get symbol steps in all time steps for the specified symbol.
        /// </summary>
        /// <param name="editMethod"> The edit method for script. </param>
        /// <param name="symbolNamePath"> The symbol to get the steps for </param>
        /// <returns> A list of corresponding symbol objects. </returns>
        private static List<ISymbolStep> ScriptGetAllSymbolSteps(IEditMethod editMethod, string symbolNamePath)
        {
            // Resolve symbol path to symbol
            ISymbol symbol = editMethod.SymbolTable.Child(symbolNamePath);
            // Get all time steps within the method
            IEnumerable<ITimeStep> timeSteps = editMethod.Stages.GetAllTimeSteps();
            // Create list to hold all symbol steps
            var steps = new List<ISymbolStep>();

            // Get all symbol steps for the symbol
            foreach (ITimeStep timeStep in timeSteps)
            {
                foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                {
                    // Steps match by object identity with the symbol resolved from the path, not
                    // by comparing names.
                    if (ReferenceEquals(symbolStep.Symbol, symbol))
                    {
                        steps.Add(symbolStep);
                    }
                }
            }
            return steps;
        }

        /// <summary>
        /// Get symbol steps in stage time step for the specified symbol.
        /// </summary>
        /// <param name="editMethod"> The edit method for script. </param>
        ///  <param name="symbolNamePath"> The symbol to get the steps for </param>
        /// <param name="separationStage"> The separation stage to get the steps for </param>
        /// <returns> A list of corresponding symbol objects. </returns>
        internal static List<ISymbolStep> ScriptGetAllSymbolSteps(IEditMethod editMethod, string symbolNamePath, SeparationMethodStage separationStage)
        {
            // Resolve symbol path to symbol
            ISymbol symbol = editMethod.SymbolTable.Child(symbolNamePath);
            var steps = new List<ISymbolStep>();
            // Get the time steps belonging to separation stage within the method
            IStage stage = editMethod.Stages.GetStage(separationStage);
            // A method without this stage yields an empty list, so callers see zero switches.
            if (stage != null)
            {
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    // Get all symbol steps for the symbol
                    foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                    {
                        // Matched by identity, as in the overload that searches all stages.
                        if (ReferenceEquals(symbolStep.Symbol, symbol))
                        {
                            steps.Add(symbolStep);
                        }
                    }
                }
            }
            return steps;
        }

        /// <summary>
        /// Check if the symbol is present in at least one step.
        /// </summary>
        /// <param name="editMethod"> The edit method for script. </param>
        /// <param name="symbolToSearchFor"> The symbol to search for </param>
        /// <returns> true, if found </returns>
        internal static bool ContainsSymbolStep(IEditMethod editMethod, ISymbol symbolToSearchFor)
        {
            // Searches every stage and stops at the first matching step.
            foreach (ITimeStep tms in editMethod.Stages.GetAllTimeSteps())
            {
                foreach (ISymbolStep step in tms.SymbolSteps)
                {
                    if (ReferenceEquals(step.Symbol, symbolToSearchFor))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts channels with ACQCHON.
        /// </summary>
        /// <param name="detector"> The detector </param>
        /// <param name="editMethod"> The edit method. </param>
        /// <returns> The count </returns>
        internal static int CountChannelsWithAcqOn(IDetector detector, IEditMethod editMethod)
        {
            int ct = 0;

            foreach (var channel in detector.Channels)
            {
                // Same acquiring-channel rule as GetChannelsWithAcqOn, but this returns only the
                // count.
                if (ContainsSymbolStep(editMethod, channel.AcquisitionOnCommand))
                {
                    ++ct;
                }
            }

            return ct;
        }

        /// <summary>
        /// Gets channels descriptions with wavelength switching in the run stage.
        /// </summary>
        /// <param name="detector"> The detector </param>
        /// <param name="editMethod"> The edit method. </param>
        /// <returns> A list of channels </returns>
        internal static List<IChannelDescription> GetChannelOfWavelengthSwitchInRunStage(IDetector detector, IEditMethod editMethod)
        {
            List<IChannelDescription> chans = new List<IChannelDescription>();

            foreach (var channel in detector.Channels)
            {
                // A channel is listed when it has at least one wavelength step in the run stage.
                if(CountStageRunWavelength(detector, channel, editMethod)> 0)
                {
                    chans.Add(channel);
                }
            }

            return chans;
        }

        /// <summary>
        /// Gets channels descriptions with ACQCHON.
        /// </summary>
        /// <param name="detector"> The detector </param>
        /// <param name="editMethod"> The edit method. </param>
        /// <returns> A list of channels </returns>
        internal static List<IChannelDescription> GetChannelsWithAcqOn(IDetector detector, IEditMethod editMethod)
        {
            List<IChannelDescription> chans = new List<IChannelDescription>();

            foreach (var channel in detector.Channels)
            {
                // A channel counts as acquiring if its acquisition-on command appears in any step
                // of any stage.
                if (ContainsSymbolStep(editMethod, channel.AcquisitionOnCommand))
                {
                    chans.Add(channel);
                }
            }

            return chans;
        }

        /// <summary>
        /// Get channels from selected channel grid control panel.
        /// </summary>
        /// <param name="channelGridControl"> The channel grid control </param>
        /// <returns> A list of active channels </returns>
        internal static List<IChannelDescription> GetActiveChannels(ChannelGridControl channelGridControl)
        {
            var activeChannels = new List<IChannelDescription>();
            // Editors and Channels are indexed in parallel, so both lists must be in the same
            // order and Channels must have at least as many entries as ChannelsEditors.
            for (int i = 0; i < channelGridControl.ChannelsEditors.Count; ++i)
            {
                if (channelGridControl.ChannelsEditors[i].Activated)
                {
                    activeChannels.Add(channelGridControl.Channels[i]);
                }
            }
            return activeChannels;
        }

        /// <summary>
        /// Check if script has symbol steps with scan parameters.
        /// </summary>
        /// <param name="detector"> The detector to get symbols from </param>
        /// <param name="editMethod"> The edit method to check script code </param>
        /// <returns> true, if the scan parameter steps found. </returns>
        internal static bool ScriptHasScanParameters(IDetector detector, IEditMethod editMethod)
        {
            var symbolList = new List<string>();
            // Any step for any of these six symbols, in any stage, counts as scan use.
            symbolList.Add(detector.Symbol.Child("Scan").Path);
            symbolList.Add(detector.Symbol.Child("ScanBaseline").Path);
            symbolList.Add(detector.Symbol.Child("ScanStepDuration").Path);
            symbolList.Add(detector.Symbol.Child("ScanStartWavelength").Path);
            symbolList.Add(detector.Symbol.Child("ScanEndWavelength").Path);
            symbolList.Add(detector.Symbol.Child("ScanSpeed").Path);
            List<ISymbolStep> steps = ScriptGetSymbols(editMethod, symbolList);
            return (steps.Count > 0);
        }

        /// <summary>
        /// Check if script has symbol steps with baseline behavior.
        /// </summary>
        /// <param name="detector"> The detector to get symbols from </param>
        /// <param name="editMethod"> The edit method to check script code </param>
        /// <returns> true, if the baseline behavior step found. </returns>
        internal static bool ScriptHasBaselineBehavior(IDetector detector, IEditMethod editMethod)
        {
            var symbolList = new List<string>();
            // Any step for this symbol, in any stage, counts.
            symbolList.Add(detector.Symbol.Child("BaselineBehavior").Path);
            List<ISymbolStep> steps = ScriptGetSymbols(editMethod, symbolList);
            return (steps.Count > 0);
        }

        /// <summary>
        /// Get first baseline behavior value from method.
        /// </summary>
        /// <param name="detector"> The detector to get symbols from </param>
        /// <param name="editMethod"> The Editmethod to check script code </param>
        /// <returns> BaselineBehavior or <c>null</c>. </returns>
        internal static BaselineBehaviorMode? GetBaselineBehavior(IDetector detector, IEditMethod editMethod)
        {
            var symbolList = new List<string>();
            symbolList.Add(detector.Symbol.Child("BaselineBehavior").Path);
            List<ISymbolStep> steps = ScriptGetSymbols(editMethod, symbolList);
            if (steps.Count > 0)
            {
                // This takes the first matching step in method order. It assumes that step is an
                // IPropertyStep with a numeric value; any other kind throws here.
                var numericEditor = (steps[0] as IPropertyStep).SymbolValue as INumericSymbolValue;
                if (numericEditor.Value != null)
                {
                    // The value is converted to int and then to the enum without checking that it
                    // names a defined member.
                    return (BaselineBehaviorMode?) (int) numericEditor.Value;
                }
            }
            return null;
        }

        internal static bool HasMethodSteps(IDevice device, string propertyName, IEditMethod editMethod)
        {
            // If the device has no such property, the method reports no steps without scanning the
            // method.
            var symbol = device.Child(propertyName);
            if (symbol != null)
            {
                foreach (IStage stage in editMethod.Stages)
                {
                    foreach (ITimeStep timeStep in stage.TimeSteps)
                    {
                        // Unlike the other lookups, this compares symbol paths as strings, so a
                        // step matches when its path is equal even if it holds a different symbol
                        // object.
                        if (timeStep.SymbolSteps.Any(s =>
                            s.Symbol.Path.Equals(symbol.Path, StringComparison.InvariantCulture)))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
