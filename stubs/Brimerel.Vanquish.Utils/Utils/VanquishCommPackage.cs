// Stand-in for the Vanquish framework's command package: what is sent ("ID" or "ID=value"), and the reply, parsed
// ("OK" / echo: Success, "=." Busy, "=!" Error, "~" unsolicited status, "@" data package).
using System;
using System.Globalization;

namespace Brimerel.Vanquish.Utils
{
    public delegate void VanquishCommandCallback(VanquishCommPackage package);

    public class VanquishCommPackage
    {
        private string m_Response;
        private char[] m_DataPackage;

        /// <summary>An unsolicited package (the device sends it on its own).</summary>
        public VanquishCommPackage()
        {
        }

        public VanquishCommPackage(string id) : this(id, (VanquishCommandCallback)null)
        {
        }

        public VanquishCommPackage(string id, VanquishCommandCallback callback)
        {
            SendString = id;
            int equals = id.IndexOf('=');
            ID = (equals < 0 ? id : id.Substring(0, equals)).Trim();
            Value = equals < 0 ? null : id.Substring(equals + 1);
            Callback = callback;
        }

        public VanquishCommPackage(string id, int value) : this(id, value, null)
        {
        }

        public VanquishCommPackage(string id, int value, VanquishCommandCallback callback)
            : this(id, value.ToString(CultureInfo.InvariantCulture), callback)
        {
        }

        public VanquishCommPackage(string id, string value) : this(id, value, null)
        {
        }

        public VanquishCommPackage(string id, string value, VanquishCommandCallback callback)
            : this(id + "=" + value, callback)
        {
        }

        /// <summary>A copy to send again.</summary>
        public VanquishCommPackage(VanquishCommPackage package)
        {
            SendString = package.SendString;
            ID = package.ID;
            Value = package.Value;
            Callback = package.Callback;
            CustomData = package.CustomData;
        }

        public string ID { get; set; }
        public string Value { get; set; }
        public string SendString { get; set; }
        public VanquishCommandCallback Callback { get; set; }
        public object CustomData { get; set; }
        public ECommunicationResults Result { get; set; }
        /// <summary>Prefix of the reply that names the command it answers (this link sends no index).</summary>
        public string CommandIndexStr { get { return ""; } }
        public bool IsUnsolicited { get { return SendString == null; } }
        public bool IsBinary { get { return m_DataPackage != null; } }
        public bool HasResponse { get { return m_Response != null; } }

        /// <summary>A data package as received ('@', a 3-character channel ID, ...; the text is also its Response).</summary>
        public char[] DataPackage
        {
            get { return m_DataPackage; }
            set
            {
                m_DataPackage = value;
                m_Response = value == null ? null : new string(value);
                Result = ECommunicationResults.Success;
            }
        }

        /// <summary>The reply; setting it parses it and sets Result (and the ID of an unsolicited status).</summary>
        public string Response
        {
            get { return m_Response; }
            set
            {
                m_Response = value == null ? null : value.TrimEnd('\n', '\r');
                Result = Parse(m_Response);
                if (IsUnsolicited && m_Response != null && m_Response.StartsWith("~"))
                {
                    int equals = m_Response.IndexOf('=');
                    ID = equals < 0 ? m_Response.Substring(1) : m_Response.Substring(1, equals - 1);
                    Value = equals < 0 ? null : m_Response.Substring(equals + 1);
                }
            }
        }

        private static ECommunicationResults Parse(string response)
        {
            if (response == null)
                return ECommunicationResults.WaitForResponse;
            int equals = response.IndexOf('=');
            string value = equals < 0 ? response : response.Substring(equals + 1);
            if (value.StartsWith("!"))
                return ECommunicationResults.Error;
            if (value == ".")
                return ECommunicationResults.Busy;
            if (value == "?")
                return ECommunicationResults.InvalidCommand;
            return ECommunicationResults.Success;
        }

        /// <summary>True for a status of the device property `property` ("~property=..." or "property=...").</summary>
        public bool IsStatusFromProperty(string property)
        {
            if (m_Response == null || string.IsNullOrEmpty(property))
                return false;
            string text = m_Response.StartsWith("~") ? m_Response.Substring(1) : m_Response;
            return text == property || text.StartsWith(property + "=", StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return SendString ?? m_Response;
        }
    }
}
