/*
 * Receives the server's replies on a queued WCF endpoint and turns each into a static event that
 * containers in the process subscribe to. Each operation first checks its payload. It then reads
 * the request id from ResponseContext.Current, so a subscriber can match it with the id the
 * request proxy returned. Finally it raises a completed or an error event, depending on whether an
 * ExceptionDetail arrived. Download replies are also written into the client storage folder before
 * the completion event fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// InstanceContextMode.Single makes one service object handle every incoming message; it holds
    /// no instance state, since all results leave through the static events.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DeviceUserControlResponseService : NetMsmqBindingHelper, IDeviceUserControlResponse
    {
        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public static event EventHandlerTemplate<string, UserControlAssemblySignature[]> ServerUserControlSignaturListSent = (e, filenames) => { };
        public static event EventHandlerTemplate<string> SendServerUserControlSignaturListError = e => { };
        public static event EventHandlerTemplate<string, string[]> DownloadDeviceUserControlsCompleted = (e, filenames) => { };
        public static event EventHandlerTemplate<string> DownloadDeviceUserControlsError = e => { };
        public static event EventHandlerTemplate<string, string[]> UserControlAssembliesValidationCompleted = (e, filenames) => { };
        public static event EventHandlerTemplate<string> UserControlAssembliesValidationError = e => { };
        public static event EventHandlerTemplate<string, string, string> ResponseRaised = (e, filenames, messages) => { };
        public static event EventHandlerTemplate<string> ResponseError = e => { };
        public static event EventHandlerTemplate<string, string> EventRaised = (e, filenames) => { };
        public static event EventHandlerTemplate<string, string> RegistrationConfirmed = (e, filenames) => { };
        public static event EventHandlerTemplate<string> RegistrationError = e => { };
        public static event EventHandlerTemplate<string, string> UnregistrationConfirmed = (e, filenames) => { };
        public static event EventHandlerTemplate<string> UnregistrationError = e => { };

        public DeviceUserControlResponseService()
        {
        }

        /// <summary>
        /// Resolves the name against the full storage folder and returns null unless the result
        /// still lies under it, compared case-insensitively. With storage C:\Plugins, "a.dll" gives
        /// C:\Plugins\a.dll. "..\b.dll" resolves to C:\b.dll, misses the prefix and yields null. A
        /// rooted name such as D:\x.dll is rejected the same way, because Path.Combine keeps the
        /// rooted part.
        /// </summary>
        private static string GetStoragePath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            var storage = NetMsmqBindingHelper.DefaultDeviceUserControlClientStorage;
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(storage) ? "." : storage);
            // The trailing separator stops a sibling folder such as C:\PluginsOld from passing the
            // prefix test for C:\Plugins.
            var prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(baseFull, fileName));
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            // The returned path is built from the configured storage value as given, not from the
            // full form used for the check.
            return Path.Combine(storage, fileName);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnEvent(string userControlIdentifier, string eventMessage, ExceptionDetail error)
        {
            // Events carry no request id. A missing identifier or message is dropped, and an event
            // that arrives with an error is dropped without raising anything.
            if (string.IsNullOrEmpty(eventMessage) || string.IsNullOrEmpty(userControlIdentifier))
            {
                return;
            }
            if (error == null)
            {
                EventRaised(userControlIdentifier, eventMessage);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnDownloadDeviceUserControls(UserControlAssembly[] userControlAssemblies, ExceptionDetail error)
        {
            // An empty reply raises the error event only when an error came with it; an empty
            // successful reply is ignored.
            if (userControlAssemblies == null || userControlAssemblies.Length == 0)
            {
                if (error != null)
                {
                    DownloadDeviceUserControlsError(ResponseContext.Current.RequestId);
                }
                return;
            }
            var identifiers = new List<string>();
            foreach (var item in userControlAssemblies)
            {
                var filePath = GetStoragePath(item.AssemblyName);
                // Names that fail the storage check are skipped, and their identifiers are left
                // out of the completion event.
                if (filePath == null)
                {
                    continue;
                }
                var fileLocked = false;
                if (File.Exists(filePath))
                {
                    // An existing copy is deleted first. If deletion throws, for instance because
                    // the file is open, the old copy stays and the new stream is not written, but
                    // the identifier is still reported below.
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch (Exception)
                    {
                        fileLocked = true;
                    }
                }
                if (fileLocked == false)
                {
                    FileSerializer.ToFile(filePath, item.Stream);
                    // The file's creation time is set to the CreationDate carried in the reply,
                    // not the time of writing.
                    File.SetCreationTime(filePath, item.CreationDate);
                }
                identifiers.Add(item.Identifier);
            }
            var requestId = ResponseContext.Current.RequestId;
            // Files are already written at this point, so an error reply still leaves them on
            // disk.
            if (error == null)
            {
                DownloadDeviceUserControlsCompleted(requestId, identifiers.ToArray());
            }
            else
            {
                DownloadDeviceUserControlsError(requestId);
            }
        }
        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnUserControlAssembliesValidated(string[] userControlIdentifiers, ExceptionDetail error)
        {
            if (userControlIdentifiers == null || userControlIdentifiers.Length == 0)
            {
                // An empty identifier list returns silently, even when an error accompanies it.
                return;
            }
            var requestId = ResponseContext.Current.RequestId;
            if (error == null)
            {
                UserControlAssembliesValidationCompleted(requestId, userControlIdentifiers);
            }
            else
            {
                UserControlAssembliesValidationError(requestId);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnResponseReceived(string userControlIdentifier, string eventMessage, ExceptionDetail error)
        {
            // Only the message is checked; the identifier is passed on as received, possibly null.
            if (string.IsNullOrEmpty(eventMessage))
            {
                return;
            }
            var requestId = ResponseContext.Current.RequestId;
            if (error == null)
            {
                ResponseRaised(requestId, userControlIdentifier, eventMessage);
            }
            else
            {
                ResponseError(requestId);
            }
        }
        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnSendServerUserControlSignaturList(UserControlAssemblySignature[] userControlAssemblySignatures, ExceptionDetail error)
        {
            // The same empty-payload rule as the download reply applies: the error event fires
            // only if an error was sent.
            if (userControlAssemblySignatures == null || userControlAssemblySignatures.Length == 0)
            {
                if (error != null)
                {
                    SendServerUserControlSignaturListError(ResponseContext.Current.RequestId);
                }
                return;
            }
            var requestId = ResponseContext.Current.RequestId;
            if (error == null)
            {
                ServerUserControlSignaturListSent(requestId, userControlAssemblySignatures);
            }
            else
            {
                SendServerUserControlSignaturListError(requestId);
            }
        }
        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnRegisetered(string clientId, ExceptionDetail error)
        {
            // Registration and unregistration replies return the client id; a missing id drops the
            // reply whether or not it carried an error.
            if (string.IsNullOrEmpty(clientId))
            {
                return;
            }
            var requestId = ResponseContext.Current.RequestId;
            if (error == null)
            {
                RegistrationConfirmed(requestId, clientId);
            }
            else
            {
                RegistrationError(requestId);
            }
        }
        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnUnregisetered(string clientId, ExceptionDetail error)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                return;
            }
            var requestId = ResponseContext.Current.RequestId;
            if (error == null)
            {
                UnregistrationConfirmed(requestId, clientId);
            }
            else
            {
                UnregistrationError(requestId);
            }
        }
    }
}
