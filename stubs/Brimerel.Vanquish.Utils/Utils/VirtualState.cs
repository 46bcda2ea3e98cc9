// Stand-in for the Vanquish framework's VirtualState: the state of a module's virtual (simulated) connection.
// Only the member the parts use; it is stored by name ("OFF") in a configuration.
namespace Brimerel.Vanquish.Utils
{
    public enum VirtualState
    {
        /// <summary>The connection is not virtual: the module itself answers.</summary>
        OFF = 0,
    }
}
