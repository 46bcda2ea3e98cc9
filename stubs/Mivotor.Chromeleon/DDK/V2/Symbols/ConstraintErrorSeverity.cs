// Stand-in for the host kit's severity of a constraint error (V2).
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public enum ConstraintErrorSeverity
    {
        Error,
        Warning,
    }
}
