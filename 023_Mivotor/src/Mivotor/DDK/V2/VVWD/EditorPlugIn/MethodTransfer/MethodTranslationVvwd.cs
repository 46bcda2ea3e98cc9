/*
 * Adapts a method from a source detector by clearing lamp and DAC symbols that the target cannot
 * take, matching them only by name. The temperature channels are found by their InternalName
 * string: T1 for the lamphouse and T3 for the ambient probe.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    internal class MethodTranslationVvwd : MethodTransferBase
    {
        internal MethodTranslationVvwd(ISymbol mainDevice)
            : base(mainDevice)
        {
        }

        /// <summary>
        /// Unlike the other translators, this one runs no audit-level or parent check. Any symbol
        /// whose name is in one of the lists is cleared wherever it sits in the tree. Each check
        /// returns early, and a symbol that is in no list keeps its path.
        /// </summary>
        internal override void TranslateSymbol(TranslateSymbolEventArgs args)
        {
            if (!TargetHasVisLamp && MethodTranslationHelper.ListVvwdVisLampSymbols.Where(stringToCheck => stringToCheck.Equals(args.SourceSymbol.Name)).Any())
            {
                args.TargetSymbolPath = string.Empty;
                return;
            }

            if (!TargetHasUvLamp && MethodTranslationHelper.ListVvwdUvLampSymbols.Where(stringToCheck => stringToCheck.Equals(args.SourceSymbol.Name)).Any())
            {
                args.TargetSymbolPath = string.Empty;
                return;
            }

            if (!TargetHasDac && MethodTranslationHelper.ListVvwdDac.Where(stringToCheck => stringToCheck.Equals(args.SourceSymbol.Name)).Any())
            {
                args.TargetSymbolPath = string.Empty;
                return;
            }
        }

        /// <summary>
        /// Returns every channel whose InternalName is exactly T1, or an empty list when there is
        /// none.
        /// </summary>
        protected override List<Channel> GetSourceLamphouseTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            List<Channel> sourceLamphouseTemp = new List<Channel>();

            // from all the channels get the one named T1 --> this is the lamphouse temperature
            List<ISymbol> sourceLamphouseTempAll = new List<ISymbol>(from d in sourceMainDevice.Children
                                                                   where d is IChannel && d.Child("InternalName") != null && (d.Child("InternalName") as IStringProperty).Value == "T1"
                                                                   select d);

            foreach (ISymbol channel in sourceLamphouseTempAll)
                sourceLamphouseTemp.Add(new Channel(channel, true));

            return sourceLamphouseTemp;
        }

        /// <summary>
        /// Uses the same InternalName lookup as the lamphouse finder, with T3 in place of T1. The
        /// list is empty if no channel carries that name.
        /// </summary>
        protected override List<Channel> GetSourceAmbientTempChannel(ISymbol sourceMainDevice, IEditMethod editMethod)
        {
            List<Channel> sourceAmbientTemp = new List<Channel>();

            // from all the channels get the one named T3 --> this is the ambient probe
            List<ISymbol> sourceAmbientTempAll = new List<ISymbol>(from d in sourceMainDevice.Children
                                                                   where d is IChannel && d.Child("InternalName") != null && (d.Child("InternalName") as IStringProperty).Value == "T3"
                                                                   select d);

            foreach (ISymbol channel in sourceAmbientTempAll)
                sourceAmbientTemp.Add(new Channel(channel, true));

            return sourceAmbientTemp;
        }
    }
}
