// Stand-in for the host kit's stored actions of a method transfer page (V2 method transfer): run on the target method when the transfer executes.
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer
{
    public interface IStoredActions
    {
        void AddAction(IMethodTransferAction action);
        /// <summary>Sets the property to the value in the target method's first step of its settings.</summary>
        void AddPropertyStepAction(INumericProperty property, double? value);
        /// <summary>Sets the property to the value in the target method's stage of that name at that time.</summary>
        void AddPropertyStepAction(string stageName, MethodTime time, INumericProperty property, double? value, string description = null);
        /// <summary>Sets a text property to the value in the target method's stage of that name at that time.</summary>
        void AddPropertyStepAction(string stageName, MethodTime time, IStringProperty property, string value, string description);
        void RemoveAll();
    }
}
