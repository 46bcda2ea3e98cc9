// Stand-in for the host program's device view (V2 editor): the pages of a device outside the wizard.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class EditorDeviceView : IEditorDeviceView
    {
        internal EditorDeviceView(EditorViewOrder order)
        {
            Order = order;
            Pages = new List<IPage>();
        }

        public EditorViewOrder Order { get; private set; }
        public IList<IPage> Pages { get; private set; }
    }
}
