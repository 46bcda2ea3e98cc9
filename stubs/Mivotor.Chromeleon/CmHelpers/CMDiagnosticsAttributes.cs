// Stand-in for the host kit's CmHelpers diagnostics attributes: marks a device's commands as the start and abort of a
// diagnostic test and its properties as the test's parameters, so the host's diagnostics view can list them.
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace CmHelpers
{
    public class CMDiagnosticsAttributes
    {
        private static readonly Dictionary<ISymbol, string> s_Attributes = new Dictionary<ISymbol, string>();

        /// <summary>The attribute of a symbol ("Start:test name", "Abort", "Parameter of:command"), or null.</summary>
        public static string AttributeOf(ISymbol symbol)
        {
            lock (s_Attributes)
            {
                string text;
                return s_Attributes.TryGetValue(symbol, out text) ? text : null;
            }
        }

        private static void Set(ISymbol symbol, string text)
        {
            lock (s_Attributes)
                s_Attributes[symbol] = text;
        }

        public static class AttachCMDiagnosticsAttributes
        {
            public static void AddStartCommandAttribute(ICommand command, string testName, bool canBeOverridden)
            {
                Set(command, "Start:" + testName + (canBeOverridden ? " (failure can be overridden)" : ""));
            }

            public static void AddAbortCommandAttribute(ICommand command)
            {
                Set(command, "Abort");
            }

            public static void ParentCommandNameOfProperty(IProperty property, ICommand command)
            {
                Set(property, "Parameter of:" + command.Name);
            }
        }
    }
}
