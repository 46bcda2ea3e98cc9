// Stand-in for the Vanquish framework's ECommunicationResults: the outcome of a command, set from the device's reply.
// The parts spell the same outcome in many ways; the aliases share its value. Names that meet in one switch keep distinct values.
namespace Brimerel.Vanquish.Utils
{
    public enum ECommunicationResults
    {
        /// <summary>No reply yet.</summary>
        WaitForResponse = 0, WaitForFinalResponse = WaitForResponse, ExecutionStarted = WaitForResponse,
        /// <summary>Sent; the command is acknowledged and its final answer follows.</summary>
        RESULT_SEND_WITH_ANSWER = WaitForResponse, ECR_ResponseOK = WaitForResponse,
        /// <summary>"OK" or the echo of the value.</summary>
        Success = 1, OK = Success, Ok = Success, ResultOk = Success, RESULT_OK = Success, Good = Success, NoError = Success,
        ECR_Success = Success, ECR_Succeeded = Success, cmrOK = Success, CR_OK = Success, SUCCESS = Success,
        Done = Success, Completed = Success, Finished = Success, CallbackCalled = Success,
        /// <summary>"=." the device is busy.</summary>
        Busy = 2, BUSY = Busy, CR_BUSY = Busy, ResourceBusy = Busy, ECR_OtherCmdRunning = Busy,
        /// <summary>"=!" the device reports an error.</summary>
        Error = 3, RESULT_ERROR = Error, HasError = Error, ECR_ReceivedError = Error, cmrFAILURE = Error, ExecutionFailed = Error, CommandFailed = Error, ECR_Failed = Error, ERROR_CATCHED = Error,
        OnErrorState = Error, Rejected = Error, CommRejected = Error, Cm_ErrorCommand = Error, Warning = Error,
        /// <summary>The command is unknown to the device.</summary>
        InvalidCommand = 4, ParseError = InvalidCommand, ResponseFormat = InvalidCommand,
        /// <summary>An error of the firmware (the pump's "!" with a code).</summary>
        FirmwareError = 5, ECR_ReceivedErrorMessage = FirmwareError, FirmwareError_PossibleCritical = 6,
        /// <summary>No reply in time.</summary>
        TimeOut = 7, Timeout = TimeOut, ProtocolTimeout = TimeOut, CommTimeout = TimeOut, ErrorNoResponse = TimeOut,
        /// <summary>The link failed.</summary>
        CommunicationError = 8, CommError = CommunicationError, RESULT_FAILED = CommunicationError, CommunicationAbortedByDevice = CommunicationError, ErrorInternal = CommunicationError,
        ProtocolError = 9,
        /// <summary>The user cancelled the command on the device.</summary>
        ECR_ManualCancel = 10,
    }
}
