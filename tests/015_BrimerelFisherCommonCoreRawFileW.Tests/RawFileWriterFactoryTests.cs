/*
 * Checks how RawFileWriterFactory.GetRawFileWriter treats a name that already exists. Each test
 * works in its own random temp folder, which the finally block deletes together with its contents.
 */
using System.IO;
using BrimerelFisher.CommonCore.RawFileWriter;
using Xunit;

namespace RawFileWriter.Tests
{
    public class RawFileWriterFactoryTests
    {
        [Fact]
        public void WriterForAnExistingNameTakesANewFileByDefault()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                string name = Path.Combine(dir, "run.raw");
                // The first call creates the named file. The second call, on a name now in use,
                // leaves that file's text alone and creates a second file beside it, so the folder
                // holds two.
                Assert.NotNull(RawFileWriterFactory.GetRawFileWriter(name));
                Assert.True(File.Exists(name));
                File.WriteAllText(name, "first run");
                Assert.NotNull(RawFileWriterFactory.GetRawFileWriter(name));
                Assert.Equal("first run", File.ReadAllText(name));
                Assert.Equal(2, Directory.GetFiles(dir).Length);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void WithoutRenamingTheNamedFileIsWritten()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                string name = Path.Combine(dir, "run.raw");
                File.WriteAllText(name, "first run");
                // With false as the second argument, the existing file is taken over and emptied,
                // and no other file appears.
                Assert.NotNull(RawFileWriterFactory.GetRawFileWriter(name, false));
                Assert.Equal(new[] { name }, Directory.GetFiles(dir));
                Assert.Equal("", File.ReadAllText(name));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
