// Stand-in for the host kit's editor page (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IPage
    {
        IEditorComponent Component { get; }
        /// <summary>A page that is not visible is skipped by the wizard.</summary>
        bool Visible { get; set; }
        bool Enabled { get; set; }
    }
}
