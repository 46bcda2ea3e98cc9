/*
 * A single-instance WCF service that answers device user control requests and pushes simulated
 * device events to registered containers. Register stores each caller's response address in a
 * static map keyed by container id. The two background threads and the inbox handler read that map
 * to find where to send events, and Unregister deletes the entry. Operations return nothing; each
 * one replies through a ResponseScope on the response contract. The constructor starts two threads
 * that wake about every five seconds and send timestamped events to every registered address,
 * until the shutdown event is signalled or the run flag is cleared. Items added to the inbox
 * collection are parsed as container messages, forwarded to their container's address, and then
 * removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Enterprise.Client;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// DeviceUserControlRequest service
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DeviceUserControlRequestService : NetMsmqBindingHelper, IDeviceUserControlRequest, IDisposable
    {
        /// <summary>
        /// Both threads are started by the parameterless constructor and joined by EndThreads.
        /// </summary>
        private readonly Thread _msSimulatorThread;
        private readonly Thread _autoSamplerThread;
        /// <summary>
        /// The loops read this only at the end of a pass. After it is cleared, a thread still
        /// finishes its current wait and, unless the shutdown event fires, sends one more round.
        /// </summary>
        private bool _runEventLoop;

        /// <summary>
        /// The map is static, so it is shared by every instance in the process. It maps container
        /// id to response address, and every access locks on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, string> MapResponseAddresses = new Dictionary<string, string>();
        /// <summary>
        /// Maps a container id to the file names that were last reported to it. In this file it is
        /// only written and removed.
        /// </summary>
        private static readonly Dictionary<string, List<string>> MapUserControlIdentifiers = new Dictionary<string, List<string>>();

        private readonly ObservableCollection<ClientRequest> _requestInbox;
        private readonly ObservableCollection<ClientRequest> _requestOutbox;
        /// <summary>
        /// Stays null when the parameterless constructor is used. WaitForShutdown handles that
        /// case.
        /// </summary>
        private readonly ManualResetEvent _shutdownEvent;

        /// <summary>
        /// A call with an empty id or an empty list does nothing, so an empty storage folder leaves
        /// an earlier list in place. A repeated id replaces the stored list.
        /// </summary>
        private static void RegisterUserControls(string userControlsContainerIdentifier,
                                                 List<string> userControlIdentifiers)
        {
            if (string.IsNullOrEmpty(userControlsContainerIdentifier) || userControlIdentifiers == null ||
                userControlIdentifiers.Count == 0)
            {
                return;
            }
            lock (MapUserControlIdentifiers)
            {
                if (!MapUserControlIdentifiers.ContainsKey(userControlsContainerIdentifier))
                {
                    MapUserControlIdentifiers.Add(userControlsContainerIdentifier, userControlIdentifiers);
                }
                else
                {
                    MapUserControlIdentifiers[userControlsContainerIdentifier] = userControlIdentifiers;
                }
            }
        }

        /// <summary>
        /// Does nothing for an empty id or an id that was never registered.
        /// </summary>
        private static void UnregisterUserControls(string userControlsContainerIdentifier)
        {
            if (string.IsNullOrEmpty(userControlsContainerIdentifier))
            {
                return;
            }
            lock (MapUserControlIdentifiers)
            {
                if (!MapUserControlIdentifiers.ContainsKey(userControlsContainerIdentifier))
                {
                    return;
                }
                MapUserControlIdentifiers.Remove(userControlsContainerIdentifier);
            }
        }

        /// <summary>
        /// Returns true only if the shutdown event is signalled within 5000 ms. With no event, it
        /// sleeps the full five seconds and returns false, so the loops then stop only through the
        /// run flag.
        /// </summary>
        private bool WaitForShutdown()
        {
            var shutdownEvent = _shutdownEvent;
            if (shutdownEvent == null)
            {
                Thread.Sleep(5000);
                return false;
            }
            return shutdownEvent.WaitOne(5000);
        }

        /// <summary>
        /// Uses the same lock as the writers. It returns false and a null address for an unknown
        /// container.
        /// </summary>
        private static bool TryGetResponseAddress(string containerId, out string responseAddress)
        {
            lock (MapResponseAddresses)
            {
                return MapResponseAddresses.TryGetValue(containerId, out responseAddress);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceUserControlRequestService(out ObservableCollection<ClientRequest> requestInbox,
                                               ObservableCollection<ClientRequest> requestOutbox,
                                               ManualResetEvent shutdownEvent)
            : this()
        {
            // The this() call runs first, so both threads are already running before the inbox and
            // the shutdown event are assigned. Until then, WaitForShutdown sees null and sleeps.
            // The handler is attached before the collection is handed out through the out
            // parameter, so no add is missed.
            _requestInbox = new ObservableCollection<ClientRequest>();
            _requestInbox.CollectionChanged += OnContainerRequestsReceived;
            requestInbox = _requestInbox;
            _requestOutbox = requestOutbox;
            _shutdownEvent = shutdownEvent;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceUserControlRequestService()
        {
            // Constructing the service through either constructor starts both threads at once.
            _msSimulatorThread = new Thread(UpdateMsSimulatorDeviceUserControl) {Name = "Update MS Simulator Device UserControl"};
            _autoSamplerThread = new Thread(UpdateAutoSamplerDeviceUserControl) {Name = "Update AutoSampler Device UserControl"};
            _runEventLoop = true;
            _msSimulatorThread.Start();
            _autoSamplerThread.Start();
        }


        ~DeviceUserControlRequestService()
        {
            Dispose(false);
        }

        #region UpdateAutoSamplerDeviceUserControlState

        /// <summary>
        /// Update ==
        /// </summary>
        private void UpdateAutoSamplerDeviceUserControl()
        {
            // Each pass waits up to five seconds and then sends one event per registered address.
            // The event holds four channel values, all set to the current time: at 14:03:27.46,
            // each value is "14:03:27.4". The map lock is held for the whole round of sends, so
            // Register, Unregister and inbox forwarding wait until the round ends.
            var currentMethod = MethodBase.GetCurrentMethod().ToString();
            Trace.WriteLine(string.Format("=== [{0}] Thread running ... ", currentMethod));
            do
            {
                if (WaitForShutdown()) 
                    break;
                 
                lock (MapResponseAddresses)
                {
                    // Select is lazy, so a new ChannelFactory is created for each entry as the
                    // loop reaches it: one factory per address per round.
                    foreach (var channel in MapResponseAddresses
                        .Select(pair =>
                                new ChannelFactory<IDeviceUserControlResponse>(DefaultBinding, 
                                                                               new EndpointAddress(pair.Value))))
                    {
                        var deviceUserControlEvent = new DeviceUserControlEvent("WpfDeviceAutoSampler.dll");
                        var now = DateTime.Now;
                        deviceUserControlEvent.Add("Channel1Value", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("Channel2Value", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("Channel3Value", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("Channel4Value", now.ToString("HH:mm:ss.f"));
                        try
                        {
                            channel.CreateChannel().OnEvent(
                                deviceUserControlEvent.DeviceUserControlId,
                                XmlDeviceUserControlEventHelper.CreateDeviceUserControlEvent(deviceUserControlEvent),
                                null);
                            // Closing the factory also closes the channel created from it.
                            channel.Close();
                        }
                        catch (Exception ex)
                        {
                            // A failed send aborts only this factory and logs the message, and the
                            // loop goes on to the next address. One unreachable container does not
                            // stop the others.
                            channel.Abort();
                            Trace.WriteLine(string.Format("=== [{0}] {1}", currentMethod, ex.Message));
                        }
                    }
                }

            } while (_runEventLoop);
        }

        #endregion

        #region UpdateMsSimulatorDeviceUserControl

        /// <summary>
        /// Update ==
        /// </summary>
        private void UpdateMsSimulatorDeviceUserControl()
        {
            // Runs the same cycle as the auto-sampler loop, but each event carries eight status
            // fields. Every field is set to the same "HH:mm:ss.f" timestamp.
            var currentMethod = MethodBase.GetCurrentMethod().ToString();
            Trace.WriteLine(string.Format("=== [{0}] Thread running ... ", currentMethod));
            do
            {
                if (WaitForShutdown()) 
                    break;

                lock (MapResponseAddresses)
                {
                    foreach (var channel in MapResponseAddresses
                        .Select(pair =>
                                new ChannelFactory<IDeviceUserControlResponse>(DefaultBinding,
                                                                               new EndpointAddress(pair.Value))))
                    {
                        var deviceUserControlEvent = new DeviceUserControlEvent("WpfDeviceStatus.dll");
                        var now = DateTime.Now;
                        deviceUserControlEvent.Add("StatusValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("ScanSpeedValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("FirstScanValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("LastScanValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("ScanValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("StartTimeValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("RealtimeElapsedValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("RepeatCountValue", now.ToString("HH:mm:ss.f"));
                        try
                        {
                            channel.CreateChannel().OnEvent(
                                deviceUserControlEvent.DeviceUserControlId,
                                XmlDeviceUserControlEventHelper.CreateDeviceUserControlEvent(deviceUserControlEvent),
                                null);
                            channel.Close();
                        }
                        catch (Exception ex)
                        {
                            channel.Abort();
                            Trace.WriteLine(string.Format("=== [{0}] {1}", currentMethod, ex.Message));
                        }
                    }
                }

            } while (_runEventLoop);
        }

        #endregion


        #region IDeviceUserControlRequest Members

        /// <summary>
        /// The Client request
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void ValidateUserControls(UserControlAssemblySignature[] userControlAssemblySignatures)
        {
            // The try block is empty, so exceptionDetail is always null. Every call gets a reply
            // with a null result and no error, whatever signatures are passed in.
            ExceptionDetail exceptionDetail = null;
            try
            {
            }
            finally
            {
                if (exceptionDetail == null)
                {
                    using (var responseScope = new ResponseScope<IDeviceUserControlResponse>(DefaultBinding))
                    {
                        responseScope.Response.OnUserControlAssembliesValidated(null, exceptionDetail);
                    }
                }
            }
        }

        /// <summary>
        /// The Client request
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Register(string userControlsContainerIdentifier)
        {
            // A message with no response context is dropped without a reply. A repeated container
            // id overwrites its address, so the most recent registration wins. A null id makes the
            // dictionary throw.
            var responseContext = ResponseContext.Current;
            if (responseContext == null)
            {
                return;
            }
            lock (MapResponseAddresses)
            {
                if (MapResponseAddresses.ContainsKey(userControlsContainerIdentifier))
                {
                    MapResponseAddresses[userControlsContainerIdentifier] = responseContext.ResponseAddress;
                }
                else
                {
                    MapResponseAddresses.Add(userControlsContainerIdentifier, responseContext.ResponseAddress);
                }
            }
        }

        /// <summary>
        /// The Client request
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Unregister(string userControlsContainerIdentifier)
        {
            // The address and the control list are removed under two separate locks. Between the
            // two steps, another thread can see the address already gone while the list is still
            // present.
            lock (MapResponseAddresses)
            {
                if (MapResponseAddresses.ContainsKey(userControlsContainerIdentifier))
                {
                    MapResponseAddresses.Remove(userControlsContainerIdentifier);
                }
            }
            UnregisterUserControls(userControlsContainerIdentifier);
        }

        /// <summary>
        /// The Client request
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void RequestServerUserControlSignatureList()
        {
            // Lists the top-level DLL files in the storage folder, finds which container the
            // caller is, and sends back a name, creation time and MD5 hash for each file. If the
            // folder is missing, the reply is a successful empty list. The three-letter pattern
            // "*.dll" also matches longer extensions that begin with ".dll".
            const string filter = "*.dll";
            ExceptionDetail exceptionDetail = null;
            var serverUserControlList = new List<UserControlAssemblySignature>();
            try
            {
                if (Directory.Exists(DefaultDeviceUserControlServerStorage))
                {
                    var localFiles = Directory.GetFiles(DefaultDeviceUserControlServerStorage, filter,
                                                                SearchOption.TopDirectoryOnly);
                    var responseContext = ResponseContext.Current;
                    var userControlsContainerIdentifier = string.Empty;
                    // Reverse lookup: the first container whose stored address equals the caller's
                    // address. If none matches, the id stays empty and the file names are not
                    // recorded.
                    lock (MapResponseAddresses)
                    {
                        foreach (var keyValuePair in MapResponseAddresses)
                        {
                            if (keyValuePair.Value.CompareTo(responseContext.ResponseAddress) != 0) continue;
                            userControlsContainerIdentifier = keyValuePair.Key;
                            break;
                        }
                    }
                    var userControlIds = new List<string>();
                    foreach (var localFile in localFiles)
                    {
                        if (!string.IsNullOrEmpty(Path.GetFileName(localFile)))
                        {
                            userControlIds.Add((Path.GetFileName(localFile)));
                        }
                    }
                    // The names are recorded only for a known caller with at least one file.
                    if (!string.IsNullOrEmpty(userControlsContainerIdentifier) && 0 < userControlIds.Count)
                    {
                        RegisterUserControls(userControlsContainerIdentifier, userControlIds);
                    }
                    // Reads and hashes each file in full. A locked or missing file throws, and
                    // then the reply carries the error.
                    serverUserControlList.AddRange(
                        localFiles.Select(filePath => new UserControlAssemblySignature
                                                          {
                                                              Identifier = Path.GetFileName(filePath),
                                                              CreationDate = File.GetCreationTime(filePath),
                                                              Md5Hash =
                                                                  SystemIdentityUtility.GetMd5Hash(
                                                                      FileSerializer.ToStream(filePath))
                                                          }));
                }
            }
            catch (Exception ex)
            {
                // On any error the caller gets a reply that carries the error instead of a list.
                exceptionDetail = new ExceptionDetail(ex);
            }
            finally
            {
                // Both branches open a fresh scope addressed to the caller. On success, an empty
                // folder gives an empty array, not null. On failure, the list is null and the
                // error is set.
                if (exceptionDetail == null)
                {
                    using (var responseScope = new ResponseScope<IDeviceUserControlResponse>(DefaultBinding))
                    {
                        responseScope.Response.OnSendServerUserControlSignaturList(serverUserControlList.ToArray(), null);
                    }
                }
                else
                {
                    using (var responseScope = new ResponseScope<IDeviceUserControlResponse>(DefaultBinding))
                    {
                        responseScope.Response.OnSendServerUserControlSignaturList(null, exceptionDetail);
                    }
                }
            }
        }

        /// <summary>
        /// The Client request
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void RequestDeviceUserControlsDownload(string[] userControlIdentifiers)
        {
            // Sends back the content of each top-level DLL whose exact file name appears in
            // userControlIdentifiers. Requested names with no matching file are left out without
            // any error. If the array is null, the lazy Where throws as soon as it checks the
            // first file, and the reply carries that error. With no files present, a null array
            // causes no error.
            const string filter = "*.dll";
            ExceptionDetail exceptionDetail = null;
            var userControls = new List<UserControlAssembly>();
            try
            {
                if (Directory.Exists(DefaultDeviceUserControlServerStorage))
                {
                    var localFiles = Directory.GetFiles(DefaultDeviceUserControlServerStorage, filter,
                                                        SearchOption.TopDirectoryOnly);
                    userControls.AddRange(
                        localFiles.Where(filePath => userControlIdentifiers.Contains(Path.GetFileName(filePath)))
                                  .Select(filePath => new UserControlAssembly
                                                          {
                                                              Identifier = Path.GetFileName(filePath),
                                                              AssemblyName = Path.GetFileName(filePath),
                                                              CreationDate = File.GetCreationTime(filePath),
                                                              Stream = FileSerializer.ToStream(filePath)
                                                          }));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a file that cannot be read, replaces the whole download
                // with an error. No partial list is sent.
                exceptionDetail = new ExceptionDetail(ex);
            }
            finally
            {
                if (exceptionDetail == null)
                {
                    using (var responseScope = new ResponseScope<IDeviceUserControlResponse>(DefaultBinding))
                    {
                        responseScope.Response.OnDownloadDeviceUserControls(userControls.ToArray(), null);
                    }
                }
                else
                {
                    using (var responseScope = new ResponseScope<IDeviceUserControlResponse>(DefaultBinding))
                    {
                        responseScope.Response.OnDownloadDeviceUserControls(null, exceptionDetail);
                    }
                }
            }
        }

        /// <summary>
        /// The Client request
        /// </summary>
        public void PublishEvent(string userControlIdentifier, string eventMessage)
        {
            // The event goes back to the client's response address, as its neighbours answer.
            using (var responseScope = new ResponseScope<IDeviceUserControlResponse>(DefaultBinding))
            {
                responseScope.Response.OnEvent(userControlIdentifier, eventMessage, null);
            }
        }

        /// <summary>
        /// The Client request
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Request(string userControlIdentifier, string requestMessage)
        {
            // The try block is empty, so the caller always gets its own request echoed back. For
            // example, Request("X", "ping") is answered with OnResponseReceived("X", "ping",
            // null).
            ExceptionDetail exceptionDetail = null;
            try
            {
            }
            finally
            {
                if (exceptionDetail == null)
                {
                    using (var responseScope = new ResponseScope<IDeviceUserControlResponse>(DefaultBinding))
                    {
                        responseScope.Response.OnResponseReceived(userControlIdentifier, requestMessage, null);
                    }
                }
            }
        }


        /// <summary>
        /// Only clears the run flag. It neither waits for the threads nor signals the shutdown
        /// event, so each thread ends after its current wait and at most one more round.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Both Dispose and the finalizer end up here. The only thing it does is clear the run
        /// flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _runEventLoop = false;
        }


        /// <summary>
        /// Blocks until both threads exit. The shutdown event is not signalled here, so each Join
        /// can take up to five seconds of waiting plus one final round of sends.
        /// </summary>
        public void EndThreads()
        {
            _runEventLoop = false;
            _msSimulatorThread.Join();
            _autoSamplerThread.Join();
        }

        #endregion

        #region OnContainerRequestsReceived

        /// <summary>
        /// Runs on the thread that adds to the inbox, during the add. Only Add actions are handled,
        /// so the Remove calls below raise an event that returns at once.
        /// </summary>
        private void OnContainerRequestsReceived(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            var processedList = new List<ClientRequest>();
            lock (_requestInbox)
            {
                foreach (var clientRequest in e.NewItems.Cast<ClientRequest>())
                {
                    // A request with no message is neither forwarded nor added to the removal
                    // list, so it stays in the inbox.
                    if (clientRequest.RequestMessage != null)
                    {
                        VIExtensionContainerMessage deviceContainerMessage = null;
                        try
                        {
                            // A body that does not parse leaves the message null. The request is
                            // then removed without being forwarded.
                            deviceContainerMessage =
                                (VIExtensionContainerMessage)
                                XmlSerializationHelper.FromXml(
                                    clientRequest.RequestMessage.MessageBody,
                                    typeof(VIExtensionContainerMessage));
                        }
                        catch (Exception)
                        {
                        }
                        string responseAddress = null;
                        // Forwarding needs four things: a parsed message, a non-empty container
                        // id, ControlsContainer among the receiver types, and a registered address
                        // for that container. Requests that fail any of these are still removed.
                        if (deviceContainerMessage != null 
                            && !string.IsNullOrEmpty(deviceContainerMessage.ContainerId)
                            && clientRequest.ReceiverTypes.Contains(PeerType.ControlsContainer)
                            && TryGetResponseAddress(deviceContainerMessage.ContainerId, out responseAddress))
                        {
                            var channel = new ChannelFactory<IDeviceUserControlResponse>(DefaultBinding,
                                new EndpointAddress(responseAddress));
                            // The event takes its id from the message's UserControlId and copies
                            // each parameter's name and value unchanged.
                            var deviceUserControlEvent =
                                new DeviceUserControlEvent(deviceContainerMessage.UserControlId);
                            foreach (
                                var parameter in
                                    deviceContainerMessage.Parameters)
                            {
                                deviceUserControlEvent.Add(parameter.Name, parameter.Value);
                            }

                            channel.CreateChannel().OnEvent(
                                deviceUserControlEvent.DeviceUserControlId,
                                XmlDeviceUserControlEventHelper.CreateDeviceUserControlEvent(
                                    deviceUserControlEvent),
                                null);
                            channel.Close();
                        }
                        processedList.Add(clientRequest);
                    }
                }
                // Removal waits until the loop over NewItems has finished, so the new items are
                // not changed while they are being read.
                foreach (var clientRequest in processedList)
                {
                    if (_requestInbox != null)
                    {
                        _requestInbox.Remove(clientRequest);
                    }
                }
            }
        }
        #endregion
    }
}
