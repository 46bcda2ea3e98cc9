using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the UserControl dependency property value exchange
    /// The wrapper would wire up these dependency property changed eventhandlers when VI loading the plugin
    /// </summary>
    public class DeviceUserControlDataBinding : DeviceUserControlDataBindingBase
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DeviceUserControlDataBinding()
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Starts as an empty handler so raising it never needs a null check;
        /// DeviceUserControlPlugins subscribes after creating each binding.
        /// </summary>
        public event EventHandlerTemplate<string /*pluginName*/, string /*commitValue*/> OnCommitValueChanged = (pluginName, commitValue) => { };

        #endregion
        #region Fields

        /// <summary>
        /// Name of the control's dependency property holding the List&lt;string&gt; of property
        /// names exchanged with the host.
        /// </summary>
        private const string PublicPropertiesValueString = "PublicPropertiesValue";
        /// <summary>
        /// Only this property name gets a change handler, whose changes are raised through
        /// OnCommitValueChanged.
        /// </summary>
        private const string CommitValueString = "CommitValue";

        #endregion
        #region Properties

        public string PluginName { get; set; }

        #endregion
        #region Public methods

        /// <summary>
        /// Initializes the dependency property of the plugin user control object that the dependency properties are newly added since VI 3.0, user can select his/her own property name for the purpose of exchanging data between plugin and host
        /// </summary>
        /// <param name="pluginName">The plugin name</param>
        /// <param name="control">The device corresponding UserControl of the plugin</param>
        public override void InitializePluginData(string pluginName, UserControl control)
        {
            // With a null or empty name or a null control nothing is set, so GetPropertyValue
            // later returns null and SetPropertyValue does nothing.
            if (string.IsNullOrEmpty(pluginName) || null == control) return;
            PluginName = pluginName;
            DependencyObject dependencyObject = control;
            var properties = TypeDescriptor.GetProperties(dependencyObject);
            if (0 >= properties.Count) return;

            DeviceUserControl = control;
            // The indexer returns null for an unknown name, and Contains(null) is false, so a
            // control without the exchange list stops here.
            if (!properties.Contains(properties[PublicPropertiesValueString])) return;
            var dependencyProperty = DependencyPropertyDescriptor.FromProperty(properties[PublicPropertiesValueString]);
            var prefixNames = (List<string>)control.GetValue(dependencyProperty.DependencyProperty);
            if (0 >= prefixNames.Count) return;

            foreach (string propertyName in prefixNames)
            {
                // Listed names with no matching property on the control are skipped.
                if (properties.Contains(properties[propertyName]))
                {
                    DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(properties[propertyName]);
                    if (null != descriptor && null != descriptor.DependencyProperty)
                    {
                        // Other listed names get no handler; they are only read or written on
                        // demand.
                        if (propertyName.CompareTo(CommitValueString) == 0)
                            descriptor.AddValueChanged(control, NotifyCommitValueChanged);
                        // A name listed twice makes Dictionary.Add throw ArgumentException.
                        DependencyPropertyDescriptors.Add(propertyName, descriptor);
                    }
                }
            }
        }

        private void NotifyCommitValueChanged(object sender, EventArgs arg)
        {
            if (!DependencyPropertyDescriptors.ContainsKey(CommitValueString)) return;
            DependencyObject obj = (DependencyObject) sender;
            // If CommitValue is not data-bound, the handler detaches after this change, so later
            // changes are not reported; the current change is still forwarded below.
            if (!BindingOperations.IsDataBound(obj, DependencyPropertyDescriptors[CommitValueString].DependencyProperty) && null != DependencyPropertyDescriptors[CommitValueString])
                DependencyPropertyDescriptors[CommitValueString].RemoveValueChanged(obj, NotifyCommitValueChanged);
            
            // The value is cast to string, so a non-string CommitValue throws InvalidCastException
            // here.
            OnCommitValueChanged(PluginName, (string)GetPropertyValue(CommitValueString));
        }

        /// <summary>
        /// Set the dependency property value
        /// </summary>
        /// <param name="dependencyPropertyName">The dependency property name</param>
        /// <param name="value">The value to be assigned to the dependency property of the user control</param>
        public void SetPropertyValue(string dependencyPropertyName, object value)
        {
            // Names not registered by InitializePluginData are ignored without error.
            if (null != DeviceUserControl && !string.IsNullOrEmpty(dependencyPropertyName) && DependencyPropertyDescriptors.ContainsKey(dependencyPropertyName))
                DeviceUserControl.SetValue(DependencyPropertyDescriptors[dependencyPropertyName].DependencyProperty, value);
        }

        /// <summary>
        /// Get the dependency property value
        /// </summary>
        /// <param name="dependencyPropertyName">The dependency property name</param>
        /// <returns></returns>
        public object GetPropertyValue(string dependencyPropertyName)
        {
            // Stays null for an unknown name or before InitializePluginData has set the control.
            object propertyValue = null;
            if (null != DeviceUserControl && !string.IsNullOrEmpty(dependencyPropertyName) && DependencyPropertyDescriptors.ContainsKey(dependencyPropertyName))
                propertyValue = DeviceUserControl.GetValue(DependencyPropertyDescriptors[dependencyPropertyName].DependencyProperty);
            return propertyValue;
        }

        #endregion
    }
}
