/*
 * Runs the 2487 editor's jobs through the host's entry points. These are grid columns and
 * wavelength edits, the data collection rate, the Hamming filter limit, and empty values on
 * TagRows. They also cover autozero placement and removal, the time-table row cap and page
 * visibility on detector selection. Results are read as device-command or time-program step
 * strings, as constraint errors on grid cells, or from the written method. A fresh Editor per test
 * starts each one from the sample method.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.Wat2487.EditorPlugIn.Properties;
using Xunit;

namespace Wat2487.EditorPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void ChannelGridEditsWavelengthAndFiltersWithAcquisition()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                var grid = editor.Grid;
                // After Enter, the grid shows acquisition on/off columns and lets them be edited.
                Assert.True(grid.AcquisitionTimesVisible && grid.AcquisitionOnEnabled);
                var headers = grid.Controls.OfType<DataGridView>().Single().Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText);
                // Compares every visible header in order, including the acquisition columns.
                Assert.Equal(new[] { "Active", "Channel", "Acq On [min]", "Acq Off [min]", "Wavelength", "Filter Type", "Filter Time Constant" }, headers);
                editor.Value("Wavelength", 0).BindingValue = "280";
                Assert.Contains("DET2487.UV_VIS_1.Wavelength = 280 nm", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void DataCollectionRateAboveOneFailsWithTwoChannels()
        {
            using (var editor = new Editor())
            {
                var combo = Editor.Find<ComboBox>(editor.Channels, "m_cboxDCR");
                // The rate combo is filled before Enter, with an empty first entry.
                Assert.Equal(new[] { "", "1", "2", "5", "10" }, combo.Items.Cast<string>());
                editor.Channels.RaiseEnter();
                editor.Channel(1).Activated = true;
                combo.SelectedItem = "2";
                // The step is still written with two channels active. The failure appears only in
                // the written method, as the error text appended to that step.
                Assert.Contains("DET2487.Data_Collection_Rate = 2 Hz", editor.Steps(SeparationMethodStage.DeviceCommands));
                Assert.Contains("DET2487.Data_Collection_Rate = 2 Hz   [error: " + Resources.ErrorDCRDualMode + "]", editor.Written());
            }
        }

        [Fact]
        public void HammingFilterTimeAboveFiveFailsInSingleMode()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // With one channel active, a Hamming time constant of 6 exceeds the single-mode
                // limit. The same message is placed on both the FilterType and the
                // FilterTimeConstant cells.
                editor.Value("FilterTimeConstant", 0).BindingValue = "6";
                string expected = string.Format(Resources.ErrorHammingFilterTime, Resources.OperationModeSingle);
                Assert.Equal(expected, editor.Value("FilterType", 0).ConstraintError.Message);
                Assert.Equal(expected, editor.Value("FilterTimeConstant", 0).ConstraintError.Message);
            }
        }

        [Fact]
        public void EmptyValueOfActiveChannelFailsWhenRowsAreTagged()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // Here TagRows already fails for the empty wavelength of a newly activated
                // channel. In the UV2000 editor, only Next does.
                editor.Channel(1).Activated = true;
                var args = editor.Channels.RaiseValidation(PageEventContext.TagRows);
                Assert.Equal(string.Format(Resources.RecommendedValue, Resources.PropertyNameWavelength), args.FailMessage);
            }
        }

        [Fact]
        public void AutozeroGoesFirstAndLeavesWithItsChannel()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // TagRows puts the first channel's autozero first among the device commands.
                editor.Value("Wavelength", 0).BindingValue = "230";
                Assert.Null(editor.Channels.RaiseValidation(PageEventContext.TagRows).FailMessage);
                Assert.Equal("DET2487.UV_VIS_1.Autozero", editor.Steps(SeparationMethodStage.DeviceCommands)[0]);

                editor.TimeTable.RaiseEnter();
                // The added row carries the wavelength just set, 230 nm.
                Editor.Find<Button>(editor.TimeTable, "m_ButtonAdd").PerformClick();
                Assert.Contains("DET2487.UV_VIS_1.Wavelength = 230 nm", editor.Steps(SeparationMethodStage.TimeProgram));
                // Both pages are left and Channels is entered again before the channel is switched
                // off, so the switch happens during a fresh visit.
                editor.TimeTable.RaiseLeave();
                editor.Channels.RaiseLeave();
                editor.Channels.RaiseEnter();
                editor.Channel(0).Activated = false;
                editor.Channels.RaiseValidation(PageEventContext.Next);
                // Scans every stage for the first channel's path: the autozero and the time-table
                // row must both be gone.
                Assert.DoesNotContain(Enum.GetValues(typeof(SeparationMethodStage)).Cast<SeparationMethodStage>().SelectMany(editor.Steps),
                    s => s.StartsWith("DET2487.UV_VIS_1"));
            }
        }

        [Fact]
        public void TimeTableStopsAtSixEntriesWithOneChannel()
        {
            using (var editor = new Editor())
            {
                editor.TimeTable.RaiseEnter();
                var add = Editor.Find<Button>(editor.TimeTable, "m_ButtonAdd");
                // With one active channel, six Add clicks fill the table. Add and Insert are then
                // disabled and the limit label shows.
                for (int i = 0; i < 6; i++)
                    add.PerformClick();
                Assert.Equal(6, editor.Steps(SeparationMethodStage.TimeProgram).Count(s => s.Contains("Wavelength")));
                Assert.False(add.Enabled);
                Assert.False(Editor.Find<Button>(editor.TimeTable, "m_ButtonInsert").Enabled);
                Assert.True(Editor.Find<Label>(editor.TimeTable, "m_labMaxReached").Visible);
            }
        }

        [Fact]
        public void PagesFollowDetectorSelection()
        {
            using (var editor = new Editor())
            {
                // Deselecting the detector hides and disables both pages. Reselecting shows them
                // again.
                editor.Session.Editor.Detectors[0].Selected = false;
                Assert.False(editor.Channels.Visible || editor.TimeTable.Visible);
                Assert.False(editor.Channels.Enabled || editor.TimeTable.Enabled);
                editor.Session.Editor.Detectors[0].Selected = true;
                Assert.True(editor.Channels.Visible && editor.TimeTable.Visible);
            }
        }
    }
}
