// Stand-in for the host program's editor page (V2): wraps a plug-in's page control, holds its symbol and method, raises its events.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class Page : IPage, IEditorComponent, IPageHelpSupport
    {
        private static readonly Dictionary<Control, Page> s_Pages = new Dictionary<Control, Page>();
        private bool m_Visible = true;

        internal Page(DeviceModel device, Control control, string caption, ISymbol symbol)
        {
            Device = device;
            Control = control;
            Caption = caption;
            Symbol = symbol;
            s_Pages[control] = this;
        }

        public DeviceModel Device { get; private set; }
        public Control Control { get; private set; }
        public string Caption { get; private set; }
        public ISymbol Symbol { get; private set; }
        public HelpTopicId TopicId { get; set; }
        /// <summary>The method the page edits; set by the host before it initializes the page.</summary>
        public EditMethod Method { get; internal set; }
        public IEditorComponent Component { get { return this; } }
        public ISystemComponent SystemComponent { get { return Device.Editor; } }
        public IEditMethod EditMethod { get { return Method; } }
        public bool? IsActive { get { return Enabled; } }

        public bool Visible
        {
            get { return m_Visible; }
            set { if (m_Visible != value) { m_Visible = value; VisibleChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public bool Enabled
        {
            get { return Control.Enabled; }
            set
            {
                if (Control.Enabled == value)
                    return;
                Control.Enabled = value;
                EnabledChanged?.Invoke(this, new EnabledChangedEventArgs());
            }
        }

        public event EventHandler VisibleChanged;
        public event EventHandler<PageEnterArgs> PageEnterEvent;
        public event EventHandler<PageLeaveArgs> PageLeaveEvent;
        public event EventHandler<PageValidationArgs> PageValidationEvent;
        public event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent;
        public event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent;

        public void RaiseSessionEnter()
        {
            DeviceViewSessionEnterEvent?.Invoke(this, new SessionEventArgs());
        }

        public void RaiseSessionLeave()
        {
            DeviceViewSessionLeaveEvent?.Invoke(this, new SessionEventArgs());
        }

        public event EventHandler<EventArgs> WizardFinishEvent;
        public event EventHandler<EnabledChangedEventArgs> EnabledChanged;

        public ISymbolStep CreateStep(ISymbol symbol)
        {
            return Method.CreateStep(symbol, this);
        }

        /// <summary>Enables the page; the method's steps are left to the device's component.</summary>
        public void SetEnabled(bool enabled, bool updateScript)
        {
            Enabled = enabled;
        }

        /// <summary>The page whose control is the given control or holds it, or null.</summary>
        public static Page Of(Control control)
        {
            Page page = null;
            for (; control != null && !s_Pages.TryGetValue(control, out page); control = control.Parent)
            {
            }
            return page;
        }

        public void RaiseEnter()
        {
            PageEnterEvent?.Invoke(this, new PageEnterArgs());
        }

        public void RaiseWizardFinish()
        {
            WizardFinishEvent?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseLeave()
        {
            PageLeaveEvent?.Invoke(this, new PageLeaveArgs());
        }

        /// <summary>Raises the validation; the returned arguments tell whether a handler failed it.</summary>
        public PageValidationArgs RaiseValidation(PageEventContext context)
        {
            var args = new PageValidationArgs(context);
            PageValidationEvent?.Invoke(this, args);
            return args;
        }

        public override string ToString()
        {
            return Caption;
        }
    }
}
