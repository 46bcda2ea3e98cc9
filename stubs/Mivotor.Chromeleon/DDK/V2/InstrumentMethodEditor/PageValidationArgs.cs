// Stand-in for the host kit's arguments of the page validation event (V2): a handler fails it with a message.
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class PageValidationArgs : EventArgs
    {
        public PageValidationArgs(PageEventContext context)
        {
            Context = context;
        }

        public PageEventContext Context { get; private set; }

        /// <summary>Set by Fail: the host keeps the page and shows it.</summary>
        public string FailMessage { get; private set; }

        /// <summary>Set by Fail with a control: the host puts the focus there.</summary>
        public Control FailControl { get; private set; }

        public void Fail(string message)
        {
            FailMessage = message ?? string.Empty;
        }

        public void Fail(string message, Control control)
        {
            Fail(message);
            FailControl = control;
        }
    }
}
