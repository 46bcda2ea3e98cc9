/*
 * Works out a maximum data collection rate (DCR) for a detector method during a syntax check. It
 * tracks which UV/Vis channels have an AcqOn command, each channel's wavelength and the assigned
 * DCR, and hands them to a ControllerCheckMaxDcr built for the detector model.
 * InitializePropertiesForSyntaxCheck must run first: it replaces the tracked state, then
 * pre-tracks AcqOns from every time step and wavelengths from the time program. TrackSteps then
 * handles single steps, and CheckInInstrumentSetupStage or CheckAllStages asks the checker for a
 * value and appends any non-null result to CalculatedMaxDcr. The FoundFirstAcqOn and
 * changed-parameter flags live in the checker.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Brimerel.Vanquish.VWD;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    internal class MethodPropertyController
    {
        /// <summary>
        /// Not readonly because InitializePropertiesForSyntaxCheck swaps in a fresh instance on
        /// every syntax check.
        /// </summary>
        TrackedProperties m_TrackedProperties;
        TrackedProperties TrackedProperties { get { return this.m_TrackedProperties; } }

        /// <summary>
        /// Created once per controller, so its flags (FoundFirstAcqOn,
        /// FoundChangedParamInfluencingMaxDcr) are not cleared by
        /// InitializePropertiesForSyntaxCheck.
        /// </summary>
        readonly ControllerCheckMaxDcr m_ControllerCheckMaxDcr;
        ControllerCheckMaxDcr ControllerCheckMaxDcr { get { return this.m_ControllerCheckMaxDcr; } }

        ///////////////////////////////////////////////////////////////////////
        readonly ISymbol m_SourceDeviceSymbol;
        /// <summary>
        /// Used only by TrackFirstAcqOn; a channel's position in this list is its index into
        /// WavelengthsTable.
        /// </summary>
        readonly List<Channel> m_SourceUvVisChannels;
        /// <summary>
        /// Upper bound for every channel index loop, so WavelengthsTable is never indexed past this
        /// count.
        /// </summary>
        readonly int m_MaxUvVisChannels;
        
        /// <summary>
        /// Reset by InitializePropertiesForSyntaxCheck; the Check methods append only non-null
        /// results, so it may stay empty.
        /// </summary>
        internal List<double?> CalculatedMaxDcr = new List<double?>();

        private ModelSelectorModelType m_ModelSelector;

        internal MethodPropertyController(
            ISymbol mainDevice,
            ISymbol sourceDeviceSymbol,
            List<Channel> sourceUvVisChannels)
        {
            this.m_SourceDeviceSymbol = sourceDeviceSymbol;
            this.m_SourceUvVisChannels = sourceUvVisChannels;

            // ModelType is read as a number and cast through int to the enum; a missing symbol or
            // a property without a value falls back to MultiChannelDetector.
            var modelSymbol = mainDevice.Child("ModelType") as INumericProperty;
            if (modelSymbol != null && modelSymbol.Value.HasValue)
            {
                this.m_ModelSelector = (ModelSelectorModelType)(int)modelSymbol.Value.Value;
            }
            else
            {
                this.m_ModelSelector = ModelSelectorModelType.MultiChannelDetector;
            }
            
            // For example, DualChannelDetector gives 2, so channels 2 and 3 are ignored; every
            // other model gives 4.
            this.m_MaxUvVisChannels = this.m_ModelSelector == ModelSelectorModelType.DualChannelDetector ? 2 : 4;

            this.m_TrackedProperties = new TrackedProperties();
            this.m_ControllerCheckMaxDcr = new ControllerCheckMaxDcr(m_ModelSelector);
        }

        internal void InitializePropertiesForSyntaxCheck(
            ISymbol plugInSymbol,
            IEditMethod editMethod,
            Dictionary<ISymbolStep, int> wavelengthStepToReplace)
        {
            // Discards wavelengths, enable flags and DCR from the previous check so stale steps
            // cannot affect this one.
            this.m_TrackedProperties = new TrackedProperties();
            
            this.CalculatedMaxDcr = new List<double?>();
            // AcqOns are pre-tracked before wavelengths; both write into the new table created
            // above.
            this.PreTrackAcqOnFromScript(plugInSymbol, editMethod);
            this.PreTrackWavelengths(plugInSymbol, editMethod, wavelengthStepToReplace);
        }

        // If a single broken step from script is changed to _ok_ during a syntax check,
        // the next syntax check does not contain information from the previous AcqOns.
        private void ResetTrackedAcqOns()
        {
            // Clears only the enable flags; wavelength values already in the table are kept.
            foreach (var wl in this.TrackedProperties.WavelengthsTable)
            {
                wl.EnabledChannelUvVis = false;
                wl.EnabledChannelRef = false;
                wl.EnabledChannelMeas = false;
            }
        }

        // Go through all available channels of device and check its methods;
        // i.e. PreTrack all active AcqOns Channels to know how many channels need to compute
        internal void TrackSteps(ISymbolStep step, ISymbol sourceDeviceSymbol)
        {
            // The two type tests are independent, so a step implementing both interfaces is
            // tracked both ways.
            if (step is ICommandStep cmdStep)
            {
                this.TrackFirstAcqOn(cmdStep);
            }

            if (step is IPropertyStep assignmentStep)
            {
                this.TrackDcr(assignmentStep);
            }
        }
        
        // 1st pre-track Acqon values form script
        internal void PreTrackAcqOnFromScript(ISymbol plugInSymbol, IEditMethod editMethod)
        {
            // clear all AcqOns of all channels
            this.ResetTrackedAcqOns();

            // Takes time steps from all stages, whereas wavelengths are read only from the time
            // program stage.
            var timeSteps = editMethod.Stages.GetAllTimeSteps();

            if (timeSteps == null) return;

            // Candidate channels are the IChannel children that have a Wavelength child; the
            // position in this filtered list is the WavelengthsTable index.
            List<ISymbol> aUvVisChannels = new List<ISymbol>(
                this.m_SourceDeviceSymbol
                .Children.Where(
                    d => (d is IChannel &&
                          d.Child("Wavelength") != null)));

            foreach (var timeStep in timeSteps)
            {
                foreach (var symbolStep in timeStep.SymbolSteps)
                {
                    if (!(symbolStep is ICommandStep cmdStep)) continue;
                    // Only AcqOn commands count; other commands are skipped.
                    if (cmdStep.Symbol.Name != "AcqOn") continue;

                    // The loop stops at whichever is smaller, the model's channel limit or the
                    // number of candidate channels; the match is made by the name of the command's
                    // parent channel.
                    for (var channelId = 0; channelId < this.m_MaxUvVisChannels &&
                                            channelId < aUvVisChannels.Count; channelId++)
                    {
                        // compare channel of AcqOn command with UV/Vis Channel derived from source device
                        if (aUvVisChannels[channelId] != null &&
                            cmdStep.Symbol.Parent.Name.Equals(aUvVisChannels[channelId].Name))
                        {
                            // Pre-tracking only sets the UvVis flag; unlike TrackAcqOnUvVisChannel
                            // it does not set FoundFirstAcqOn or the changed-parameter flag.
                            this.PreTrackAcqOnUvVisChannel(cmdStep, channelId, true);
                        }
                    }
                }
            }
        }

        // pre-track wavelengths
        internal void PreTrackWavelengths(
            ISymbol plugInSymbol,
            IEditMethod editMethod,
            Dictionary<ISymbolStep, int> wavelengthStepToReplace)
        {
            // Without a time program stage no wavelengths are tracked and the table keeps its
            // previous values.
            var separationMethod = editMethod.Stages.GetStage(SeparationMethodStage.TimeProgram);
            if (separationMethod == null) return;
            
            var timeSteps = separationMethod.TimeSteps;
            if (timeSteps == null) return;

            List<ISymbol> sourceChannels = new List<ISymbol>(
                this.m_SourceDeviceSymbol
                .Children.Where(
                    d => (d is IChannel &&
                          d.Child("Wavelength") != null)));

            // The ISymbolStep which is checked with breakpoint
            // corresponds to the ISymbolStep created by OnEditedStep here 
            // at index= wavelengthStepToReplace.Value.
            foreach (var timeStep in timeSteps)
            {
                foreach (var symbolStep in timeStep.SymbolSteps)
                {
                    if (!(symbolStep is IPropertyStep assignmentStep)) continue;
                    if (assignmentStep.Symbol.Name != "Wavelength") continue;

                    for (int channelId = 0; channelId < this.m_MaxUvVisChannels &&
                                            channelId < sourceChannels.Count; channelId++)
                    {
                        if (sourceChannels[channelId] != null &&
                            assignmentStep.Symbol.Parent.Name.Equals(sourceChannels[channelId].Name))
                        {
                            int? wavelengthValueEditedByUser = null;

                            // Looks up the value the user typed for this exact step; it stays null
                            // when the step was not edited, and a later matching entry would
                            // overwrite an earlier one.
                            foreach (var kv in wavelengthStepToReplace)
                            {
                                if (kv.Key == symbolStep)
                                {
                                    wavelengthValueEditedByUser = kv.Value;
                                }
                            }
                            // A channel can match once per Wavelength step, so a later step for
                            // the same channel overwrites the earlier value.
                            this.PreTrackWavelength(
                                assignmentStep,
                                channelId,
                                wavelengthValueEditedByUser);
                        }
                    }
                }
            }
        }

        internal void TrackFirstAcqOn(ICommandStep cmdStep)
        {
            if (cmdStep == null) return;

            for (int channelId = 0; channelId < this.m_MaxUvVisChannels &&
                                    this.m_SourceUvVisChannels.Count > channelId; channelId++)
            {
                // Both the parent channel name and the command name must match; for example, an
                // AcqOn under the second source channel enables table entry 1.
                if (this.m_SourceUvVisChannels[channelId].Name.Equals(cmdStep.Symbol.Parent.Name) &&
                    cmdStep.Symbol.Name.Equals("AcqOn"))
                {
                    this.TrackAcqOnUvVisChannel(cmdStep, channelId, true);
                }
            }
        }

        private void TrackDcr(ISymbolStep assignmentStep)
        {
            if (assignmentStep == null) return;

            // The changed-parameter flag is set for any Data_Collection_Rate step, even one whose
            // value is not numeric.
            if (assignmentStep.Symbol.Name.Equals("Data_Collection_Rate"))
            {
                this.ControllerCheckMaxDcr.FoundChangedParamInfluencingMaxDcr = true;

                if (assignmentStep is IPropertyStep assignment)
                {
                    if (assignment.SymbolValue is INumericSymbolValue newValue)
                    {
                        // The numeric value may itself be null, in which case Dcr becomes null.
                        this.TrackedProperties.Dcr = newValue.Value;
                    }
                }
            }
        }

        private void PreTrackAcqOnUvVisChannel(ICommandStep cmdStep, int channelIndex, bool enable)
        {
            if (cmdStep == null) return;
            // channelIndex is trusted here; callers keep it below m_MaxUvVisChannels and the
            // channel count.
            this.TrackedProperties.WavelengthsTable[channelIndex].EnabledChannelUvVis = enable;
        }

        private void PreTrackWavelength(IPropertyStep propertyStep, int channelIndex, int? wavelengthValueEditedByUser)
        {
            // A step with a non-numeric or empty value is skipped entirely, even if the user
            // edited it.
            if (!(propertyStep.SymbolValue is INumericSymbolValue wavelength) ||
                !wavelength.Value.HasValue)
            {
                return;
            }

            // The user's edited value takes precedence, e.g. script 254 with edit 280 stores
            // 280.0.
            if (wavelengthValueEditedByUser.HasValue)
            {
                this.TrackedProperties.WavelengthsTable[channelIndex].Value =
                    (double?) wavelengthValueEditedByUser.GetValueOrDefault();
            }
            else
            {
                this.TrackedProperties.WavelengthsTable[channelIndex].Value = wavelength.Value.Value;
            }
        }

        private void TrackAcqOnUvVisChannel(ICommandStep cmdStep, int channelIndex, bool enable)
        {
            if (cmdStep == null) return;

            // Marks the checker state first, then enables the channel entry.
            this.TrackAcqOnChannel(cmdStep);
            this.TrackedProperties.WavelengthsTable[channelIndex].EnabledChannelUvVis = enable;
        }
        
        private void TrackAcqOnChannel(ICommandStep cmdStep)
        {
            if (cmdStep == null) return;
            
            // Writes through the FoundFirstAcqOn property, which stores the flag in the checker.
            this.FoundFirstAcqOn = true;
            this.ControllerCheckMaxDcr.FoundChangedParamInfluencingMaxDcr = true;
        }

        // If no Instrument Setup is configured and checked via stages, 
        // we can not find method transfer properties of fist ACQ Channels,
        // because the first AcqOn does not change its ini value form 'false'.
        internal void CheckInInstrumentSetupStage()
        {
            // first check - count AcqOns of ACQ Channels
            if (this.CountChannelsWithAcqOn() > 0)
            {
                // Uses the checker variant that does not require an AcqOn flag, since the comment
                // above notes the first AcqOn flag may never be raised without an instrument setup
                // stage.
                var result = this.GetMaxDcrIfPropertiesChanged();
                if (result != null)
                {
                    this.CalculatedMaxDcr.Add(result);
                }
            }
        }

        internal void CheckAllStages()
        {
            if (this.CountChannelsWithAcqOn() > 0)
            {
                // The "AnyAcqOn" variant is used here; the count guard still skips the call when
                // no channel is enabled.
                var result = this.GetMaxDcrIfPropertiesChangedAndAnyAcqOn();
                if (result != null)
                {
                    this.CalculatedMaxDcr.Add(result);
                }
            }
        }

        private double? GetMaxDcrIfPropertiesChangedAndAnyAcqOn()
        {
            return this.ControllerCheckMaxDcr.GetMaxDcrIfPropertiesChangedAndAnyAcqOn(this.TrackedProperties);
        }

        private double? GetMaxDcrIfPropertiesChanged()
        {
            return this.ControllerCheckMaxDcr.GetMaxDcrIfPropertiesChanged(this.TrackedProperties);
        }

        internal int CountChannelsWithAcqOn()
        {
            int counter = 0;
            // Counts entries whose IsEnabled is true; zero means neither Check method calls the
            // checker.
            foreach (var wl in this.TrackedProperties.WavelengthsTable)
            {
                if (wl.IsEnabled)
                {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// Forwards to the checker so the controller and the checker share a single flag.
        /// </summary>
        internal bool FoundFirstAcqOn
        {
            get => this.ControllerCheckMaxDcr.FoundFirstAcqOn;
            set => this.ControllerCheckMaxDcr.FoundFirstAcqOn = value;
        }
    }
}
