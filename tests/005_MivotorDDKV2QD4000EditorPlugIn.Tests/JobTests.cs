/*
 * Each test opens the QD4000 editor plug-in through Editor, changes the page as a user would, and
 * reads back the method's steps for the time program or device commands stage. Editor's Finish
 * answers the empty-channel question with Yes, validates, leaves the page and finishes the
 * session. Tests that need a different answer or order raise the page events themselves.
 */
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Xunit;

namespace QD4000.EditorPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as the host starts it.</summary>
    public class JobTests
    {
        [Fact]
        public void AutozeroDefaultsToYesAndIsWrittenAtRunStartOnFinish()
        {
            using (var editor = new Editor())
            {
                Assert.Equal("Yes", editor.Find<ComboBox>("autozero").Text);
                editor.Finish();
                // Autozero goes into the time program, not into the device commands.
                Assert.Equal(new[] { "QD.Autozero" }, editor.Steps(SeparationMethodStage.TimeProgram));
            }
        }

        [Fact]
        public void QuantitationMethodReadsAutozeroOnEnterAndRemovesItOnLeave()
        {
            // Quantitation mode, with an Autozero step already at time 0, put there before the
            // session opens.
            using (var editor = new Editor(EditMode.QuantitationMethod, m => m.PutStep(new SymbolStep((Symbol)m.SymbolTable.Child("QD.Autozero")), SeparationMethodStage.TimeProgram, 0)))
            {
                editor.Page.RaiseEnter();
                var autozero = editor.Find<ComboBox>("autozero");
                Assert.Equal("Yes", autozero.Text);
                // Picking the second entry and leaving the page takes the step out again.
                autozero.SelectedIndex = 1;
                editor.Page.RaiseLeave();
                Assert.Empty(editor.Steps(SeparationMethodStage.TimeProgram));
            }
        }

        [Fact]
        public void ADeviceWithoutAutozeroFinishesAndLeavesWithoutOne()
        {
            // Removes the Autozero symbol from the device before the session opens.
            void RemoveAutozero(EditMethod m) => ((Symbol)m.SymbolTable.Child("QD")).Children.Remove((Symbol)m.SymbolTable.Child("QD.Autozero"));
            using (var editor = new Editor(before: RemoveAutozero))
            {
                Assert.Equal("No", editor.Find<ComboBox>("autozero").Text);
                editor.Finish();
                Assert.Empty(editor.Steps(SeparationMethodStage.TimeProgram));
                // Cell control and the wait are still written without autozero.
                Assert.Equal(new[] { "QD.CellControl = 1", "Wait QD.ReadyForAcq" }, editor.Steps(SeparationMethodStage.DeviceCommands));
            }
            using (var editor = new Editor(EditMode.QuantitationMethod, RemoveAutozero))
            {
                editor.Page.RaiseEnter();
                editor.Page.RaiseLeave();
                Assert.Empty(editor.Steps(SeparationMethodStage.TimeProgram));
            }
        }

        [Fact]
        public void CellOffWritesZeroAndLeavesVoltageOut()
        {
            using (var editor = new Editor())
            {
                editor.Find<TextBox>("m_PropertyTextBoxVoltage").Text = "7.5";
                // The voltage step is written as soon as the box changes, before Finish.
                Assert.Contains("QD.Voltage = 7.5 V", editor.Steps(SeparationMethodStage.DeviceCommands));
                editor.Find<RadioButton>("m_RadioButtonOff").Checked = true;
                Assert.False(editor.Find<TextBox>("m_PropertyTextBoxVoltage").Enabled);
                editor.Finish();
                var steps = editor.Steps(SeparationMethodStage.DeviceCommands);
                Assert.Contains("QD.CellControl = 0", steps);
                // Switching the cell off both disables the box and drops the voltage step already
                // written.
                Assert.DoesNotContain("QD.Voltage = 7.5 V", steps);
            }
        }

        [Fact]
        public void CellOnFillsEmptyBoxesWithTheOnlineValue()
        {
            using (var editor = new Editor())
            {
                editor.Find<RadioButton>("m_RadioButtonOff").Checked = true;
                editor.Find<RadioButton>("m_RadioButtonOn").Checked = true;
                // The expected texts use N1 in the current culture, so the check holds with either
                // decimal separator.
                Assert.Equal(6.0.ToString("N1"), editor.Find<TextBox>("m_PropertyTextBoxVoltage").Text);
                Assert.Equal(1.7.ToString("N1"), editor.Find<TextBox>("m_PropertyTextBoxTemp").Text);
            }
        }

        [Fact]
        public void WaitForReadyForAcqIsWrittenOnce()
        {
            using (var editor = new Editor())
            {
                editor.Finish();
                editor.Finish();
                // A second Finish adds neither another cell control step nor a second wait.
                Assert.Equal(new[] { "QD.CellControl = 1", "Wait QD.ReadyForAcq" }, editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void DataCollectionRateIsPickedOrShownWhenReadOnly()
        {
            using (var editor = new Editor())
            {
                editor.Find<PropertyStepComboBox>("collectionRate").SelectedItem = "5";
                Assert.Contains("QD.Data_Collection_Rate = 5 Hz", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
            // The rate is made read-only before the session opens.
            using (var editor = new Editor(before: m => ((NumericProperty)(Symbol)m.SymbolTable.Child("QD.Data_Collection_Rate")).Writeable = false))
            {
                var combo = editor.Find<PropertyStepComboBox>("collectionRate");
                editor.Page.RaiseEnter();
                // When read-only, the combo switches to DropDown style and shows the value as its
                // text.
                Assert.Equal(ComboBoxStyle.DropDown, combo.DropDownStyle);
                Assert.Equal("5", combo.Text);
            }
        }

        [Fact]
        public void ChannelsAreAcquiredOnLeaveAndNoneFailsWhenTheUserDeclines()
        {
            using (var editor = new Editor())
            using (var user = new MessageBoxes("No"))
            {
                // MessageBoxes answers No, so with no channel checked the question is shown once
                // and validation fails.
                Assert.NotNull(editor.Page.RaiseValidation(PageEventContext.Next).FailMessage);
                Assert.Single(user.Shown);
                editor.Find<CheckBox>("CD_2").Checked = true;
                Assert.Null(editor.Page.RaiseValidation(PageEventContext.Next).FailMessage);
                editor.Page.RaiseLeave();
                // Only the checked channel gets acquisition steps, one AcqOn and one AcqOff in the
                // time program.
                Assert.Equal(new[] { "QD.CD_2.AcqOn", "QD.CD_2.AcqOff" }, editor.Steps(SeparationMethodStage.TimeProgram));
            }
        }

        [Fact]
        public void PageFollowsDetectorSelectionAndNothingIsWrittenWithoutIt()
        {
            using (var editor = new Editor())
            {
                editor.Find<CheckBox>("CD_1").Checked = true;
                // The host leaves the page as it hides it, before the page hears the detector is gone.
                editor.Page.RaiseLeave();
                // Deselecting the detector hides the page, and finishing afterwards writes nothing
                // for it, not even CD_1, which was checked before.
                editor.Detector.Selected = false;
                Assert.False(editor.Page.Visible);
                editor.Session.Finish();
                Assert.Empty(editor.Steps(SeparationMethodStage.DeviceCommands));
                Assert.Empty(editor.Steps(SeparationMethodStage.TimeProgram));
                editor.Detector.Selected = true;
                Assert.True(editor.Page.Visible);
            }
        }
    }
}
