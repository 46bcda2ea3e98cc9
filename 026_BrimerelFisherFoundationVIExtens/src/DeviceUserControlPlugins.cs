using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.IO;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the device user control plugins wrapper
    /// </summary>
    public class DeviceUserControlPlugins
    {
 		#region Events

        /// <summary>
        /// Starts as an empty handler so OnCommitValueChanged can raise it without a null check.
        /// </summary>
        public event EventHandlerTemplate<string /*pluginName*/, string /*commitValue*/> NotifyCommitValueChanged = (pluginName, commitValue) => { };

	    #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DeviceUserControlPlugins()
        {
            // Both maps must exist before any load, because LoadDeviceWpfUserControlPlugin returns
            // early when _mapDataBindings is null.
            Initialize();
        }

        private void Initialize()
        {
            UserControlsMapping = new Dictionary<string, UserControl>();
            _mapDataBindings = new Dictionary<string, DeviceUserControlDataBinding>();
        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="userControls">Key: the plugin name, Value: the file path of the plugin user control</param>
        public DeviceUserControlPlugins(Dictionary<string, string> userControls)
        {
            // Initialize must run first, since LoadPlugins writes into the maps it creates.
            Initialize();
            LoadPlugins(userControls);
        }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Only empties the maps; loaded assemblies stay loaded and the controls keep any
        /// CommitValue handlers.
        /// </summary>
        public void Clear()
        {
            if (null != _mapDataBindings)
                _mapDataBindings.Clear();

            if (null != UserControlsMapping)
                UserControlsMapping.Clear();
        }

        /// <summary>
        /// Load the specified plugin
        /// </summary>
        /// <param name="pluginName">The plugin name</param>
        /// <param name="userControlPath">The user control file path</param>
        public void LoadPlugin(string pluginName, string userControlPath)
        {
            // An invalid name or a missing file is skipped silently.
            if(string.IsNullOrEmpty(pluginName) || string.IsNullOrEmpty(userControlPath) || !File.Exists(userControlPath))
                return;

            LoadDeviceWpfUserControlPlugin(pluginName, userControlPath);
        }

        /// <summary>
        /// Load the specified plugins
        /// </summary>
        /// <param name="userControls">Key: the plugin name, Value: the file path of the plugin user control</param>
        public void LoadPlugins(Dictionary<string, string> userControls)
        {
            // A null dictionary throws ArgumentNullException; entries with an empty name or path,
            // or a missing file, are skipped.
            foreach (KeyValuePair<string, string> pair in
                from pair in userControls
                where !string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value) && File.Exists(pair.Value)
                select pair)
            {
                // A name already loaded by an earlier call makes the Add in
                // LoadDeviceWpfUserControlPlugin throw.
                LoadDeviceWpfUserControlPlugin(pair.Key, pair.Value);
            }
        }

        public int Count
        {
            get
            {
                // Equals the number of bindings, since a control and its binding are always added
                // together.
                return UserControlsMapping.Count;
            }
        }

        /// <summary>
        /// Gets the mapping list of the plugin user control, the key represents the plugin name while the value represents the plugin user control object
        /// </summary>
        public Dictionary<string, UserControl> UserControlsMapping { get; private set; }

        /// <summary>
        /// Select the plugin VI extension data binding object based on the plugin name
        /// </summary>
        /// <param name="name">The plugin name</param>
        /// <returns>The corresponding plugin user control object</returns>
        public DeviceUserControlDataBinding SelectPluginData(string name)
        {
            // Throws KeyNotFoundException for an unknown name or for a plugin that failed to load.
            return _mapDataBindings[name];
        }

        /// <summary>
        /// Select the plugin user control based on the plugin name
        /// </summary>
        /// <param name="name">The plugin name</param>
        /// <returns>The corresponding plugin user control object</returns>
        public UserControl SelectControl(string name)
        {
            // Throws KeyNotFoundException for an unknown name or for a plugin that failed to load.
            return UserControlsMapping[name];
        }

        #endregion
        #region Private methods

        private void LoadDeviceWpfUserControlPlugin(string pluginName, string userControlPath)
        {
            if (null == _mapDataBindings)
                return;

            // Assembly.LoadFile needs an absolute path; a relative path is resolved against the
            // current directory.
            UserControl control = LoadUserControlPlugin(Path.GetFullPath(userControlPath));
            if (null == control)
                return;

            // Add throws ArgumentException for an already loaded name, before either map changes.
            UserControlsMapping.Add(pluginName, control);
            DeviceUserControlDataBinding deviceUserControlDataBinding = new DeviceUserControlDataBinding();
            // A binding is kept even when the control exposes no exchange list; it then registers
            // no properties.
            deviceUserControlDataBinding.InitializePluginData(pluginName, control);
            // Commits from every plugin are forwarded to subscribers of NotifyCommitValueChanged.
            deviceUserControlDataBinding.OnCommitValueChanged += OnCommitValueChanged;
            _mapDataBindings.Add(pluginName, deviceUserControlDataBinding);
        }

        /// <summary>
        /// Loads a user control DLL from a specified assembly path
        /// </summary>
        /// <param name="pluginRelativePath">The user control DLL path</param>
        /// <returns>The loaded user control</returns>
        private static UserControl LoadUserControlPlugin(string pluginRelativePath)
        {
            UserControl control = null;
            try
            {
                // The assembly stays loaded in the current AppDomain for the rest of the process.
                Assembly asm = Assembly.LoadFile(pluginRelativePath);
                // Only types whose direct base is UserControl qualify, and only the first in
                // GetTypes order is created.
                foreach (var type in from type in asm.GetTypes() where type.BaseType == typeof(UserControl) select type)
                {
                    control = Activator.CreateInstance(type) as UserControl;
                    break;
                }
            }
            catch (Exception)
            {
                // Any load, type or constructor failure yields null, and the caller then skips the
                // plugin.
                control = null;
            }
            return control;
        }

	    private void OnCommitValueChanged(string pluginName, string commitValue)
	    {
	        // Locking serializes forwarding, so commits from several threads reach subscribers one
	        // at a time.
	        lock (this)
	        {
                NotifyCommitValueChanged(pluginName, commitValue);
            }
	    }

        /// <summary>
        /// Uses the same plugin-name keys as UserControlsMapping.
        /// </summary>
        private Dictionary<string /*PluginName*/, DeviceUserControlDataBinding> _mapDataBindings;

        #endregion
    }
}
