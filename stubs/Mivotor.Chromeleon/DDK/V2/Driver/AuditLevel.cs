// Stand-in for the host kit's audit level of a symbol (V2): the one enum that ISymbol.AuditLevel is compared with.
namespace Mivotor.Chromeleon.DDK.V2.Driver
{
    /// <summary>
    /// Higher values reach further; a symbol at MethodInfo or above belongs to the method's
    /// information; Invisible is the lowest level the method editor still knows of, and below it
    /// (e.g. -100) a symbol is hidden from the editor. Other values are plain numbers.
    /// </summary>
    public enum AuditLevel
    {
        Invisible = -64,
        MethodInfo = -32,
        /// <summary>Shown to every user.</summary>
        AllUsers = 0,
    }
}
