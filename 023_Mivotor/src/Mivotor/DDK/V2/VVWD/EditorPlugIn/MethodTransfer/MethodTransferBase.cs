/*
 * Maps devices and channels of a source instrument method onto a target detector's symbol tree
 * during method transfer. The constructor scans the target main device once and caches its lamp
 * and analog-output flags, plus the paths of its wavelength channels, relays, inputs and
 * temperature channels. GetTranslateTarget rates the source driver and then calls
 * GetMatchingTargetDevicePath. That method tries a fixed sequence of rules and returns the first
 * target path it finds, or an empty string. When the source has more wavelength channels than the
 * target has slots, the extra source channels are pruned by checking which ones the edited method
 * acquires.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

// ReSharper disable InconsistentNaming

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    class MethodTransferBase
    {
        protected const string Wellness = "_Wellness";
        protected const string Service = "_Service";
        protected const string Dot = ".";
        protected const string On = "On";
        protected const string Off = "Off";
        protected const string SystemAcqOn = "System.AcqOn";
        /// <summary>
        /// Target main device passed to the constructor; the name search and the diagnostic
        /// fallback in GetMatchingTargetDevicePath read it again.
        /// </summary>
        readonly ISymbol m_SymboTargetMainDevice;
        protected readonly string TargetMainDeviceName;

        protected readonly bool TargetHasUvLamp;
        protected readonly bool TargetHasVisLamp;
        /// <summary>
        /// Paths of the target's wavelength channels in child order; the source wavelength channel
        /// at position i of its pruned list maps to entry i here.
        /// </summary>
        readonly List<string> m_TargetUvVisChannelNames = new List<string>();

        /// <summary>
        /// Relays are State children that also have On and Off children; inputs are State children
        /// with neither. Both lists are matched to source children by position.
        /// </summary>
        readonly List<string> m_TargetRelayNames = new List<string>();
        readonly List<string> m_TargetInputNames = new List<string>();

        protected readonly bool TargetHasDac;

        /// <summary>
        /// These stay empty when no target channel has the matching InternalName, and an empty
        /// value disables the related temperature rule in GetMatchingTargetDevicePath.
        /// </summary>
        readonly string m_TargetLamphouseTempChannelName = string.Empty;
        readonly string m_TargetAmbientTempChannelName = string.Empty;


        internal MethodTransferBase(ISymbol mainDevice)
        {
            this.m_SymboTargetMainDevice = mainDevice;

            this.TargetMainDeviceName = this.m_SymboTargetMainDevice.Name;
            // These flags only record whether the named child exists; nothing in this class reads
            // them, so they are left for derived classes.
            this.TargetHasUvLamp = this.m_SymboTargetMainDevice.Child("UV_Lamp") != null;
            this.TargetHasVisLamp = this.m_SymboTargetMainDevice.Child("Visible_Lamp") != null;
            this.TargetHasDac = this.m_SymboTargetMainDevice.Child("Analog1_Offset") != null;

            // Each query scans only the direct children of the target main device, and each list
            // keeps child order, which the positional mapping depends on.
            foreach (ISymbol signalChildSymbol in new List<ISymbol>(from d in this.m_SymboTargetMainDevice.Children
                where d is IChannel && d.Child("Wavelength") != null
                select d))
            {
                this.m_TargetUvVisChannelNames.Add(signalChildSymbol.Path);
            }

            foreach (ISymbol event2SetValSymbol in new List<ISymbol>(from d in this.m_SymboTargetMainDevice.Children
                where d is IDevice && d.Child("State") != null
                       && d.Child(On) != null && d.Child(Off) != null
                select d))
            {
                this.m_TargetRelayNames.Add(event2SetValSymbol.Path);
            }

            foreach (ISymbol event1SetValSymbol in new List<ISymbol>(from d in this.m_SymboTargetMainDevice.Children
                where d is IDevice && d.Child("State") != null
                       && d.Child(On) == null && d.Child(Off) == null
                select d))
            {
                this.m_TargetInputNames.Add(event1SetValSymbol.Path);
            }

            // If several children match, the last one in child order wins, because each match
            // overwrites the field.
            foreach (ISymbol channelChildSymbol in new List<ISymbol>(from d in this.m_SymboTargetMainDevice.Children
                where d is IChannel && d.Child("InternalName") != null
                       && (d.Child("InternalName") as IStringProperty).Value == "T1"
                select d))
            {
                this.m_TargetLamphouseTempChannelName = channelChildSymbol.Path;
            }

            foreach (ISymbol channelChildSymbol in new List<ISymbol>(from d in this.m_SymboTargetMainDevice.Children
                where d is IChannel && d.Child("InternalName") != null
                       && (d.Child("InternalName") as IStringProperty).Value == "T3"
                select d))
            {
                this.m_TargetAmbientTempChannelName = channelChildSymbol.Path;
            }
        }

        internal void GetTranslateTarget(QueryTargetDeviceEventArgs queryArgs)
        {
            // Get Match Level
            queryArgs.MatchLevel = MethodTransferBase.GetModuleMatchLevel(queryArgs.SourceDriverID);
            // The diagnostic fallback in GetMatchingTargetDevicePath may overwrite MatchLevel and
            // DefaultTargetDevicePath itself; this assignment then stores the same path again.
            queryArgs.DefaultTargetDevicePath = this.GetMatchingTargetDevicePath(queryArgs);
        }

        protected static ModuleMatchLevel GetModuleMatchLevel(string sourceDriverId)
        {
            // High matching rate for same module type, lower rate for related detector types
            ModuleMatchLevel matchLevel = ModuleMatchLevel.NoMatch;
            // Vanquish and 3000-series VWD drivers rank highest, the related DAD and MWD detectors
            // rank high, and every other driver gets NoMatch.
            if (sourceDriverId == "Brimerel.Vanquish.VWD" || sourceDriverId == "Mivotor.VWD3000")
            {
                matchLevel = ModuleMatchLevel.HighestMatch;
            }
            else if (sourceDriverId == "Brimerel.Vanquish.DAD" || sourceDriverId == "Brimerel.Vanquish.MWD"
                                                             || sourceDriverId == "Mivotor.DAD3000" || sourceDriverId == "Mivotor.MWD3000")
            {
                matchLevel = ModuleMatchLevel.HighMatch;
            }

            return matchLevel;
        }

        internal virtual string GetMatchingTargetDevicePath(QueryTargetDeviceEventArgs queryArgs)
        {
            IEditMethod editMethod = queryArgs.EditMethod;
            IDevice sourceDevice = queryArgs.SourceDevice;
            ISymbol sourceMainDevice = MethodTranslationHelper.GetMainDevice(sourceDevice);
            // Rules are tried in order and the first hit returns; a null source device or a
            // missing main device yields an empty string. For example, a source device
            // VWD1_Service under main device VWD1, with target main device VWD2, maps to
            // VWD2.VWD2_Service.
            if (sourceDevice != null && sourceMainDevice != null)
            {
                // Source device and main device are the same
                if (sourceDevice == sourceMainDevice) return this.TargetMainDeviceName;

                // Wellness_Service
                if (sourceDevice.Name == (sourceMainDevice.Name + Service)) return this.TargetMainDeviceName + Dot + this.TargetMainDeviceName + Service;

                // Wellness
                if (sourceDevice.Name == (sourceMainDevice.Name + Wellness)) return this.TargetMainDeviceName + Dot + this.TargetMainDeviceName + Wellness;

                // Wavelength channels map by position among the source channels left after
                // pruning. When none of them matches, the method returns empty here and does not
                // try the later rules.
                if (sourceDevice.Child("Wavelength") != null)
                {
                    List<Channel> sourceChannels = this.GetSourceUvVisChannelsAcquiring(sourceMainDevice, editMethod);
                    for (int i = 0; i < sourceChannels.Count; i++)
                    {
                        // The index guard stops a source list that is longer than the target list
                        // from reading past the end of the target list.
                        if (sourceChannels[i].Name == sourceDevice.Name && i < this.m_TargetUvVisChannelNames.Count)
                        {
                            return this.m_TargetUvVisChannelNames[i];
                        }
                    }

                    return string.Empty;
                }

                // Source relays are recognised by a Duration child instead of On/Off children, so
                // the k-th such source child maps to the k-th target relay.
                List<ISymbol> sourceEvent2SetValSymbols = new List<ISymbol>(from d in sourceMainDevice.Children
                    where d is IDevice && d.Child("State") != null && d.Child("Duration") != null
                    select d);

                for (int index = 0; index < sourceEvent2SetValSymbols.Count; index++)
                {
                    if (sourceEvent2SetValSymbols[index].Name == sourceDevice.Name && index < this.m_TargetRelayNames.Count)
                    {
                        return this.m_TargetRelayNames[index];
                    }
                }

                // Remaining State children without a Duration child map by position to the target
                // inputs.
                List<ISymbol> sourceEvent1SetValSymbols = new List<ISymbol>(from d in sourceMainDevice.Children
                    where d is IDevice && d.Child("State") != null && d.Child("Duration") == null
                    select d);

                for (int index = 0; index < sourceEvent1SetValSymbols.Count; index++)
                {
                    if (sourceEvent1SetValSymbols[index].Name == sourceDevice.Name && index < this.m_TargetInputNames.Count)
                    {
                        return this.m_TargetInputNames[index];
                    }
                }

                // In this class both temperature lookups select the same acquired °C channels, so
                // such a channel maps to the lamphouse path whenever the target has one.
                List<Channel> sourceTempNames = this.GetSourceLamphouseTempChannel(sourceMainDevice, editMethod);
                foreach (Channel channelChildSymbol in sourceTempNames)
                {
                    if (channelChildSymbol.Name == sourceDevice.Name && !string.IsNullOrEmpty(this.m_TargetLamphouseTempChannelName))
                    {
                        return this.m_TargetLamphouseTempChannelName;
                    }
                }

                List<Channel> sourceAmbientTempNames = this.GetSourceAmbientTempChannel(sourceMainDevice, editMethod);
                foreach (Channel channelChildSymbol in sourceAmbientTempNames)
                {
                    if (channelChildSymbol.Name == sourceDevice.Name && !string.IsNullOrEmpty(this.m_TargetAmbientTempChannelName))
                    {
                        return this.m_TargetAmbientTempChannelName;
                    }
                }

                // Try to find device by name
                ISymbol targetDevice = this.FindTargetDeviceByName(sourceDevice.Name, this.m_SymboTargetMainDevice);
                // The name search is depth-first over the whole target tree, so a child with the
                // same name anywhere below the main device can match.
                if (targetDevice != null)
                {
                    return targetDevice.Path;
                }

                // The following is for Standby mode transfer, where only one channel or device is replayed.
                IStringProperty sourceDiagComment = ((ISymbol)queryArgs.SourceDevice).Child("DiagnosticComment") as IStringProperty;
                IStringProperty sourceDiagSignal = ((ISymbol)queryArgs.SourceDevice).Child("Diagnostics_Progress") as IStringProperty;
                // In the diagnostic fallback, the first target channel that carries a diagnostic
                // comment or progress property is chosen. The query args are updated directly with
                // the highest match level.
                if (sourceDiagComment != null || sourceDiagSignal != null)
                {
                    foreach (ISymbol symbol in this.m_SymboTargetMainDevice.ChildrenOfType(SymbolType.Channel))
                    {
                        bool isDiagnosticDevice = false;
                        if (symbol.Child("DiagnosticComment") is IStringProperty)
                            isDiagnosticDevice = true;
                        if (symbol.Child("Diagnostics_Progress") is INumericProperty)
                            isDiagnosticDevice = true;

                        if (isDiagnosticDevice)
                        {
                            queryArgs.MatchLevel = ModuleMatchLevel.HighestMatch;
                            queryArgs.DefaultTargetDevicePath = symbol.Path;
                            return symbol.Path;
                        }
                    }
                }
            }

            return string.Empty;
        }

        protected IDevice GetMainDevice(ISymbol sourceDevice)
        {
            // Climbs while the parent is a struct or a device, so the topmost such ancestor is
            // returned; if that symbol is not a device, the result is null.
            if (sourceDevice.Parent is IStruct || sourceDevice.Parent is IDevice)
            {
                return this.GetMainDevice(sourceDevice.Parent);
            }

            return sourceDevice as IDevice;
        }

        protected ISymbol FindTargetDeviceByName(string deviceName, ISymbol parentDevice)
        {
            foreach (ISymbol device in parentDevice.Children)
            {
                // Only channels and devices are compared and descended into; other children and
                // their subtrees are skipped. A child's name is checked before recursing into it,
                // so the first match in depth-first order wins, using a case-sensitive
                // culture-invariant comparison.
                if (device.Type == SymbolType.Channel || device.Type == SymbolType.Device)
                {
                    if (device.Name.Equals(deviceName, System.StringComparison.InvariantCulture))
                    {
                        return device;
                    }

                    ISymbol symbol = this.FindTargetDeviceByName(deviceName, device);
                    if (symbol != null)
                    {
                        return symbol;
                    }
                }
            }

            return null;
        }

        protected List<Channel> GetSourceUvVisChannelsAcquiring(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            List<Channel> sourceChannels = MethodTranslationHelper.GetSourceUvVisChannels(sourceMainDevice);
            // Without an edited method there is no acquisition information, so every source
            // channel is kept.
            if (editMethod == null) return sourceChannels;

            // Pruning happens only when the source has more wavelength channels than the target;
            // otherwise all source channels are kept for positional mapping.
            if (sourceChannels.Count > this.m_TargetUvVisChannelNames.Count) // Target instrument has less channels than source instrument
            {
                // Check acquisition flag of signal channel
                foreach (IStage stage in editMethod.Stages)
                {
                    foreach (ITimeStep timeStep in stage.TimeSteps)
                    {
                        foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                        {
                            if (symbolStep?.Symbol != null)
                            {
                                // A step on the System.AcqOn path marks every source channel as
                                // acquired, while a channel's own AcqOn step marks only that
                                // channel.
                                foreach (Channel channel in sourceChannels)
                                {
                                    //wVision proglet - or other proglets
                                    if ((symbolStep.Symbol.Name == "AcqOn" && symbolStep.Symbol.Parent.Name == channel.Name)
                                        || symbolStep.Symbol.Path == MethodTransferBase.SystemAcqOn)
                                    {
                                        channel.IsAcquired = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // The loop walks from the end and stops as soon as the count fits the target.
                // Example: four source channels acquired as yes, no, yes, no, with two target
                // channels. Index 3 is removed, index 2 kept and index 1 removed, leaving channels
                // 0 and 2 to map to target slots 0 and 1.
                for (int i = sourceChannels.Count - 1; (sourceChannels.Count > this.m_TargetUvVisChannelNames.Count) && (i >= 0); i--)
                {
                    if (!sourceChannels[i].IsAcquired) sourceChannels.RemoveAt(i);
                }
            }

            return sourceChannels;
        }

        protected virtual List<Channel> GetSourceLamphouseTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            List<Channel> temps = new List<Channel>();
            // A temperature channel is any channel whose Signal property has °C as its default
            // unit; each one starts as not acquired before pruning.
            foreach (ISymbol symbol in new List<ISymbol>(from d in sourceMainDevice.Children
                where d is IChannel && d.Child("Signal") != null
                       && (d.Child("Signal") as INumericProperty).DataType.DefaultUnit == "°C"
                select d))
            {
                temps.Add(new Channel(symbol, false));
            }
            return this.RemoveUnusedSourceChannels(temps, editMethod);
        }
        protected virtual List<Channel> GetSourceAmbientTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            List<Channel> temps = new List<Channel>();
            foreach (ISymbol symbol in new List<ISymbol>(from d in sourceMainDevice.Children
                where d is IChannel && d.Child("Signal") != null
                       && (d.Child("Signal") as INumericProperty).DataType.DefaultUnit == "°C"
                select d))
            {
                temps.Add(new Channel(symbol, false));
            }
            return this.RemoveUnusedSourceChannels(temps, editMethod);
        }

        protected List<Channel> RemoveUnusedSourceChannels(List<Channel> sourceChannels, IEditMethod editMethod)
        {
            // With no edited method, all channels are returned unchanged.
            if (editMethod == null) return sourceChannels;

            if (sourceChannels.Count > 0)
            {
                // Check acquisition flag of signal channel
                foreach (IStage stage in editMethod.Stages)
                {
                    foreach (ITimeStep timeStep in stage.TimeSteps)
                    {
                        foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                        {
                            if (symbolStep?.Symbol != null)
                            {
                                // Because && binds before ||, a System.AcqOn step marks every
                                // channel, whatever its name.
                                foreach (Channel channel in sourceChannels)
                                {
                                    if (symbolStep.Symbol.Name == "AcqOn" && symbolStep.Symbol.Parent.Name == channel.Name
                                        || symbolStep.Symbol.Path == MethodTransferBase.SystemAcqOn)
                                    {
                                        channel.IsAcquired = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // Unlike the wavelength pruning, there is no target count to stop at, so every
                // channel without an acquisition step is removed and the result can be empty.
                for (int i = sourceChannels.Count - 1; (sourceChannels.Count > 0) && (i >= 0); i--)
                {
                    if (!sourceChannels[i].IsAcquired) sourceChannels.RemoveAt(i);
                }
            }

            return sourceChannels;
        }

        internal virtual void TranslateSymbol(TranslateSymbolEventArgs args)
        {
            // Symbols audited as Ignore get an empty target path; all other symbols keep whatever
            // path the args already hold.
            if (args.SourceSymbol.AuditLevel == ValueAudit.Ignore)
            {
                args.TargetSymbolPath = string.Empty;
            }
        }

        /// <summary>
        /// Both value-translation hooks do nothing in this class; because they are virtual, derived
        /// classes can override them.
        /// </summary>
        internal virtual void TranslateSymbolValueScanSpeed(IMethodTransferPage page, ISymbol sourceMainDevice, ISymbol targetMainDevice, IEditMethod editMethod)
        {
        }
        internal virtual void TranslateSymbolValueBaselineBehavior(IMethodTransferPage page, ISymbol sourceMainDevice, ISymbol targetMainDevice, IEditMethod editMethod)
        {
        }
    }
}
