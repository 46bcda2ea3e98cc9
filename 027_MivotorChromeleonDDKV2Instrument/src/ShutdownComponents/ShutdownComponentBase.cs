/*
 * Base for components that add settings and tasks to one shutdown or standby method. It caches the
 * ISmartX object, its settings, and the task collection taken from whichever of the two interfaces
 * the object implements.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    public class ShutdownComponentBase
    {
        public ISmartX SmartX { get; private set; }
        public ISmartXSettings Settings { get; private set; }
        public ISmartXTaskCollection Tasks { get; private set; }

        public ShutdownComponentBase(ISmartX smartX)
        {
            this.SmartX = smartX;
            this.Settings = smartX.Settings;
            // Shutdown is checked first; any ISmartX implementing neither interface throws
            // ArgumentException, so Tasks is set for every constructed instance.
            if (smartX is ISmartShutdown)
                this.Tasks = (smartX as ISmartShutdown).Tasks;
            else if (smartX is ISmartStandby)
                this.Tasks = (smartX as ISmartStandby).Tasks;
            else
                throw new System.ArgumentException("Must be a Shutdown or Standby object", "smartX");
        }
    }
}
