// Stand-in for the host kit's property step (V2): a property's value in a time step.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IPropertyStep : ISymbolStep
    {
        IValueExpression ValueExpression { get; }
    }
}
