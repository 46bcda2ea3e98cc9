/*
 * Hook through which a component receives the SmartX plug-in at initialization.
 */
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public interface IInitSmartXPlugIn
    {
        void Initialize(ISmartXPlugIn plugIn);
    }
}
