/*
 * Tracks one reserved rack segment: the charger hotel position it sits at (none when empty), the
 * time it is next needed, and whether a transport is running or ended in error. StartMovement
 * marks a move as running, and either MovementCompleted overload ends it, clearing the position
 * and time or setting new ones. Most reads and writes take the private lock object.
 */
using System;
using Brimerel.Vanquish.Autosampler.Modules;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// Help class for handling rack movement in the background.
  /// </summary>
  internal class ReservedRackSegementInfo
  {
    private TrayColorIndex m_segment;
    private int? m_chargerPos;
    private DateTime? m_requiredAt;
    private bool m_bInMovement;
    private bool m_bTransportError;
    private readonly object m_infoSyncObj;

    internal ReservedRackSegementInfo(TrayColorIndex segment, MyCurrentTime now)
    {
      m_infoSyncObj = new object();

      m_segment = segment;
      m_chargerPos = null;
      // A new segment starts with the creation time but no position, so it is empty and not yet
      // required.
      m_requiredAt = now.Invoke();
      m_bInMovement = false;
      m_bTransportError = false;
    }

    internal TrayColorIndex SegmentColorIndex
    {
      get
      {
        return m_segment;
      }
    }

    internal DateTime SamplingTime
    {
      get
      {
        // Throws InvalidOperationException while no time is set, e.g. after Reset or the
        // one-argument MovementCompleted.
        return m_requiredAt.Value;
      }
    }

    internal void StartMovement()
    {
      lock (m_infoSyncObj)
      {
        m_bInMovement = true;
        m_bTransportError = false;
      }
    }

    internal void Reset()
    {
      m_chargerPos = null;
      m_requiredAt = null;
      m_bInMovement = false;
      m_bTransportError = false;
    }

    internal void MovementCompleted(bool bErrorOccurred)
    {
      lock (m_infoSyncObj)
      {
        m_chargerPos = null;
        m_requiredAt = null;
        m_bInMovement = false;
        m_bTransportError = bErrorOccurred;
      }
    }

    internal void MovementCompleted(bool bErrorOccurred, int chargerIdx, DateTime newTime)
    {
      lock (m_infoSyncObj)
      {
        m_chargerPos = chargerIdx;
        m_requiredAt = newTime;
        m_bInMovement = false;
        m_bTransportError = bErrorOccurred;
      }
    }

    internal bool UpdateRequredTime(DateTime? newTime)
    {
      lock (m_infoSyncObj)
      {
        // Refused while moving, after a failed transport, or once the time is cleared; passing
        // null clears it, which blocks further updates until MovementCompleted sets a new time.
        if (m_requiredAt != null && !m_bInMovement && !m_bTransportError)
        {
          m_requiredAt = newTime;
          return true;
        }
      }

      return false;
    }

    internal bool IsValidInformation
    {
      get 
      {
        lock (m_infoSyncObj)
        {
          // A failed transport stays invalid until StartMovement clears the error.
          return !m_bInMovement && !m_bTransportError;
        }
      }
    }

    internal bool IsEmpty
    {
      get 
      { 
        lock (m_infoSyncObj)
        {
          return m_chargerPos == null;
        }
      }
    }

    internal int ChargerHotelPos
    {
      get
      {
        lock (m_infoSyncObj)
        {
          return (m_chargerPos == null) ? -1 : m_chargerPos.Value;
        }
      }
    }

    internal bool IsRequired
    {
      get
      {
        lock (m_infoSyncObj)
        {
          return (m_chargerPos != null) && (m_requiredAt != null);
        }
      }
    }

    internal bool NextSamplingLaterThan(DateTime compareTime)
    {
      lock (m_infoSyncObj)
      {
        // With no stored time the result is true; e.g. 10:00:30 against 10:00:00 gives 30 s and
        // true, while equal times give false.
        if (m_requiredAt != null)
        {
          TimeSpan diffTime = m_requiredAt.Value - compareTime;
          return diffTime.TotalSeconds > 0.0;
        }

        return true;
      }
    }
  }
}
