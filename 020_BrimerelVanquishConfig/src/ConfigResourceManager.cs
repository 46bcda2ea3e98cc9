/*
 * Wraps one static ResourceManager over the assembly's Properties.Resources table so callers can
 * look up a localized string by key; a key that is not found yields null.
 */
using System.Reflection;
using System.Resources;

namespace Brimerel.Vanquish.Config
{
    internal class ConfigResourceManager
    {
        public static string GetString(string inputString)
        {
            return m_ResourceManager.GetString(inputString);
        }

        private static ResourceManager m_ResourceManager = new ResourceManager("Brimerel.Vanquish.Config.Properties.Resources", Assembly.GetExecutingAssembly());
    }
}
