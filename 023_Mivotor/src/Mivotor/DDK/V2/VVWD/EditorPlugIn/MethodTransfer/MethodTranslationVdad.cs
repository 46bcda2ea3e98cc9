/*
 * Adapts a method from a source detector by clearing target paths. Paths are cleared for
 * user-level symbols, for a few main-device settings, for channel bandwidth and
 * reference-wavelength settings, and for lamp symbols when the target has no matching lamp. The
 * lamphouse temperature comes from the channel whose InternalName string is T1. No ambient
 * temperature channel is searched for.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;

using System.Collections.Generic;
using System.Linq;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    internal class MethodTranslationVdad : MethodTransferBase
    {
        internal MethodTranslationVdad(ISymbol mainDevice)
            : base(mainDevice)
        {
        }

        /// <summary>
        /// Each lamp symbol is checked by name inside the switch, so each TargetHas flag affects
        /// only its own two names. Any symbol not listed keeps the path the caller supplied.
        /// </summary>
        internal override void TranslateSymbol(TranslateSymbolEventArgs args)
        {
            IDevice oldMainDevice = GetMainDevice(args.SourceSymbol);

            if (args.SourceSymbol.AuditLevel == Mivotor.Chromeleon.DDK.V2.Driver.AuditLevel.User)
            {
                args.TargetSymbolPath = string.Empty;
                return;
            }

            if (args.SourceSymbol.Parent == oldMainDevice)
            {
                switch (args.SourceSymbol.Name)
                {
                    case "Reset":
                    case "CalibrationReset":
                    case "SlitWidth":
                        args.TargetSymbolPath = string.Empty;
                        break;

                    case "Visible_Lamp":
                    case "AutoactivateVisible_Lamp":
                        if (!this.TargetHasVisLamp)
                            args.TargetSymbolPath = string.Empty;
                        break;

                    case "UV_Lamp":
                    case "AutoactivateUV_Lamp":
                        if (!this.TargetHasUvLamp)
                            args.TargetSymbolPath = string.Empty;
                        break;

                    default:
                        break;
                }
            }
            else if (args.SourceSymbol.Parent is IChannel)
            {
                switch (args.SourceSymbol.Name)
                {
                    case "Bandwidth":
                    case "RefBandwidth":
                    case "RefWavelength":
                        args.TargetSymbolPath = string.Empty;
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The null check on InternalName keeps channels without that child out of the match. Every
        /// channel whose value is exactly T1 is returned, so more than one match gives more than
        /// one Channel.
        /// </summary>
        protected override List<Channel> GetSourceLamphouseTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            List<Channel> sourceLamphouseTemp = new List<Channel>();

            // from all the channels get the one named T1 --> this is the lamphouse temperature
            List<ISymbol> sourceLamphouseTempAll = new List<ISymbol>(from d in sourceMainDevice.Children
                                                      where  d is IChannel && d.Child("InternalName") != null && (d.Child("InternalName") as IStringProperty).Value == "T1"
                                                      select d);

            foreach (ISymbol channel in sourceLamphouseTempAll)
                sourceLamphouseTemp.Add(new Channel(channel, true));

            return sourceLamphouseTemp;
        }

        /// <summary>
        /// Starts from an empty list and passes it through RemoveUnusedSourceChannels. No children
        /// of the device are searched here.
        /// </summary>
        protected override List<Channel> GetSourceAmbientTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            List<Channel> sourceAmbientTemp = new List<Channel>();

            return RemoveUnusedSourceChannels(sourceAmbientTemp, editMethod);
        }
    }
}
