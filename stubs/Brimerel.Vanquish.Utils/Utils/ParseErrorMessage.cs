// Stand-in for the Vanquish framework's message parser: "[~]Name=!source,level,code[,"text"]" to an audit-trail entry
// (the device's own text, else the text of the driver's firmware error list "Firmware_ErrorCode_<code>").
using System;
using System.Resources;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils
{
    public static class ParseErrorMessage
    {
        public static bool ParseMessage(string response, ResourceManager errorList, out string message, out string source, out AuditLevel level)
        {
            message = null;
            source = null;
            level = AuditLevel.Normal;
            if (string.IsNullOrEmpty(response))
                return false;
            int start = response.IndexOf("=!", StringComparison.Ordinal);
            if (start < 0)
                return false;
            string[] fields = SplitFields(response.Substring(start + 2));
            if (fields.Length < 3)
                return false;
            source = fields[0];
            int severity, code;
            if (!int.TryParse(fields[1], out severity) || !int.TryParse(fields[2], out code))
                return false;
            level = severity <= 0 ? AuditLevel.Normal : severity == 1 ? AuditLevel.Warning : AuditLevel.Error;
            string text = fields.Length > 3 ? fields[3] : null;
            if (string.IsNullOrEmpty(text) && errorList != null)
            {
                try { text = errorList.GetString("Firmware_ErrorCode_" + code); }
                catch (MissingManifestResourceException) { }
            }
            if (string.IsNullOrEmpty(text))
                text = "Code " + code + ".";
            message = text;
            return true;
        }

        /// <summary>The code, text and level of a device message.</summary>
        public static bool GetErrorMessageInfo(string response, out int errorID, out string message, out AuditLevel level)
        {
            string source;
            errorID = 0;
            if (!ParseMessage(response, null, out message, out source, out level))
                return false;
            string[] fields = SplitFields(response.Substring(response.IndexOf("=!", StringComparison.Ordinal) + 2));
            int.TryParse(fields[2], out errorID);
            return true;
        }

        /// <summary>Writes a device message to the audit trail of the device it comes from.</summary>
        public static void ParseAndWriteMessage(IVanquish_CommunicationLink link, string response)
        {
            string message, source;
            AuditLevel level;
            if (!ParseMessage(response, link.FirmwareErrorList, out message, out source, out level))
            {
                link.DDKMainDevice.AuditMessage(AuditLevel.Warning, response);
                return;
            }
            IDevice device = link.GetDeviceFromSource(source) ?? link.DDKMainDevice;
            device.AuditMessage(level, link.GetPrefixFromSource(source) + message);
        }

        /// <summary>"~ErrorLog=n,...,source,level,code,"text"": an entry of the device's error log.</summary>
        public static void ParseAndWriteErrorLogEntry(IVanquish_CommunicationLink link, string response)
        {
            WriteLogEntry(link, response, "Error log");
        }

        public static void ParseAndWriteExceptionLogEntry(IVanquish_CommunicationLink link, string response)
        {
            WriteLogEntry(link, response, "Exception log");
        }

        private static void WriteLogEntry(IVanquish_CommunicationLink link, string response, string kind)
        {
            int equals = response.IndexOf('=');
            string[] fields = SplitFields(equals < 0 ? response : response.Substring(equals + 1));
            string text = fields.Length > 0 ? fields[fields.Length - 1] : response;
            link.DDKMainDevice.AuditMessage(AuditLevel.Normal, kind + ": " + text);
        }

        /// <summary>Comma-separated fields; a quoted field keeps its commas and loses its quotes.</summary>
        private static string[] SplitFields(string text)
        {
            System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
            System.Text.StringBuilder field = new System.Text.StringBuilder();
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '"')
                    quoted = !quoted;
                else if (c == ',' && !quoted)
                {
                    fields.Add(field.ToString().Trim());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString().Trim());
            return fields.ToArray();
        }
    }
}
