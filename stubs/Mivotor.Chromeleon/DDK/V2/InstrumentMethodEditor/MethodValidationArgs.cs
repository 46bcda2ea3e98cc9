// Stand-in for the host kit's arguments of a method's validation before it is saved (V2).
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class MethodValidationArgs : EventArgs
    {
        private readonly List<string> m_Errors = new List<string>();

        public MethodValidationArgs()
        {
            AllowSavingMethodWithErrors = true;
        }

        public IList<string> ErrorMessages { get { return m_Errors; } }
        /// <summary>Whether the user may save the method although it holds errors.</summary>
        public bool AllowSavingMethodWithErrors { get; set; }

        public void AddErrorMessage(string message)
        {
            m_Errors.Add(message);
        }
    }
}
