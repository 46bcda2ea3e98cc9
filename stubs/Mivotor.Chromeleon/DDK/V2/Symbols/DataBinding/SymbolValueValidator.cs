// Stand-in for the host kit's validator of a text box (V2 data binding): checks the typed text against the property and shows the error beside the box.
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.DataBinding
{
    public class SymbolValueValidator
    {
        private readonly ErrorProvider m_Errors = new ErrorProvider();

        public SymbolValueValidator(IEditorComponent component, Control control, ISymbol symbol)
        {
            var value = ((Page)component).Method.NewValue(symbol);
            value.AllowNullValue = true;
            SymbolValue = value;
            control.TextChanged += (s, e) =>
            {
                var result = value.Check(control.Text);
                m_Errors.SetError(control, result.Success ? string.Empty : result.ErrorMessage);
            };
        }

        /// <summary>The value as typed last: its validation state says whether the text is a value of the property.</summary>
        public ISymbolValue SymbolValue { get; private set; }
    }
}
