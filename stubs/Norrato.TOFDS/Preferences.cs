// Stand-in for the vendor library's preferences (Norrato.TOFDS.GlobalObject): where the vendor software keeps its settings and data.
using System;
using System.IO;

namespace Norrato.TOFDS.GlobalObject
{
    public static class Preferences
    {
        /// <summary>The vendor software's settings key and data folder name.</summary>
        public const string AppSubKeyName = "Norrato\\TOFDS";

        /// <summary>The vendor software's data folder for this user, with <paramref name="subPath"/> below it.</summary>
        public static string AppDataPath(string subPath)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Norrato", "TOFDS", subPath);
        }
    }
}
