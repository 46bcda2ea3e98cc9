// Stand-in for the host kit's audit level of a symbol (V2): the one enum that ISymbol.AuditLevel is compared with.
namespace Mivotor.Chromeleon.DDK.V2.Driver
{
    /// <summary>
    /// Higher values reach further; a symbol at MethodInfo or above belongs to the method's
    /// information; Invisible is the lowest level the method editor still knows of, and below it
    /// (Masked) a symbol is hidden from the editor. Other values are plain numbers. Warning and
    /// Error are the levels of a message to the user.
    /// </summary>
    public enum AuditLevel
    {
        Masked = -128,
        Invisible = -64,
        MethodInfo = -32,
        /// <summary>Shown to every user.</summary>
        AllUsers = 0,
        /// <summary>A symbol a user defined himself (a method transfer drops it).</summary>
        User = 8,
        /// <summary>A symbol of the device's service.</summary>
        Device = 16,
        /// <summary>A symbol of the system's service.</summary>
        System = 32,
        Warning = 100,
        Error = 200,
    }
}
