/*
 * Error codes for the serial-port link, covering port opening, sending, timeouts, header and body
 * reception, checksum checks, index and sample-count range checks, and commands the device rejects
 * or cannot perform. Err_NoError is 0, and each later code counts up by one, ending at 17.
 */
namespace Mivotor.ELS2100Driver
{
    internal enum ComError : int
    {
        Err_NoError = 0,
        Err_PortReceivesUnexpectedData = 1,
        Err_PortTransmittionFailed = 2,
        Err_PortTransmittionTransmittionTooSlow = 3,
        Err_TimeoutWhileWaitingForCommandResponse = 4,
        Err_HeaderCouldNotBeReceived = 5,
        Err_HeaderMismatch = 6,
        Err_IncorrectHeaderLength = 7,
        Err_BodyCouldNotBeReceived = 8,
        Err_CheckSumMismatch = 9,
        Err_ComPortCouldNotBeOpened = 10,
        Err_InitialCommunicationStringFailed = 11,
        Err_TooManySubsequentCommunicationErrors = 12,
        Err_IdxOutOfRange = 13,
        Err_NoOfSamplesOutOfRange = 14,
        Err_UnrecognizedCommand = 15,
        Err_CommandCannotBePerformed = 16,
        Err_PortException = 17,
    }
}
