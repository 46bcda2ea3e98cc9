using System;

namespace Brimerel.TriPlus300HS.Device.SequenceManagerTools
{
    /// <summary>
    /// Event args containing the data for handling Idle Vial In Error.
    /// </summary>
    public class VialInErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorVialNumber">the Vial Number of the incoming Idle Error.</param>
        /// <param name="errorMessage">the message to display to the user.</param>
        public VialInErrorEventArgs(int errorVialNumber, string errorMessage)
        {
            // Both values are stored unchecked. The message may be null and the vial number may be
            // any int.
            ErrorVialNumber = errorVialNumber;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorVialNumber">the Vial Number of the incoming Idle Error.</param>
        /// <param name="errorMessage">the message to display to the user.</param>
        /// <param name="followUpMissingVialError">determines the Idle Vial error status.</param>
        public VialInErrorEventArgs(int errorVialNumber, string errorMessage, bool followUpMissingVialError)
            : this(errorVialNumber, errorMessage)
        {
            // Only this constructor sets the flag. With the two-argument form
            // FollowUpMissingVialError stays false, so a follow-up error is requested only when a
            // caller passes true.
            FollowUpMissingVialError = followUpMissingVialError;
        }

        /// <summary>Gets or sets the error message resulting from the connection with server.</summary>
        public string ErrorMessage { get; set; }

        /// <summary>Gets or sets the vial number causing the error.</summary>
        public int ErrorVialNumber { get; set; }

        /// <summary>Gets or sets the flag indicating whether followup error should be created.</summary>
        public bool FollowUpMissingVialError { get; set; }

    }
}
