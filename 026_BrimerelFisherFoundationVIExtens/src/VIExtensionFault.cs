/*
 * A serializable fault detail holding an integer error code, a message and a details string.
 * Construct builds one from an error category enum and an exception: the code is the enum's
 * numeric value, the message is the category's description, and the details combine the
 * exception's message and stack trace.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.VIExtension
{
    [DataContract]
    public sealed class VIExtensionFault
    {
        private const string ErrorFormat = "error: {0}, stack:{1}";

        public VIExtensionFault(int errorCode, string message, string details)
        {
            ErrorCode   = errorCode;
            Message     = message;
            Details     = details;
        }

        [DataMember]
        public int ErrorCode
        {
            get;
            set;
        }

        [DataMember]
        public string Message
        {
            get;
            set;
        }

        [DataMember]
        public string Details
        {
            get;
            set;
        }

        internal static VIExtensionFault Construct(VIExtensionErrorCategory errorCategory, Exception error)
        {
            // The category's description is its CustomizedDescription text, or the member name if
            // it has none.
            return new VIExtensionFault((int)errorCategory, CustomizedDescriptionAttribute.GetDescription(errorCategory), FormatDetails(error));
        }

        private static string FormatDetails(Exception error)
        {
            // An exception that was created but never thrown has a null StackTrace, which
            // String.Format renders as empty, giving e.g. "error: boom, stack:".
            return String.Format(CultureInfo.InvariantCulture, ErrorFormat, error.Message, error.StackTrace);
        }
    }
}
