// Stand-in for the host kit's symbol value (V2): the value a method holds for a property, as a page edits it.
using System;

namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public interface ISymbolValue
    {
        /// <summary>The value as text; empty when the method holds none. Setting it writes the method.</summary>
        string BindingValue { get; set; }
        /// <summary>Whether the value may be left empty; when not, empty text is refused.</summary>
        bool AllowNullValue { get; set; }
        /// <summary>Whether the text last given was a value of the property.</summary>
        ParseResult ValidationState { get; }
        /// <summary>Raised after a new value has been validated and written.</summary>
        event EventHandler<ValidationEventArgs> OnValidation;
        IConstraintError ConstraintError { get; }
    }
}
