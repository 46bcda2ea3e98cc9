// Stand-in for the host kit's device view (V2): the pages the editor shows for a device outside the wizard.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IEditorDeviceView
    {
        IList<IPage> Pages { get; }
    }
}
