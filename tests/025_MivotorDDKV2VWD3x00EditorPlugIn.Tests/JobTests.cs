/*
 * Checks each user-facing job of the VWD editor plug-in through the Editor fixture: registration
 * of the detector, its channels and the two pages; what deselecting the detector does to the
 * Channels page; and the acquisition-time checkbox. It also checks the peak-width calculator on
 * both pages, the rate constraint, the steps written on wizard finish, and adding and removing
 * time-table rows. Each test opens a fresh Editor, drives controls by setting properties or
 * clicking, and checks control text or the method's steps. The last test shows the help form on
 * its own, with no session.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VWD3x00.EditorPlugIn;
using Xunit;

namespace VWD3x00.EditorPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void InitializeRegistersTheDetectorItsChannelsAndTwoPages()
        {
            using (var editor = new Editor())
            {
                var model = editor.Session.Editor.Models.Single();
                Assert.Equal(new[] { "Channels", "Time Table" }, editor.Session.WizardPages.Select(p => p.Caption));
                Assert.Equal(new[] { "Channels", "Time Table" }, model.Views.Single().Pages.Select(p => p.ToString()));
                Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2", "UV_VIS_3" }, editor.Detector.Channels.Select(c => c.Symbol.Name));
                // Only UV_VIS_1 starts activated. Other tests rely on this when they activate
                // channels 1 and 2.
                Assert.Equal(new[] { true, false, false }, editor.Detector.Channels.Select(c => c.InitiallyActivated));
                // Temperature appears in the session-level channel list, apart from the detector's
                // three UV channels.
                Assert.Equal(new[] { "Temperature" }, editor.Session.Editor.Channels.Select(c => c.Symbol.Name));
            }
        }

        [Fact]
        public void DeselectedDetectorHidesThePageInANewMethodAndLeavesTheMethodWhenEdited()
        {
            using (var editor = new Editor())
            {
                // In a new method, deselecting hides the page, yet UV_VIS_1's AcqOn step stays in
                // the time program.
                editor.Detector.Selected = false;
                Assert.False(editor.Channels.Visible);
                Assert.Contains("VWD.UV_VIS_1.AcqOn", editor.Steps(SeparationMethodStage.TimeProgram));
            }
            using (var editor = new Editor(EditMode.EditMethod))
            {
                // When an existing method is edited, the page stays visible but disabled, and the
                // method holds no steps at all.
                editor.Detector.Selected = false;
                Assert.True(editor.Channels.Visible);
                Assert.False(editor.Channels.Enabled);
                Assert.Empty(editor.Method.AllSteps());
            }
        }

        [Fact]
        public void CheckBoxShowsTheAcquisitionTimesOfTheWavelengthGrid()
        {
            using (var editor = new Editor())
            {
                // Wavelength is the only per-channel property column the page lists.
                Assert.Equal(new[] { "Wavelength" }, ((ChannelsPage)editor.Channels.Control).PropertyNames.Select(c => c.PropertyName));
                Assert.False(editor.Grid.AcquisitionTimesVisible);
                // Checking the box takes effect at once; no other event is needed before the grid
                // shows acquisition times.
                editor.Find<CheckBox>("m_CheckBoxEditAcquisitionTimes").Checked = true;
                Assert.True(editor.Grid.AcquisitionTimesVisible);
            }
        }

        [Fact]
        public void PeakWidthGivesTheRecommendedRateAndTimeConstant()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // A peak width of 0.02 gives 10.00 Hz and 0.12 s. The labels show these values,
                // and they are also written as device commands in the method.
                editor.Find<TextBox>("m_TextBoxPeakwidth").Text = "0.02";
                Assert.Equal("Recommended: 10.00 Hz", editor.Find<Label>("m_LabelProposedDcr").Text);
                Assert.Equal("Recommended: 0.12 s", editor.Find<Label>("m_LabelProposedTimeConstant").Text);
                Assert.Contains("VWD.Data_Collection_Rate = 10.00 Hz", editor.Steps(SeparationMethodStage.DeviceCommands));
                Assert.Contains("VWD.TimeConstant = 0.12 s", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void RateAboveTheMaximumOfTwoChannelsIsAConstraintError()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // With recommendations off, the rate comes from the combo box rather than from the
                // peak width.
                editor.Find<CheckBox>("m_CheckBoxUseRecommendedValues").Checked = false;
                editor.Channel(1).Activated = true;
                var combo = editor.Find<ComboBox>("m_ComboBoxDcr");
                // Two active channels within 30 nm cap the rate at 5.00 Hz, so 10 fails. Both
                // format arguments of the expected message are 5.00.
                Type(combo, "10");
                string expected = string.Format(Resource.DataCollectionRateConstraintErrorMessage, "5.00", "5.00");
                Assert.Equal(expected, editor.Channels.RaiseValidation(PageEventContext.Next).FailMessage);
                // A rate of 5 equals the maximum and passes, so the upper bound is inclusive.
                Type(combo, "5");
                Assert.Null(editor.Channels.RaiseValidation(PageEventContext.Next).FailMessage);
            }
        }

        /// <summary>Types the text and leaves the control, as the user does.</summary>
        private static void Type(Control control, string text)
        {
            // Setting Text alone does not raise Validated. The protected OnValidated is invoked
            // through reflection so that handlers subscribed to Validated run, as they would when
            // the user leaves the control.
            control.Text = text;
            typeof(Control).GetMethod("OnValidated", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void WizardFinishPutsAutozeroAndWaitForReadyBeforeTheInjection()
        {
            using (var editor = new Editor())
            {
                // Finish puts Autozero first and then the wait for Ready, in the
                // inject-preparation stage.
                editor.Session.Finish();
                Assert.Equal(new[] { "VWD.Autozero", "Wait VWD.Ready" }, editor.Steps(SeparationMethodStage.InjectPreparation));
            }
            using (var editor = new Editor())
            {
                // With the detector deselected, Finish adds nothing to that stage.
                editor.Detector.Selected = false;
                editor.Session.Finish();
                Assert.Empty(editor.Steps(SeparationMethodStage.InjectPreparation));
            }
        }

        [Fact]
        public void TimeTablePageShowsTheDetectorsCalculatorForAPeakWidth()
        {
            using (var editor = new Editor())
            {
                editor.TimeTable.RaiseEnter();
                // The Time Table page has its own peak-width box. For 0.02 it shows the same 10.00
                // Hz and 0.12 s pair in a single label.
                Editor.Find<TextBox>(editor.TimeTable, "m_TextBoxPeakWidth").Text = "0.02";
                Assert.Equal("Data Collection Rate: 10.00 Hz, Time Constant: 0.12 s", Editor.Find<Label>(editor.TimeTable, "m_LabelSignalParameters").Text);
            }
        }

        [Fact]
        public void TimeTableRowsLandInTheTimeProgramAndLeaveIt()
        {
            using (var editor = new Editor())
            {
                editor.TimeTable.RaiseEnter();
                // Add writes a row setting UV_VIS_1's wavelength to 254 nm in the time program,
                // and Remove takes that step out again.
                Editor.Find<Button>(editor.TimeTable, "m_ButtonAdd").PerformClick();
                Assert.Contains("VWD.UV_VIS_1.Wavelength = 254 nm", editor.Steps(SeparationMethodStage.TimeProgram));
                Editor.Find<Button>(editor.TimeTable, "m_ButtonRemove").PerformClick();
                Assert.DoesNotContain("VWD.UV_VIS_1.Wavelength = 254 nm", editor.Steps(SeparationMethodStage.TimeProgram));
            }
        }

        [Fact]
        public void HelpFormShowsThePeakWidthPicture()
        {
            using (var form = new SignalParameterHelpForm())
            {
                // Show loads the form. Its single PictureBox must then carry an image, and Single
                // throws if there is not exactly one.
                form.Show();
                Assert.Equal("Peak width", form.Text);
                Assert.NotNull(form.Controls.OfType<PictureBox>().Single().Image);
            }
        }
    }
}
