// Stand-in for the host program's SmartX startup, standby and shutdown: the settings and tasks of one method kind.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Host.SmartX
{
    public class SmartXPart : ISmartStartup, ISmartShutdown, ISmartStandby, IStartupTaskCollection
    {
        private readonly List<Entry> m_Tasks = new List<Entry>();

        public SmartXPart(SmartXHost host, SmartXMethodType kind)
        {
            PlugIn = host;
            Kind = kind;
            SettingsOf = new Settings(host);
        }

        public SmartXMethodType Kind { get; private set; }
        public ISmartXPlugIn PlugIn { get; private set; }
        public Settings SettingsOf { get; private set; }
        public ISmartXSettings Settings { get { return SettingsOf; } }
        IStartupTaskCollection ISmartStartup.Tasks { get { return this; } }
        ISmartXTaskCollection ISmartShutdown.Tasks { get { return this; } }
        ISmartXTaskCollection ISmartStandby.Tasks { get { return this; } }

        public void Add(ISmartXTask task, DeviceCategory category)
        {
            m_Tasks.Add(new Entry { Task = task, Category = category });
        }

        public void Add(ISmartXTask task, DeviceCategory category, StartupScope scope)
        {
            m_Tasks.Add(new Entry { Task = task, Category = category, Scope = scope });
        }

        /// <summary>The tasks for a startup of that scope: those added without one, and those whose scope holds it.</summary>
        public IEnumerable<ISmartXTask> TasksFor(StartupScope scope)
        {
            return m_Tasks.Where(e => !e.Scope.HasValue || (e.Scope.Value & scope) != 0).Select(e => e.Task);
        }

        public IEnumerator<ISmartXTask> GetEnumerator()
        {
            return m_Tasks.Select(e => e.Task).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class Entry
        {
            public ISmartXTask Task;
            public DeviceCategory Category;
            public StartupScope? Scope;
        }
    }
}
