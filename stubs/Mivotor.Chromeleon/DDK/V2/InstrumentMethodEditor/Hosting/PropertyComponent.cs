// Stand-in for the host program's component of one property's control on a page (V2 editor): the page's events, the control enabled with it.
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class PropertyComponent : IEditorComponent
    {
        private readonly Page m_Page;
        private readonly ISymbol m_Property;
        private readonly Control m_Control;

        public PropertyComponent(Page page, ISymbol property, Control control)
        {
            m_Page = page;
            m_Property = property;
            m_Control = control;
        }

        public ISymbol Symbol { get { return m_Page.Symbol; } }
        public ISystemComponent SystemComponent { get { return m_Page.Device.Editor; } }
        public IEditMethod EditMethod { get { return m_Page.Method; } }

        public bool Enabled
        {
            get { return m_Control.Enabled; }
            set
            {
                if (m_Control.Enabled == value)
                    return;
                m_Control.Enabled = value;
                EnabledChanged?.Invoke(this, new EnabledChangedEventArgs());
            }
        }

        public event EventHandler<PageEnterArgs> PageEnterEvent { add { m_Page.PageEnterEvent += value; } remove { m_Page.PageEnterEvent -= value; } }
        public event EventHandler<PageLeaveArgs> PageLeaveEvent { add { m_Page.PageLeaveEvent += value; } remove { m_Page.PageLeaveEvent -= value; } }
        public event EventHandler<PageValidationArgs> PageValidationEvent { add { m_Page.PageValidationEvent += value; } remove { m_Page.PageValidationEvent -= value; } }
        public event EventHandler<EventArgs> WizardFinishEvent { add { m_Page.WizardFinishEvent += value; } remove { m_Page.WizardFinishEvent -= value; } }
        public event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent { add { m_Page.DeviceViewSessionEnterEvent += value; } remove { m_Page.DeviceViewSessionEnterEvent -= value; } }
        public event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent { add { m_Page.DeviceViewSessionLeaveEvent += value; } remove { m_Page.DeviceViewSessionLeaveEvent -= value; } }
        public event EventHandler<EnabledChangedEventArgs> EnabledChanged;

        public ISymbolStep CreateStep(ISymbol symbol)
        {
            return m_Page.Method.CreateStep(symbol, this);
        }

        /// <summary>With updateScript a disabled property's step leaves the method, and an enabled one gets its default when it has no step.</summary>
        public void SetEnabled(bool enabled, bool updateScript)
        {
            Enabled = enabled;
            if (!updateScript || m_Page.Method == null)
                return;
            var steps = m_Page.Method.AllSteps().Where(s => s.Symbol == m_Property).ToList();
            var property = m_Property as NumericProperty;
            if (!enabled)
                steps.ForEach(s => s.Remove());
            else if (steps.Count == 0 && property != null && property.Default.HasValue)
                m_Page.Method.PutStep(new SymbolStep(property) { Value = property.Default }, SeparationMethodStage.DeviceCommands, 0);
        }
    }
}
