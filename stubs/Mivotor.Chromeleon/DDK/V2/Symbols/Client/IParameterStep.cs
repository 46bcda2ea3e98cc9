// Stand-in for the host kit's parameter of a command step (V2).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IParameterStep
    {
        ISymbol Symbol { get; }
        IValueExpression ValueExpression { get; }
    }
}
