// Stand-in for the Vanquish framework's property observer: watches a property of another device of the instrument
// (e.g. System.TotalFluidics) on the host and calls back when its value changes or it appears or goes.
using System;
using System.Collections.Generic;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils
{
    public delegate void PropertyValueChangedCallback(PropertyValueChangedEventArgs args);

    public class PropertyValueChangedEventArgs : EventArgs
    {
        public PropertyValueChangedEventArgs(string devicePath, bool found, string value, string unit)
        {
            DevicePath = devicePath;
            Found = found;
            Value = value;
            Unit = unit;
        }

        public string DevicePath { get; private set; }
        public bool Found { get; private set; }
        public string Value { get; private set; }
        public string Unit { get; private set; }
    }

    public class PropertyObserver
    {
        private readonly IDDK m_DDK;
        private readonly Dictionary<PropertyValueChangedCallback, Timer> m_Timers = new Dictionary<PropertyValueChangedCallback, Timer>();

        public PropertyObserver(IDDK ddk)
        {
            m_DDK = ddk;
        }

        public void Subscribe(InstrumentID instrument, string device, string property, TimeSpan interval, PropertyValueChangedCallback callback)
        {
            string path = device + "." + property;
            bool first = true;
            bool found = false;
            object last = null;
            Timer timer = new Timer(state =>
            {
                string value = null;
                Mivotor.Chromeleon.Kit.Ddk host = m_DDK as Mivotor.Chromeleon.Kit.Ddk;
                bool exists = false;
                try
                {
                    if (host != null)
                    {
                        value = host.GetValue(path);
                        exists = true;
                    }
                }
                catch (ArgumentException)
                {
                }
                if (first || exists != found || !Equals(value, last))
                {
                    first = false;
                    found = exists;
                    last = value;
                    callback(new PropertyValueChangedEventArgs(path, exists, value, null));
                }
            }, null, TimeSpan.Zero, interval);
            lock (m_Timers)
            {
                UnSubscribe(callback);
                m_Timers[callback] = timer;
            }
        }

        public void UnSubscribe(PropertyValueChangedCallback callback)
        {
            lock (m_Timers)
            {
                Timer timer;
                if (m_Timers.TryGetValue(callback, out timer))
                {
                    timer.Dispose();
                    m_Timers.Remove(callback);
                }
            }
        }
    }
}
