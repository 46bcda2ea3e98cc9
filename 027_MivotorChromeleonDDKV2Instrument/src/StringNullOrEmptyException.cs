/*
 * ArgumentException with a fixed "Must not be null or empty" message for a named parameter.
 */
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public class StringNullOrEmptyException : ArgumentException
    {
        public StringNullOrEmptyException(string paramName)
            : base("Must not be null or empty", paramName)
        {
        }
    }
}
