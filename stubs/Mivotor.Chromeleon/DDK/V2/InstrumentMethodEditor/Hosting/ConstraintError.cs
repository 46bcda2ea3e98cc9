// Stand-in for the host program's constraint error of a symbol value (V2): the message a page's check set, shown beside the value.
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class ConstraintError : IConstraintError
    {
        public string Message { get; private set; }
        public bool HasError { get { return Message != null; } }
        public event EventHandler Changed;

        public ConstraintErrorSeverity Severity { get; private set; }

        public void SetError(string message)
        {
            SetError(message, ConstraintErrorSeverity.Error);
        }

        public void SetError(string message, ConstraintErrorSeverity severity)
        {
            Message = message ?? string.Empty;
            Severity = severity;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void ResetError()
        {
            if (Message == null)
                return;
            Message = null;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
