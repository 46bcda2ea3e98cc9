/*
 * Pairs the time a rack is needed with the instrument needing it, and orders such entries by that
 * time, earliest first, so a sorted collection yields the next needed rack first.
 */
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// Help class to manage predictive Rack Movement.
  /// </summary>
  internal class RackRequiredInfo : IComparable
  {
    private readonly DateTime m_requiredAt;
    private readonly InstrumentID m_instrumentID;

    internal RackRequiredInfo(DateTime reqAt, InstrumentID instrumentID)
    {
      m_requiredAt = reqAt;
      m_instrumentID = instrumentID;
    }

    /// <summary>
    /// Implements the IComparable.CompareTo interface.
    /// </summary>
    /// <returns>-1 or 1. The return value cannot and must not be zero.</returns>
    public int CompareTo(object obj)
    {
      RackRequiredInfo other = obj as RackRequiredInfo;
      if (other != null)
      {
        // A positive diff means this entry is earlier and sorts first; e.g. this at 10:00:00 and
        // other at 10:00:05 give +5000 ms and -1.
        TimeSpan diff = other.m_requiredAt - m_requiredAt;

        if (diff.TotalMilliseconds > 0)
        {
          return -1;
        }
        else if (diff.TotalMilliseconds < 0)
        {
          return 1;
        }
        else
        {
          // On equal times, the higher or equal instrument ID sorts first; two equal entries each
          // return -1 against the other, so zero never comes back.
          if (other.m_instrumentID <= m_instrumentID)
          {
            return -1;
          }
          else
          {
            return 1;
          }
        }
      }

      // Null or an object of another type puts this entry after it.
      return 1;
    }

    internal DateTime RequiredAt
    {
      get
      {
        return m_requiredAt;
      }
    }

    internal InstrumentID Instrument
    {
      get
      {
        return m_instrumentID;
      }
    }
  }
}
