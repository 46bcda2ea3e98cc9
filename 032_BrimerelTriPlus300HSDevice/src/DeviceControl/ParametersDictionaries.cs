/*
 * Maps each method or run-action value in the device protocol to the matching driver value, with
 * one static table per setting. FindKeyByValue does the reverse lookup, from a driver value back
 * to a protocol value. Indexing a table with a key it lacks throws KeyNotFoundException, because
 * that is what Dictionary's indexer does. The action tables cover different subsets of
 * ActionFromProtocol, so each one accepts only the keys it lists.
 */
using System.Collections.Generic;
using System.Linq;
using Brimerel.TriPlus300HS.Configuration;

namespace Brimerel.TriPlus300HS.Device.DeviceControl
{
    /// <summary>
    /// The device's (protocol) values of the method settings and actions, each with the value the
    /// driver's symbols and configuration use for it.
    /// </summary>
    internal static class ParametersDictionaries
    {
        /// <summary>
        /// One-to-one, so FindKeyByValue always gets back the same protocol value that was looked
        /// up.
        /// </summary>
        public static readonly Dictionary<ShakingFromProtocol, ShakingFromDriver> ShakingDictionary = new Dictionary<ShakingFromProtocol, ShakingFromDriver>
        {
            { ShakingFromProtocol.No, ShakingFromDriver.No },
            { ShakingFromProtocol.Low, ShakingFromDriver.Low },
            { ShakingFromProtocol.Medium, ShakingFromDriver.Medium },
            { ShakingFromProtocol.High, ShakingFromDriver.High },
        };

        /// <summary>
        /// One-to-one as well, so each vial size round-trips.
        /// </summary>
        public static readonly Dictionary<VialSizeFromProtocol, VialSizeFromDriver> VialSizeDictionary = new Dictionary<VialSizeFromProtocol, VialSizeFromDriver>
        {
            { VialSizeFromProtocol.ML10, VialSizeFromDriver.ML10 },
            { VialSizeFromProtocol.ML20, VialSizeFromDriver.ML20 },
            { VialSizeFromProtocol.ML22, VialSizeFromDriver.ML22 },
            { VialSizeFromProtocol.ML22H, VialSizeFromDriver.ML22H },
        };

        /// <summary>A pause of the device waits for the GC as well.</summary>
        public static readonly Dictionary<ActionFromProtocol, GCNotReadyActionFromDriver> GCNotReadyActionsDictionary = new Dictionary<ActionFromProtocol, GCNotReadyActionFromDriver>
        {
            { ActionFromProtocol.Skip, GCNotReadyActionFromDriver.Skip },
            { ActionFromProtocol.Ignore, GCNotReadyActionFromDriver.Ignore },
            { ActionFromProtocol.Abort, GCNotReadyActionFromDriver.Abort },
            { ActionFromProtocol.Wait, GCNotReadyActionFromDriver.Wait },
            { ActionFromProtocol.Pause, GCNotReadyActionFromDriver.Wait },
        };

        /// <summary>
        /// Pause becomes alert here. Wait has no entry, so the protocol's Wait cannot be looked up
        /// in this table.
        /// </summary>
        public static readonly Dictionary<ActionFromProtocol, BarcodeErrorActionFromDriver> BarcodeReadErrorActionsDictionary = new Dictionary<ActionFromProtocol, BarcodeErrorActionFromDriver>
        {
            { ActionFromProtocol.Skip, BarcodeErrorActionFromDriver.Skip },
            { ActionFromProtocol.Ignore, BarcodeErrorActionFromDriver.Ignore },
            { ActionFromProtocol.Abort, BarcodeErrorActionFromDriver.Abort },
            { ActionFromProtocol.Pause, BarcodeErrorActionFromDriver.alert },
        };

        /// <summary>
        /// Only Skip, Ignore and Abort have entries, in this table and the next two. Looking up
        /// Wait or Pause throws.
        /// </summary>
        public static readonly Dictionary<ActionFromProtocol, LeakTestInRun> LeakTestInRunActionsDictionary = new Dictionary<ActionFromProtocol, LeakTestInRun>
        {
            { ActionFromProtocol.Skip, LeakTestInRun.Skip },
            { ActionFromProtocol.Ignore, LeakTestInRun.Ignore },
            { ActionFromProtocol.Abort, LeakTestInRun.Abort },
        };

        public static readonly Dictionary<ActionFromProtocol, MissingVialInRun> MissingVialInRunActionsDictionary = new Dictionary<ActionFromProtocol, MissingVialInRun>
        {
            { ActionFromProtocol.Skip, MissingVialInRun.Skip },
            { ActionFromProtocol.Ignore, MissingVialInRun.Ignore },
            { ActionFromProtocol.Abort, MissingVialInRun.Abort },
        };

        public static readonly Dictionary<ActionFromProtocol, WrongVialSizeInRun> WrongVialSizeActionsDictionary = new Dictionary<ActionFromProtocol, WrongVialSizeInRun>
        {
            { ActionFromProtocol.Skip, WrongVialSizeInRun.Skip },
            { ActionFromProtocol.Ignore, WrongVialSizeInRun.Ignore },
            { ActionFromProtocol.Abort, WrongVialSizeInRun.Abort },
        };

        /// <summary>The first key that maps to the value; KeyNotFoundException when none does.</summary>
        public static TKey FindKeyByValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TValue value)
        {
            // A linear scan using the default equality comparer, which also handles a null value.
            // When two keys share a value, as Wait and Pause do in GCNotReadyActionsDictionary,
            // the key returned is whichever one the dictionary enumerates first. Dictionary does
            // not promise that order.
            foreach (KeyValuePair<TKey, TValue> pair in dictionary.Where(p => EqualityComparer<TValue>.Default.Equals(p.Value, value)))
                return pair.Key;
            // The message is built from the value's ToString. A null value gives " has no device
            // value.".
            throw new KeyNotFoundException(value + " has no device value.");
        }
    }
}
