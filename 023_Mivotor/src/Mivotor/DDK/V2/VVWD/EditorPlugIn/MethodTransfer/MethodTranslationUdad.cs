/*
 * Maps each symbol of a source instrument method onto the target detector during method transfer
 * by writing a target path into the event arguments. An empty TargetSymbolPath drops the symbol
 * and a new path renames it. Returning without touching the path keeps whatever path the arguments
 * already carry. Checks run in order: masked symbols first, then main-device symbols against the
 * target's lamp and DAC capabilities and a fixed name list, then channel and structure children.
 * The class also tells the base class which source channels are lamp house temperature channels,
 * and reports no ambient temperature channel.
 */
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.DDK.V2.PluginFrame;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Driver;
using System;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    internal class MethodTranslationUdad : MethodTransferBase
    {
        // Names of the source's wellness structures and channel children, as CMSymbolName has them.
        private const string MR_UVLAMP_OPERATION_TIME = Brimerel.Vanquish.VWD.CMSymbolName.UVLampOperationTime;
        private const string MR_VISLAMP_OPERATION_TIME = Brimerel.Vanquish.VWD.CMSymbolName.VISLampOperationTime;
        private const string MR_QUALIFICATION = Brimerel.Vanquish.VWD.CMSymbolName.Qualification;
        private const string MR_SERVICE = Brimerel.Vanquish.VWD.CMSymbolName.Service;
        private const string C_SIGNAL = Brimerel.Vanquish.VWD.CMSymbolName.Signal;
        private const string C_WAVELENGTH = Brimerel.Vanquish.VWD.CMSymbolName.Wavelength;

        internal MethodTranslationUdad(ISymbol mainDevice) : base(mainDevice) { }

        /// <summary>
        /// Each branch returns as soon as it decides, so a symbol dropped for a missing lamp or DAC
        /// never reaches the rename switch below.
        /// </summary>
        internal override void TranslateSymbol(TranslateSymbolEventArgs args)
        {
            var hack = false;

            //========================================================================
            var SourceMainDevice = GetMainDevice(args.SourceSymbol);
            // Masked symbols are dropped whatever their parent.
            if (args.SourceSymbol.AuditLevel == AuditLevel.Masked)
            {
                args.TargetSymbolPath = string.Empty;
                return;
            }
            //-----------------MainDeviceSymbols--------------------
            if (args.SourceSymbol.Parent == SourceMainDevice)
            {
                // Names are matched against the helper lists exactly and case-sensitively through
                // string.Equals. Each list is consulted only when the target lacks the matching
                // lamp or DAC.
                if (!TargetHasVisLamp)
                {
                    if (MethodTranslationHelper.ListUdadVisLampSymbols.Where(stringToCheck => stringToCheck.Equals(args.SourceSymbol.Name)).Any())
                    {
                        args.TargetSymbolPath = string.Empty;
                        return;
                    }
                }
                if (!TargetHasUvLamp)
                {
                    if (MethodTranslationHelper.ListUdadUvLampSymbols.Where(stringToCheck => stringToCheck.Equals(args.SourceSymbol.Name)).Any())
                    {
                        args.TargetSymbolPath = string.Empty;
                        return;
                    }
                }
                if (!TargetHasDac)
                {
                    if (MethodTranslationHelper.ListUdadDac.Where(stringToCheck => stringToCheck.Equals(args.SourceSymbol.Name)).Any())
                    {
                        args.TargetSymbolPath = string.Empty;
                        return;
                    }
                }

                // Names listed here are either dropped or moved to a renamed member under
                // MappedTargetDevicePath; TimeConstant, for example, becomes the target device
                // path plus .ResponseTime. Any other main-device symbol keeps the incoming path.
                switch (args.SourceSymbol.Name)
                {
                    case "Reset":
                    case "Brightness":
                    case "Contrast":
                    case "SlitWidth":
                        args.TargetSymbolPath = string.Empty;
                        return;
                    case "Standby":
                        args.TargetSymbolPath = args.MappedTargetDevicePath + ".Shutter";
                        return;
                    case "TimeConstant":
                        args.TargetSymbolPath = args.MappedTargetDevicePath + ".ResponseTime";
                        return;
                    case "AlarmOff":
                    case "ClearDisplayError":
                        args.TargetSymbolPath = args.MappedTargetDevicePath + ".MuteAlarm";
                        return;
                }
                return;
            }
            //-----------------channelSymbols--------------------
            if (args.SourceSymbol.Parent is IChannel)
            {
                // Only these four channel children are dropped; every other channel symbol keeps
                // the incoming path.
                switch (args.SourceSymbol.Name)
                {
                    case "Bandwidth":
                    case "RefBandwidth":
                    case "RefWavelength":
                    case "FilterType":
                        args.TargetSymbolPath = string.Empty;
                        return;
                }
            }
            //-----------------structSymbols--------------------
            else if (args.SourceSymbol.Parent is IStruct)
            {
                if (args.SourceSymbol.Parent.Name == MR_UVLAMP_OPERATION_TIME ||
                    args.SourceSymbol.Parent.Name == MR_VISLAMP_OPERATION_TIME ||
                    args.SourceSymbol.Parent.Name == MR_QUALIFICATION ||
                    args.SourceSymbol.Parent.Name == MR_SERVICE)
                {
                    if (hack)
                    {
                        args.TargetSymbolPath = TargetMainDeviceName + "." + TargetMainDeviceName + "_Wellness." + args.SourceSymbol.Parent.Name + "." + args.SourceSymbol.Name;
                    }
                }
            }
        }

        #region GetSource Lamphouse/Ambient Temp Channel
        /// <summary>
        /// Get the list of channels which are the source temperature channels in lamp house: device level channels of the source main device
        /// that have a signal but no wavelength, excluding pH and conductivity channels.
        /// </summary>
        protected override List<Channel> GetSourceLamphouseTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            var lampHouseChannels = new List<Channel>();
            // pH and conductivity channels are excluded in two ways: by a pHResponseTime or
            // CondResponseTime child, and by the case-sensitive substrings Cond_Temp or pH_Temp in
            // the name. editMethod is not used.
            var LampHouseChannelsList = new List<ISymbol>(sourceMainDevice.Children.Where(d => d is IChannel &&
                                                                                               d.AuditLevel == AuditLevel.Device &&
                                                                                               d.Child(C_SIGNAL) != null &&
                                                                                               d.Child(C_WAVELENGTH) == null &&
                                                                                               d.Child("pHResponseTime") == null &&
                                                                                               d.Child("CondResponseTime") == null &&
                                                                                               !d.Name.Contains("Cond_Temp") &&
                                                                                               !d.Name.Contains("pH_Temp")));

            foreach (var ch in LampHouseChannelsList)
            {
                // Each match is wrapped as a Channel, in the order the source device lists its
                // children.
                lampHouseChannels.Add(new Channel(ch, true));
            }
            return lampHouseChannels;
        }

        /// <summary>
        /// Get the list of channels which are the source ambient temperature channel. There are none in this source.
        /// </summary>
        protected override List<Channel> GetSourceAmbientTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            // Returns a new empty list rather than null, so callers can iterate it directly.
            return new List<Channel>();
        }
        #endregion
    }
}
