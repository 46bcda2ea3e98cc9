/*
 * Carries one request or notification into the driver's state machine. Name is matched by the
 * state table, CommandName picks a sub-action, and the parameter fields are filled only by the
 * creator for that kind of event. Static Create_ methods build each kind of event. The
 * device-setting events share the names E_CmdReadyTransparent or E_CmdReadyOffending and differ
 * only in CommandName and payload. After the worker thread runs an event, it writes
 * ExecutionSuccess and the result fields and then sets Executed, which another thread may poll to
 * learn the event is done.
 */
using System;

namespace Mivotor.ELS2100Driver
{
  /// <summary>
  /// This class defines the event that is passed to the state machine.
  /// </summary>
  class ELS_Event
  {
    /// <summary>
    /// Passed unchanged to the state table as the event name; every creator below replaces the
    /// empty default.
    /// </summary>
    string m_Name = "";
    public string Name
    {
      get { return m_Name; }
      set { m_Name = value; }
    }


    /// <summary>
    /// Is it a ready timeout event?
    /// </summary>
    public bool ForceReadyTimeout
    {
      // True for every event from the nebulizer, evaporator, carrier flow and autozero creators,
      // since all four share this name; E_ReadyTimeout events give false.
      get { return ( Name == "E_CmdReadyOffending" ); }
    }


    // True if action has been successfully run for this event, else false
    private bool m_bExecutionSuccess;
    public bool ExecutionSuccess
    {
      get { return m_bExecutionSuccess; }
      set { m_bExecutionSuccess = value; }
    }


    // indicates if a acknowledge event has been executed
    object m_bExecuted = false;
    public bool Executed
    {
      get
      {
        lock (m_bExecuted)
        { return (bool)m_bExecuted; }
      }
      set
      {
        lock (m_bExecuted)
        { m_bExecuted = value; }
      }
    }


    // command name (method name)
    string m_CommandName = "";
    public String CommandName
    {
      get { return m_CommandName; }
      set { m_CommandName = value; }
    }


    //
    // event parameter storage
    //

    // communication error
    ComError m_CommunicationError;
    internal ComError CommunicationError
    {
      get { return m_CommunicationError; }
      set { m_CommunicationError = value; }
    }


    // ELS error
    ElsError m_ElsErrorCode;
    internal ElsError ElsErrorCode
    {
      get { return m_ElsErrorCode; }
      set { m_ElsErrorCode = value; }
    }


    // state machine connected
    bool m_bConnected = false;
    public bool Connected
    {
      get { return m_bConnected; }
      set { m_bConnected = value; }
    }


    // state machine standby booloean
    bool m_bStandby = true;
    public bool Standby
    {
      get { return m_bStandby; }
      set { m_bStandby = value; }
    }


    // ready flag - true when detector is ready ( connected, no errors )
    bool m_bIsReady = false;
    public bool IsReady
    {
      get { return m_bIsReady; }
      set { m_bIsReady = value; }
    }


    // firmware
    string m_FirmwareVersion = "";
    public String FirmwareVersion
    {
      get { return m_FirmwareVersion; }
      set { m_FirmwareVersion = value; }
    }


    // PMTGain
    double m_PMTGain = 1;
    public double PMTGain
    {
      get { return m_PMTGain; }
      set { m_PMTGain = value; }
    }


    // LightSourceIntensity
    int m_LightSourceIntensity = 100;
    public int LightSourceIntensity
    {
      get { return m_LightSourceIntensity; }
      set { m_LightSourceIntensity = value; }
    }


    // SmoothWidth
    int m_SmoothWidth = 1;
    public int SmoothWidth
    {
      get { return m_SmoothWidth; }
      set { m_SmoothWidth = value; }
    }


    // CarrierFlow
    private double m_CarrierFlowNominal;
    public double CarrierFlowNominal
    {
      get { return m_CarrierFlowNominal; }
      set { m_CarrierFlowNominal = value; }
    }


    // NebulizerTemperatureNominal
    private int m_NebulizerTemperatureNominal;
    public int NebulizerTemperatureNominal
    {
      get { return m_NebulizerTemperatureNominal; }
      set { m_NebulizerTemperatureNominal = value; }
    }


    // EvaporatorTemperatureNominal
    private int m_EvaporatorTemperatureNominal;
    public int EvaporatorTemperatureNominal
    {
      get { return m_EvaporatorTemperatureNominal; }
      set { m_EvaporatorTemperatureNominal = value; }
    }


    // Autozero
    private bool m_bAutozeroReentrancy;
    public bool AutozeroReentrancy
    {
      get { return m_bAutozeroReentrancy; }
      set { m_bAutozeroReentrancy = value; }
    }


