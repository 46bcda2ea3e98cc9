/*
 * Runs the SurveyorPDA editor's jobs on its single wizard page through the Editor helper, which
 * shows the page in a form and enters it. Tests set grid cells and text boxes, then check enabled
 * states, written symbol steps, range labels, constraint messages and the page's validation
 * result, which is null when validation passes.
 */
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.DDK.V2.SurveyorPDA.EditorPlugIn.Properties;
using Xunit;

namespace SurveyorPDA.EditorPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void ActivatingTheThreeDChannelEnablesItsFieldsAndTheLastRowIsIt()
        {
            using (var editor = new Editor())
            {
                // Four channel rows with the 3D channel last, so row 3 addresses it in Cell.
                Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2", "UV_VIS_3", "PDA_3D" }, editor.Grid.ChannelsEditors.Select(c => c.Name));
                Assert.Equal(new[] { "Wavelength", "Bandwidth" }, editor.Cells.Columns.Cast<DataGridViewColumn>().Skip(4).Select(c => c.HeaderText));
                // Activating row 3 enables the 3D fields; deactivating the first channel then
                // disables its rate combo while rise time stays enabled.
                editor.Cell(3, 0, true);
                Assert.True(editor.Find<TextBox>("m_TextBox3DMinWaveLength").Enabled && editor.Find<ComboBox>("m_PropertyStepComboBoxDCR3D").Enabled);
                editor.Cell(0, 0, false);
                Assert.False(editor.Find<ComboBox>("m_PropertyStepComboBoxDCR").Enabled);
                Assert.True(editor.Find<ComboBox>("m_PropertyStepComboBoxRiseTime").Enabled);
            }
        }

        [Fact]
        public void ThreeDFieldsWriteTheThreeDChannelsProperties()
        {
            using (var editor = new Editor())
            {
                editor.Cell(3, 0, true);
                editor.Type("m_TextBox3DMaxWaveLength", "500");
                editor.Find<ComboBox>("m_PropertyStepComboBoxDCR3D").SelectedItem = "5";
                editor.Find<ComboBox>("m_PropertyStepComboBoxBunchWidth").SelectedItem = "10";
                var steps = editor.Steps(SeparationMethodStage.DeviceCommands);
                Assert.Contains("PDA.PDA_3D.MaxWavelength = 500 nm", steps);
                Assert.Contains("PDA.PDA_3D.Data_Collection_Rate = 5 Hz", steps);
                Assert.Contains("PDA.PDA_3D.BunchWidth = 10 nm", steps);
                // Range labels read "[min .. max unit]": 1 to 5 Hz for the 3D rate, 190 to 800 nm
                // for its minimum wavelength.
                Assert.Equal("[1 .. 5 Hz]", editor.Find<Label>("m_Range3DDCR").Text);
                Assert.Equal("[190 .. 800 nm]", editor.Find<Label>("m_Range3DMinWaveLength").Text);
            }
        }

        [Fact]
        public void EvenBandwidthIsMarkedOnTheGridAndReversedLimitsFailThePage()
        {
            using (var editor = new Editor())
            {
                // A bandwidth of 4 is even, so the cell's value carries BandwidthMustBeOdd, yet
                // page validation still passes.
                editor.Cell(0, 5, "4");
                Assert.Equal(Resources.BandwidthMustBeOdd, editor.Value("Bandwidth", 0).ConstraintError.Message);
                Assert.Null(editor.Validate());
                editor.Cell(3, 0, true);
                // A 3D maximum wavelength of 195 nm makes page validation fail with
                // LimitsOutOfRange.
                editor.Type("m_TextBox3DMaxWaveLength", "195");
                Assert.Equal(Resources.LimitsOutOfRange, editor.Validate());
            }
        }

        [Fact]
        public void WizardFinishPutsAutozeroFirst()
        {
            using (var editor = new Editor())
            {
                editor.Session.Finish();
                // Finish puts PDA.Autozero first in the equilibration stage and not among the
                // device commands.
                Assert.Equal("PDA.Autozero", editor.Steps(SeparationMethodStage.Equilibration)[0]);
                Assert.DoesNotContain("PDA.Autozero", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void PageFollowsTheDetectorsSelection()
        {
            using (var editor = new Editor())
            {
                // Deselecting the detector hides and disables the page; reselecting restores both.
                editor.Session.Editor.Detectors[0].Selected = false;
                Assert.False(editor.Page.Visible || editor.Page.Enabled);
                editor.Session.Editor.Detectors[0].Selected = true;
                Assert.True(editor.Page.Visible && editor.Page.Enabled);
            }
        }
    }
}
