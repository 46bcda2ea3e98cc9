using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using System;
using System.Collections.Generic;
using System.Text;
using Brimerel.Vanquish.Autosampler.Interfaces;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  /// <summary>
  /// MyCurrentTime returns the current time (UTC is preferred)
  /// </summary>
  internal delegate DateTime MyCurrentTime();


  internal class VanquishPendingMovementCalculator : IPendingMovementCalculator
  {
    // As constructor argument:
    private readonly IList<TrayColorIndex> m_TrayCandidates;

    // Internal State:
    private List<ReservedRackSegementInfo> m_reservedRackSegmentInfo;
    private ALVIRIOEnvironmentChecker m_ALVIRIOChecker;
    private MyCurrentTime GetCurrentTime;

    // dynamic information from driver:
    private bool m_bConnected;
    private bool m_bInDualMode;
    private bool m_bTransferInProgress;
    private bool m_bRequestPositionPending;
    private bool m_bForceTransferBack;
    private int? m_ForceChargerRackTransferIndex;
    private bool m_bMoverErrorOccured;

    // Last SequenceData per Instrument
    private Dictionary<InstrumentID, MovementSequenceData> m_currentSequenceData = new Dictionary<InstrumentID, MovementSequenceData>();

    // Estimate pace of run per instrument
    private Dictionary<InstrumentID, double?> m_timeToNextSampling = new Dictionary<InstrumentID, double?>();
    private Dictionary<InstrumentID, double?> m_durationInjectWait = new Dictionary<InstrumentID, double?>();
    private Dictionary<InstrumentID, DateTime?> m_InjectWaitStartTime = new Dictionary<InstrumentID, DateTime?>();

    // Required racks:
    private SortedList<RackRequiredInfo, int> m_racksToBeNeeded = new SortedList<RackRequiredInfo, int>();
    private Dictionary<InstrumentID, int?> m_currentChargerInjPosition = new Dictionary<InstrumentID, int?>();

    // sampling information per instrument
    private bool[] m_bSamplingInProgress = new bool[2];
    private InstrumentID[] m_instruments = new InstrumentID[2];

    // Thread-Safety  
    private object m_externalDataUpdateSyncObj = new object();
    private readonly object m_requestPositionCallsSyncObj = new object();
    private readonly object m_syncWithWorkerThreadObj = new object();


    #region constructor
    internal VanquishPendingMovementCalculator(
      IList<TrayColorIndex> trayCandidates,
      MyCurrentTime gct,
      InstrumentID id1,
      InstrumentID id2, int alvirioDelayTime)
    {
      m_TrayCandidates = trayCandidates;
      // One ReservedRackSegementInfo per tray candidate:
      m_reservedRackSegmentInfo = new List<ReservedRackSegementInfo>();
      if (id1 != InstrumentID.None)
      {
        m_currentSequenceData[id1] = null;
        m_durationInjectWait[id1] = 0.0;               // accumulated duration of wait time during injection
        m_currentChargerInjPosition[id1] = null;
      }
      if (id2 != InstrumentID.None)
      {
        m_currentSequenceData[id2] = null;
        m_durationInjectWait[id2] = 0.0;             // accumulated duration of wait time during injection
        m_currentChargerInjPosition[id2] = null;
      }
      m_instruments[0] = id1;
      // m_instruments maps the injection unit index (0 or 1) used by RequestPosition and
      // SamplingDone to its instrument.
      m_instruments[1] = id2;
      // Dual mode needs two distinct, non-None instruments. With the same ID given twice, the
      // dictionaries hold a single entry.
      m_bInDualMode = id1 != InstrumentID.None
                   && id2 != InstrumentID.None
                   && id1 != id2;
      m_ALVIRIOChecker = new ALVIRIOEnvironmentChecker(m_bInDualMode, gct, alvirioDelayTime);
      GetCurrentTime = gct;

      foreach (var tc in m_TrayCandidates)
      {
        // One reserved segment per tray candidate, kept in candidate order, which decides which
        // free segment GetFirstFreeReservedRackSegment returns.
        m_reservedRackSegmentInfo.Add(new ReservedRackSegementInfo(tc, GetCurrentTime));
      }
      m_bTransferInProgress = false;
    }
    #endregion constructor


    #region IPendingMovementCalculator Implementation

    // No Change in Inventory-Data:
    public void OnBroadcast(InstrumentID instrumentId, Broadcast broadcast)
    {
      // is inject response was missed for a any reason, trigger the event:
      if (m_currentSequenceData[instrumentId] != null && broadcast == Broadcast.Injecting_via_Tray)
      {
          // Injecting_via_Tray also marks the inject response as passed, so later time estimates
          // treat the first injection as already started.
          m_currentSequenceData[instrumentId].SetInjectResponsePassed();
      }

      // Determine time of Inject-Wait for current rack transfer
      switch (broadcast)
      {
        case Broadcast.Injecting:         // pump is not in ready state but injection starts
        case Broadcast.Abort:
        case Broadcast.Cycle_Has_Been_Canceled:
          // delete all information from previous movements
          m_InjectWaitStartTime[instrumentId] = null;
          // Reset on Injecting, Abort and cancel because the wait is summed in increments: Ready
          // can occur several times before Run.
          m_durationInjectWait[instrumentId] = 0.0;  // accumulate all durations of inject wait in increments, 
                                                     // because status Ready can occur in between multiple times.
          break;

        case Broadcast.Prerun:
        case Broadcast.Ready:
          // Opens a wait interval. Run or Injecting_via_Tray closes it and adds its length in
          // minutes to m_durationInjectWait.
          m_InjectWaitStartTime[instrumentId] = GetCurrentTime();
          break;
        case Broadcast.Run:
        case Broadcast.Injecting_via_Tray:
          // was there an inject wait?
          if (m_InjectWaitStartTime.ContainsKey(instrumentId) && m_InjectWaitStartTime[instrumentId] != null)
          {
            TimeSpan injwaittime = GetCurrentTime() - m_InjectWaitStartTime[instrumentId].Value;
            m_durationInjectWait[instrumentId] += injwaittime.TotalMinutes;
            m_InjectWaitStartTime[instrumentId] = null;
            // ALVIRIO check is necessary:
            if (broadcast == Broadcast.Injecting_via_Tray)
            {
              // exactly one inject per arrived rack -> no multiple inject calls in "ready".
              // earlier Run-Stopp: sampling of next rack is not cancelled !!!
              m_ALVIRIOChecker.ReceivedInjectResponse();
              // Called with bIgnoreFirst true while m_currentChargerInjPosition still holds the
              // injected rack. It must therefore run before that position is cleared on the next
              // line.
              UpdateVASReservedSegmentInformation(instrumentId, true);
              m_currentChargerInjPosition[instrumentId] = null;
            }
          }
          break;
      }
    }

    /// <summary>
    /// instrumentId must be one of the non-None IDs given to the constructor; any other ID throws
    /// KeyNotFoundException on the dictionary read.
    /// </summary>
    public void SequenceUpdate(InstrumentID instrumentId, ISequenceData sequenceData)
    {
      // check whether the profile is officially starting:
      m_ALVIRIOChecker.SequenceUpdate(sequenceData.Injections.Count);

      lock (m_externalDataUpdateSyncObj)
      {
        // Taken from the sequence data being replaced, so it describes the previous first
        // injection and not the one in sequenceData.
        bool nextInjectionFilled = (m_currentSequenceData[instrumentId] != null
                                    && m_currentSequenceData[instrumentId].SequenceData != null
                                    && m_currentSequenceData[instrumentId].SequenceData.Injections.Count > 0
                                    && m_currentSequenceData[instrumentId].SequenceData.Injections[0] != null
                                    && m_currentSequenceData[instrumentId].SequenceData.Injections[0].InstrumentMethod.PrepareNextInjectionTime.HasValue);
        // Store sequencedata locally and add a reference time stemp (now)
        MovementSequenceData livedata = new MovementSequenceData(sequenceData, nextInjectionFilled, GetCurrentTime);

        m_currentSequenceData[instrumentId] = livedata;

        // update data structure that contains a list of all injections with the need to have a rack: 
        CreateListOfPendingChargerInjections();

        // inform that data has changed
        UpdateVASReservedSegmentInformation(instrumentId, false);
      }
    }

    public void SamplingDone(int injectionUnitIdx)
    {
      m_bSamplingInProgress[injectionUnitIdx] = false;
    }

    public void OnInventoryChanging(object sender, EventArgs e)
    {
      // nothing to do in this case...
    }
    public void OnInventoryChanged(object sender, Brimerel.Vanquish.Autosampler.ChargerControl.InventoryChangedEventArgs e)
    {
      // nothing to do in this case...
    }

    public void OnRackTransferCompleted(object sender, RackTransferResult e)
    {
      if (e == null)
        return;
      // check for problems with the mover:
      m_bMoverErrorOccured |= !e.Success;
      // A failure is kept sticky by the OR, and it blocks all further transfers until Reset clears
      // it.
      UpdateReservedRackSegmentStatus(false, e.RackTransferInfo.TrayColor, m_bMoverErrorOccured, m_ForceChargerRackTransferIndex.Value);
      m_ForceChargerRackTransferIndex = null;
      m_bTransferInProgress = false;
    }

    public void OnRackTransferBackCompleted(object sender, RackTransferResult e)
    {
      if (e == null)
        return;
      // check for problems with the mover:
      m_bMoverErrorOccured |= !e.Success;
      UpdateReservedRackSegmentStatus(false, e.RackTransferInfo.TrayColor, m_bMoverErrorOccured);
      m_bForceTransferBack = false;
      m_bTransferInProgress = false;
    }

    public RackTransferResult RequestPosition(int smplIdx, string requiredPosition)
    {
      // The outer lock lets only one request run at a time. The inner lock publishes the pending
      // flag under the same lock DoWork holds, so the worker sees a consistent state.
      lock (m_requestPositionCallsSyncObj)
      {
        RackTransferResult result = null;
        try
        {
          lock (m_syncWithWorkerThreadObj)
          {
            m_bRequestPositionPending = true;
          }
          result = RequestPositionBody(smplIdx, requiredPosition);
        }
        catch { }
        finally
        {
          m_bRequestPositionPending = false;
        }
        // if inside not success: create a default error message
        if (result == null)
          result = new RackTransferResult(false, null);
        return result;
      }
    }

    public event TransferRequest TransferToSampler;

    public event TransferRequest TransferFromSampler;

    public void DoWork()
    {
      // nothing can be done while not connected:
      lock (m_syncWithWorkerThreadObj)
      {
        if (!m_bConnected)
          return;
        // While either injection unit is sampling, no transfer may start or be monitored.
        if (IsSamplingRunning)
        {
          // Sampling in Progress -> nothing else to do:
          return;
        }

        // if transfer (of any kind) is progress -> wait until completion
        if (m_bTransferInProgress)
        {
          MonitorTransferProgress();
        }
        else
        {
          CheckingforNewTransfers();
        }
      }
    }

    public void Reset()
    {
      lock (m_syncWithWorkerThreadObj)
      {
        foreach (var ri in m_reservedRackSegmentInfo)
        {
          if (ri != null)
            ri.Reset();
        }
        // Clearing this re-enables CheckingforNewTransfers and RequestPosition, which both refuse
        // to act while a mover error is set.
        m_bMoverErrorOccured = false;
      }
    }

    public void DriverConnectStateUpdate(bool bConnect)
    {
      m_bConnected = bConnect;
      // On connect, flags left over from a previous connection are cleared so that DoWork does not
      // stay blocked.
      if (m_bConnected)
      {
        // Reset variables to a meaningful configuration at start:
        m_bTransferInProgress = false;
        m_bSamplingInProgress[0] = false;
        m_bSamplingInProgress[1] = false;
      }
    }


    #endregion IPendingMovementCalculator Implementation

    public bool InRackTransferBackDelay
    {
      get
      {
        return m_ALVIRIOChecker.DelayRackRemoval;
      }
    }

    #region private methods

    private double? TimeUntilNextSampling
    {
      get
      {
        double? minTimeUntilNextSampling = null;
        // accessing of lists of Chromeleon objects or objects with a varying status as the opts-tray is lacking synchronization 
        // and should therefore be used with the following lock() statement:
        lock (m_externalDataUpdateSyncObj)
        {
          // Actually calculate current value of time until next sampling start 
          // -> Values in list m_timeToNextSampling will be updated
          CalculateTimesToNextSampling();
          foreach (InstrumentID key in m_currentSequenceData.Keys)
          {
            // Keeps the smallest non-null value across instruments; an instrument with no estimate
            // never wins. The result is null only when every instrument has no estimate.
            if (minTimeUntilNextSampling != null && (m_timeToNextSampling[key] == null || minTimeUntilNextSampling.Value <= m_timeToNextSampling[key].Value))
              // this instrument does not require a faster sampling -> move on to the next.
              continue;

            // first value on, or lower than current:
            minTimeUntilNextSampling = m_timeToNextSampling[key];
          }
        }
        return minTimeUntilNextSampling;
      }
    }

    /// <summary>
    /// returns the charger shelf index of a charger position ("CH" followed by the two-digit index), otherwise null
    /// </summary>
    private int? ChargerIndexFromPosition(String posStr)
    {
      int? retIdx = null;
      if (!String.IsNullOrEmpty(posStr))
      {
        // A charger position needs at least five characters starting with "CH"; characters 2 and 3
        // hold the shelf index, so "CH07x" gives 7. Non-digits there make Convert.ToInt32 throw
        // FormatException.
        if (posStr.StartsWith("CH") && posStr.Length > 4)
        {
          retIdx = Convert.ToInt32(posStr.Substring(2, 2));
        }
      }
      return retIdx;
    }

    private bool IsChargerPosition(string posStr)
    {
      return ChargerIndexFromPosition(posStr) != null;
    }

    private bool IsAnyReservedRackPositionFree
    {
      get
      {
        bool result = false;
        foreach (ReservedRackSegementInfo ri in m_reservedRackSegmentInfo)
        {
          if (ri != null && ri.IsEmpty)
          {
            result = true;
            break;
          }
        }
        return result;
      }
    }

    private TrayColorIndex GetFirstFreeReservedRackSegment
    {
      get
      {
        foreach (ReservedRackSegementInfo ri in m_reservedRackSegmentInfo)
        {
          if (ri != null && ri.IsEmpty)
          {
            return ri.SegmentColorIndex;
          }
        }
        throw new InvalidOperationException();
      }
    }

    private bool IsRackAlreadyInSampler(string posStr)
    {
      bool bIsAlreadyInSampler = false;
      int? pos = ChargerIndexFromPosition(posStr);
      foreach (ReservedRackSegementInfo ri in m_reservedRackSegmentInfo)
      {
        if (ri != null && !ri.IsEmpty && ri.ChargerHotelPos == pos.Value)
        {
          bIsAlreadyInSampler = true;
          break;
        }
      }
      return bIsAlreadyInSampler;
    }

    private bool GetReservedRackSegmentInfo(string posStr, out ReservedRackSegementInfo info)
    {
      int? pos = ChargerIndexFromPosition(posStr);
      info = null;
      foreach (ReservedRackSegementInfo ri in m_reservedRackSegmentInfo)
      {
        if (ri != null && !ri.IsEmpty && ri.IsValidInformation && ri.ChargerHotelPos == pos.Value)
        {
          info = ri;
          return true;
        }
      }
      return false;
    }

    private bool DetermineRackForRemoval(bool bForceRemoval, out int? shelfIdx, out TrayColorIndex colIdx)
    {
      shelfIdx = null;
      // Yellow is only a placeholder; callers must ignore colIdx when the method returns false.
      colIdx = TrayColorIndex.Yellow;
      // prevent other external data update
      lock (m_externalDataUpdateSyncObj)
      {
        foreach (ReservedRackSegementInfo ri in m_reservedRackSegmentInfo)
        {
          // Preferred choice: an occupied segment with no pending requirement, so it can be
          // returned without delaying any queued injection.
          if (ri != null && !ri.IsEmpty && ri.IsRequired == false)
          {
            shelfIdx = ri.ChargerHotelPos;
            colIdx = ri.SegmentColorIndex;
            return true;
          }
        }
        // nothing found at this stage: removal with wait time can happen on any rack:
        if (!bForceRemoval)
          return false;

        // this stage: search for ride that is in the stack for largest amount of time:
        ReservedRackSegementInfo ReperesentativReservedRackSegment = null;
        // Forced path: picks the segment whose next sampling is latest, meaning the rack that will
        // stay unused the longest.
        foreach (ReservedRackSegementInfo ri in m_reservedRackSegmentInfo)
        {
          if (ReperesentativReservedRackSegment == null)
            ReperesentativReservedRackSegment = ri;
          else
          {
            if (ri.NextSamplingLaterThan(ReperesentativReservedRackSegment.SamplingTime))
              ReperesentativReservedRackSegment = ri;
          }
        }

        if (ReperesentativReservedRackSegment == null)
          return false;

        shelfIdx = ReperesentativReservedRackSegment.ChargerHotelPos;
        colIdx = ReperesentativReservedRackSegment.SegmentColorIndex;
      }
      return true;
    }

    private bool IsSamplingRunning
    {
      get
      {
        return (m_bSamplingInProgress[0] || m_bSamplingInProgress[1]);
      }
    }

    private void UpdateReservedRackSegmentStatus(bool bIsMoving, TrayColorIndex colIdx, bool bErrorOccured = false, int? newChargerPos = null)
    {
      if (m_reservedRackSegmentInfo == null)
        return;

      foreach (ReservedRackSegementInfo ri in m_reservedRackSegmentInfo)
      {
        if (ri.SegmentColorIndex == colIdx)
        {
          if (bIsMoving)
          {
            ri.StartMovement();
          }
          else
          {
            // A completed transfer to the sampler supplies the new charger position. A transfer
            // back passes null, and the segment restores its previous configuration.
            if (newChargerPos != null)
            {
              // taken over full information
              ri.MovementCompleted(bErrorOccured, newChargerPos.Value, GetCurrentTime());
            }
            else
            {
              // restore last configuration;
              ri.MovementCompleted(bErrorOccured);
            }
          }
          // Only the first segment with the given color is updated.
          return;
        }
      }
    }
    /// <summary>
    /// the real body of update movement for a request with the option to request a single movement at a time 
    /// </summary>
    private RackTransferResult RequestPositionBody(int smplIdx, string requiredPosition)
    {
      RackTransferResult results = null;

      if (IsChargerPosition(requiredPosition))
      {
        // store the target position to avoid movement back to hotel
        m_currentChargerInjPosition[m_instruments[smplIdx]] = ChargerIndexFromPosition(requiredPosition);

        // check a "currentChargerInjPosition" candidate is already moving:
        // but prevent early movement back
        while (m_bTransferInProgress)
        {
          // wait until movement has completed
          System.Threading.Thread.Sleep(10);
        }

        // 1) Check Error state... only continuing in proper state:
        if (m_bMoverErrorOccured)
          return null;

        //2) Is the necessary rack already in position -> no movement necessary:
        if (IsRackAlreadyInSampler(requiredPosition))
        {
          // nothing to do, Rack is in place: 
        }
        else
        {
          // 2) is the position available? if not -> we need to move back 
          if (!IsAnyReservedRackPositionFree)
          {
            // Same handshake for the return trip: CheckingforNewTransfers sees the flag and raises
            // TransferFromSampler, and OnRackTransferBackCompleted clears it. This only happens
            // while m_bRequestPositionPending is true.
            m_bForceTransferBack = true;
            while (m_bForceTransferBack || m_bTransferInProgress)
            {
              // wait until movement has completed
              System.Threading.Thread.Sleep(10);
            }

            // 1) Check for new Error state... only continuing in proper state:
            if (m_bMoverErrorOccured)
              return null;

          }
          // 3) this stage we should have at least one free of the requested position:
          if (IsAnyReservedRackPositionFree)
          {
            m_ForceChargerRackTransferIndex = ChargerIndexFromPosition(requiredPosition);
            // Handshake with the worker thread: DoWork picks up this index and raises
            // TransferToSampler, and OnRackTransferCompleted clears it again, so this loop blocks
            // until the rack has arrived or the transfer has failed.
            while (m_ForceChargerRackTransferIndex != null || m_bTransferInProgress)
            {
              // wait until movement has completed
              System.Threading.Thread.Sleep(10);
            }

            // 1) Check for new Error state... only continuing in proper state:
            if (m_bMoverErrorOccured)
              return null;
          }
          else
          {
            // this is a serious problem: no VAS candidate available at all: communication error with SC_Pallet...
            throw new InvalidOperationException();
          }
        }

        // 4) this stage, we should have a position in the reservedracksegmentinfo list that contains the required position.
        ReservedRackSegementInfo info;
        if (GetReservedRackSegmentInfo(requiredPosition, out info))
        {
          if (info != null)
          {
            // transfer has been completed, tell the driver
            RackTransferArgs transfer = new RackTransferArgs(info.ChargerHotelPos, info.SegmentColorIndex);
            results = new RackTransferResult(true, transfer);
          }
        }
        else
        {
          // Shelf 0 and Yellow carry no meaning here; the result is marked as failed.
          RackTransferArgs fail = new RackTransferArgs(0, TrayColorIndex.Yellow);
          results = new RackTransferResult(false, fail);
        }
      }

      // wait until in sampler movement has completed
      while (m_bTransferInProgress)
      {
        System.Threading.Thread.Sleep(10);
      }

      // Marks the injection unit as sampling, which makes DoWork return at once until SamplingDone
      // clears it. This is reached for non-charger positions as well, but not on the early error
      // returns.
      m_bSamplingInProgress[smplIdx] = true;
      return results;
    }


    private void CalculateTimesToNextSampling()
    {
      foreach (InstrumentID key in m_currentSequenceData.Keys)
      {
        ISequenceData currentSequence = (m_currentSequenceData[key] != null ? m_currentSequenceData[key].SequenceData : null);

        // reset old time value:
        m_timeToNextSampling[key] = null;

        // sequence has been saved, and in one section: evaluate:
        if (currentSequence != null)
        {
          int injectionidx = 0;
          TimeSpan elapsedSinceDataCreated = GetCurrentTime() - m_currentSequenceData[key].TimeCreated;

          foreach (InjectionData id in m_currentSequenceData[key].SequenceData.Injections)
          {
            if (injectionidx == 0)
            {
              // stage 1: calculate  elapsed since SaveData:
              // this calculation only makes sense for first injection 
              if (id.IsBlankRun || m_currentSequenceData[key].PreviousRunwithPrepNextInjection || m_currentSequenceData[key].PassedInjectResponse)
              {
                // in case when PrepareNextInjection is not set, we calculate based on RunDuration.
                if (id.InstrumentMethod.PrepareNextInjectionTime.HasValue && (id.InstrumentMethod.PrepareNextInjectionTime.Value > 0))
                {
                  // only value is the set prepare-next-injection time and duration
                  m_timeToNextSampling[key]
                    = id.InstrumentMethod.PrepareNextInjectionTime.Value 
                    + id.InstrumentMethod.EquilibrationDuration
                    - elapsedSinceDataCreated.TotalMinutes;
                }
                else
                {
                  m_timeToNextSampling[key]
                    = id.InstrumentMethod.RunDuration
                    - elapsedSinceDataCreated.TotalMinutes;
                }
              }
              else
              {
                // in case when PrepareThisInjection is not set, we calculate based on EquilibrationDuration.
                if (id.InstrumentMethod.PrepareThisInjectionTime.HasValue && (id.InstrumentMethod.PrepareThisInjectionTime.Value < 0))
                {
                  // only value is the set prepare-this-injection time and duration
                  m_timeToNextSampling[key]
                    = id.InstrumentMethod.PrepareThisInjectionTime.Value
                    + id.InstrumentMethod.EquilibrationDuration
                    - elapsedSinceDataCreated.TotalMinutes;
                }
                else
                {
                  m_timeToNextSampling[key]
                    = id.InstrumentMethod.EquilibrationDuration
                    - elapsedSinceDataCreated.TotalMinutes;
                }
              }
              // Adds the inject-wait minutes gathered since the last Injecting, Abort or cancel,
              // so that time spent waiting for Ready pushes the estimate out.
              m_timeToNextSampling[key] = m_timeToNextSampling[key] + m_durationInjectWait[key];
            }
            injectionidx++;
          }
        }
      }
    }

    private void CreateListOfPendingChargerInjections()
    {
      // The list is rebuilt from scratch on every sequence update, so requirements from older data
      // never survive.
      m_racksToBeNeeded = new SortedList<RackRequiredInfo, int>();

      // cycle through all instruments:
      //  1) Is the instrument sequence valid (not null)? (only being in syncmode with current sequence)
      //  2) Cycle through all injections, compare with chargher handover points
      //  3) store the time of very first occurence, plus method information
      //  4) everytime a charger position is hit, decrement the total time by the method time of the previous position
      foreach (InstrumentID key in m_currentSequenceData.Keys)
      {
        int injectionidx = 0;
        // Calculation of elapsed time between injections is created based on the SequenceData 
        // because actual method durations are not exactly known here. 
        // The cumulated elapsed time stamp is first initialized to zero.
        double cumulatedelapsedtime = 0;   
        if (m_currentSequenceData[key] != null 
          && m_currentSequenceData[key].SequenceData != null
          && m_currentSequenceData[key].SequenceData.Injections != null
          && m_currentSequenceData[key].SequenceData.Injections.Count > 0)
        {
          // we have a valid existing useful sequence:
          foreach (InjectionData injection in m_currentSequenceData[key].SequenceData.Injections)
          {
            if (injectionidx == 0)
            {
              // a) RackRequiredInfo should be at the earliest at Now, and at latest after EquilibrationDuration + any PrepareThisInjectionTime parameter
              // exception: 
              //  a.1) IsBlankRun -> means nothing will happen: continue with next injection
              //  a.2) m_currentSequenceData[key].PassedInjectResponse -> Injection has started -> continue with next injection
              //  a.3) previousrunwithprepareNextInjection - means that the current injection was had this option
              bool previousRunWithPrepNextInjection = m_currentSequenceData[key].PreviousRunwithPrepNextInjection;
              // The first injection is skipped if its inject response has already passed, if the
              // previous run prepared it in advance, if it is a blank run, or if it does not use a
              // charger position.
              if (m_currentSequenceData[key].PassedInjectResponse == false
                && previousRunWithPrepNextInjection == false
                && IsChargerPosition(injection.Position)
                && injection.IsBlankRun == false)
              {
                // calculate positions:
                long injectionspan_ticks = Convert.ToInt64((injection.InstrumentMethod.EquilibrationDuration * 60 * 1000) * TimeSpan.TicksPerMillisecond);
                if (injection.InstrumentMethod.PrepareThisInjectionTime.HasValue)
                {
                  injectionspan_ticks += Convert.ToInt64((injection.InstrumentMethod.PrepareThisInjectionTime.Value * 60 * 1000) * TimeSpan.TicksPerMillisecond);
                }
                DateTime insertTimePoint = m_currentSequenceData[key].TimeCreated + new TimeSpan(injectionspan_ticks);
                InsertToRequiredRacksList(new RackRequiredInfo(insertTimePoint, key), ChargerIndexFromPosition(injection.Position).Value);
              }
            }
            else
            {
              // this position needs to be stored in the pending list, as it is a remote-start and it will need a rack at some stage
              if (IsChargerPosition(injection.Position) && injection.IsBlankRun == false)
              {
                // cumulatedelapsedtime is the sum over all earlier injections of Equilibration +
                // Run + Sampling duration. Example: a previous injection with 2 + 10 + 1 gives 13
                // min. If that injection has PrepareNextInjectionTime 8, the rack is needed at 13
                // - (10 - 8) = 11 min; otherwise it is needed at 13 min plus this injection's own
                // EquilibrationDuration and PrepareThisInjectionTime.
                double time_until_this_injection_in_min = cumulatedelapsedtime;
                bool previousInjectionHasNextInjPrepDefined = m_currentSequenceData[key].SequenceData.Injections[injectionidx - 1].InstrumentMethod.PrepareNextInjectionTime.HasValue;
                if (previousInjectionHasNextInjPrepDefined)
                {
                  InstrumentMethodData prevInjmethod = m_currentSequenceData[key].SequenceData.Injections[injectionidx - 1].InstrumentMethod;
                  time_until_this_injection_in_min -= prevInjmethod.RunDuration - prevInjmethod.PrepareNextInjectionTime.Value;
                }
                else
                {
                  // add an estimation on time how long the injection might take
                  time_until_this_injection_in_min += injection.InstrumentMethod.EquilibrationDuration;
                  if (injection.InstrumentMethod.PrepareThisInjectionTime.HasValue)
                  {
                    time_until_this_injection_in_min += injection.InstrumentMethod.PrepareThisInjectionTime.Value;
                  }
                }

                long injectionspan_ticks = Convert.ToInt64((time_until_this_injection_in_min * 60 * 1000) * TimeSpan.TicksPerMillisecond);
                DateTime insertTimePoint = m_currentSequenceData[key].TimeCreated 
                                           + new TimeSpan(injectionspan_ticks); ;
                InsertToRequiredRacksList(new RackRequiredInfo(insertTimePoint, key), ChargerIndexFromPosition(injection.Position).Value);
              }
            }
            // increment the cumulative time by predefined method duration:
            cumulatedelapsedtime 
              = cumulatedelapsedtime 
              + injection.InstrumentMethod.EquilibrationDuration 
              + injection.InstrumentMethod.RunDuration
              + (injection.SamplingDuration != null ? injection.SamplingDuration.Value : 0);
            injectionidx++;
          }
        }
      }
      ReportPendingRackList();

    }

    private void InsertToRequiredRacksList(RackRequiredInfo key, int chargerhotelIdx)
    {
      if (m_racksToBeNeeded == null)
        return;
      // SortedList.Add throws ArgumentException when a key comparing equal already exists, so two
      // requirements whose RackRequiredInfo compare equal cannot both be stored.
      m_racksToBeNeeded.Add(key, chargerhotelIdx);
    }

    private void ReportPendingRackList()
    {
      // prevent external data update
      lock (m_externalDataUpdateSyncObj)
      {
        if (m_racksToBeNeeded != null)
        {
          StringBuilder sb = new StringBuilder();
          sb.AppendLine(" ---- New pending rack list ---- ");
          DateTime refTime = DateTime.UtcNow;
          int itemcounter = 1;

          if (m_racksToBeNeeded.Count == 0)
            sb.AppendLine("<<<NONE>>>");
          foreach (var kvp in m_racksToBeNeeded)
          {
            var infoEntry = kvp.Key;
            var chargerHotel = kvp.Value;
            var timeUntil = infoEntry.RequiredAt - refTime;
            sb.AppendFormat("No {0:d} Instrument {3}: ChargerPos {1:d2} in {2:f3}s\n", itemcounter, chargerHotel, timeUntil.TotalSeconds, infoEntry.Instrument.ToString());
            itemcounter++;
          }
          sb.AppendLine(" ---- End pending rack list ---- ");
        }
      }
    }

    private void UpdateVASReservedSegmentInformation(InstrumentID id,
                                                     bool bIgnoreFirst)
    {
      // this information is used to determine the priority of removal of a rack
      // highest priority has a rack where no time based requirement exists.
      // this stage:
      // a couple of local copies of the current status are required: 
      int? currentInjpos = m_currentChargerInjPosition[id];
      foreach (ReservedRackSegementInfo ri in m_reservedRackSegmentInfo)
      {
        if (!ri.IsEmpty)
        {
          // analyse the global status for the hotelpos under analysis: 
          int hotelpos = ri.ChargerHotelPos;
          int searchCounter = 0;
          int? foundPositionIdInRackRequirementList = null;
          bool bFirstFound = bIgnoreFirst;
          // at this stage we do not need any RackRequierementdata at all:
          foreach (int iter in m_racksToBeNeeded.Values)
          {
            if (hotelpos == iter)
            {
              // With bIgnoreFirst, the first pending entry for the rack currently being injected
              // from is skipped, because that entry is the injection now consuming it. The rack's
              // required time then comes from its next use.
              if (bFirstFound && currentInjpos.HasValue && currentInjpos.Value == hotelpos)
              {
                // look for the next hotelpos, because in this current slottel rack is hotelpos
                bFirstFound = false;
              }
              else
              {
                if (foundPositionIdInRackRequirementList == null)
                {
                  // is first element of PendingRackList with same hotel position:
                  foundPositionIdInRackRequirementList = searchCounter;
                }
              }
            }
            searchCounter++;
          }
          if (foundPositionIdInRackRequirementList != null
            && foundPositionIdInRackRequirementList.Value < m_racksToBeNeeded.Keys.Count)
          {
            // take original value, because we are not on the first one, but had to search for minimum time 
            // update the information at a very low level:
            ri.UpdateRequredTime(m_racksToBeNeeded.Keys[foundPositionIdInRackRequirementList.Value].RequiredAt);
          }
          else
          {
            // An occupied segment with no pending requirement gets no required time, which makes
            // it the first candidate in DetermineRackForRemoval.
            ri.UpdateRequredTime(null);
          }
        }
      }
    }

    private void MonitorTransferProgress()
    {
      // nothing to do here so far.
    }

    private void CheckingforNewTransfers()
    {
      // check first for mover error:
      if (m_bMoverErrorOccured)
      {
        return;
      }

      // Without a pending RequestPosition, the worker only performs automatic, time-based returns.
      // Forced transfers are served only for a waiting request.
      if (m_bRequestPositionPending == false)
      {
        // - no pending position request ...
        // - check for time to next injection / start value to wait for new transfer-back (idle check)
        // Check this: we can not request a transfer-back while sampling is running:
        HandleAutomaticTransferBacks();
        return;
      }

      if (m_bForceTransferBack == true)
      {
        int? shelfIdx;
        TrayColorIndex colIdx;
        if (TransferFromSampler != null && DetermineRackForRemoval(true, out shelfIdx, out colIdx))
        {
          RackTransferArgs transfer = new RackTransferArgs(shelfIdx.Value, colIdx);
          // The flag is set before the event is raised so that a completion callback running
          // synchronously inside the handler can clear it. Setting it afterwards would overwrite
          // that and leave the worker waiting forever.
          m_bTransferInProgress = true;
          try
          {
            TransferFromSampler(this, transfer);
          }
          catch
          {
            m_bMoverErrorOccured = true;
            m_bForceTransferBack = false;
            m_bTransferInProgress = false;
          }
        }
        else
        {
          m_bForceTransferBack = false;
        }
      }
      else
      {
        // do the force-transfer to the charger: 
        if (m_ForceChargerRackTransferIndex != null)
          if (TransferToSampler != null)
          {
            // This throws if no segment is free. It is only reached after RequestPositionBody has
            // checked IsAnyReservedRackPositionFree and while the worker lock is held.
            TrayColorIndex firstFreeCandidateColIdx = GetFirstFreeReservedRackSegment;
            RackTransferArgs transfer = new RackTransferArgs(m_ForceChargerRackTransferIndex.Value, firstFreeCandidateColIdx);
            // update the status in the Set of Reserved Segments
            UpdateReservedRackSegmentStatus(true, firstFreeCandidateColIdx);

            m_bTransferInProgress = true;
            try
            {
              TransferToSampler(this, transfer);
            }
            catch
            {
              m_bMoverErrorOccured = true;
              m_ForceChargerRackTransferIndex = null;
              m_bTransferInProgress = false;
            }
          }
      }
    }

    private void HandleAutomaticTransferBacks()
    {
      // No automatic return while the ALVIRIO checker requests a delay of rack removal.
      if (m_ALVIRIOChecker.DelayRackRemoval)
      {
        // don't move back while pump is running
        return;
      }

      // check for "next allowed back at a future point"
      // this could be negative as well:
      double? displaytime = TimeUntilNextSampling;
      // check if there is a next sampling start at all: otherwise just move back any rack
      if (displaytime == null)
      {
        InitiateTrasferBack(false);
      }
      // condition: rack should only return if the next sampling is more than 15 seconds away
      else if (TimeUntilNextSampling.Value > (15.0 / 60.0)) // (0.25 = 15 sec.)
      {
        InitiateTrasferBack(false);
      }
    }
    private void InitiateTrasferBack(bool bForce)
    {
      int? shelfIdx = null;
      TrayColorIndex colIdx;
      if (DetermineRackForRemoval(bForce, out shelfIdx, out colIdx))
      {
        RackTransferArgs transfer = new RackTransferArgs(shelfIdx.Value, colIdx);
        m_bTransferInProgress = true;
        try
        {
          TransferFromSampler(this, transfer);
        }
        catch
        {
          m_bMoverErrorOccured = true;
          m_bTransferInProgress = false;
        }
      }
    }

    public SortedList<RackRequiredInfo, int> RequiredRackList
    {
      get { return m_racksToBeNeeded; }
    }

    #endregion
  }
}