    //
    // event creator methods
    //

    public static ELS_Event Create_E_Connect()
    {
      // Connect, disconnect and display-error events need only a name; the connect action fills
      // Connected, Standby and ExecutionSuccess later.
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_Connect";
      return Event;
    }


    public static ELS_Event Create_E_Disconnect()
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_Disconnect";
      return Event;
    }


    public static ELS_Event Create_E_ClearDisplayError()
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_ClearDisplayError";
      return Event;
    }


    public static ELS_Event Create_E_Standby(bool bNewStandbyMode)
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_Standby";
      // True asks to enter standby and false to leave it, which is the value A_Standby branches
      // on.
      Event.Standby = bNewStandbyMode;
      return Event;
    }


    public static ELS_Event Create_E_ReadyTimeout()
    {
      // Queued internally once the window armed by an offending command has passed.
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_ReadyTimeout";
      return Event;
    }


    public static ELS_Event Create_E_Ready()
    {
        // The IsReady value set here is forwarded unchanged to the device by A_Ready and
        // A_NotReady.
        ELS_Event Event = new ELS_Event
        {
            Name = "E_Ready", 
            IsReady = true
        };
        return Event;
    }


    public static ELS_Event Create_E_NotReady()
    {
        ELS_Event Event = new ELS_Event
        {
            Name = "E_NotReady"
            , IsReady = false
        };
        return Event;
    }


    public static ELS_Event Create_E_CommError()
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_CommError";
      return Event;
    }


    public static ELS_Event Create_E_DeviceError( ElsError ErrorCode )
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_DeviceError";
      // The error code travels with the event so the device call in A_DeviceError can report it.
      Event.ElsErrorCode = ErrorCode;
      return Event;
    }


    public static ELS_Event Create_E_PMTGain( double NewGain )
    {
      ELS_Event Event = new ELS_Event();
      // All transparent commands share this name, so one table transition covers them and
      // CommandName picks the detector call in A_CmdReadyTransparent.
      Event.Name = "E_CmdReadyTransparent";
      Event.CommandName = "PMTGain";
      Event.PMTGain = NewGain;
      return Event;
    }


    public static ELS_Event Create_E_LightSourceIntensity( int NewIntensity )
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_CmdReadyTransparent";
      Event.CommandName = "LightSourceIntensity";
      Event.LightSourceIntensity = NewIntensity;
      return Event;
    }


    public static ELS_Event Create_E_SmoothWidth( int NewSmoothWidth )
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_CmdReadyTransparent";
      Event.CommandName = "SmoothWidth";
      Event.SmoothWidth = NewSmoothWidth;
      return Event;
    }


    public static ELS_Event Create_E_AcquisitionOn()
    {
      ELS_Event Event = new ELS_Event();
      // Acquisition and data-finished commands carry no value; the command name alone selects the
      // detector call.
      Event.Name = "E_CmdReadyTransparent";
      Event.CommandName = "AcquisitionOn";
      return Event;
    }


    public static ELS_Event Create_E_AcquisitionOff()
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_CmdReadyTransparent";
      Event.CommandName = "AcquisitionOff";
      return Event;
    }


    public static ELS_Event Create_E_DataFinished()
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_CmdReadyTransparent";
      Event.CommandName = "DataFinished";
      return Event;
    }


    public static ELS_Event Create_E_NebulizerTemperatureNominal( int NewNebulizerTemperatureNominal )
    {
      ELS_Event Event = new ELS_Event();
      // All offending commands share this name; running any of them arms the ready timeout in
      // A_CmdReadyOffending before the detector is called.
      Event.Name = "E_CmdReadyOffending";
      Event.CommandName = "NebulizerTemperatureNominal";
      Event.NebulizerTemperatureNominal = NewNebulizerTemperatureNominal;
      return Event;
    }


    public static ELS_Event Create_E_EvaporatorTemperatureNominal(int NewEvaporatorTemperatureNominal)
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_CmdReadyOffending";
      Event.CommandName = "EvaporatorTemperatureNominal";
      Event.EvaporatorTemperatureNominal = NewEvaporatorTemperatureNominal;
      return Event;
    }


    public static ELS_Event Create_E_CarrierFlowNominal(double NewCarrierFlowNominal)
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_CmdReadyOffending";
      Event.CommandName = "CarrierFlowNominal";
      Event.CarrierFlowNominal = NewCarrierFlowNominal;
      return Event;
    }


    public static ELS_Event Create_E_Autozero()
    {
      ELS_Event Event = new ELS_Event();
      Event.Name = "E_CmdReadyOffending";
      Event.CommandName = "Autozero";
      return Event;
    }

  }
}
