// Stand-in for the host kit's parameter of a command step (V2 method).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ICommandParameter
    {
        IValueExpression ValueExpression { get; }
    }
}
