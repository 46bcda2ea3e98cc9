// Stand-in for the host kit's rule between two values of a page (V2 editor components): a check of the pair and the message when it fails.
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class BinaryConstraint
    {
        /// <param name="check">True when the pair (first value, second value) is valid.</param>
        public BinaryConstraint(Func<double, double, bool> check, string message)
        {
            Check = check;
            Message = message;
        }

        public Func<double, double, bool> Check { get; private set; }
        public string Message { get; private set; }
    }
}
