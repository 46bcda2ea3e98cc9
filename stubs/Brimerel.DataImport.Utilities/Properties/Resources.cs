// Stand-in for the maker's data import utilities: the texts of its messages.
namespace Brimerel.DataImport.Utilities.Properties
{
    public static class Resources
    {
        public static string NoPrivilege_NonCMBX { get { return "You do not have the privilege to import data from other data systems."; } }
        public static string CommentShortened { get { return "The comment of injection '{0}' was shortened to {1} characters."; } }
    }
}
