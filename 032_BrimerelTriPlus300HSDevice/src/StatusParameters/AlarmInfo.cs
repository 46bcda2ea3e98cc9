using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Device.Properties;

namespace Brimerel.TriPlus300HS.Device.StatusParameters
{
    /// <summary>
    /// Alarm information class
    /// </summary>
    public class AlarmInfo
    {
        /// <summary>
        /// Gets alarm description
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets alarm level
        /// </summary>
        public AuditLevel AuditLevel { get; private set; }

        /// <summary>
        /// Gets alarm main message
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the time stamp of the alarm message.
        /// </summary>
        public string TimeStamp { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Alarm message</param>
        /// <param name="description">Alarm description</param>
        /// <param name="level">Alarm level</param>
        public AlarmInfo(string message, string description, AuditLevel level)
            : this($"{DateTime.Now.ToShortTimeString()} (Default)", message, description, level)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeStamp">The time stamp of the alarm message.</param>
        /// <param name="message">Alarm message</param>
        /// <param name="description">Alarm description</param>
        /// <param name="level">Alarm level</param>
        public AlarmInfo(string timeStamp, string message, string description, AuditLevel level)
        {
            // The time stamp is stored as given. The three-argument constructor passes the short
            // local time with " (Default)" appended, for example "14:05 (Default)".
            TimeStamp = timeStamp;
            Description = description;
            Message = message;
            AuditLevel = level;
        }

        /// <summary>
        /// Gets the complete audit trail message corresponding to the current alarm.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string GetAuditTrailMessage()
        {
            // A null or empty description selects the EmptyAlarmMessage format, which receives
            // only the message and a line break. Otherwise the description is passed after the
            // line break. Both formats use the current culture.
            if (string.IsNullOrEmpty(Description) == true)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.EmptyAlarmMessage, Message, Environment.NewLine);
            }

            return string.Format(CultureInfo.CurrentCulture, Resources.AlarmMessage, Message, Environment.NewLine, Description);
        }
    }
}
