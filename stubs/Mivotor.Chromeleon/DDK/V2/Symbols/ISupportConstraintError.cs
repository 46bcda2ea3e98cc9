// Stand-in for the host kit's interface of a value that shows a constraint error (V2).
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public interface ISupportConstraintError
    {
        IConstraintError ConstraintError { get; }
    }
}
