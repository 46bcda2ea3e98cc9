/*
 * Drives the detector plug-in through the Editor helper on the sample symbols, as the host would.
 * The tests check the pages and channels it registers and the rate check when a second channel is
 * added. They also check the linked peak-width calculation, a wavelength switch typed into the
 * time table, the steps Finish adds, scan-range validation and the transfer of the other sample's
 * method. Results are read back as step strings through Editor.Steps or the written method.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties;
using Xunit;

namespace VVWD.EditorPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void InitializeRegistersChannelsAndPutsThreePagesInTheViewAndTwoInTheWizard()
        {
            using (var editor = new Editor())
            {
                // The four UV_VIS channels belong to the detector, while Reference is registered
                // as a plain channel.
                Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2", "UV_VIS_3", "UV_VIS_4" }, editor.Session.Editor.Detectors.Single().Channels.Select(c => c.Symbol.Name));
                Assert.Equal(new[] { "Reference" }, editor.Session.Editor.Channels.Select(c => c.Symbol.Name));
                // The wizard shows two pages, and the view adds Scan Settings as a third, last
                // page.
                Assert.Equal(new[] { "Channel Settings", "Time Table Settings" }, editor.Session.WizardPages.Select(p => p.Caption));
                Assert.Equal(new[] { "Channel Settings", "Time Table Settings", "Scan Settings" },
                    editor.Session.Editor.Models.Single().Views.Single().Pages.Select(p => p.ToString()));
            }
        }

        [Fact]
        public void ASecondChannelLowersTheMaximumRateBelowTheRateInUse()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // Column 0 set to true activates the first channel.
                editor.Cell(0, 0, true);
                Editor.Find<RadioButton>(editor.Channels, "m_rabuAdvanced").Checked = true;
                // Type sets the text and then calls OnValidated by reflection, so the value is
                // taken as if the user left the box.
                Editor.Type(Editor.Find<ComboBox>(editor.Channels, "m_ComboBoxDcr"), "10");
                // After a second channel is active, the 10 Hz rate stays in the method but carries
                // the preflight error: it is flagged, not lowered.
                editor.Cell(1, 0, true);
                var written = new StringWriter();
                editor.Method.Write(written);
                Assert.Contains("VWD.Data_Collection_Rate = 10.0 Hz   [error: " + Resources.ErrorPreflight_DCR_Too_High, written.ToString());
            }
        }

        [Fact]
        public void LinkedPeakWidthWritesTheRateAndResponseTimeItGives()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                editor.Cell(0, 0, true);
                Editor.Find<RadioButton>(editor.Channels, "m_rabuAdvanced").Checked = true;
                // With all parameters linked, a peak width sets the rate and the response time.
                Editor.Find<CheckBox>(editor.Channels, "m_CheckBoxLinkAllParameters").Checked = true;
                // 0.2 min is 12 s, and 40 points in 12 s is 3.3 Hz. The next legal rate down is
                // 2.5 Hz, whose response time is 4 / 2.5 = 1.6 s.
                Editor.Type(Editor.Find<TextBox>(editor.Channels, "m_TextBoxPeakWidth"), "0.2");
                var steps = editor.Steps(SeparationMethodStage.DeviceCommands);
                Assert.Contains("VWD.Data_Collection_Rate = 2.5 Hz", steps);
                Assert.Contains("VWD.ResponseTime = 1.600 s", steps);
                Assert.Contains("VWD.PeakWidth = 0.200 min", steps);
            }
        }

        [Fact]
        public void ATimeTypedIntoTheTimeTablesEmptyRowSwitchesTheWavelengthThen()
        {
            using (var editor = new Editor())
            {
                // The channel is activated without entering the Channels page, so the time table
                // has UV_VIS_1's wavelength to switch.
                editor.Cell(0, 0, true);
                editor.TimeTable.RaiseEnter();
                // A time in the empty row makes a new step at 1 min, and column 2, the first
                // property, is that channel's wavelength.
                editor.TimeCell(0, 0, "1");
                editor.TimeCell(0, 2, "300");
                Assert.Equal(1.0, editor.Method.Stage(SeparationMethodStage.TimeProgram).TimeSteps.Cast<TimeStep>()
                    .Single(t => t.SymbolSteps.Any(s => s.ToString() == "VWD.UV_VIS_1.Wavelength = 300 nm")).Time);
            }
        }

        [Fact]
        public void WizardFinishPutsBaselineBehaviorAndAutozeroBeforeTheRun()
        {
            using (var editor = new Editor())
            {
                // Finish runs with nothing edited, so both stages hold only what Finish itself
                // adds.
                editor.Session.Finish();
                Assert.Equal(new[] { "VWD.BaselineBehavior = 1" }, editor.Steps(SeparationMethodStage.Preparation));
                var baseline = editor.Method.Stage(SeparationMethodStage.Preparation).TimeSteps.SelectMany(t => t.SymbolSteps).OfType<SymbolStep>().Single();
                // The step prints the value as 1, and this checks that 1 is what the property's
                // type parses from "Append".
                Assert.Equal(((NumericProperty)baseline.Symbol).DataType.Parse("Append"), baseline.Value);
                Assert.Equal(new[] { "VWD.Autozero" }, editor.Steps(SeparationMethodStage.InjectPreparation));
            }
        }

        [Fact]
        public void ScanSettingsGoToTheMethodAndAnInvertedRangeFailsThePage()
        {
            // The editor is built in EditMethod mode instead of the default InstrumentMethod.
            using (var editor = new Editor(EditMode.EditMethod))
            {
                editor.Scan.RaiseEnter();
                Editor.Find<CheckBox>(editor.Scan, "m_CheckBoxActivateScan").Checked = true;
                Editor.Type(Editor.Find<TextBox>(editor.Scan, "ScanStartWavelengthValue"), "300");
                Assert.Contains("VWD.ScanStartWavelength = 300 nm", editor.Steps(SeparationMethodStage.DeviceCommands));
                // An end of 250 nm below the start of 300 nm is inverted, and the page's TagRows
                // validation fails with that message.
                Editor.Type(Editor.Find<TextBox>(editor.Scan, "ScanEndWavelengthValue"), "250");
                Assert.Equal(Resources.Err_ScanRange_inverted_or_equal, editor.Scan.RaiseValidation(PageEventContext.TagRows).FailMessage);
            }
        }

        [Fact]
        public void TransferTakesAVwd3000MethodOverWithResponseTimeAndPeakWidthForItsRate()
        {
            using (var editor = new Editor())
            {
                // The source symbol's Parent is the symbol table the source method is read
                // against.
                var source = SymbolFile.Read(Editor.Sample("VWD3000.symbols")).First();
                var sourceMethod = new EditMethod { SymbolTable = source.Parent };
                MethodFile.Read(Editor.Sample("VWD3000.method"), source.Parent, sourceMethod);
                var transfer = new MethodTransfer((Symbol)editor.Session.Editor.Symbol);
                var log = new StringWriter();
                Assert.True(transfer.Run((ISupportPlugInInfo)editor.Session.PlugIn, source, sourceMethod, editor.Method, editor.Channels, log));
                // A source property with no counterpart is logged as dropped rather than failing
                // the run.
                Assert.Contains("dropped: VWD3400.Analog1_Mode", log.ToString());
                var steps = editor.Steps(SeparationMethodStage.DeviceCommands);
                // 100 Hz gives 4 / 100 = 0.04 s, and 40 points at 100 Hz is 0.4 s, or 0.0067 min,
                // shown as 0.007.
                Assert.Contains("VWD.Data_Collection_Rate = 100.0 Hz", steps);
                Assert.Contains("VWD.ResponseTime = 0.040 s", steps);
                Assert.Contains("VWD.PeakWidth = 0.007 min", steps);
                // The transfer's messages carry the warning about removing rate, response time and
                // peak width after the instrument setup stage.
                Assert.Contains("Warning: " + Resources.WarningRemoveDcrTcPwAfterInstrumentSetupStage, transfer.Messages);
            }
        }
    }
}
