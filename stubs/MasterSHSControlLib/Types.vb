' Stand-in for the enums, delegates and small types of MasterSHSControlLib that the TriPlus 300 HS driver (032) names.
Imports System.Runtime.InteropServices

Namespace MasterSHSControlLib

    Public Delegate Sub _IParameterEvents_valueChangedEventHandler()
    Public Delegate Sub _IAlarmManagerEvents_alarmsVectorChangedEventHandler()

    Public Enum CommunicationType
        SOCKET
        SERIAL
        USB
    End Enum

    Public Enum analysisStateConstants
        analysisStateNone
        analysisStateStartingAnalysis
        analysisStateAnalyze
    End Enum

    Public Enum CarouselSlotStepConstants
        cslIDLE
        csIdle
        csEquilibration
        csPressurization
        csPressEquilibration
        csLoopFill
        csLoopEquilibration
        csInjection
        csPurge
        csVialVenting
        csRetractVial
        csLeakTest
        TQVialEquilibrationStep
        TQVialPressurizationStep
        TQVialPressEquilibrationStep
        TQLoopFillStep
        TQLoopEquilibrationStep
        TQInjectionStep
        TQPurgeStep
        TQVialVentingStep
        TQVialRemovingVialStep
        TQVialEndStep
    End Enum

    Public Enum StatusErrorType
        Information
        StatusWorning
        ActionTimeOut
        HardwareFault
        HardwareError
    End Enum

    Public Enum RateTableColumns
        Rate
        Value
        Time
    End Enum

    Public Enum ConnectionErrorConstants
        NoError
        ConnectionFailed
    End Enum

    Public Enum BracketingType
        SEQUENTIAL
        SEAMLESS
    End Enum

    Public Enum InjectionModeConst
        Standard
        MHE
        MHI
    End Enum

    Public Enum InjectType
        UNIQUE
        MULTIPLE
    End Enum

    Public Enum LoopFillModes
        Time
        PressConstFlow
    End Enum

    ''' <summary>One alarm of the device's alarm list.</summary>
    Public Interface Alarm
        ReadOnly Property Timestamp As String
        ReadOnly Property Message As String
        ReadOnly Property Details As String
        ReadOnly Property AlarmType As StatusErrorType
    End Interface

    ''' <summary>The library's alarm class: an alarm with no text.</summary>
    Public Class AlarmClass
        Implements Alarm
        Public Overridable ReadOnly Property Timestamp As String = "" Implements Alarm.Timestamp
        Public Overridable ReadOnly Property Message As String = "" Implements Alarm.Message
        Public Overridable ReadOnly Property Details As String = "" Implements Alarm.Details
        Public Overridable ReadOnly Property AlarmType As StatusErrorType = StatusErrorType.Information Implements Alarm.AlarmType
    End Class

    Public Interface ASMethodManager
    End Interface

    Public Interface ASMonitor
    End Interface

    Public Interface ASSetup
    End Interface

    Public Interface LogManager
    End Interface

    Public Interface CompatibilityReport
    End Interface

End Namespace
