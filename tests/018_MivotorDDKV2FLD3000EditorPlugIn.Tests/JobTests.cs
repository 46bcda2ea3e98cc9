/*
 * Exercises each editing job of the FLD3000 plug-in through the Editor helper. A test enters a
 * page and sets controls as a user would. It then checks the symbol steps of a method stage, the
 * method's written text, control states or constraint errors. Text boxes that commit on validation
 * get OnValidated invoked by reflection, and combo boxes are chosen by display text through
 * Choose.
 */
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties;
using Xunit;

namespace FLD3000.EditorPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void FlowCellTemperatureFollowsItsControlCheckBox()
        {
            using (var editor = new Editor())
            {
                // The page is entered before its controls are used.
                editor.General.RaiseEnter();
                var temperature = Editor.Find<PropertyStepTextBox>(editor.General, "tebo_flowCellTemp");
                Editor.Find<PropertyStepCheckBox>(editor.General, "m_tempCtrlCheckBo").Checked = true;
                Assert.True(temperature.Enabled);
                temperature.Text = "30";
                // Typing 30 writes a nominal temperature step with one decimal and the °C unit.
                Assert.Contains("FLD.FlowCell.Temperature.Nominal = 30.0 °C", editor.Steps(SeparationMethodStage.DeviceCommands));
                Editor.Find<PropertyStepCheckBox>(editor.General, "m_tempCtrlCheckBo").Checked = false;
                Assert.False(temperature.Enabled);
            }
        }

        [Fact]
        public void PeakWidthGivesRateAndResponseTime()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                editor.Channel(0).Activated = true;
                Editor.Find<CheckBox>(editor.Channels, "m_CheckBoxUseRecommendedValues").Checked = true;
                // With recommended values on, a peak width of 0.05 yields a 10.0 Hz collection
                // rate and a 1.0 s response time.
                Editor.Find<TextBox>(editor.Channels, "m_TextBoxPeakwidth").Text = "0.05";
                var steps = editor.Steps(SeparationMethodStage.DeviceCommands);
                Assert.Contains("FLD.Data_Collection_Rate.Nominal = 10.0 Hz", steps);
                Assert.Contains("FLD.ResponseTime = 1.0 s", steps);
            }
        }

        [Fact]
        public void FastRateSwitchesTheLampModeToStandard()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                editor.Channel(0).Activated = true;
                Editor.Find<ComboBox>(editor.Channels, "m_LampModeController").SelectedItem = "LongLife";
                Editor.Find<CheckBox>(editor.Channels, "m_CheckBoxUseRecommendedValues").Checked = true;
                // A peak width of 0.01, five times narrower than 0.05, calls for a fast rate,
                // which moves the lamp from LongLife to Standard, shows the explanatory label and
                // writes lamp mode 2.
                Editor.Find<TextBox>(editor.Channels, "m_TextBoxPeakwidth").Text = "0.01";
                Assert.Equal("Standard", Editor.Find<ComboBox>(editor.Channels, "m_LampModeController").Text);
                Assert.Equal(Resources.ToolTipLampModeChangedToStandard, Editor.Find<Label>(editor.Channels, "laRecommendedLampMode").Text);
                Assert.Contains("FLD.LampMode = 2", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void AnUnansweredModeQuestionTakesItsDefaultYes()
        {
            using (var editor = new Editor())
            using (var user = new MessageBoxes())
            {
                editor.General.RaiseEnter();
                Editor.Find<RadioButton>(editor.General, "rb2dData").Checked = true;
                Editor.Find<RadioButton>(editor.General, "rbNoDataAcq").Checked = true;
                Assert.EndsWith("-> Yes", user.Shown.Single());
                Assert.True(Editor.Find<RadioButton>(editor.General, "rbNoDataAcq").Checked);
            }
        }

        [Fact]
        public void FinishOfAChangedMethodAddsAutoZeroAndBaselineBehaviorOnce()
        {
            using (var editor = new Editor())
            {
                editor.Channel(0).Activated = true;
                // Finish runs twice, yet AutoZero appears once in the initial stage and
                // BaselineBehavior = 2 once among the device commands.
                editor.Session.Finish();
                editor.Session.Finish();
                Assert.Equal(new[] { "FLD.AutoZero" }, editor.Steps(SeparationMethodStage.Initial));
                Assert.Single(editor.Steps(SeparationMethodStage.DeviceCommands), "FLD.BaselineBehavior = 2");
            }
        }

        [Fact]
        public void EmissionScanTakesTheStandardSignalAndTheSlowSpeedTakesLongest()
        {
            using (var editor = new Editor())
            {
                var page = editor.Session.Editor.Models.SelectMany(m => m.Pages).Single(p => p.Control is FlFieldPage);
                page.RaiseEnter();
                Choose(page, "ScanModeValue", "Emission");
                foreach (var box in new[] { "ScanStartExWavelengthValue=250", "ScanStartEmWavelengthValue=300", "ScanEndEmWavelengthValue=500" })
                {
                    var text = Editor.Find<TextBox>(page, box.Split('=')[0]);
                    text.Text = box.Split('=')[1];
                    // These boxes commit on validation, so OnValidated is invoked after each text
                    // change.
                    typeof(Control).GetMethod("OnValidated", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(text, new object[] { System.EventArgs.Empty });
                }
                Choose(page, "ScanSpeedValue", "Slow");
                // An emission scan from 300 to 500 nm at slow speed is shown as 39.00 s.
                Assert.Equal("39.00 s", Editor.Find<Label>(page, "laCalculatedScanDuration").Text);
                Assert.Contains("FLD.ScanSignalType = 0", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void AScanPmtLeftBlankIsNotWrittenAndAChosenOneIs()
        {
            using (var editor = new Editor())
            {
                var page = editor.Session.Editor.Models.SelectMany(m => m.Pages).Single(p => p.Control is FlFieldPage);
                page.RaiseEnter();
                // After validation, an untouched scan PMT leaves no ScanPMT line in the written
                // method.
                page.RaiseValidation(PageEventContext.TagRows);
                var written = new System.IO.StringWriter();
                editor.Method.Write(written);
                Assert.DoesNotContain("ScanPMT", written.ToString());
                Choose(page, "propertyValue", "PMT2");
                written = new System.IO.StringWriter();
                editor.Method.Write(written);
                Assert.Contains("FLD.ScanPMT = 2", written.ToString());
            }
        }

        private static void Choose(Page page, string combo, string item)
        {
            var box = Editor.Find<ComboBox>(page, combo);
            // An item that is not listed gives IndexOf -1, and SelectedIndex -1 clears the
            // selection.
            box.SelectedIndex = box.Items.Cast<object>().Select(box.GetItemText).ToList().IndexOf(item);
        }

        [Fact]
        public void EmissionTooCloseToExcitationIsMarked()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                editor.Channel(0).Activated = true;
                var grid = Editor.Find<ChannelGridControl>(editor.Channels, "m_channelGridControl");
                var table = (DataGridView)grid.Controls[0];
                // The grid's first child is taken as its DataGridView, and the emission column is
                // found by header text, so column order does not matter.
                var cell = table.Rows[0].Cells[table.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == Resources.ColumnName_Emission).Index];
                var emission = (SymbolValue)grid.GetSymbolValue("EmWavelength", 0);
                // Emission 285 nm is marked as an error and 340 nm clears it.
                cell.Value = "285";
                Assert.True(emission.ConstraintError.HasError);
                cell.Value = "340";
                Assert.False(emission.ConstraintError.HasError);
            }
        }
    }
}
