// Stand-in for the host's user identity (Mivotor.Chromeleon.Common.UserManagement.Data): a plain declaration.
namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    public interface IIdentity
    {
        string Name { get; }
    }
}
