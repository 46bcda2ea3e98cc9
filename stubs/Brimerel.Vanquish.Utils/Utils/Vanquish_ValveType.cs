// Stand-in for the Vanquish framework's Vanquish_ValveType: the kind of valve a module reports in a slot.
// Only the member the parts use; it is stored by name ("NONE") in a configuration.
namespace Brimerel.Vanquish.Utils
{
    public enum Vanquish_ValveType
    {
        /// <summary>No valve in the slot.</summary>
        NONE = 0,
    }
}
