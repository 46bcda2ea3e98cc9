// Stand-in for the host kit's arguments of the method validation event (V2 editor): the errors and warnings handlers add before the method is saved.
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class MethodValidationArgs : EventArgs
    {
        /// <summary>Each message with the page and symbol it is about.</summary>
        public IList<string> Errors { get; } = new List<string>();
        public IList<string> Warnings { get; } = new List<string>();
        /// <summary>Set by a handler: the method may be saved in spite of its errors.</summary>
        public bool AllowSavingMethodWithErrors { get; set; }

        public void AddErrorMessage(string message)
        {
            Errors.Add(message);
        }

        public void AddErrorMessage(string message, IPage page, string symbolName)
        {
            Errors.Add(symbolName + ": " + message);
        }

        public void AddWarningMessage(string message, IPage page, string symbolName)
        {
            Warnings.Add(symbolName + ": " + message);
        }
    }
}
