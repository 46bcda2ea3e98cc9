// Stand-in for the host kit's symbol value (V2): the value a method holds for a property, as a page edits it.
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public interface ISymbolValue : INotifyPropertyChanged, ISupportConstraintError
    {
        /// <summary>The value as text; empty when the method holds none. Setting it writes the method.</summary>
        string BindingValue { get; set; }
        /// <summary>Whether the text would be a value, without writing it.</summary>
        ParseResult ValidateValue(string text);
        /// <summary>The property (or parameter) the value is of.</summary>
        Client.ISymbol Symbol { get; }
        /// <summary>Whether the value may be left empty; when not, empty text is refused.</summary>
        bool AllowNullValue { get; set; }
        /// <summary>Whether the text is a value of the property; the value stays as it is.</summary>
        /// <summary>Raised after a new value has been validated and written.</summary>
        event EventHandler<ValidationEventArgs> OnValidation;
        /// <summary>Whether the last text given could not be taken.</summary>
        ValidationState ValidationState { get; }
    }
}
