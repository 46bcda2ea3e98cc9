// Stand-in for the host's sign-in service (Mivotor.Chromeleon.Common.UserManagement.Logon): the privileges of the one user the host stand-in runs as.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
    public static class LogonData
    {
        /// <summary>The privileges the host stand-in's user holds (its start grants them).</summary>
        public static ISet<string> Privileges { get; } = new HashSet<string>();

        public static bool HasPrivilege(string privilege)
        {
            return Privileges.Contains(privilege);
        }
    }
}
