/*
 * Base for components that feed the shutdown and standby methods of one plug-in together. It
 * rejects a null plug-in, then reads SmartShutdown and SmartStandby once and caches each one's
 * settings and task collection for subclasses.
 */
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    public class ShutdownStandbyComponentBase
    {
        public ISmartXPlugIn PlugIn { get; private set; }
        public ISmartShutdown Shutdown { get; private set; }
        public ISmartStandby Standby { get; private set; }
        public ISmartXSettings ShutdownSettings { get; private set; }
        public ISmartXSettings StandbySettings { get; private set; }
        public ISmartXTaskCollection ShutdownTasks{get;private set;}
        public ISmartXTaskCollection StandbyTasks{get;private set;}

        public ShutdownStandbyComponentBase(ISmartXPlugIn plugIn)
        {
            if (plugIn == null)
                throw new ArgumentNullException("plugIn");
            this.PlugIn = plugIn;
            // These are copied at construction, so if the plug-in later returns different objects,
            // this instance keeps the originals.
            this.Shutdown = plugIn.SmartShutdown;
            this.Standby = plugIn.SmartStandby;
            this.ShutdownSettings = this.Shutdown.Settings;
            this.StandbySettings = this.Standby.Settings;
            this.ShutdownTasks = this.Shutdown.Tasks;
            this.StandbyTasks = this.Standby.Tasks;
        }
    }
}
