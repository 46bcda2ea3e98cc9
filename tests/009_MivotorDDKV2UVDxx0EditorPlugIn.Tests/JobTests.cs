/*
 * Drives the plug-in's page as the host does, one test per job. The tests cover wavelength
 * validation of active channels, the data collection rate recommended from the peak width, the 3D
 * field wavelength limits, the Autozero that Finish adds, time-table steps dropped for a
 * deactivated channel, and the help picture's modal form.
 */
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.UVDxx0.EditorPlugIn.Properties;
using Xunit;

namespace UVDxx0.EditorPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void ActiveChannelWithoutWavelengthFailsWhenRowsAreTagged()
        {
            using (var editor = new Editor())
            {
                // The detector owns the three channels in this order, while Analog_Out belongs to
                // the editor and not to the detector.
                Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2", "3DFIELD" }, editor.Detector.Channels.Select(c => c.Symbol.Name));
                Assert.Equal(new[] { "Analog_Out" }, editor.Session.Editor.Channels.Select(c => c.Symbol.Name));
                editor.Page.RaiseEnter();
                Assert.Null(editor.Page.RaiseValidation(PageEventContext.TagRows).FailMessage);
                // Index 1 is UV_VIS_2, switched on without a wavelength.
                editor.Channel(1).Activated = true;
                Assert.Equal(string.Format(Resources.RecommendedValue, Resources.PropertyDisplayNameWavelength), editor.Page.RaiseValidation(PageEventContext.TagRows).FailMessage);
                // The same missing wavelength fails only under TagRows; Next passes.
                Assert.Null(editor.Page.RaiseValidation(PageEventContext.Next).FailMessage);
            }
        }

        [Fact]
        public void PeakWidthRecommendsTheNextPreferredRate()
        {
            using (var editor = new Editor())
            {
                editor.Page.RaiseEnter();
                var useRecommended = editor.Find<CheckBox>("m_CheckBoxUseRecommendedValues");
                Assert.False(useRecommended.Checked);
                useRecommended.Checked = true;
                // With recommended values on, a 0.1 peak width selects 5.0 Hz and writes it as a
                // DeviceCommands step.
                editor.Find<TextBox>("m_TextBoxPeakwidth").Text = "0.1";
                Assert.Equal(string.Format(Resources.RecommendedValue, "5.0 Hz"), editor.Find<Label>("m_LabelRecommendedDCR").Text);
                Assert.Equal("5.0", editor.Find<ComboBox>("m_ComboBoxDcr").Text);
                Assert.Contains("UVD.Data_Collection_Rate = 5.0 Hz", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void FieldLimitsNeedTwentyNanometresBetweenThem()
        {
            using (var editor = new Editor())
            {
                editor.Page.RaiseEnter();
                // The 3D limit boxes stay disabled until the 3DFIELD channel at index 2 is
                // activated.
                Assert.False(editor.Find<PropertyStepTextBox>("m_PropertyStepTextBox3DMinWavelength").Enabled);
                editor.Channel(2).Activated = true;
                var min = editor.Find<PropertyStepTextBox>("m_PropertyStepTextBox3DMinWavelength");
                var max = editor.Find<PropertyStepTextBox>("m_PropertyStepTextBox3DMaxWavelength");
                Assert.True(min.Enabled);
                min.Text = "200";
                max.Text = "215";
                // The error object is fetched once and checked again after each edit. 200 to 215
                // is only 15 nm apart, below the 20 nm gap, and 220 clears it. A maximum of 190
                // below the minimum gives the limits message.
                var error = ((SymbolValue)max.Controller.SymbolValue).ConstraintError;
                Assert.Equal(string.Format(Resources.InvalidWavelengthRange, 20), error.Message);
                max.Text = "220";
                Assert.False(error.HasError);
                max.Text = "190";
                Assert.Equal(Resources.InvalidWavelengthLimits, error.Message);
            }
        }

        [Fact]
        public void AutozeroGoesFirstInTheInitialStageOnFinishOnlyWithTheDetector()
        {
            using (var editor = new Editor())
            {
                editor.Method.PutStep(new SymbolStep(((Symbol)editor.Detector.Symbol).Find("Data_Collection_Rate")) { Value = 5 }, SeparationMethodStage.Initial, 0);
                editor.Session.Finish();
                // A second Finish still leaves one Autozero, placed ahead of the existing rate
                // step.
                editor.Session.Finish();
                Assert.Equal(new[] { "UVD.Autozero", "UVD.Data_Collection_Rate = 5.0 Hz" }, editor.Steps(SeparationMethodStage.Initial));
                // A deselected detector disables the page, and the next Finish takes the Autozero
                // out again.
                editor.Detector.Selected = false;
                Assert.False(editor.Page.Enabled);
                editor.Session.Finish();
                Assert.Equal(new[] { "UVD.Data_Collection_Rate = 5.0 Hz" }, editor.Steps(SeparationMethodStage.Initial));
            }
        }

        [Fact]
        public void DeactivatedChannelLosesItsTimeTableSteps()
        {
            using (var editor = new Editor())
            {
                var wavelength = ((Symbol)editor.Detector.Symbol).Find("UV_VIS_1.Wavelength");
                // The wavelength step at minute 2 is what deactivating UV_VIS_1 must remove once
                // the page is validated with Next.
                editor.Method.PutStep(new SymbolStep(wavelength) { Value = 280 }, SeparationMethodStage.TimeProgram, 2);
                editor.Page.RaiseEnter();
                editor.Channel(0).Activated = false;
                editor.Page.RaiseValidation(PageEventContext.Next);
                Assert.DoesNotContain(editor.Steps(SeparationMethodStage.TimeProgram), s => s.StartsWith("UVD.UV_VIS_1"));
            }
        }

        [Fact]
        public void HelpPictureOpensTheSignalParameterHelp()
        {
            using (var editor = new Editor())
            {
                string shown = null;
                // A modal help form blocks the OnClick call, so the timer checks every 100 ms for
                // a modal form, records its type and closes it to let the call return.
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                    if (form == null)
                        return;
                    timer.Stop();
                    shown = form.GetType().FullName;
                    form.Close();
                };
                timer.Start();
                // OnClick is protected, so it is called through reflection to act like a click.
                typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(editor.Find<PictureBox>("pictureBox1"), new object[] { System.EventArgs.Empty });
                Assert.Equal("Mivotor.DDK.V2.VWD3x00.EditorPlugIn.SignalParameterHelpForm", shown);
            }
        }
    }
}
