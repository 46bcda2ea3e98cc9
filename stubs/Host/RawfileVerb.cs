// Start of 015 (BrimerelFisher.CommonCore.RawFileWriter): gets a raw-file writer for each name given.
using System;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.RawFileWriter;

namespace Host
{
    /// <summary>
    /// <c>rawfile [--no-rename] FILE...</c>: calls RawFileWriterFactory.GetRawFileWriter for each FILE
    /// (renaming permitted unless --no-rename) and prints the file it created.
    /// </summary>
    public static class RawfileVerb
    {
        public static int Run(string[] args)
        {
            bool permitRenaming = !args.Contains("--no-rename");
            string[] names = args.Where(a => a != "--no-rename").ToArray();
            if (names.Length == 0)
            {
                Console.Error.WriteLine("usage: rawfile [--no-rename] FILE...");
                return 2;
            }
            foreach (string name in names)
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(name));
                string[] before = Directory.GetFiles(dir);
                var writer = RawFileWriterFactory.GetRawFileWriter(name, permitRenaming);
                string[] created = Directory.GetFiles(dir).Except(before).ToArray();
                Console.WriteLine(name + ": " + writer.GetType().Name + ", "
                    + (created.Length > 0 ? "created " + string.Join(", ", created) : "replaced " + Path.GetFullPath(name)));
            }
            return 0;
        }
    }
}
