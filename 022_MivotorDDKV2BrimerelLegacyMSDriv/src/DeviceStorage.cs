using System.Collections.Generic;
using System.IO;

namespace Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn
{
    /// <summary>
    /// Moves a device method between memory (its files by name, as the data block keeps them) and
    /// the editor, through a method file at the given path: the file count, then each file's name,
    /// length and bytes.
    /// </summary>
    internal static class DeviceStorage
    {
        public static void OpenDeviceComponentFromMemory(IComponentInterface2 editor, string modelNo, string methodPath, Dictionary<string, byte[]> files)
        {
            using (var writer = new BinaryWriter(File.Create(methodPath)))
            {
                writer.Write(files.Count);
                foreach (var file in files)
                {
                    writer.Write(file.Key);
                    writer.Write(file.Value.Length);
                    writer.Write(file.Value);
                }
            }
            editor.Open(methodPath);
        }

        public static void SaveDeviceComponentToMemory(IComponentInterface2 editor, string modelNo, string methodPath, out Dictionary<string, byte[]> files)
        {
            editor.Save(methodPath);
            files = new Dictionary<string, byte[]>();
            using (var reader = new BinaryReader(File.OpenRead(methodPath)))
            {
                for (int count = reader.ReadInt32(); count > 0; count--)
                {
                    string name = reader.ReadString();
                    files[name] = reader.ReadBytes(reader.ReadInt32());
                }
            }
        }
    }
}
