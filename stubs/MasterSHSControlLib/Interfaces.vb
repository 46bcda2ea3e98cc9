' Stand-in for MasterSHSControlLib, the COM library of the TriPlus 300 HS headspace sampler: its interfaces as
' the driver's demo classes (032 DemoMode) implement them. VB.NET, because the indexed COM properties
' (Alarms(i), CarouselSlot(i), RateTable.Value(row)) cannot be declared in C#; those interfaces are ComImport.
Imports System.Runtime.InteropServices

Namespace MasterSHSControlLib

    <ComImport, Guid("7eefd1a8-cd30-8878-f59f-0ef86fc5b1ea"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface AlarmManager
        Inherits IAlarmManager
    End Interface

    Public Interface BooleanParameter
        Inherits IBooleanParameter
    End Interface

    Public Interface BooleanStatus
        Inherits IBooleanStatus
    End Interface

    <ComImport, Guid("d3ccee7f-f009-eed5-8943-f0e4da0f0ced"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface CarouselMonitor
        Inherits ICarouselMonitor
    End Interface

    Public Interface CarouselSlot
        Inherits ICarouselSlot
    End Interface

    Public Interface CarrierControl
        Property CarrierGasType As ChoiceParameter
        Property ColumnOutput As ChoiceParameter
        Property ColumnType As ChoiceParameter
        Property ControlMode As ChoiceParameter
        Property Diameter As DoubleParameter
        Property FilmThickness As DoubleParameter
        Property Flow As DoubleParameter
        Property FlowControl As BooleanParameter
        Property FlowRateTable As RateTable
        Property FlowTime As DoubleParameter
        Property GCFlow As DoubleParameter
        Property GCFlowMode As ChoiceParameter
        Property GCPressure As DoubleParameter
        Property InjectionFlow As DoubleParameter
        Property Length As DoubleParameter
        Property MaxPressure As DoubleParameter
        Property OvenTempRateTable As RateTable
        Property OvenTotalTime As DoubleParameter
        Property PressFlowControl As BooleanParameter
        Property PressRateTable As RateTable
        Sub Update(ByVal carrierControl As CarrierControl)
    End Interface

    Public Interface ChoiceParameter
        Inherits IChoiceParameter
    End Interface

    Public Interface Cycle
        Property CycleTime As DoubleParameter
        Property Equilibration As Equilibration
        Property Inject As Inject
        Property [Loop] As [Loop]
        Property Others As Others
        Property Pressures As Pressures
        Property Purge As Purge
        Property RepetitionType As ChoiceParameter
        Property SinglePerforation As BooleanParameter
        Property Temperatures As Temperatures
        Property PiiTime As DoubleParameter
    End Interface

    Public Interface DeviceMethodManager
        ReadOnly Property CarrierControl As CarrierControl
        ReadOnly Property Cycle As Cycle
        ReadOnly Property MethodSequenceActions As MethodSequenceActions
        Sub Update(ByVal deviceMethodManager As DeviceMethodManager)
    End Interface

    Public Interface Diagnostic
        ReadOnly Property FirmwareRevision As FirmwareRevision
        ReadOnly Property SerialNumbers As SerialNumbers
    End Interface

    Public Interface DoubleIsReadyStatus
        ReadOnly Property IsReady As BooleanStatus
    End Interface

    Public Interface IDoubleParameter
        ReadOnly Property Max As Double
        ReadOnly Property Min As Double
        ReadOnly Property ToStringValue As String
        Property Value As Double
        Property DecimalPrecision As Short
    End Interface

    Public Interface DoubleParameter
        Inherits IDoubleParameter
    End Interface

    Public Interface DoubleReadyParameter
        Inherits DoubleParameter
        ReadOnly Property ReadyConditions As BooleanParameter
    End Interface

    Public Interface DoubleStatus
        ReadOnly Property ToStringValue As String
        ReadOnly Property Value As Double
    End Interface

    Public Interface Equilibration
        ReadOnly Property EquilibrationTime As DoubleParameter
        ReadOnly Property Shaking As ChoiceParameter
    End Interface

    Public Interface FirmwareRevision
        ReadOnly Property AsMainBoard As StringParameter
        ReadOnly Property AsMotionBoard As StringParameter
        ReadOnly Property Gas As StringParameter
        ReadOnly Property MainBoard As StringParameter
        ReadOnly Property Motor As StringParameter
        ReadOnly Property OsRevision As StringParameter
        ReadOnly Property Remote As StringParameter
        ReadOnly Property Brimerel As StringParameter
    End Interface

    <ComImport, Guid("63ed2345-a9e4-56d9-2f88-e17e26d4d1ad"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IAlarmManager
        ReadOnly Property AlarmCount As Short
        ReadOnly Property Alarms(ByVal index As Short) As Alarm
    End Interface

    Public Interface IBooleanParameter
        Property Value As Boolean
    End Interface

    Public Interface IBooleanStatus
        ReadOnly Property Value As Boolean
    End Interface

    <ComImport, Guid("5078f354-29b6-5f8d-eac5-c4f3654fe03e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ICarouselMonitor
        ReadOnly Property CurrentVialInternalAnalysis As DoubleStatus
        ReadOnly Property InsertionPosition As DoubleStatus
        ReadOnly Property SamplingPosition As DoubleStatus
        ReadOnly Property CarouselSlot(ByVal index As Integer) As CarouselSlot
        ReadOnly Property SlotByVial(ByVal Vial As Integer) As CarouselSlot
    End Interface

    Public Interface ICarouselSlot
        ReadOnly Property BarcodeStr As StringStatus
        ReadOnly Property ElapsedTime As DoubleStatus
        ReadOnly Property FakeVial As BooleanStatus
        Function GetVialStepConstant() As CarouselSlotStepConstants
        Property [Step] As StringStatus
        Property TotalTime As DoubleStatus
        Property VialNumber As DoubleStatus
        Property StepNumber As DoubleStatus
    End Interface

    Public Interface IChoiceParameter
        Function GetItemText(ByVal index As Short) As String
        Function GetValidValues() As Integer()
        Property Value As Integer
    End Interface

    Public Interface IMasterDevice
        Sub AbortAnalysis()
        ReadOnly Property AlarmManager As AlarmManager
        Property AutorunEnable As Boolean
        Sub BeginDeviceSequence()
        Sub ClearQueueVial()
        Sub Connect(ByVal comType As CommunicationType)
        Property DemoMode As Boolean
        Sub Disconnect()
        Sub EndCycleAnalysis()
        Sub EndDeviceSequence()
        Function GetAnalysisState() As analysisStateConstants
        Function GetMethodManagerCopy() As MethodManager
        Sub ChronosSyncInternalAnalysis(ByVal slot As Short)
        ReadOnly Property IsBusy As Boolean
        ReadOnly Property IsConnected As BooleanStatus
        ReadOnly Property IsConnecting As Boolean
        ReadOnly Property IsUsbAvailable As Boolean
        Property LockTouchInput As Boolean
        ReadOnly Property Monitor As Monitor
        Sub OvenTemperatureSet(ByVal temperature As Integer)
        Sub PauseAnalysis()
        Sub QueueVial(ByVal vial As Short)
        Sub ResumeAnalysis()
        Sub SendMethod(ByVal methodManager As MethodManager)
        ReadOnly Property Setup As Setup
        Sub StartCustomAnalysis(ByVal repetitions As Short)
        Sub TransferLineTemperatureSet(ByVal temperature As Integer)
        Sub ValveTemperatureSet(ByVal temperature As Integer)
        ReadOnly Property ASMonitor As ASMonitor
        ReadOnly Property ASSetup As ASSetup
        Sub AbortBakingAnalysis()
        Sub CarouselMoveToInsertion(ByVal position As Short)
        Sub CarouselMoveToSampling(ByVal position As Short)
        Sub CarouselShakingHigh()
        Sub CarouselShakingLow()
        Sub CarouselShakingStop()
        Sub ValvesLifterMask(ByVal openEv1 As Short, ByVal openEv2 As Short, ByVal openEv3 As Short, ByVal switchValveInj As Short, ByVal samplingLifter As Short, ByVal reset As Short, ByVal openEv4 As Short)
        Function getCompatibilityReport(ByVal methodManager As MethodManager) As CompatibilityReport
        Sub ResumeFromActionPause(ByVal resumeType As Short)
        Sub SamplerMoveVialToOven(ByVal vial As Short)
        Sub SamplerMoveVialToTray(ByVal vial As Short)
        Sub SamplingLifterHigh()
        Sub SamplingLifterLow()
        Sub StartAnalysis()
        Sub StartLeakTest()
        Sub StartVialAnalysis(ByVal targetVial As Short, ByVal currentRepetition As Short, ByVal firstVial As Short, ByVal lastVial As Short, ByVal repetitions As Short)
        Sub StopLeakTest()
        WriteOnly Property SupportPauseVial As Boolean
        WriteOnly Property SupportSkipVial As Boolean
        WriteOnly Property SupportSkipVialGCNotReady As Boolean
        WriteOnly Property SupportSkipVialLeakTestFailed As Boolean
        Sub MoveVialCommand(ByVal operationNumber As Short)
        Sub NewRow()
        Function GetUsbAvailable() As String()
        Sub InsertionLifterHigh()
        Sub InsertionLifterLow()
        Function ConnectionErrorType() As ConnectionErrorConstants
        ReadOnly Property Diagnostic As Diagnostic
        Sub DisableGUIUpdate()
        Sub EnableGUIUpdate()
        Sub ExecuteReadVialBarcode(ByVal vial As Short)
        Sub FixMethodManager(ByVal methodManager As MethodManager)
        Function GetDefaultMethodManagerCopy() As MethodManager
        Sub SendSlotMethod(ByVal methodManager As MethodManager, ByVal vial As Short, ByVal slot As Short)
        Sub ChronosGCReady(ByVal ready As Boolean, ByVal hardwiredToDevice As Boolean)
        Sub ChronosManage(ByVal connected As Short)
        Sub ManageCarousel(ByVal vial As Short, ByVal slot As Short, ByVal vialType As Short, ByVal extractLifter As Boolean, ByVal startAnalysis As Boolean)
        Property LogManager As LogManager
        Sub SetIpAddress(ByVal ipAddress As String)
        Sub SetLanGatewayAddress(ByVal gw1 As Short, ByVal gw2 As Short, ByVal gw3 As Short, ByVal gw4 As Short)
        Sub SetLanIPAddress(ByVal ip1 As Short, ByVal ip2 As Short, ByVal ip3 As Short, ByVal ip4 As Short)
        Sub SetLanNetmaskAddress(ByVal nm1 As Short, ByVal nm2 As Short, ByVal nm3 As Short, ByVal nm4 As Short)
        Sub SetSerialPort(ByVal number As Short)
        Sub SetUsbDevice(ByVal serialNumber As String)
    End Interface

    <ComImport, Guid("678c18b3-6860-3a7f-116c-076cc6d2560c"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRateTable
        ReadOnly Property RateCaption As String
        ReadOnly Property RateMeasureUnit As String
        ReadOnly Property RowCount As Short
        ReadOnly Property TimeCaption As String
        ReadOnly Property TimeMeasureUnit As String
        ReadOnly Property ValueCaption As String
        ReadOnly Property ValueMeasureUnit As String
        Property CellValue(ByVal rowNo As Short, ByVal col As RateTableColumns) As Double
        ReadOnly Property ColumnDecimalPrecision(ByVal col As RateTableColumns) As Short
        ReadOnly Property Max(ByVal colNo As RateTableColumns) As Double
        ReadOnly Property Min(ByVal colNo As RateTableColumns) As Double
        Property Rate(ByVal rowNo As Short) As Double
        Property Time(ByVal rowNo As Short) As Double
        ReadOnly Property ToStringValue(ByVal rowNo As Short, ByVal colNo As RateTableColumns) As String
        Property Value(ByVal rowNo As Short) As Double
    End Interface

    Public Interface IStringParameter
        Property Value As String
    End Interface

    Public Interface IStringStatus
        ReadOnly Property Value As String
    End Interface

    Public Interface Inject
        ReadOnly Property EnableVent As BooleanParameter
        ReadOnly Property MHIInjectionNo As DoubleParameter
        ReadOnly Property Puncture As ChoiceParameter
        ReadOnly Property RepetitionType As ChoiceParameter
        ReadOnly Property Time As DoubleParameter
    End Interface

    Public Interface [Loop]
        ReadOnly Property EquilibrationTime As DoubleParameter
        ReadOnly Property FillMode As ChoiceParameter
        ReadOnly Property FillTime As DoubleParameter
        ReadOnly Property Pressure As DoubleParameter
        ReadOnly Property Rate As DoubleParameter
    End Interface

    Public Interface IMethodManager
        ReadOnly Property ASMethodManager As ASMethodManager
        ReadOnly Property ASSetup As ASSetup
        ReadOnly Property AlarmManager As AlarmManager
        Function Copy() As MethodManager
        Sub CopyToMethod(<Out> ByRef pVal As MethodManager)
        Sub Deserialize(ByVal pVal As Byte())
        ReadOnly Property DeviceMethodManager As DeviceMethodManager
        Function IsEqual(ByVal IMethodManager As MethodManager) As Boolean
        Function Serialize() As Byte()
        Property [ReadOnly] As Boolean
        WriteOnly Property SupportSkipVial As Boolean
        WriteOnly Property SupportPauseVial As Boolean
        WriteOnly Property SupportSkipVialLeakTestFailed As Boolean
        WriteOnly Property SupportSkipVialGCNotReady As Boolean
        Function SerializeToXML() As String
        ReadOnly Property Setup As Setup
    End Interface

    Public Interface MethodManager
        Inherits IMethodManager
    End Interface

    Public Interface MethodSequenceActions
        ReadOnly Property BarCodeAction As ChoiceParameter
        ReadOnly Property LeakTestAction As ChoiceParameter
        ReadOnly Property MissingVialAction As ChoiceParameter
        ReadOnly Property RemoteAction As ChoiceParameter
        ReadOnly Property WrongVialAction As ChoiceParameter
    End Interface

    Public Interface Monitor
        ReadOnly Property IsEquilibration As BooleanStatus
        ReadOnly Property IsPressurization As BooleanStatus
        ReadOnly Property IsLoopFill As BooleanStatus
        ReadOnly Property IsInjection As BooleanStatus
        ReadOnly Property IsPurging As BooleanStatus
        ReadOnly Property IsPaused As BooleanStatus
        ReadOnly Property IsAborting As BooleanStatus
        ReadOnly Property IsRunning As BooleanStatus
        ReadOnly Property IsReady As BooleanStatus
        ReadOnly Property IsRemoteStartingOut As BooleanStatus
        ReadOnly Property AbortType As DoubleStatus
        ReadOnly Property ActualActionElapsedTime As DoubleStatus
        ReadOnly Property ActualAuxFlow As DoubleStatus
        ReadOnly Property ActualBackwardPress As DoubleStatus
        ReadOnly Property ActualCarrierPress As DoubleStatus
        ReadOnly Property ActualCarrierFlow As DoubleStatus
        ReadOnly Property ActualLoopPressure As DoubleStatus
        ReadOnly Property ActualForwardPress As DoubleStatus
        ReadOnly Property ActualManifoldTemperature As DoubleStatus
        ReadOnly Property ActualOvenTemperature As DoubleStatus
        ReadOnly Property ActualTransferLineTemperature As DoubleStatus
        ReadOnly Property CarouselMonitor As CarouselMonitor
        ReadOnly Property CurrentBarcodeStr As StringStatus
        ReadOnly Property CurrentMHIRepetition As DoubleStatus
        ReadOnly Property CurrentRepetition As DoubleStatus
        ReadOnly Property CurrentSequenceRow As DoubleStatus
        ReadOnly Property CurrentVial As DoubleStatus
        ReadOnly Property CycleTime As DoubleStatus
        ReadOnly Property DeviceStatusStr As StringStatus
        ReadOnly Property InsertionLifterMonitor As DoubleStatus
        ReadOnly Property IsAutoRunning As BooleanStatus
        ReadOnly Property IsChangedVialRepetition As BooleanStatus
        ReadOnly Property IsControlledByDriver As BooleanStatus
        ReadOnly Property IsLoopEquilibration As BooleanStatus
        ReadOnly Property IsPreparing As BooleanStatus
        ReadOnly Property IsPressEquilibration As BooleanStatus
        ReadOnly Property IsSkippedVial As DoubleStatus
        ReadOnly Property IsStarting As BooleanStatus
        ReadOnly Property IsVialVenting As BooleanStatus
        ReadOnly Property IsWaitingForGCReady As BooleanStatus
        ReadOnly Property LastMissingVial As DoubleStatus
        ReadOnly Property PauseOptions As ChoiceParameter
        ReadOnly Property ProgressiveVialNumberInSequence As DoubleStatus
        ReadOnly Property SetAuxFlow As DoubleStatus
        ReadOnly Property SetCarrierFlow As DoubleIsReadyStatus
        ReadOnly Property SetCarrierPressure As DoubleIsReadyStatus
        ReadOnly Property SetLoopPressure As DoubleIsReadyStatus
        ReadOnly Property SetManifoldTemperature As DoubleIsReadyStatus
        ReadOnly Property SetOvenTemperature As DoubleIsReadyStatus
        ReadOnly Property SetTransferLineTemperature As DoubleIsReadyStatus
        ReadOnly Property TotalCycleTime As DoubleStatus
        ReadOnly Property TotalEquilibrationTime As DoubleStatus
        ReadOnly Property TotalInjectionTime As DoubleStatus
        ReadOnly Property TotalLoopEquilibrationTime As DoubleStatus
        ReadOnly Property TotalLoopFill As DoubleStatus
        ReadOnly Property TotalMHIRepetition As DoubleStatus
        ReadOnly Property TotalPressEquilibrationTime As DoubleStatus
        ReadOnly Property TotalPressurization As DoubleStatus
        ReadOnly Property TotalPurgeTime As DoubleStatus
        ReadOnly Property TotalVialVentingTime As DoubleStatus
    End Interface

    Public Interface Others
        ReadOnly Property BarcodeReading As BooleanParameter
        ReadOnly Property GcTime As DoubleParameter
        ReadOnly Property Vial As ChoiceParameter
    End Interface

    Public Interface Pressures
        ReadOnly Property AuxiliaryFlow As DoubleReadyParameter
        ReadOnly Property AuxiliaryMode As ChoiceParameter
        ReadOnly Property AuxiliaryPressure As DoubleParameter
        ReadOnly Property AuxiliaryTime As DoubleParameter
        ReadOnly Property AuxiliaryVolume As DoubleParameter
        ReadOnly Property PressureEquilibrationTime As DoubleParameter
    End Interface

    Public Interface Purge
        ReadOnly Property Time As DoubleParameter
        ReadOnly Property Flow As DoubleParameter
        ReadOnly Property TotalTime As DoubleParameter
    End Interface

    <ComImport, Guid("bd8d04ea-01e7-f063-6278-5f7f0ae1f80b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface RateTable
        Inherits IRateTable
    End Interface

    Public Interface SerialNumbers
        ReadOnly Property [As] As StringParameter
        ReadOnly Property Shs As StringParameter
    End Interface

    Public Interface Setup
        ReadOnly Property CarrierControl As ChoiceParameter
        ReadOnly Property EnableBarcode As BooleanParameter
        ReadOnly Property IsMasterASControl As BooleanParameter
        ReadOnly Property PressureUnit As ChoiceParameter
        ReadOnly Property RemoteLogicReady As ChoiceParameter
        ReadOnly Property RemoteLogicStartout As ChoiceParameter
        ReadOnly Property StrippingGas As ChoiceParameter
        ReadOnly Property TempConditioningTime As DoubleParameter
        ReadOnly Property TrayCapacity As ChoiceParameter
        ReadOnly Property LoopSize As ChoiceParameter
    End Interface

    Public Interface StringParameter
        Inherits IStringParameter
    End Interface

    Public Interface StringStatus
        Inherits IStringStatus
    End Interface

    Public Interface Temperatures
        ReadOnly Property ManifoldTemperature As DoubleReadyParameter
        ReadOnly Property ManifoldTemperatureEnable As BooleanParameter
        ReadOnly Property OvenTemperature As DoubleReadyParameter
        ReadOnly Property OvenTemperatureEnable As BooleanParameter
        ReadOnly Property TransferLineTemperature As DoubleReadyParameter
        ReadOnly Property TransferLineTemperatureEnable As BooleanParameter
    End Interface

    Public Interface _IAlarmManagerEvents_Event
        Event alarmsVectorChanged As _IAlarmManagerEvents_alarmsVectorChangedEventHandler
    End Interface

    Public Interface _IParameterEvents_Event
        Event valueChanged As _IParameterEvents_valueChangedEventHandler
    End Interface

End Namespace
