' Stand-in for the library's COM device class: the TriPlus 300 HS itself, which this machine does not have. Every
' call fails as a COM call to an absent device would; the driver's demo mode (032 DemoMode) runs without it.
Imports System.Runtime.InteropServices

Namespace MasterSHSControlLib

    Public Class MasterDeviceClass
        Implements IMasterDevice

        Private Shared Function NoDevice() As COMException
            Return New COMException("No TriPlus 300 HS device is installed on this machine.")
        End Function

        Public Sub AbortAnalysis() Implements IMasterDevice.AbortAnalysis
            Throw NoDevice()
        End Sub
        Public ReadOnly Property AlarmManager As AlarmManager Implements IMasterDevice.AlarmManager
            Get
                Throw NoDevice()
            End Get
        End Property
        Public Property AutorunEnable As Boolean Implements IMasterDevice.AutorunEnable
            Get
                Throw NoDevice()
            End Get
            Set(value As Boolean)
                Throw NoDevice()
            End Set
        End Property
        Public Sub BeginDeviceSequence() Implements IMasterDevice.BeginDeviceSequence
            Throw NoDevice()
        End Sub
        Public Sub ClearQueueVial() Implements IMasterDevice.ClearQueueVial
            Throw NoDevice()
        End Sub
        Public Sub Connect(ByVal comType As CommunicationType) Implements IMasterDevice.Connect
            Throw NoDevice()
        End Sub
        Public Property DemoMode As Boolean Implements IMasterDevice.DemoMode
            Get
                Throw NoDevice()
            End Get
            Set(value As Boolean)
                Throw NoDevice()
            End Set
        End Property
        Public Sub Disconnect() Implements IMasterDevice.Disconnect
            Throw NoDevice()
        End Sub
        Public Sub EndCycleAnalysis() Implements IMasterDevice.EndCycleAnalysis
            Throw NoDevice()
        End Sub
        Public Sub EndDeviceSequence() Implements IMasterDevice.EndDeviceSequence
            Throw NoDevice()
        End Sub
        Public Function GetAnalysisState() As analysisStateConstants Implements IMasterDevice.GetAnalysisState
            Throw NoDevice()
        End Function
        Public Function GetMethodManagerCopy() As MethodManager Implements IMasterDevice.GetMethodManagerCopy
            Throw NoDevice()
        End Function
        Public Sub ChronosSyncInternalAnalysis(ByVal slot As Short) Implements IMasterDevice.ChronosSyncInternalAnalysis
            Throw NoDevice()
        End Sub
        Public ReadOnly Property IsBusy As Boolean Implements IMasterDevice.IsBusy
            Get
                Throw NoDevice()
            End Get
        End Property
        Public ReadOnly Property IsConnected As BooleanStatus Implements IMasterDevice.IsConnected
            Get
                Throw NoDevice()
            End Get
        End Property
        Public ReadOnly Property IsConnecting As Boolean Implements IMasterDevice.IsConnecting
            Get
                Throw NoDevice()
            End Get
        End Property
        Public ReadOnly Property IsUsbAvailable As Boolean Implements IMasterDevice.IsUsbAvailable
            Get
                Throw NoDevice()
            End Get
        End Property
        Public Property LockTouchInput As Boolean Implements IMasterDevice.LockTouchInput
            Get
                Throw NoDevice()
            End Get
            Set(value As Boolean)
                Throw NoDevice()
            End Set
        End Property
        Public ReadOnly Property Monitor As Monitor Implements IMasterDevice.Monitor
            Get
                Throw NoDevice()
            End Get
        End Property
        Public Sub OvenTemperatureSet(ByVal temperature As Integer) Implements IMasterDevice.OvenTemperatureSet
            Throw NoDevice()
        End Sub
        Public Sub PauseAnalysis() Implements IMasterDevice.PauseAnalysis
            Throw NoDevice()
        End Sub
        Public Sub QueueVial(ByVal vial As Short) Implements IMasterDevice.QueueVial
            Throw NoDevice()
        End Sub
        Public Sub ResumeAnalysis() Implements IMasterDevice.ResumeAnalysis
            Throw NoDevice()
        End Sub
        Public Sub SendMethod(ByVal methodManager As MethodManager) Implements IMasterDevice.SendMethod
            Throw NoDevice()
        End Sub
        Public ReadOnly Property Setup As Setup Implements IMasterDevice.Setup
            Get
                Throw NoDevice()
            End Get
        End Property
        Public Sub StartCustomAnalysis(ByVal repetitions As Short) Implements IMasterDevice.StartCustomAnalysis
            Throw NoDevice()
        End Sub
        Public Sub TransferLineTemperatureSet(ByVal temperature As Integer) Implements IMasterDevice.TransferLineTemperatureSet
            Throw NoDevice()
        End Sub
        Public Sub ValveTemperatureSet(ByVal temperature As Integer) Implements IMasterDevice.ValveTemperatureSet
            Throw NoDevice()
        End Sub
        Public ReadOnly Property ASMonitor As ASMonitor Implements IMasterDevice.ASMonitor
            Get
                Throw NoDevice()
            End Get
        End Property
        Public ReadOnly Property ASSetup As ASSetup Implements IMasterDevice.ASSetup
            Get
                Throw NoDevice()
            End Get
        End Property
        Public Sub AbortBakingAnalysis() Implements IMasterDevice.AbortBakingAnalysis
            Throw NoDevice()
        End Sub
        Public Sub CarouselMoveToInsertion(ByVal position As Short) Implements IMasterDevice.CarouselMoveToInsertion
            Throw NoDevice()
        End Sub
        Public Sub CarouselMoveToSampling(ByVal position As Short) Implements IMasterDevice.CarouselMoveToSampling
            Throw NoDevice()
        End Sub
        Public Sub CarouselShakingHigh() Implements IMasterDevice.CarouselShakingHigh
            Throw NoDevice()
        End Sub
        Public Sub CarouselShakingLow() Implements IMasterDevice.CarouselShakingLow
            Throw NoDevice()
        End Sub
        Public Sub CarouselShakingStop() Implements IMasterDevice.CarouselShakingStop
            Throw NoDevice()
        End Sub
        Public Sub ValvesLifterMask(ByVal openEv1 As Short, ByVal openEv2 As Short, ByVal openEv3 As Short, ByVal switchValveInj As Short, ByVal samplingLifter As Short, ByVal reset As Short, ByVal openEv4 As Short) Implements IMasterDevice.ValvesLifterMask
            Throw NoDevice()
        End Sub
        Public Function getCompatibilityReport(ByVal methodManager As MethodManager) As CompatibilityReport Implements IMasterDevice.getCompatibilityReport
            Throw NoDevice()
        End Function
        Public Sub ResumeFromActionPause(ByVal resumeType As Short) Implements IMasterDevice.ResumeFromActionPause
            Throw NoDevice()
        End Sub
        Public Sub SamplerMoveVialToOven(ByVal vial As Short) Implements IMasterDevice.SamplerMoveVialToOven
            Throw NoDevice()
        End Sub
        Public Sub SamplerMoveVialToTray(ByVal vial As Short) Implements IMasterDevice.SamplerMoveVialToTray
            Throw NoDevice()
        End Sub
        Public Sub SamplingLifterHigh() Implements IMasterDevice.SamplingLifterHigh
            Throw NoDevice()
        End Sub
        Public Sub SamplingLifterLow() Implements IMasterDevice.SamplingLifterLow
            Throw NoDevice()
        End Sub
        Public Sub StartAnalysis() Implements IMasterDevice.StartAnalysis
            Throw NoDevice()
        End Sub
        Public Sub StartLeakTest() Implements IMasterDevice.StartLeakTest
            Throw NoDevice()
        End Sub
        Public Sub StartVialAnalysis(ByVal targetVial As Short, ByVal currentRepetition As Short, ByVal firstVial As Short, ByVal lastVial As Short, ByVal repetitions As Short) Implements IMasterDevice.StartVialAnalysis
            Throw NoDevice()
        End Sub
        Public Sub StopLeakTest() Implements IMasterDevice.StopLeakTest
            Throw NoDevice()
        End Sub
        Public WriteOnly Property SupportPauseVial As Boolean Implements IMasterDevice.SupportPauseVial
            Set(value As Boolean)
                Throw NoDevice()
            End Set
        End Property
        Public WriteOnly Property SupportSkipVial As Boolean Implements IMasterDevice.SupportSkipVial
            Set(value As Boolean)
                Throw NoDevice()
            End Set
        End Property
        Public WriteOnly Property SupportSkipVialGCNotReady As Boolean Implements IMasterDevice.SupportSkipVialGCNotReady
            Set(value As Boolean)
                Throw NoDevice()
            End Set
        End Property
        Public WriteOnly Property SupportSkipVialLeakTestFailed As Boolean Implements IMasterDevice.SupportSkipVialLeakTestFailed
            Set(value As Boolean)
                Throw NoDevice()
            End Set
        End Property
        Public Sub MoveVialCommand(ByVal operationNumber As Short) Implements IMasterDevice.MoveVialCommand
            Throw NoDevice()
        End Sub
        Public Sub NewRow() Implements IMasterDevice.NewRow
            Throw NoDevice()
        End Sub
        Public Function GetUsbAvailable() As String() Implements IMasterDevice.GetUsbAvailable
            Throw NoDevice()
        End Function
        Public Sub InsertionLifterHigh() Implements IMasterDevice.InsertionLifterHigh
            Throw NoDevice()
        End Sub
        Public Sub InsertionLifterLow() Implements IMasterDevice.InsertionLifterLow
            Throw NoDevice()
        End Sub
        Public Function ConnectionErrorType() As ConnectionErrorConstants Implements IMasterDevice.ConnectionErrorType
            Throw NoDevice()
        End Function
        Public ReadOnly Property Diagnostic As Diagnostic Implements IMasterDevice.Diagnostic
            Get
                Throw NoDevice()
            End Get
        End Property
        Public Sub DisableGUIUpdate() Implements IMasterDevice.DisableGUIUpdate
            Throw NoDevice()
        End Sub
        Public Sub EnableGUIUpdate() Implements IMasterDevice.EnableGUIUpdate
            Throw NoDevice()
        End Sub
        Public Sub ExecuteReadVialBarcode(ByVal vial As Short) Implements IMasterDevice.ExecuteReadVialBarcode
            Throw NoDevice()
        End Sub
        Public Sub FixMethodManager(ByVal methodManager As MethodManager) Implements IMasterDevice.FixMethodManager
            Throw NoDevice()
        End Sub
        Public Function GetDefaultMethodManagerCopy() As MethodManager Implements IMasterDevice.GetDefaultMethodManagerCopy
            Throw NoDevice()
        End Function
        Public Sub SendSlotMethod(ByVal methodManager As MethodManager, ByVal vial As Short, ByVal slot As Short) Implements IMasterDevice.SendSlotMethod
            Throw NoDevice()
        End Sub
        Public Sub ChronosGCReady(ByVal ready As Boolean, ByVal hardwiredToDevice As Boolean) Implements IMasterDevice.ChronosGCReady
            Throw NoDevice()
        End Sub
        Public Sub ChronosManage(ByVal connected As Short) Implements IMasterDevice.ChronosManage
            Throw NoDevice()
        End Sub
        Public Sub ManageCarousel(ByVal vial As Short, ByVal slot As Short, ByVal vialType As Short, ByVal extractLifter As Boolean, ByVal startAnalysis As Boolean) Implements IMasterDevice.ManageCarousel
            Throw NoDevice()
        End Sub
        Public Property LogManager As LogManager Implements IMasterDevice.LogManager
            Get
                Throw NoDevice()
            End Get
            Set(value As LogManager)
                Throw NoDevice()
            End Set
        End Property
        Public Sub SetIpAddress(ByVal ipAddress As String) Implements IMasterDevice.SetIpAddress
            Throw NoDevice()
        End Sub
        Public Sub SetLanGatewayAddress(ByVal gw1 As Short, ByVal gw2 As Short, ByVal gw3 As Short, ByVal gw4 As Short) Implements IMasterDevice.SetLanGatewayAddress
            Throw NoDevice()
        End Sub
        Public Sub SetLanIPAddress(ByVal ip1 As Short, ByVal ip2 As Short, ByVal ip3 As Short, ByVal ip4 As Short) Implements IMasterDevice.SetLanIPAddress
            Throw NoDevice()
        End Sub
        Public Sub SetLanNetmaskAddress(ByVal nm1 As Short, ByVal nm2 As Short, ByVal nm3 As Short, ByVal nm4 As Short) Implements IMasterDevice.SetLanNetmaskAddress
            Throw NoDevice()
        End Sub
        Public Sub SetSerialPort(ByVal number As Short) Implements IMasterDevice.SetSerialPort
            Throw NoDevice()
        End Sub
        Public Sub SetUsbDevice(ByVal serialNumber As String) Implements IMasterDevice.SetUsbDevice
            Throw NoDevice()
        End Sub

    End Class

End Namespace
