/*
 * Runs the client side of a plugin exchange with a remote server. It opens a private message queue
 * for replies, registers with the server and drives the fetching, storing and loading of device
 * user controls. Construction subscribes to the response service's static events. The server's
 * signature list then leads to a download request, and the download completion loads each plugin.
 * Each value a plugin commits is sent as a request, and the reply is applied back to that plugin's
 * properties. Because the events are static, every container in the process sees every reply; only
 * commit replies are filtered, through the pending ids in _requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Windows;
using System.Windows.Controls;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    public class DeviceUserControlsContainer : IDisposable
    {
        /// <summary>
        /// Identifies this container to the server in Register and Unregister.
        /// </summary>
        private readonly string _containerId = Guid.NewGuid().ToString();
        private readonly ServiceHost _hostIDeviceControlEvent;
        private readonly DeviceUserControlRequestServiceProxy _deviceUserControlRequestServiceProxy;
        /// <summary>
        /// Maps pending request ids to the user control that committed the value; an entry is
        /// removed when its reply arrives.
        /// </summary>
        private readonly Dictionary<string, string> _requests = new Dictionary<string, string>();
        DeviceUserControlPlugins _userControlPlugins;
        private readonly string _eventUriString;

        public Dictionary<string, UserControl> UserControlsMapping
        {
            get { return _userControlPlugins.UserControlsMapping; }
        }

        /// <summary>
        /// Reports zero when the container was built without a server address and so has no plugin
        /// set.
        /// </summary>
        public int ControlCount
        {
            get
            {
                if (_userControlPlugins == null)
                {
                    return 0;
                }
                return _userControlPlugins.Count;
            }
        }

        public static event EventHandlerTemplate OnDownloadCompleted = () => { };

        public void Clear()
        {
            if (_userControlPlugins == null)
            {
                return;
            }
            _userControlPlugins.Clear();
        }

        public UserControl SelectControl(string name)
        {
            if (_userControlPlugins == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            return _userControlPlugins.SelectControl(name);
        }

        /// <summary>
        /// Undoes construction: detaches the static handlers, closes the host, unregisters this
        /// container with the server and deletes the reply queue.
        /// </summary>
        public void Close()
        {
            DeviceUserControlResponseService.ServerUserControlSignaturListSent -= OnUserControlSignaturListReceivedByServer;
            DeviceUserControlResponseService.DownloadDeviceUserControlsCompleted -= OnDeviceUserControlsDownloadCompleted;
            DeviceUserControlResponseService.ResponseRaised -= OnResponseRaised;
            DeviceUserControlResponseService.EventRaised -= OnEventRaised;
            if (_hostIDeviceControlEvent != null)
            {
                _hostIDeviceControlEvent.Close();
            }
            if (_deviceUserControlRequestServiceProxy != null)
            {
                _deviceUserControlRequestServiceProxy.Unregister(_containerId);
            }
            if (!string.IsNullOrEmpty(_eventUriString))
            {
                NetMsmqServiceHelper.DeleteQueue(new Uri(_eventUriString));
            }
        }

        public DeviceUserControlRequestServiceProxy Proxy
        {
            get { return _deviceUserControlRequestServiceProxy; }
        }

        public string IpAddressOnThisMachine
        {
            get { return SystemIdentityUtility.IpAddressOnThisMachine; }
        }

        /// <summary>
        /// An empty address returns before anything is set up, leaving the host, proxy, queue
        /// address and plugin set null; the null checks in Close, Clear, SelectControl and
        /// ControlCount cover that case.
        /// </summary>
        public DeviceUserControlsContainer(string remoteServerIpAddress)
        {
            if (string.IsNullOrEmpty(remoteServerIpAddress))
            {
                return;
            }
            _userControlPlugins = new DeviceUserControlPlugins();
            _hostIDeviceControlEvent = new ServiceHost(typeof(DeviceUserControlResponseService));
            var responseServiceIdentifier = Guid.NewGuid();
            // Each container gets its own private queue named by a new GUID under this machine's
            // IP address.
            _eventUriString = string.Format("net.msmq://{0}/private/{1}", SystemIdentityUtility.IpAddressOnThisMachine, responseServiceIdentifier);
            _hostIDeviceControlEvent.AddServiceEndpoint(typeof(IDeviceUserControlResponse), NetMsmqBindingHelper.DefaultBinding, new Uri(_eventUriString));
            foreach (var serviceEndpoint in _hostIDeviceControlEvent.Description.Endpoints)
            {
                NetMsmqServiceHelper.VerifyQueue(serviceEndpoint);
            }

            // Handlers are attached before the host opens and before any request is sent, so an
            // immediate reply still finds a subscriber.
            DeviceUserControlResponseService.ServerUserControlSignaturListSent += OnUserControlSignaturListReceivedByServer;
            DeviceUserControlResponseService.DownloadDeviceUserControlsCompleted += OnDeviceUserControlsDownloadCompleted;
            DeviceUserControlResponseService.ResponseRaised += OnResponseRaised;
            DeviceUserControlResponseService.EventRaised += OnEventRaised;
            _hostIDeviceControlEvent.Open();

            _deviceUserControlRequestServiceProxy = new DeviceUserControlRequestServiceProxy(
                _eventUriString,
                NetMsmqBindingHelper.DefaultBinding,
                new EndpointAddress(NetMsmqBindingHelper.GetDeviceUserControlRemoteServerUriString(remoteServerIpAddress)));
            // Register followed by the signature list request starts the chain: the list reply
            // triggers the download request, and the download reply loads the plugins.
            _deviceUserControlRequestServiceProxy.Register(_containerId);
            _deviceUserControlRequestServiceProxy.RequestServerUserControlSignatureList();
        }

        /// <summary>
        /// Applies a reply to a committed value. An id not found in _requests, such as one sent by
        /// another container, is ignored. The id is removed before the properties are set, so a
        /// repeated delivery is applied once.
        /// </summary>
        public void OnResponseRaised(string requestId, string userControlIdentifier, string responseMessage)
        {
            if (_userControlPlugins.Count == 0)
            {
                return;
            }
            if (_requests.ContainsKey(requestId) == false)
            {
                return;
            }
            _requests.Remove(requestId);
            var pluginData = _userControlPlugins.SelectPluginData(userControlIdentifier);
            var responseHelper = new XmlDeviceUserControlEventHelper(responseMessage);
            if (responseHelper.EventProperties == null || responseHelper.EventProperties.Count <= 0)
            {
                return;
            }
            foreach (var item in responseHelper.EventProperties)
            {
                pluginData.SetPropertyValue(item.Key, item.Value);
            }
        }

        /// <summary>
        /// The request id is not checked, so any download completion in the process reloads this
        /// container. An existing plugin set is cleared first, and each identifier is used as a
        /// file name under the storage folder; names that resolve outside it are skipped.
        /// </summary>
        public void OnDeviceUserControlsDownloadCompleted(string requestId, string[] userControlIdentifiers)
        {
            if (userControlIdentifiers == null || userControlIdentifiers.Length == 0)
            {
                return;
            }
            if (_userControlPlugins == null)
            {
                _userControlPlugins = new DeviceUserControlPlugins();
            }
            else
            {
                _userControlPlugins.Clear();
            }
            foreach (var item in userControlIdentifiers)
            {
                var pluginPath = GetStoragePath(item);
                if (pluginPath == null)
                {
                    continue;
                }
                _userControlPlugins.LoadPlugin(item, pluginPath);
            }
            // Removing the handler before adding it keeps a single subscription even though this
            // method runs on every download.
            _userControlPlugins.NotifyCommitValueChanged -= OnDeviceUserControlCommitValueChanged;
            _userControlPlugins.NotifyCommitValueChanged += OnDeviceUserControlCommitValueChanged;

            // OnDownloadCompleted is static, so every subscriber in the process is told, not only
            // the owner of this container.
            if (OnDownloadCompleted != null)
            {
                OnDownloadCompleted();
            }
        }

        /// <summary>
        /// Unsolicited events are not matched to any request; their properties go straight to the
        /// plugin named by the identifier.
        /// </summary>
        public void OnEventRaised(string userControlIdentifier, string eventMessage)
        {
            if (_userControlPlugins.Count == 0)
            {
                return;
            }
            var pluginData = _userControlPlugins.SelectPluginData(userControlIdentifier);
            var eventHelper = new XmlDeviceUserControlEventHelper(eventMessage);
            if (eventHelper.EventProperties == null || eventHelper.EventProperties.Count <= 0)
            {
                return;
            }
            foreach (var item in eventHelper.EventProperties)
            {
                pluginData.SetPropertyValue(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Asks to download every control on the server's list, whatever request the list answers;
        /// nothing is sent when the proxy is null.
        /// </summary>
        public void OnUserControlSignaturListReceivedByServer(string requestId, UserControlAssemblySignature[] userControlAssemblySignatures)
        {
            if (userControlAssemblySignatures == null || userControlAssemblySignatures.Length <= 0)
            {
                return;
            }
            if (_deviceUserControlRequestServiceProxy == null)
            {
                return;
            }
            var assenblyIdentifiers = userControlAssemblySignatures.Select(item => item.Identifier).ToList();
            _deviceUserControlRequestServiceProxy.RequestDeviceUserControlsDownload(assenblyIdentifiers.ToArray());
        }

        /// <summary>
        /// The finalizer calls Dispose(false), which returns at once without cleanup.
        /// </summary>
        ~DeviceUserControlsContainer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Uses the same containment rule as the response service: null for an empty name or one
        /// that resolves outside the storage folder.
        /// </summary>
        private static string GetStoragePath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            var storage = NetMsmqBindingHelper.DefaultDeviceUserControlClientStorage;
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(storage) ? "." : storage);
            var prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(baseFull, fileName));
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return Path.Combine(storage, fileName);
        }

        /// <summary>
        /// Runs when a plugin commits a value. The value is sent to the server, and the returned id
        /// is recorded so OnResponseRaised accepts its reply. The lock serializes these sends, and
        /// Dictionary.Add throws if the same id were ever recorded twice.
        /// </summary>
        private void OnDeviceUserControlCommitValueChanged(string userControlIdentifier, string commitValue)
        {
            lock (this)
            {
                if (_deviceUserControlRequestServiceProxy == null)
                {
                    return;
                }
                var requestGuid = _deviceUserControlRequestServiceProxy.Request(userControlIdentifier, commitValue);
                _requests.Add(requestGuid, userControlIdentifier);
            }
        }

        #region IDisposable Members

        private bool _disposed;

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Detaches the static handlers and closes the host; unlike Close it neither unregisters
        /// nor deletes the queue. _disposed makes a second call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed || !disposing)
            {
                return;
            }
            DeviceUserControlResponseService.ServerUserControlSignaturListSent -= OnUserControlSignaturListReceivedByServer;
            DeviceUserControlResponseService.DownloadDeviceUserControlsCompleted -= OnDeviceUserControlsDownloadCompleted;
            DeviceUserControlResponseService.ResponseRaised -= OnResponseRaised;
            DeviceUserControlResponseService.EventRaised -= OnEventRaised;
            if (_hostIDeviceControlEvent != null)
            {
                _hostIDeviceControlEvent.Close();
            }
            _disposed = true;
        }

        #endregion
    }
}
