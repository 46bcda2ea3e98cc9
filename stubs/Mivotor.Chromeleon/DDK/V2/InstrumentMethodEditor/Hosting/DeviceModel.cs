// Stand-in for the host program's device model (V2 editor): the device's pages, its views and its wizard pages in order.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class DeviceModel : IDeviceModel, IEditorDeviceViewCollection, IWizardPageCollection
    {
        private readonly List<KeyValuePair<WizardPageOrder, Page>> m_WizardPages = new List<KeyValuePair<WizardPageOrder, Page>>();

        internal DeviceModel(EditorPlugIn editor, ISymbol symbol, object icon)
        {
            Editor = editor;
            Symbol = symbol;
            Icon = icon;
            Views = new List<EditorDeviceView>();
            DeviceName = symbol.Name;
        }

        public EditorPlugIn Editor { get; private set; }
        public ISymbol Symbol { get; private set; }
        /// <summary>A DeviceIcon, or the plug-in's own icon.</summary>
        public object Icon { get; private set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public IList<EditorDeviceView> Views { get; private set; }
        public IEditorDeviceViewCollection EditorDeviceViews { get { return this; } }
        public IWizardPageCollection WizardPages { get { return this; } }
        /// <summary>The method the device's pages edit.</summary>
        public EditMethod Method { get { return Editor.Method; } }
        /// <summary>Every page made for the device.</summary>
        public IList<Page> Pages { get; } = new List<Page>();

        /// <summary>The wizard pages by rising order, pages of one order as added.</summary>
        public IEnumerable<KeyValuePair<WizardPageOrder, Page>> OrderedWizardPages
        {
            get { return m_WizardPages.OrderBy(p => p.Key); }
        }

        public IPage CreatePage(Control pageControl, string caption, ISymbol symbol)
        {
            var page = new Page(this, pageControl, caption, symbol);
            Pages.Add(page);
            return page;
        }

        public IEditorDeviceView Add(EditorViewOrder order)
        {
            var view = new EditorDeviceView(order);
            Views.Add(view);
            return view;
        }

        public void Add(IPage page, WizardPageOrder order)
        {
            m_WizardPages.Add(new KeyValuePair<WizardPageOrder, Page>(order, (Page)page));
        }
    }
}
