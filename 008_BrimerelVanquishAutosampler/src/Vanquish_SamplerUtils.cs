/*
 * Holds two small helpers: a firmware version threshold stored as major and minor constants, and
 * an immutable record of a sampling position, a volume and a callback.
 */
using System;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler
{
    public struct ReduceWashCycleTimeMinFW
    {
        public const Int32 Major = 2;
        public const Int32 Minor = 4;

        public static string AsString
        {
            get
            {
                // Minor is padded to two digits, so the constants give 2.04.
                return String.Format("{0}.{1:00}", Major, Minor);
            }
        }
    }

    class SamplingInformation
    {
        private readonly int?   m_position;
        private readonly double? m_volume;
        private readonly VanquishCommandCallback m_callbackFunc = null;

        /// <summary>
        /// Position and volume may be null; all three values are fixed at construction and exposed
        /// read-only.
        /// </summary>
        internal SamplingInformation(int? pos, double? vol, VanquishCommandCallback cb)
        {
            m_position   = pos;
            m_volume     = vol;
            m_callbackFunc = cb;
        }

        internal double? Volume { get { return m_volume; } }
        internal int? Position { get { return m_position; } }
        internal VanquishCommandCallback CallbackFunc { get { return m_callbackFunc; } }
    }
}
