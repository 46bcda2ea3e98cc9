using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    /// <summary>
    /// Represents general information for a numeric property.
    /// </summary>
    public struct NumericPropertyDescription
    {
        /// <summary>
        /// `: this()` lets the auto-properties be assigned in a struct constructor. HelpText stays
        /// null unless set afterwards.
        /// </summary>
        public NumericPropertyDescription(INumericProperty property, string displayName)
            : this()
        {
            this.Property = property;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// The symbol identifying the property.
        /// </summary>
        public INumericProperty Property { get; set; }

        /// <summary>
        /// The name to be displayed in the user interface.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Help to be displayed in the user interface.
        /// </summary>
        public string HelpText { get; set; }
    }
}
