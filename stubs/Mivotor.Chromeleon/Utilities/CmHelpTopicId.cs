// Stand-in for the host kit's utilities' help topic ids: topics of the host's own pages that plug-ins reuse.
namespace Mivotor.Chromeleon.Utilities
{
    public enum CmHelpTopicId
    {
        TemperatureControl = 35002100,
    }
}
