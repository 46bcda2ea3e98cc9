// Stand-in for the host program's component of a device (V2 editor): the device as a whole in the method, enabled or not with its pages.
using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class DeviceComponent : IEditorComponent
    {
        private readonly DeviceModel m_Model;
        private bool m_Enabled = true;

        internal DeviceComponent(DeviceModel model)
        {
            m_Model = model;
        }

        public ISymbol Symbol { get { return m_Model.Symbol; } }
        public ISystemComponent SystemComponent { get { return m_Model.Editor; } }
        public IEditMethod EditMethod { get { return m_Model.Method; } }
        public bool? IsActive { get { return m_Enabled; } }

        public ISymbolStep CreateStep(ISymbol symbol)
        {
            return m_Model.Method.CreateStep(symbol, this);
        }

        public bool Enabled
        {
            get { return m_Enabled; }
            set { SetEnabled(value, false); }
        }

        // A device component has no page of its own: the host raises no page events on it.
        public event EventHandler<PageEnterArgs> PageEnterEvent { add { } remove { } }
        public event EventHandler<PageLeaveArgs> PageLeaveEvent { add { } remove { } }
        public event EventHandler<PageValidationArgs> PageValidationEvent { add { } remove { } }
        public event EventHandler<EventArgs> WizardFinishEvent { add { } remove { } }
        public event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent { add { } remove { } }
        public event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent { add { } remove { } }
        public event EventHandler<EnabledChangedEventArgs> EnabledChanged;

        /// <summary>
        /// Enables or disables the device's pages; with updateScript a disabled device's steps leave
        /// the method, and an enabled detector acquires its initially activated channels again.
        /// </summary>
        public void SetEnabled(bool enabled, bool updateScript)
        {
            bool changed = m_Enabled != enabled;
            m_Enabled = enabled;
            if (changed)
                EnabledChanged?.Invoke(this, new EnabledChangedEventArgs());
            foreach (var page in m_Model.Pages)
                page.Enabled = enabled;
            if (!updateScript || m_Model.Method == null)
                return;
            if (!enabled)
            {
                foreach (var step in m_Model.Method.AllSteps().Where(s => Below(s.Symbol)).ToList())
                    step.Remove();
            }
            else
            {
                foreach (var detector in m_Model.Editor.Detectors.Where(d => d.Symbol == m_Model.Symbol))
                    foreach (var channel in detector.Channels.Where(c => c.InitiallyActivated))
                        m_Model.Method.SetChannelActivated(channel, true);
            }
        }

        private bool Below(ISymbol symbol)
        {
            for (var s = symbol as Symbol; s != null; s = s.Parent)
                if (s == m_Model.Symbol)
                    return true;
            return false;
        }
    }
}
