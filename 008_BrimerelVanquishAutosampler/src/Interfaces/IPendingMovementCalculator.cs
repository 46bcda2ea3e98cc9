/*
 * Declares a component that receives Chromeleon broadcasts, sequence updates, connection state,
 * sampling completion, and charger inventory and transfer results. It raises TransferToSampler or
 * TransferFromSampler with RackTransferArgs, and RequestPosition answers with a
 * RackTransferResult.
 */
using System;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.Vanquish.Autosampler.ChargerControl;

namespace Brimerel.Vanquish.Autosampler.Interfaces
{
  internal delegate void TransferRequest(object sender, RackTransferArgs transfer);

  internal interface IPendingMovementCalculator
  {
    void OnBroadcast(InstrumentID instrumentId, Broadcast broadcast);

    void SequenceUpdate(InstrumentID instrumentId, ISequenceData sequenceData);

    void DriverConnectStateUpdate(bool isConnected);

    void SamplingDone(int injectionUnitIdx);

    /// <summary>
    /// OnInventoryChanging and OnInventoryChanged match the signatures of
    /// OnInventoryChangingEventHandler and OnInventoryChangedEventHandler, so they can be
    /// subscribed to those events directly.
    /// </summary>
    void OnInventoryChanging(object sender, EventArgs e);

    void OnInventoryChanged(object sender, InventoryChangedEventArgs e);

    void OnRackTransferCompleted(object sender, RackTransferResult e);

    void OnRackTransferBackCompleted(object sender, RackTransferResult e);

    event TransferRequest TransferToSampler;
    event TransferRequest TransferFromSampler;

    RackTransferResult RequestPosition(int injectionUnitIdx, string requiredPosition);

    void DoWork();

    void Reset();

    bool InRackTransferBackDelay
    {
      get;
    }
  }
}
