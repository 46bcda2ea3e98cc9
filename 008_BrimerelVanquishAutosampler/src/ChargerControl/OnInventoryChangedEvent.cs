/*
 * Declares four handler signatures for inventory and rack transfers; the two transfer handlers
 * share TransferRackEventArgs, and the inventory-changing handler takes plain EventArgs.
 */
using System;

namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
  internal delegate void OnInventoryChangedEventHandler(object sender, InventoryChangedEventArgs e);
  internal delegate void OnInventoryChangingEventHandler(object sender, EventArgs e);
  internal delegate void OnRackTransferBackEventHandler(object sender, TransferRackEventArgs e);
  internal delegate void OnRackTransferEventHandler(object sender, TransferRackEventArgs e);
}
