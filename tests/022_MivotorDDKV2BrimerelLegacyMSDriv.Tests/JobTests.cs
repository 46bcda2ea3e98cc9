/*
 * Drives the legacy MS plug-in through the Editor helper. The helper builds a device symbol of one
 * model, opens a session on it and shows its page. The tests check what the plug-in registers,
 * what entering the page does with stored data blocks, and how the editor button refuses to open.
 * Each test passes its own model string, and each passes false for local, so the system's computer
 * name is "INSTRUMENT-PC" and not this machine's name.
 */
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn.Properties;
using Mivotor.HelpManager;
using Xunit;

namespace LegacyMSDriver.EditorPlugIn.Tests
{
    /// <summary>One test per job that runs without the vendor's COM editor, through the plug-in as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void InitializeRegistersTheMsDevicePage()
        {
            // Registration happens inside Session.Open, so the models and page only exist once
            // Open has run.
            using (var editor = new Editor("J1", false, "/tmp").Open())
            {
                var model = editor.Session.Editor.Models.Single();
                Assert.Equal(DeviceIcon.MsDetector, model.Icon);
                // The device type is read from the Description element of the
                // AdditionalInformation XML that Editor sets on the device.
                Assert.Equal("LTQ Orbitrap", model.DeviceType);
                // "MSQ" is the name Editor gives the device symbol, so this is the only device
                // ready for injection.
                Assert.Equal(new[] { "MSQ" }, editor.Session.Editor.ReadyForInjectDevices.Select(s => s.Path));
                Assert.Equal(Resources.PageCaptionMSSettings, editor.Page.Caption);
                Assert.Equal(GeneralHelp.IC_LEGACY_MS_DRIVER, editor.Page.TopicId);
                Assert.Same(editor.Page, model.Views.Single(v => v.Order == EditorViewOrder.MsDetectorPage).Pages.Single());
            }
        }

        [Fact]
        public void BlockOfAnotherModelIsDeletedOnOk()
        {
            // Open is deferred until after the blocks are stored, so the plug-in finds them when
            // the page is entered.
            using (var editor = new Editor("J2", false, "/tmp"))
            {
                // Its name ends "TSQ", not the model "J2", so it counts as another model's block,
                // while the block on device "MS2" belongs to another device.
                var other = new PlugInDataBlockId(Editor.Driver, "MSQ", "method.TSQ");
                var otherDevice = new PlugInDataBlockId(Editor.Driver, "MS2", "method.TSQ");
                editor.Session.Method.PlugInDataBlocks.SetData(other, new byte[1], null, null, null);
                editor.Session.Method.PlugInDataBlocks.SetData(otherDevice, new byte[1], null, null, null);
                editor.Open().Page.RaiseEnter();
                // No answers were given to the Editor, and the single warning is recorded as
                // answered with OK.
                Assert.Equal(new[] { Resources.LongMethodDisplayName + ": " + Resources.warnDifferentMethodContent + " -> OK" }, editor.Boxes.Shown);
                Assert.Equal(new[] { otherDevice }, editor.Session.Method.PlugInDataBlocks.Select(b => b.PlugInDataBlockId));
                Assert.True(editor.Button.Visible);
            }
        }

        [Fact]
        public void RemoteSystemRefusesTheEditor()
        {
            using (var editor = new Editor("J3", false, "/tmp").Open())
            {
                editor.Page.RaiseEnter();
                Assert.Empty(editor.Boxes.Shown);
                // The computer name differs from this machine's name, so the click shows the
                // instrument-PC error and the caption stays the open-method text.
                editor.Button.PerformClick();
                Assert.Equal(Resources.LongMethodDisplayName + ": " + Resources.errCanOnlyBeOpenedOnInstrumentPC + " -> OK", editor.Boxes.Shown.Single());
                Assert.Equal(Resources.btnCaptionOpenMethod, editor.Button.Text);
                Assert.True(editor.Button.Visible);
            }
        }

        [Fact]
        public void SecondEditorOfTheModelIsRefused()
        {
            using (var editor = new Editor("J4", false, "/tmp").Open())
            {
                editor.Page.RaiseEnter();
                editor.Button.PerformClick();
                // The second click's message is the second box shown, and it names the model "J4"
                // in the one-instance refusal.
                editor.Button.PerformClick();
                Assert.Equal(Resources.LongMethodDisplayName + ": " + string.Format(Resources.errOnlyOneInstanceAllowed, "J4") + " -> OK", editor.Boxes.Shown[1]);
            }
        }
    }
}
