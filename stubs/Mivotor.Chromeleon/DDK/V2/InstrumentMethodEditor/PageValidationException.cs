// Stand-in for the host kit's page validation failure (V2): thrown by a page's check, its message is what the user is told.
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class PageValidationException : Exception
    {
        public PageValidationException(string message) : base(message)
        {
        }
    }
}
