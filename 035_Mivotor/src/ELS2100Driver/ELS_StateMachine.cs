/*
 * Runs the detector's state machine on one background thread. Callers enqueue ELS_Event objects
 * through the public On_ methods, and the CyclicWork loop dequeues them one at a time, feeds each
 * name to an XML state table, and dispatches the resulting action name to an A_ handler. Each
 * handler calls the detector, records ExecutionSuccess on the event and reports to the owning
 * device; RunEvent then marks the event Executed so WaitUntilExecuted can return. While not
 * disconnected, the loop also polls detector flags and values every 250 ms (40 ms in read demo
 * mode) and turns changes into further queued events. Several handlers set CurrentState directly,
 * overriding or reverting the table's transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Mivotor.Chromeleon.Symbols;
using Mivotor.StateMachines;
using Mivotor.ELS2100Driver.Properties;


namespace Mivotor.ELS2100Driver
{
  // state machine thread handling

  class ELS_StateMachine
  {
    /// <summary>
    /// The state strings used throughout this class must match the state names defined in this
    /// table.
    /// </summary>
    private XMLStateMachine m_FSM;
    private ELS2100Device m_Device;
    private ELS2100Detector m_Detector;

    /// <summary>
    /// Shared between caller threads that enqueue and the worker that dequeues; every access locks
    /// on the queue itself.
    /// </summary>
    private Queue<ELS_Event> m_EventQueue;

    private Thread m_StateMachineWorker;
    /// <summary>
    /// Set true from outside to end CyclicWork; the loop checks it once per pass, so the pass in
    /// progress finishes first.
    /// </summary>
    private bool m_bThreadBreak;


    public bool ThreadBreak
    {
      get { return m_bThreadBreak; }
      set { m_bThreadBreak = value; }
    }

    /// <summary>
    /// Armed by A_CmdReadyOffending; CheckReadyTimeout compares the deadline with DateTime.Now on
    /// each pass while not disconnected.
    /// </summary>
    private bool m_bReadyTimeoutActive;
    private TimeSpan m_ReadyTimeoutLength = new TimeSpan(0, 0, 0, 0, 500);  // days, hour, min, sec, ms
    private DateTime m_ReadyTimeoutElapsedAt = new DateTime();

    private bool ReadyTimeoutActive
    {
      get { return m_bReadyTimeoutActive; }
      set { m_bReadyTimeoutActive = value; }
    }


    // when should properties be updated next time
    private DateTime m_NextPropertyUpdateTime;
    /// <summary>
    /// The constructor always overwrites this initial value. m_NextPropertyUpdateTime starts at the
    /// DateTime default, so the first pass after leaving S_Disconnected polls at once.
    /// </summary>
    private TimeSpan m_PropertyUpdateIntervall = new TimeSpan(0, 0, 0, 0, 250);  // days, hour, min, sec, ms

    private DemoModeType m_DemoMode;

    /// <summary>
    /// Order matters here. DemoMode must be set before the detector is built from it, and the queue
    /// must exist before the thread starts, because CyclicWork reads it immediately. Starting in
    /// S_Disconnected means no polling happens until the state leaves it.
    /// </summary>
    public ELS_StateMachine(ELS2100Device Device)
    {
      m_Device = Device;
      DemoMode = Device.DemoMode;
      if ( DemoMode == DemoModeType.DemoModeRead )
      {
        // Read demo mode polls every 40 ms instead of 250 ms.
        m_PropertyUpdateIntervall = new TimeSpan( 0, 0, 0, 0, 40 );
      }
      else
      {
        m_PropertyUpdateIntervall = new TimeSpan( 0, 0, 0, 0, 250 );
      }


      // set state machine
      m_FSM = new XMLStateMachine();
      m_FSM.StateTable = "Mivotor.ELS2100Driver.ELSStateMachine.xml";
      m_FSM.CurrentState = "S_Disconnected";

      m_Detector = new ELS2100Detector(DemoMode, m_Device.Driver.ComPortName(), m_Device.Driver.DemoModeFileName(), m_Device);

      m_EventQueue = new Queue<ELS_Event>();

      // start thread
      m_StateMachineWorker = new Thread(new ThreadStart(this.CyclicWork));
      m_StateMachineWorker.Name = "CyclicWork";
      m_StateMachineWorker.Priority = ThreadPriority.Normal;
      m_StateMachineWorker.Start();
    }

    public DemoModeType DemoMode
    {
      get { return m_DemoMode; }
      set { m_DemoMode = value; }
    }


    public void AuditMessage(AuditLevel level, string msg)
    {
      // Audit messages are dropped when no device is attached.
      if (m_Device == null) return;
      m_Device.AuditMessage(level, msg);
    }


    /// <summary>
    /// Test if state-machine-thread is still running.
    /// </summary>
    public bool ThreadIsRunning()
    {
      return m_StateMachineWorker.IsAlive;
    }


    /// <summary>
    /// Main loop of the state machine thread.
    /// </summary>
    private void CyclicWork()
    {
      // while not to exit state-machine-thread.
      while ( ThreadBreak == false )
      {
        // Cyclic update detector status if it's connected
        if ( m_FSM.CurrentState != "S_Disconnected" )
        {
          CheckReadyTimeout();
          // Status and signal are processed only on passes where the poll interval elapsed; on the
          // passes between, the detector is not queried.
          if ( UpdateFlagsAndProperties() )
          {
            ProcessDetectorStatus();
            ProcessSignalValue();
          }
        }

        // Process event queue
        if ( EventQueueIsEmpty() == false )
        {
          // Only one event runs per pass, so polling interleaves with queued commands. The 10 ms
          // sleep happens only when the queue is empty, so a backlog drains without delay.
          ELS_Event Event = DequeueEvent();
          RunEvent(Event);
        }
        else
        {
          // 10 msec timeout
          Thread.Sleep(10);
        }
      }
    }


    /// <summary>
    /// Fires at most once per arming: after queuing E_ReadyTimeout it disarms and clears the
    /// deadline until another offending command re-arms it. Example: a command run at t=0 sets the
    /// deadline to t=500 ms, and the first pass at or after that time queues the event.
    /// </summary>
    private void CheckReadyTimeout()
    {
      // check ready timeout and generate event if timeout reached
      if ( m_bReadyTimeoutActive == false ) return;

      DateTime CurDateTime = DateTime.Now;
      if ( CurDateTime >= m_ReadyTimeoutElapsedAt )
      {
        // trigger a ready timeout event
        On_ReadyTimeout();

        // reset timeout flags and counter
        m_bReadyTimeoutActive = false;
        m_ReadyTimeoutElapsedAt = new DateTime(0);
      }
    }

    // both get called all "m_PropertyUpdateIntervall"
    private bool UpdateFlagsAndProperties()
    {
      // Returns false without touching the detector until the interval has passed; true tells
      // CyclicWork a poll happened. Example: a poll at 1000 ms with the 250 ms interval sets the
      // next one to 1250 ms.
      DateTime CurDateTime = DateTime.Now;
      if ( CurDateTime < m_NextPropertyUpdateTime ) return false;

      // get the device's internal state flags
      m_Detector.UpdateFlagsAndProperties();

      // react on changes
      if ( m_Detector.ConnectionIsBroken )
      {
        // On a broken connection it queues E_CommError and returns before the value updates,
        // leaving the next-update time unchanged, so the following pass polls again.
        On_CommError();
        return true;
      }


      if ( m_Detector.AutozeroStateChanged )
      {
        // The device's autozero-done flag is the inverse of AutozeroActive.
        m_Device.A_UpdateAZDoneFlag( ! m_Detector.AutozeroActive );
      }

      if ( m_Detector.StandbyModeChanged )
      {
        // A standby change seen on the detector is fed back as an E_Standby event, so the state
        // machine follows the device.
        On_Standby( m_Detector.IsStandbyMode );
      }


      // set actual detector properties
      m_Device.A_UpdateNebulizerTemperature( m_Detector.NebulizerTemperatureActual );
      m_Device.A_UpdateEvaporatorTemperature( m_Detector.EvaporatorTemperatureActual );
      m_Device.A_UpdateCarrierFlow( m_Detector.CarrierFlowActual );
      m_Device.A_UpdateAnalogVoltage( m_Detector.AnalogVoltageActual );

      // set next update time
      m_NextPropertyUpdateTime = CurDateTime + m_PropertyUpdateIntervall;

      return true;
    }


    /// <summary>
    /// An unacknowledged device error takes priority. It queues E_DeviceError once and marks the
    /// code acknowledged so later polls skip it. If the detector is running, it also requests
    /// standby and skips the ready check for this pass. Otherwise the ready flag maps to E_Ready or
    /// E_NotReady.
    /// </summary>
    private void ProcessDetectorStatus()
    {
      // check device status
      ElsError LocalDeviceError = m_Detector.DeviceErrorCode;
      if ( (LocalDeviceError != ElsError.Err_NoError) &&
              (m_Detector.DeviceErrorCodeAcknowledged == false) )
      {
        On_DeviceError(LocalDeviceError);
        m_Detector.DeviceErrorCodeAcknowledged = true;

        if (m_Detector.IsStandbyMode == false)
        {
            On_Standby(true);
        }
        return;
      }

      // check ready state
      if ( m_Detector.IsReady )
      {
        On_Ready();
      }
      else
      {
        On_NotReady();
      }
    }


    private void ProcessSignalValue()
    {
      // The detector hands its signal data to the device; a connection break found during this
      // transfer also queues E_CommError.
      m_Detector.ProcessSignalValue(m_Device);
      if ( m_Detector.ConnectionIsBroken )
      {
        On_CommError();
      }
    }


    // run event in state machine and invoke associated action
    // thread safe - called in worker thread only
    private void RunEvent(ELS_Event Event)
    {
      // The table run sets m_FSM.Action, which picks the handler. The finally block marks the
      // event Executed even if either call throws, releasing any WaitUntilExecuted caller, but the
      // exception still leaves CyclicWork and ends the worker thread.
      try
      {
        // run event
        m_FSM.RunEvent( Event.Name );

        // execute action
        ExecuteAction( m_FSM.Action, Event );
      }
      finally
      {
        Event.Executed = true;
      }
    }


    // execute action
    private void ExecuteAction(string Action, ELS_Event Event)
    {
      // An empty action name goes to A_NothingToDo; any other unknown name is traced and the event
      // is marked failed.
      switch( Action )
      {
        case "A_Connect":
          A_Connect( Event );
          break;

        case "A_Disconnect":
          A_Disconnect( Event );
          break;

        case "A_ClearDisplayError":
          A_ClearDisplayError( Event );
          break;

        case "A_Standby":
          A_Standby( Event );
          break;

        case "A_CmdReadyTransparent":
          A_CmdReadyTransparent( Event );
          break;

        case "A_CmdReadyOffending":
          A_CmdReadyOffending( Event );
          break;

        case "A_ReadyTimeout":
          A_ReadyTimeout( Event );
          break;

        case "A_Ready":
          A_Ready( Event );
          break;

        case "A_NotReady":
          A_NotReady( Event );
          break;

        case "A_CommError":
          A_CommError( Event );
          break;

        case "A_DeviceError":
          A_DeviceError( Event );
          break;

        case "":
          A_NothingToDo( Event );
          break;

        default:
          Trace.WriteLine("Failed to execute event: " + Event.Name);
          Event.ExecutionSuccess = false;
          break;
      }
    }


    private bool EventQueueIsEmpty()
    {
      lock (m_EventQueue)
      {
        return (m_EventQueue.Count == 0);
      }
    }


    // add a event to the state machine
    public ELS_Event EnqueueEvent( ELS_Event Event )
    {
      lock (m_EventQueue)
      {
        // The same event is returned so callers can keep it and pass it to WaitUntilExecuted.
        m_EventQueue.Enqueue( Event );
      }
      return Event;
    }


    // get the next event from the state machine
    public ELS_Event DequeueEvent()
    {
      lock (m_EventQueue)
      {
        // Queue.Dequeue throws on an empty queue, which is why CyclicWork checks EventQueueIsEmpty
        // first.
        return m_EventQueue.Dequeue();
      }
    }


    // wait until event has been executed
    public void WaitUntilExecuted( ELS_Event Event )
    {
      // Polls in 10 ms steps with no time limit and returns only after RunEvent's finally block
      // has run for this event.
      while ( Event.Executed == false )
      {
        System.Threading.Thread.Sleep( 10 );
      }
    }


    private ELS_Event On_ReadyTimeout()
    {
      Trace.WriteLine("ELS_StateMachine.On_ReadyTimeout");
      ELS_Event event1 = ELS_Event.Create_E_ReadyTimeout();
      return EnqueueEvent(event1);
    }


    private ELS_Event On_Ready()
    {
      // Returns null and queues nothing while already in S_Ready; On_NotReady does the reverse.
      // Steady polling therefore queues a ready event only when the state differs.
      if ( m_FSM.CurrentState == "S_Ready" ) return null;

      Trace.WriteLine("ELS_StateMachine.On_Ready");
      ELS_Event event1 = ELS_Event.Create_E_Ready();
      return EnqueueEvent(event1);
    }


    private ELS_Event On_NotReady()
    {
      if ( m_FSM.CurrentState != "S_Ready" ) return null;

      Trace.WriteLine("ELS_StateMachine.On_NotReady");
      ELS_Event event1 = ELS_Event.Create_E_NotReady();
      return EnqueueEvent(event1);
    }


    private ELS_Event On_CommError()
    {
      Trace.WriteLine("ELS_StateMachine.On_CommError");
      ELS_Event event1 = ELS_Event.Create_E_CommError();
      return EnqueueEvent(event1);
    }


    private ELS_Event On_DeviceError(ElsError ELSErrorCode)
    {
      Trace.WriteLine("ELS_StateMachine.On_DeviceError");
      ELS_Event event1 = ELS_Event.Create_E_DeviceError( ELSErrorCode );
      return EnqueueEvent(event1);
    }


    public ELS_Event On_Connect()
    {
      Trace.WriteLine("ELS_StateMachine.On_Connect");

      // In chromatogram-generator mode a warning is audited, but the connect event is still
      // queued.
      if (m_Detector.UseChromatogramGenerator)
      {
        AuditMessage(AuditLevel.Warning,
                     Resources.DF_NotAvailableUsingChromatogramGenerator);
      }

      ELS_Event event1 = ELS_Event.Create_E_Connect();
      return EnqueueEvent(event1);
    }


    public ELS_Event On_Disconnect()
    {
      Trace.WriteLine("ELS_StateMachine.On_Disconnect");
      ELS_Event event1 = ELS_Event.Create_E_Disconnect();
      return EnqueueEvent(event1);
    }


    public ELS_Event On_ClearDisplayError()
    {
      Trace.WriteLine("ELS_StateMachine.On_ClearDisplayError");
      ELS_Event ELSEvent = ELS_Event.Create_E_ClearDisplayError();
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_Standby( bool bNewStandbyMode )
    {
      Trace.WriteLine("ELS_StateMachine.On_Standby");
      ELS_Event ELSEvent = ELS_Event.Create_E_Standby( bNewStandbyMode );
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_PMTGain( double NewGain )
    {
      Trace.WriteLine("ELS_StateMachine.On_PMTGain");
      ELS_Event ELSEvent = ELS_Event.Create_E_PMTGain( NewGain );
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_LightSourceIntensity( int NewLightSourceIntensity )
    {
      Trace.WriteLine("ELS_StateMachine.On_LightSourceIntensity");
      ELS_Event ELSEvent = ELS_Event.Create_E_LightSourceIntensity( NewLightSourceIntensity );
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_SmoothWidth( int NewSmoothWidth )
    {
      Trace.WriteLine("ELS_StateMachine.On_SmoothWidth");
      ELS_Event ELSEvent = ELS_Event.Create_E_SmoothWidth( NewSmoothWidth );
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_AcquisitionOn()
    {
      Trace.WriteLine("ELS_StateMachine.On_AcquisitionOn");
      ELS_Event ELSEvent = ELS_Event.Create_E_AcquisitionOn();
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_AcquisitionOff()
    {
      Trace.WriteLine("ELS_StateMachine.On_AcquisitionOff");
      ELS_Event ELSEvent = ELS_Event.Create_E_AcquisitionOff();
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_DataFinished()
    {
      Trace.WriteLine("ELS_StateMachine.On_DataFinished");
      ELS_Event ELSEvent = ELS_Event.Create_E_DataFinished();
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_NebulizerTemperatureNominal( int NewNebulizerTemperatureNominal )
    {
      Trace.WriteLine("ELS_StateMachine.On_NebulizerTemperatureNominal");
      ELS_Event ELSEvent = ELS_Event.Create_E_NebulizerTemperatureNominal( NewNebulizerTemperatureNominal );
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_EvaporatorTemperatureNominal( int NewEvaporatorTemperatureNominal )
    {
      Trace.WriteLine("ELS_StateMachine.On_EvaporatorTemperatureNominal");
      ELS_Event ELSEvent = ELS_Event.Create_E_EvaporatorTemperatureNominal(NewEvaporatorTemperatureNominal);
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_CarrierFlowNominal( double NewFlow )
    {
      Trace.WriteLine("ELS_StateMachine.On_CarrierFlowNominal");
      ELS_Event ELSEvent = ELS_Event.Create_E_CarrierFlowNominal( NewFlow );
      return EnqueueEvent(ELSEvent);
    }


    public ELS_Event On_Autozero()
    {
      Trace.WriteLine("ELS_StateMachine.On_Autozero");
      ELS_Event ELSEvent = ELS_Event.Create_E_Autozero();
      return EnqueueEvent(ELSEvent);
    }



    // Ready transparent commands

    private void A_CmdReadyTransparent(ELS_Event Event)
    {
      switch ( Event.CommandName )
      {
        case "PMTGain":
          A_PMTGain( Event );
          break;

        case "LightSourceIntensity":
          A_LightSourceIntensity( Event );
          break;

        case "SmoothWidth":
          A_SmoothWidth( Event );
          break;

        case "AcquisitionOn":
          A_AcquisitionOn( Event );
          break;

        case "AcquisitionOff":
          A_AcquisitionOff( Event );
          break;

        case "DataFinished":
          A_DataFinished( Event );
          break;

        default:
          Trace.WriteLine("Failed to execute ready transparent command event: " + Event.CommandName);
          Event.ExecutionSuccess = false;
          break;
      }
    }


    // Ready offending commands

    private void A_CmdReadyOffending(ELS_Event Event)
    {
      // The timeout is armed before the command runs, so the 500 ms window starts now; an unknown
      // command disarms it again.
      m_bReadyTimeoutActive = true;
      m_ReadyTimeoutElapsedAt = DateTime.Now + m_ReadyTimeoutLength;

      switch ( Event.CommandName )
      {
        case "CarrierFlowNominal":
          A_CarrierFlowNominal( Event );
          break;

        case "NebulizerTemperatureNominal":
          A_NebulizerTemperatureNominal( Event );
          break;

        case "EvaporatorTemperatureNominal":
          A_EvaporatorTemperatureNominal( Event );
          break;

        case "Autozero":
          A_Autozero( Event );
          break;

        default:
          Trace.WriteLine("Failed to execute ready offending command event: " + Event.CommandName);
          Event.ExecutionSuccess = false;
          m_bReadyTimeoutActive = false;
          break;
      }
    }



    // action handling
    // thread safe - called in worker thread only

    private void A_NothingToDo(ELS_Event Event)
    {
      // While disconnected, events with no action are ignored. In any other state the device is
      // told the event is unsupported in the current state, yet the event still counts as
      // successful.
      if ( m_FSM.CurrentState == "S_Disconnected" ) return;

      Event.ExecutionSuccess = true;
      m_Device.A_NotSupported( Event, m_FSM.CurrentState );
    }


    /// <summary>
    /// Sets the state directly from the detector's current ready flag, bypassing the table: not
    /// ready goes to S_RunNotReady and ready goes to S_Ready. A fresh Ready or NotReady event
    /// replaces the parameter before reporting, so the timeout event itself keeps ExecutionSuccess
    /// false.
    /// </summary>
    private void A_ReadyTimeout(ELS_Event Event)
    {
      Trace.WriteLine("ELS_StateMachine.A_ReadyTimeout");

      // update state
      if ( m_Detector.IsReady == false )
      {
        Event = ELS_Event.Create_E_NotReady();
        Event.IsReady = false;
        Event.ExecutionSuccess = true;
        m_Device.A_UpdateReadyState( Event );
        m_FSM.CurrentState = "S_RunNotReady";
        return;
      }

      Event = ELS_Event.Create_E_Ready();
      Event.IsReady = true;
      Event.ExecutionSuccess = true;
      m_Device.A_UpdateReadyState( Event );
      m_FSM.CurrentState = "S_Ready";
    }


    private void A_Ready(ELS_Event Event)
    {
      Event.ExecutionSuccess = true;

      // update detector status
      m_Device.A_UpdateReadyState( Event );
    }


    private void A_NotReady(ELS_Event Event)
    {
      Event.ExecutionSuccess = true;

      // update detector status
      m_Device.A_UpdateReadyState( Event );
    }


    private void A_CommError(ELS_Event Event)
    {
      // Acquisition state is read before the detector handles the error, so the device learns
      // whether data was being acquired when the error occurred; A_DeviceError does the same.
      bool IsAcquiringData = m_Detector.IsAcquiringData;
      Event.ExecutionSuccess = m_Detector.A_CommError();
      m_Device.A_CommError( IsAcquiringData );
    }


    private void A_DeviceError(ELS_Event Event)
    {
      bool IsAcquiringData = m_Detector.IsAcquiringData;
      Event.ExecutionSuccess = m_Detector.A_DeviceError();
      m_Device.A_DeviceError( Event, IsAcquiringData );
    }


    private void A_Connect( ELS_Event Event )
    {
      // Success sets both ExecutionSuccess and Connected. On failure the state reverts to the one
      // before the table's transition. On success the state follows the detector's actual standby
      // mode, and that mode is copied into the event for the device.
      Event.ExecutionSuccess = Event.Connected = m_Detector.A_Connect(Event);
      if (Event.ExecutionSuccess == false)
      {
        m_FSM.CurrentState = m_FSM.PreviouseState;
      }
      else
      {
        Event.Standby = m_Detector.IsStandbyMode;
        if (m_Detector.IsStandbyMode)
        {
          m_FSM.CurrentState = "S_ConnectedStandby";
        }
        else
        {
          m_FSM.CurrentState = "S_RunNotReady";
        }
      }

      // update detector status
      m_Device.A_Connect( Event );
    }


    private void A_Disconnect(ELS_Event Event)
    {
      // disconnect device
      if ( m_Detector.A_Disconnect() )
      {
        Event.Connected = false;
        Event.ExecutionSuccess = true;
      }
      else
      {
        Event.Connected = true;
        Event.ExecutionSuccess = false;
        m_FSM.CurrentState = m_FSM.PreviouseState;
      }

      // update detector status
      m_Device.A_Disconnect(Event);
    }


    private void A_ClearDisplayError( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_ClearDisplayError();

      // update detector status
      m_Device.A_ClearDisplayError(Event);
    }


    private void A_Standby( ELS_Event Event )
    {
      // Entering standby skips the detector call when the prior state was already
      // S_ConnectedStandby, because || short-circuits. Leaving standby calls the detector only
      // from S_ConnectedStandby and moves to S_RunNotReady; from any other state it restores the
      // prior state and reports success. Every failure restores the prior state.
      if ( Event.Standby )
      {
        // switch to stand by when state is "ConnectedStandby"
        if ( ( m_FSM.PreviouseState == "S_ConnectedStandby" ) ||
             ( m_Detector.A_Standby( Event.Standby ) ) )
        {
          m_FSM.CurrentState = "S_ConnectedStandby";
          Event.ExecutionSuccess = true;
        }
        else
        {
          m_FSM.CurrentState = m_FSM.PreviouseState;
          Event.ExecutionSuccess = false;
        }
      }
      else
      {
        // switch from stand by when state is "ConnectedStandby"
        if (m_FSM.PreviouseState == "S_ConnectedStandby")
        {
          if ( m_Detector.A_Standby( Event.Standby ) )
          {
            m_FSM.CurrentState = "S_RunNotReady";
            Event.ExecutionSuccess = true;
          }
          else
          {
            m_FSM.CurrentState = m_FSM.PreviouseState;
            Event.ExecutionSuccess = false;
          }
        }
        else
        {
          Trace.WriteLine("Device is already in Run-Mode");
          m_FSM.CurrentState = m_FSM.PreviouseState;
          Event.ExecutionSuccess = true;
        }
      }

      // update detector status
      m_Device.A_Standby(Event);
    }


    /// <summary>
    /// Each transparent handler forwards the event's value to the detector, stores the result as
    /// ExecutionSuccess and reports the event to the device; none of them changes state or arms a
    /// timeout.
    /// </summary>
    private void A_PMTGain( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_PMTGain( Event.PMTGain );
      m_Device.A_PMTGain( Event );
    }


    private void A_LightSourceIntensity( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_LightSourceIntensity( Event.LightSourceIntensity );
      m_Device.A_LightSourceIntensity( Event );
    }


    private void A_SmoothWidth( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_SmoothWidth( Event.SmoothWidth );
      m_Device.A_SmoothWidth( Event );
    }


    private void A_AcquisitionOn( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_AcquisitionOn();
      m_Device.A_AcquisitionOn( Event );
    }


    private void A_AcquisitionOff( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_AcquisitionOff();
      m_Device.A_AcquisitionOff( Event );
    }


    private void A_DataFinished( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_DataFinished();
      m_Device.A_DataFinished( Event );
    }


    /// <summary>
    /// Runs after A_CmdReadyOffending armed the timeout; the state stays as the table set it until
    /// E_ReadyTimeout re-evaluates readiness.
    /// </summary>
    private void A_NebulizerTemperatureNominal( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_NebulizerTemperatureNominal( Event.NebulizerTemperatureNominal );
      m_Device.A_NebulizerTemperatureNominal( Event );
    }


    private void A_EvaporatorTemperatureNominal( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_EvaporatorTemperatureNominal( Event.EvaporatorTemperatureNominal );
      m_Device.A_EvaporatorTemperatureNominal( Event );
    }


    private void A_CarrierFlowNominal( ELS_Event Event )
    {
      Event.ExecutionSuccess = m_Detector.A_CarrierFlowNominal( Event.CarrierFlowNominal );
      m_Device.A_CarrierFlowNominal( Event );
    }


    private void A_Autozero( ELS_Event Event )
    {
      // Autozero passes the whole event to the detector instead of a single value.
      Event.ExecutionSuccess = m_Detector.A_Autozero( Event );
      m_Device.A_Autozero( Event );
    }

  }
}
