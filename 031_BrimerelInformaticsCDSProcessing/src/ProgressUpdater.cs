using System;
using System.Diagnostics;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
    /// <summary>
    /// Allows for code in this project to send progress messages back to the GUI client
    /// </summary>
    public static class ProgressUpdater
    {
        /// <summary>
        /// Event raised when progress messages should be displayed in the GUI.
        /// </summary>
        public static event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        /// <summary>
        /// Allow the product that uses this library to choose what types of messages are emitted
        /// </summary>
        private static uint _optionsFlags;

        /// <summary>
        /// The MessageType flags are stored in a uint
        /// On setting we want to update the report levels for 
        /// invoking messages to the UI.
        /// </summary>
        public static uint Options
        {
            get
            {
                return _optionsFlags;
            }
            set
            {
                _optionsFlags = value;

                // Options is the only place these flags are recomputed. Assigning DebugNeeded,
                // TraceNeeded or VerboseNeeded directly later does not change Options. For
                // example, Options = 0x05 turns on Verbose and Trace and leaves Debug off.
                DebugNeeded = (_optionsFlags & (uint)UpdateFlags.Debug) == (uint)UpdateFlags.Debug;
                TraceNeeded = (_optionsFlags & (uint)UpdateFlags.Trace) == (uint)UpdateFlags.Trace;
                VerboseNeeded = (_optionsFlags & (uint)UpdateFlags.Verbose) == (uint)UpdateFlags.Verbose;

            }
        }

        /// <summary>
        /// Set to true if debug message are required. 
        /// </summary>
        public static bool DebugNeeded {get; set;}

        /// <summary>
        /// Set to true if more verbose messages are required. 
        /// </summary>
        public static bool VerboseNeeded { get; set; }

        /// <summary>
        /// Set to true if more trace messages are required
        /// </summary>
        public static bool TraceNeeded { get; set; }

        /// <summary>
        /// Create and fire an event to notify the GUI that a message should be displayed.
        /// Note the updatetype can be overriden by the updateflags with Debug having a
        /// higher level than warnings or messages and verbose having a higher lever than
        /// debug messages. Obviously error messages will always be shown
        /// </summary>
        /// <param name="message">The message to be displayed</param>
        /// <param name="updateType">message, warning or error</param>
        /// <param name="updateFlags"></param>
        public static void UpdateProgress(string message, UpdateType updateType = UpdateType.Message, UpdateFlags updateFlags = UpdateFlags.None)
        {
            // Copying the delegate first means a handler removed by another thread between the
            // null check and the call cannot leave a null to invoke.
            EventHandler<ProgressUpdatedEventArgs> handler = ProgressUpdated;
            if (handler != null)
            {
                ProgressUpdatedEventArgs args = new ProgressUpdatedEventArgs
                    {
                        Message = message,UpdateType = updateType,UpdateFlags = updateFlags
                    };
                // Sender is null because the class is static. No filtering happens here: every
                // message is raised, and subscribers are expected to call UpdateNeeded to drop the
                // ones that were not requested.
                handler(null, args);
            }
        }

        #region Nested type: ProgressUpdatedEventArgs

        /// <summary>
        /// used to create event arguments for progress messages that can then
        /// selectively be included or excluded in the GUI .
        /// </summary>
        public class ProgressUpdatedEventArgs : EventArgs
        {
            /// <summary>
            /// enumerated type to indicate if an Error has occurred, a message or warning should be shown to the user.
            /// </summary>
            public UpdateType UpdateType { get; set; }
            /// <summary>
            /// Message to be displayed
            /// </summary>
            public String Message { get; set; }
            /// <summary>
            /// Provides optional data related to the message such as file and line number.
            /// </summary>
            public UpdateFlags UpdateFlags { get; set; }
        }
        #endregion


        /// <summary>
        /// Allow the operator to choose the level of updates that are provided by the instrument processes.
        /// Note higher options which provide more details have a lower flag so binary ORing of the flags can be performed 
        /// to choose detailed information or high level information only.
        /// </summary>
        [Flags]
        public enum UpdateFlags : int
        {
            /// <summary>
            /// Each value must stay a single distinct bit, because the Options setter and
            /// UpdateNeeded test them by masking. Options is a uint, so the values are cast when
            /// compared.
            /// </summary>
            None    = 0,
            Verbose = 0x01,
            Debug   = 0x02,
            Trace   = 0x04
        }
        /// <summary>
        /// used to determine how the progress update message should be displayed in the UI
        /// </summary>
        public enum UpdateType
        {
            Message = 0,
            Warning,
            Error
        };

        /// <summary>
        /// This module is initialised with Verbose Off (Or we want this to be the case) and therefore the
        /// backwards compatible message is show which is that method is complete.
        /// 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="updateFlags"></param>
        public static void ShowMessage(string message, UpdateFlags updateFlags = UpdateFlags.None)
        {
            UpdateProgress (message, UpdateType.Message, updateFlags);
        }

        /// <summary>
        /// Flag a warning message
        /// </summary>
        /// <param name="message"></param>
        public static void ShowWarning(string message)
        {
            // Warnings carry no flags, and UpdateNeeded never filters them.
            UpdateProgress(message, UpdateType.Warning);
        }

        /// <summary>
        /// Trace messages are printed to progress as a call is invoked
        /// for tracing and flow checking parameters.
        /// </summary>
        /// <param name="methodName"></param>
        public static void Trace(string methodName)
        {
            // This is checked before the string is built, so nothing is allocated when tracing is
            // off. UpdateNeeded would drop the message anyway.
            if (TraceNeeded)
            {
                string traceMessage = ">> "+methodName;
                ShowMessage(traceMessage,UpdateFlags.Trace);
            }
        }
        /// <summary>
        /// Check if an update has to be sent , either Progress.Debug() or Progress.Verbose() has has been called
        /// to show more detailed diagnostics messages.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static bool UpdateNeeded(ProgressUpdatedEventArgs args)
        {
            bool messageToBeShown = false;
            // Null arguments yield false, so nothing is shown.
            if (args != null)
            {
                //Assume message will be shown
                messageToBeShown = true;
                //Only plain messages are filtered; warnings and errors are shown irrespective of trace/debug/verbose flags.
                if (args.UpdateType == UpdateType.Message)
                {
                    bool debug = args.UpdateFlags.HasFlag(UpdateFlags.Debug);
                    bool trace = args.UpdateFlags.HasFlag(UpdateFlags.Trace);
                    bool verbose = args.UpdateFlags.HasFlag(UpdateFlags.Verbose);
                   
                    // Messages with UpdateFlags.None are always shown. With several flags, one
                    // enabled level is enough: Debug | Trace is shown when only TraceNeeded is
                    // true.
                    if (debug || trace || verbose)
                    {
                        // Check if the client has requested Debugs
                        messageToBeShown = (debug && DebugNeeded) || (trace && TraceNeeded)
                           || (verbose && VerboseNeeded);
                    }
                }
            }
            return messageToBeShown;
        }
    };
}
