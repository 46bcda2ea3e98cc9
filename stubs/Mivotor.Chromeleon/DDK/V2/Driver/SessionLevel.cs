// Stand-in for the host kit's session levels (V2): the audit level up to which a logged-on user sees symbols.
namespace Mivotor.Chromeleon.DDK.V2.Driver
{
    public static class SessionLevel
    {
        /// <summary>An administrator sees every symbol the editor knows of.</summary>
        public const AuditLevel LogonAdmin = AuditLevel.Invisible;
    }
}
