// Stand-in for the host program's editor component of one property control (V2 editor): a part of its page whose value leaves the method while it is disabled.
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class PropertyComponent : IEditorComponent
    {
        private readonly IEditorComponent m_Page;
        private readonly Action<bool> m_Switched;
        private bool m_Enabled = true;

        /// <param name="switched">Called with the new state when the component is switched with updateScript: the control takes its value out of the method or writes it again.</param>
        public PropertyComponent(IEditorComponent page, Action<bool> switched)
        {
            m_Page = page;
            m_Switched = switched;
        }

        public ISymbol Symbol { get { return m_Page.Symbol; } }
        public IEditMethod EditMethod { get { return m_Page.EditMethod; } }
        public ISystemComponent SystemComponent { get { return m_Page.SystemComponent; } }
        public event EventHandler<EnabledChangedEventArgs> EnabledChanged;
        public bool? IsActive { get { return m_Enabled; } }

        public bool Enabled
        {
            get { return m_Enabled; }
            set { SetEnabled(value, true); }
        }

        public void SetEnabled(bool enabled, bool updateScript)
        {
            bool changed = m_Enabled != enabled;
            m_Enabled = enabled;
            if (changed)
                EnabledChanged?.Invoke(this, new EnabledChangedEventArgs());
            if (updateScript)
                m_Switched(enabled);
        }

        public ISymbolStep CreateStep(ISymbol symbol)
        {
            return m_Page.CreateStep(symbol);
        }

        public event EventHandler<PageEnterArgs> PageEnterEvent { add { m_Page.PageEnterEvent += value; } remove { m_Page.PageEnterEvent -= value; } }
        public event EventHandler<PageLeaveArgs> PageLeaveEvent { add { m_Page.PageLeaveEvent += value; } remove { m_Page.PageLeaveEvent -= value; } }
        public event EventHandler<PageValidationArgs> PageValidationEvent { add { m_Page.PageValidationEvent += value; } remove { m_Page.PageValidationEvent -= value; } }
        public event EventHandler<EventArgs> WizardFinishEvent { add { m_Page.WizardFinishEvent += value; } remove { m_Page.WizardFinishEvent -= value; } }
        public event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent { add { m_Page.DeviceViewSessionEnterEvent += value; } remove { m_Page.DeviceViewSessionEnterEvent -= value; } }
        public event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent { add { m_Page.DeviceViewSessionLeaveEvent += value; } remove { m_Page.DeviceViewSessionLeaveEvent -= value; } }
    }
}
