// Stand-in for the host kit's controller of a property step (V2 editor components): ties a control to a property's value in the method.
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public abstract class PropertyStepController
    {
        /// <summary>The value the control edits.</summary>
        public abstract ISymbolValue SymbolValue { get; }
        /// <summary>While set, entering the control shows the property's range beside it.</summary>
        public bool ShowHelpBubble { get; set; } = true;
    }
}
