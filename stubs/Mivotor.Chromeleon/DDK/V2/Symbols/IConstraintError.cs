// Stand-in for the host kit's constraint error of a symbol value (V2).
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public interface IConstraintError
    {
        void SetError(string message);
        void SetError(string message, ConstraintErrorSeverity severity);
        void ResetError();
        bool HasError { get; }
        ConstraintErrorSeverity Severity { get; }
    }
}
