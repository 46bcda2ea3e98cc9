/*
 * Declares an internal preflight handler contract: callbacks for preflight end, property sets,
 * disconnect, broadcasts and the move to a run, plus settable modes, flags and a message event.
 */
#region UsingDirectives
using System;
using Mivotor.Chromeleon.Symbols;
#endregion

namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    #region PreflightInitialRun
    internal interface IPreflightHandler
    {
        void OnPreflightEnd();

        void OnSetProperty(SetPropertyEventArgs args);

       void OnDisconnect(double timeInMinutes);

        void OnBroadcast(Broadcast broadcast);

        void OnTransferPreflightToRun();

        int LoopFillMode { get; set; }
        int InjectionMode { get; set; }
        int PressurizationMode { get; set; }
        int OvenControl { get; set; }
        int ManifoldControl { get; set; }
        int TransferLineControl { get; set; }
        int CarrierGasControl { get; set; }
        Boolean Barcode { get; set; }
        /// <summary>
        /// These two are nullable, so an implementer can hold no value for them, unlike the int
        /// modes above.
        /// </summary>
        int? InjectPosition { get; set; }
        double? InjectVolume { get; set; }
        event EventHandler <PreflightMessageEventArgs> PreflightMessage;

        bool BlankRunErrorReported { get; set; }
        bool SawInjectCmd { get; set; }
   }
    #endregion
}
