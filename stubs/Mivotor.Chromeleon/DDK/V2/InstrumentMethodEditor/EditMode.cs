// Stand-in for the host kit's edit mode of a method editor session (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum EditMode
    {
        /// <summary>A new instrument method made with the wizard.</summary>
        InstrumentMethod,
        /// <summary>An instrument method opened for editing.</summary>
        EditMethod,
    }
}
