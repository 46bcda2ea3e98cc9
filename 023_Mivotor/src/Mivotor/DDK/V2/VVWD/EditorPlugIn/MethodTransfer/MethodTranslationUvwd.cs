/*
 * Adapts an instrument method from a source detector to a target detector by rewriting symbol
 * paths and converting stored step values. TranslateSymbol runs for one source symbol at a time.
 * It clears or renames that symbol's target path by audit level, by whether the target has each
 * lamp and a DAC, and by a fixed table of names. The two value translators walk every time step of
 * the edit method, find steps of the source ScanSpeed or BaselineBehavior symbol, and queue a
 * value-change action on the transfer page for each value they can map. The two channel finders
 * choose the source temperature channels by which child symbols each channel has.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    internal class MethodTranslationUvwd : MethodTransferBase
    {
        internal MethodTranslationUvwd(ISymbol mainDevice)
            : base(mainDevice)
        {
        }

        /// <summary>
        /// Lamphouse temperature channels are the system-level channel children of the source
        /// device that have a Signal child and an Equilibration child but no Wavelength child.
        /// User-level channels never qualify, and neither do optical channels, which have a
        /// Wavelength. The list is empty when nothing matches.
        /// </summary>
        protected override List<Channel> GetSourceLamphouseTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            List<Channel> sourceLamphouseTemp = new List<Channel>();

            // from all the channels get the ones with an "Equilibration" structure --> those are the temperature
            List<ISymbol> sourceLamphouseTempAll = new List<ISymbol>(from d in sourceMainDevice.Children
                                                                     where d is IChannel && d.AuditLevel == Mivotor.Chromeleon.DDK.V2.Driver.AuditLevel.System
                                                                     && d.Child("Signal") != null && d.Child("Wavelength") == null && d.Child("Equilibration") != null
                                                                     select d);

            // Matches are wrapped as Channel objects in the order the device lists its children.
            foreach (ISymbol channel in sourceLamphouseTempAll)
                sourceLamphouseTemp.Add(new Channel(channel, true));

            return sourceLamphouseTemp;
        }

        /// <summary>
        /// Ambient temperature channels are found by exclusion: system-level channels with a Signal
        /// child but none of Wavelength, pHResponseTime, CondResponseTime or Equilibration. The
        /// name tests also drop any channel whose name contains Cond_Temp or pH_Temp, even when it
        /// passes the child tests. The Equilibration test here is the opposite of the lamphouse
        /// filter, so no channel can land in both lists.
        /// </summary>
        protected override List<Channel> GetSourceAmbientTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            List<Channel> sourceAmbientTemp = new List<Channel>();

            // from all the channels get the ones where "CondResponseTime" and "pHResponseTime" are missing and "Wavelength" and "Equilibration" too --> those are the temperature
            List<ISymbol> sourceAmbientTempAll = new List<ISymbol>(from d in sourceMainDevice.Children
                                                                   where d is IChannel && d.AuditLevel == Mivotor.Chromeleon.DDK.V2.Driver.AuditLevel.System
                                                                   && d.Child("Signal") != null && d.Child("Wavelength") == null && d.Child("pHResponseTime") == null && d.Child("CondResponseTime") == null && d.Child("Equilibration") == null
                                                                    && !d.Name.Contains("Cond_Temp") && !d.Name.Contains("pH_Temp")
                                                                   select d);

            foreach (ISymbol channel in sourceAmbientTempAll)
                sourceAmbientTemp.Add(new Channel(channel, true));

            return sourceAmbientTemp;
        }

        /// <summary>
        /// User-level symbols are cleared first and return at once. For direct children of the
        /// source main device, the lamp and DAC lists are checked before the name switch, so a
        /// symbol in one of those lists is cleared even if the switch would rename it. Members of a
        /// struct are handled by the struct's name. Any case that matches nothing keeps the path
        /// the caller supplied.
        /// </summary>
        internal override void TranslateSymbol(TranslateSymbolEventArgs args)
        {
            bool convertToWellness = false;
            IDevice oldMainDevice = GetMainDevice(args.SourceSymbol);

            if (args.SourceSymbol.AuditLevel == Mivotor.Chromeleon.DDK.V2.Driver.AuditLevel.User)
            {
                args.TargetSymbolPath = string.Empty;
                return;
            }

            // Only symbols whose parent is the main device itself go through the name tables.
            // Nested symbols fall through to the struct branch.
            if (args.SourceSymbol.Parent == oldMainDevice)
            {
                // Names are matched exactly and case-sensitively against the helper lists. A VIS
                // lamp symbol is cleared only when the target has no VIS lamp, and the UV lamp and
                // DAC checks below follow the same rule.
                if (!TargetHasVisLamp && MethodTranslationHelper.ListUvwdVisLampSymbols.Where(stringToCheck => stringToCheck.Equals(args.SourceSymbol.Name)).Any())
                {
                    args.TargetSymbolPath = string.Empty;
                    return;
                }

                if (!TargetHasUvLamp && MethodTranslationHelper.ListUvwdUvLampSymbols.Where(stringToCheck => stringToCheck.Equals(args.SourceSymbol.Name)).Any())
                {
                    args.TargetSymbolPath = string.Empty;
                    return;
                }

                if (!TargetHasDac && MethodTranslationHelper.ListUvwdDac.Where(stringToCheck => stringToCheck.Equals(args.SourceSymbol.Name)).Any())
                {
                    args.TargetSymbolPath = string.Empty;
                    return;
                }

                // Renames append a target name to the mapped device path. For example, a mapped
                // path of X turns TimeConstant into X.ResponseTime, and both AlarmOff and
                // ClearDisplayError become X.MuteAlarm.
                switch (args.SourceSymbol.Name)
                {
                    case "WavelengthVerTest":
                        args.TargetSymbolPath = args.MappedTargetDevicePath + ".WavelengthValidation";
                        break;

                    case "AlarmOff":
                    case "ClearDisplayError":
                        args.TargetSymbolPath = args.MappedTargetDevicePath + ".MuteAlarm";
                        break;

                    case "TimeConstant":
                        args.TargetSymbolPath = args.MappedTargetDevicePath + ".ResponseTime";
                        break;

                    case "Standby":
                        args.TargetSymbolPath = args.MappedTargetDevicePath + ".Shutter";
                        break;

                    // These settings get an empty path instead of a new name. The list includes
                    // the dotted relative-intensity names, which are compared against the symbol's
                    // Name as whole strings.
                    case "Reset":
                    case "Analog1_Mode":
                    case "Analog2_Mode":
                    case "Brightness":
                    case "Contrast":
                    case "DisplayMode":
                    case "UVRelIntensity.Limit":
                    case "UVRelIntensity.Warning":
                    case "VISRelIntensity.Limit":
                    case "VISRelIntensity.Warning":
                        args.TargetSymbolPath = string.Empty;
                        break;

                    case "QualificationDone":
                    case "ServiceDone":
                        if (convertToWellness)
                            args.TargetSymbolPath = this.TargetMainDeviceName + "." + this.TargetMainDeviceName + "_Wellness." + args.SourceSymbol.Name;
                        break;

                    case "Qualification":
                    case "Service":
                        if (convertToWellness)
                            args.TargetSymbolPath = this.TargetMainDeviceName + "." + this.TargetMainDeviceName + "_Wellness." + args.SourceSymbol.Name;
                        break;

                    default:
                        break;
                }
            }
            else if (args.SourceSymbol.Parent is IStruct)
            {
                // List Struct to convert to Wellness
                if (args.SourceSymbol.Parent.Name == "UVLampOperationTime" || args.SourceSymbol.Parent.Name == "VISLampOperationTime" || args.SourceSymbol.Parent.Name == "Qualification" || args.SourceSymbol.Parent.Name == "Service")
                {
                    if (convertToWellness)
                        args.TargetSymbolPath = this.TargetMainDeviceName + "." + this.TargetMainDeviceName + "_Wellness." + args.SourceSymbol.Parent.Name + "." + args.SourceSymbol.Name;
                }
                else if (args.SourceSymbol.Parent.Name == "UVRelIntensity" || args.SourceSymbol.Parent.Name == "VISRelIntensity")
                {
                    // Members of the two relative-intensity structs are cleared. Members of any
                    // other struct keep their path.
                    args.TargetSymbolPath = string.Empty;
                }
            }
        }

        /// <summary>
        /// Each step of the source ScanSpeed symbol has its integer value read and mapped as 0→0,
        /// 1→2, 5→3, 10→4 and 33→5, and a change to the target ScanSpeed with the new value is
        /// queued. Any other value, such as 2, queues nothing, and so does a step whose value
        /// cannot be read as an integer.
        /// </summary>
        internal override void TranslateSymbolValueScanSpeed(IMethodTransferPage page, ISymbol sourceMainDevice, ISymbol targetMainDevice, IEditMethod editMethod)
        {
            // get from source main device
            ISymbol oldScanSpeed = sourceMainDevice.Child("ScanSpeed");
            
            // get from edit method
            foreach (IStage stage in editMethod.Stages)
            {
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    // The counter numbers the matching steps inside one time step and restarts at
                    // zero for each time step. Two ScanSpeed steps in the same time step are
                    // therefore passed as 0 and 1.
                    int counter = 0;
                    // repeat for how many scan speed steps we find
                    foreach (ISymbolStep scanSpeedStep in timeStep.SymbolSteps)
                    {
                        if (scanSpeedStep.Symbol.Path == oldScanSpeed.Path)
                        {
                            int? oldOption = MethodTranslationHelper.ExtractInt32Value(scanSpeedStep);
                            if (oldOption != null)
                            {
                                double? newOption = null;
                                switch (oldOption)
                                {
                                    case 0:
                                        newOption = 0;
                                        break;

                                    case 1:
                                        newOption = 2;
                                        break;

                                    case 5:
                                        newOption = 3;
                                        break;

                                    case 10:
                                        newOption = 4;
                                        break;

                                    case 33:
                                        newOption = 5;
                                        break;
                                }

                                // The target child is cast with as, so a target ScanSpeed that is
                                // not an INumericProperty reaches the action as null.
                                if (newOption != null)
                                    page.StoredActions.AddAction(new TranslationActionStepChangeValue(scanSpeedStep, targetMainDevice.Child("ScanSpeed") as INumericProperty, newOption, counter, false));
                            }
                            // The counter goes up for every matching step, even one whose value
                            // was unread or unmapped, so it stays equal to the step's position
                            // among the matches.
                            counter += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the scan-speed translator but on the BaselineBehavior symbol, with the
        /// mapping 0→0, 1→2 and 2→1, and the loop variable keeps the scan-speed name. Values
        /// outside that table queue no action.
        /// </summary>
        internal override void TranslateSymbolValueBaselineBehavior(IMethodTransferPage page, ISymbol sourceMainDevice, ISymbol targetMainDevice, IEditMethod editMethod)
        {
            // get from source main device
            ISymbol oldBaselineBehavior = sourceMainDevice.Child("BaselineBehavior");
            
            // get from edit method
            foreach (IStage stage in editMethod.Stages)
            {
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    // Position of each BaselineBehavior step within this time step, counted the
                    // same way as in the scan-speed loop.
                    int counter = 0;
                    // repeat for how many baseline behavior steps we find
                    foreach (ISymbolStep scanSpeedStep in timeStep.SymbolSteps)
                    {
                        if (scanSpeedStep.Symbol.Path == oldBaselineBehavior.Path)
                        {
                            int? oldOption = MethodTranslationHelper.ExtractInt32Value(scanSpeedStep);
                            if (oldOption != null)
                            {
                                double? newOption = null;
                                switch (oldOption)
                                {
                                    case 0:
                                        newOption = 0;
                                        break;

                                    case 1:
                                        newOption = 2;
                                        break;

                                    case 2:
                                        newOption = 1;
                                        break;
                                }

                                if (newOption != null)
                                    page.StoredActions.AddAction(new TranslationActionStepChangeValue(scanSpeedStep, targetMainDevice.Child("BaselineBehavior") as INumericProperty, newOption, counter, false));
                            }
                            counter += 1;
                        }
                    }
                }
            }
        }
    }
}
