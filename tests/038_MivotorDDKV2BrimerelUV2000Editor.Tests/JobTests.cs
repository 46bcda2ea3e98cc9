/*
 * Drives the UV2000 editor through its ordinary jobs. These are editing channel-grid cells,
 * choosing a response time, validating wavelength against detection mode, autozero placement,
 * detector selection and adding time-table rows. Each test raises the page's Enter event before
 * editing, then reads the result back as method steps or validation messages. Each test disposes
 * its own Editor, so every test starts from the unedited sample method.
 */
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn.Properties;
using Xunit;

namespace UV2000.EditorPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void ChannelGridEditsWavelengthRangeAndRate()
        {
            using (var editor = new Editor())
            {
                // Raising Enter first puts the page into its editing state before any cell is
                // touched.
                editor.Channels.RaiseEnter();
                Assert.True(editor.Grid.AcquisitionTimesVisible);
                var headers = editor.Grid.Controls.OfType<DataGridView>().Single().Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText).ToList();
                // Only the last three visible columns are compared, so columns before them may
                // change without breaking the test.
                Assert.Equal(new[] { Resources.PropertyNameWavelength, Resources.PropertyNameRange, Resources.PropertyNameDataCollectionRate }, headers.Skip(headers.Count - 3));
                editor.Value("Range", 0).BindingValue = "0.5";
                // A typed "0.5" is written as a device command with three decimals and its unit,
                // "0.500 AU".
                Assert.Contains("UV.UV_VIS_1.Range = 0.500 AU", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void ResponseComboOffersTheResponseValues()
        {
            using (var editor = new Editor())
            {
                var combo = Editor.Find<ComboBox>(editor.Channels, "m_cboxResponse");
                // The list begins with an empty entry ahead of the ten response values. The items
                // are already filled before Enter is raised.
                Assert.Equal(new[] { "", "0.0", "0.1", "0.2", "0.5", "1.0", "2.0", "3.0", "4.0", "5.0" }, combo.Items.Cast<string>());
                editor.Channels.RaiseEnter();
                combo.SelectedItem = "2.0";
                Assert.Contains("UV.Response = 2.0 s", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void DetectionModeLimitsTheWavelength()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // Mode "1" allows only wavelengths below 450, so 500 fails. Mode "2" needs more
                // than 366, so 300 fails while 750 passes for the UV2000 driver.
                editor.DetectionMode.SelectedItem = "1";
                editor.Value("Wavelength", 0).BindingValue = "500";
                Assert.Equal(Resources.WvlBelow450, editor.Channels.RaiseValidation(PageEventContext.TagRows).FailMessage);
                editor.DetectionMode.SelectedItem = "2";
                editor.Value("Wavelength", 0).BindingValue = "300";
                Assert.Equal(Resources.WvlAbove366, editor.Channels.RaiseValidation(PageEventContext.TagRows).FailMessage);
                editor.Value("Wavelength", 0).BindingValue = "750";
                Assert.Null(editor.Channels.RaiseValidation(PageEventContext.TagRows).FailMessage);
            }
        }

        [Fact]
        public void AutozeroGoesFirstWithTheActiveChannel()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // Validating with Next produces no failure, and autozero for the active first
                // channel becomes the first device command.
                Assert.Null(editor.Channels.RaiseValidation(PageEventContext.Next).FailMessage);
                Assert.Equal("UV.UV_VIS_1.Autozero", editor.Steps(SeparationMethodStage.DeviceCommands)[0]);
                // Switching the channel off and validating again removes its autozero.
                editor.Channel(0).Activated = false;
                editor.Channels.RaiseValidation(PageEventContext.Next);
                Assert.DoesNotContain("UV.UV_VIS_1.Autozero", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void PagesFollowDetectorSelection()
        {
            using (var editor = new Editor())
            {
                // Deselecting the detector both hides and disables the channel page. Reselecting
                // restores both.
                editor.Session.Editor.Detectors[0].Selected = false;
                Assert.False(editor.Channels.Visible || editor.Channels.Enabled);
                editor.Session.Editor.Detectors[0].Selected = true;
                Assert.True(editor.Channels.Visible && editor.Channels.Enabled);
            }
        }

        [Fact]
        public void TimeTableAddsWavelengthRows()
        {
            using (var editor = new Editor())
            {
                editor.TimeTable.RaiseEnter();
                // A single Add click creates a wavelength row that carries the channel's current
                // wavelength, 254 nm in the sample.
                Editor.Find<Button>(editor.TimeTable, "m_ButtonAdd").PerformClick();
                Assert.Contains("UV.UV_VIS_1.Wavelength = 254 nm", editor.Steps(SeparationMethodStage.TimeProgram));
            }
        }
    }
}
