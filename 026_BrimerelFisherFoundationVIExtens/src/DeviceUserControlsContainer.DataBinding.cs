/*
 * Abstract base for an object that binds a plugin's UserControl. A derived class implements
 * InitializePluginData for a named plugin and its control, and can keep
 * DependencyPropertyDescriptors keyed by string in a dictionary that callers may read or replace
 * whole.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BrimerelFisher.Foundation.VIExtension
{
    public abstract class DeviceUserControlDataBindingBase
    {
        private Dictionary<string, DependencyPropertyDescriptor> _dependencyPropertyDescriptorsCollection = new Dictionary<string, DependencyPropertyDescriptor>();

        protected DeviceUserControlDataBindingBase()
        {
        }

        public abstract void InitializePluginData(string pluginName, UserControl control);

        public Dictionary<string, DependencyPropertyDescriptor> DependencyPropertyDescriptors
        {
            get { return _dependencyPropertyDescriptorsCollection; }
            set { _dependencyPropertyDescriptorsCollection = value; }
        }
        protected UserControl DeviceUserControl { get; set; }
    }
}
