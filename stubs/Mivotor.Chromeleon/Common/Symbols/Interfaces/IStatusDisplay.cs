// Stand-in for the host's status display (Mivotor.Chromeleon.Common.Symbols.Interfaces): where a view shows a passing status text (empty brings back the default).
namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    public interface IStatusDisplay
    {
        void Show(string message);
    }
}
