// Stand-in for the host kit's edit mode of the method editor (V2): what the edited method is for.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum EditMode
    {
        /// <summary>A new method, made with the wizard.</summary>
        NewMethod,
        /// <summary>An existing method opened for editing.</summary>
        Edit,
        /// <summary>The method of a running instrument.</summary>
        Operation,
    }
}
