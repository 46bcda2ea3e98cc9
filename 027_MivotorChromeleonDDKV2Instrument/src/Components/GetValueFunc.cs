/*
 * Signature for reading a property's optional numeric value at a time step.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    internal delegate double? GetValueFunc(ITimeStep timeStep, INumericProperty property);
}
