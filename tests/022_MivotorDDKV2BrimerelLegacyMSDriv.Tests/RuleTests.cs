/*
 * Covers the branches under the job tests. It checks that a Cancel answer keeps foreign blocks,
 * and that a block named after the model, or Operation mode, opens the editor as soon as the page
 * is entered. It also checks the temp-directory check on the local PC and the DeviceStorage round
 * trip. That round trip runs through FileEditor, an in-memory component that only reads and writes
 * a file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn;
using Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn.Properties;
using Xunit;

namespace LegacyMSDriver.EditorPlugIn.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void CancelKeepsEveryBlockAndHidesTheButton()
        {
            // The one answer, "Cancel", goes to the warning about the two blocks, whose names do
            // not match model "R1".
            using (var editor = new Editor("R1", false, "/tmp", "Cancel"))
            {
                editor.Session.Method.PlugInDataBlocks.SetData(new PlugInDataBlockId(Editor.Driver, "MSQ", "method.A"), new byte[1], null, null, null);
                editor.Session.Method.PlugInDataBlocks.SetData(new PlugInDataBlockId(Editor.Driver, "MSQ", "method.B"), new byte[1], null, null, null);
                editor.Open().Page.RaiseEnter();
                Assert.Single(editor.Boxes.Shown);
                // After Cancel nothing is deleted, and the button is hidden instead.
                Assert.Equal(2, editor.Session.Method.PlugInDataBlocks.Count());
                Assert.False(editor.Button.Visible);
            }
        }

        [Fact]
        public void BlockOfTheModelOrOperationModeOpensTheEditorAtOnce()
        {
            using (var editor = new Editor("R2", false, "/tmp"))
            {
                // The block name ends in the model "R2", so no warning is shown. Entering tries to
                // open the editor at once and hits the remote-PC error, which is the only box.
                editor.Session.Method.PlugInDataBlocks.SetData(new PlugInDataBlockId(Editor.Driver, "MSQ", "method.R2"), new byte[1], null, null, null);
                editor.Open().Page.RaiseEnter();
                Assert.Equal(Resources.LongMethodDisplayName + ": " + Resources.errCanOnlyBeOpenedOnInstrumentPC + " -> OK", editor.Boxes.Shown.Single());
            }
            using (var editor = new Editor("R3", false, "/tmp"))
            {
                // Operation mode alone, with no stored block, also opens at once. The button's
                // caption therefore no longer reads as the open-method text.
                editor.Session.Method.Mode = EditMode.Operation;
                editor.Open().Page.RaiseEnter();
                Assert.Single(editor.Boxes.Shown);
                Assert.NotEqual(Resources.btnCaptionOpenMethod, editor.Button.Text);
            }
        }

        [Fact]
        public void MissingTempDirectoryIsRefusedOnTheInstrumentPc()
        {
            // Nothing in the test creates this directory, so the check can only pass while it is
            // absent under the temp path.
            string missing = Path.Combine(Path.GetTempPath(), "legacyms-missing");
            // Local is true, so the computer name equals this machine's name. This passes the
            // instrument-PC check, and the temp-directory check is reached.
            using (var editor = new Editor("R4", true, missing).Open())
            {
                editor.Button.PerformClick();
                Assert.Equal(Resources.LongMethodDisplayName + ": " + Resources.errTempDirDoesntExist + " -> OK", editor.Boxes.Shown.Single());
            }
        }

        [Fact]
        public void DeviceStorageRoundTripsTheMethodFiles()
        {
            // "Data" is empty, so only the key sets and the "Text" bytes are compared.
            var files = new Dictionary<string, byte[]> { { "Text", new byte[] { 1, 2 } }, { "Data", new byte[0] } };
            // GetTempFileName creates an empty file, which is handed to DeviceStorage as the path
            // to open from and save to.
            string path = Path.GetTempFileName();
            var editor = new FileEditor();
            DeviceStorage.OpenDeviceComponentFromMemory(editor, "M", path, files);
            Dictionary<string, byte[]> saved;
            // The assertions only hold if the bytes passed to Open come back from Save through
            // FileEditor's one stored file.
            DeviceStorage.SaveDeviceComponentToMemory(editor, "M", path, out saved);
            File.Delete(path);
            Assert.Equal(files.Keys, saved.Keys);
            Assert.Equal(files["Text"], saved["Text"]);
        }

        /// <summary>An editor that keeps the method file it opened and writes it back.</summary>
        private sealed class FileEditor : IComponentInterface2
        {
            /// <summary>
            /// It holds what Open read until Save writes it. Save before any Open would pass null
            /// to File.WriteAllBytes, which throws.
            /// </summary>
            private byte[] m_File;
            public System.IntPtr CreateVisual(System.IntPtr parent) => System.IntPtr.Zero;
            public bool IsModified() => false;
            public void New() { }
            public void Open(string fileName) => m_File = File.ReadAllBytes(fileName);
            public void Save(string fileName) => File.WriteAllBytes(fileName, m_File);
            public bool CompPreTranslate(ref Message msg) => false;
        }
    }
}
