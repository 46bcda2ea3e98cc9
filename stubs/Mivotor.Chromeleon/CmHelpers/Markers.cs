// Stand-ins for namespaces of the host maker's helpers that parts import and use nothing of (CmHelpManager, CmHelpers.ControlsAddOn): one internal marker each.
namespace CmHelpManager
{
    internal static class Marker
    {
    }
}

namespace CmHelpers.ControlsAddOn
{
    internal static class Marker
    {
    }
}
