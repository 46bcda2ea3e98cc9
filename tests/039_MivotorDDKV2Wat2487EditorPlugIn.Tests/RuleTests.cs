/*
 * Pins down the 2487 editor rules the jobs rely on. The Hamming limit moves with the number of
 * active channels, and checks run only between Enter and Leave. Channels switched off and on get
 * new cell objects that are still checked. The rate error belongs to the second channel, and
 * autozero follows TagRows and channels switched on mid-visit. No steps change after the session
 * closes, and the time-table cap depends on the channel count. Expected messages are built from
 * the same resources the plug-in formats.
 */
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.Wat2487.EditorPlugIn.Properties;
using Xunit;

namespace Wat2487.EditorPlugIn.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// The Hamming message formatted for single mode and for dual mode; the tests tell the two
        /// modes apart by these strings.
        /// </summary>
        private static readonly string Single = string.Format(Resources.ErrorHammingFilterTime, Resources.OperationModeSingle);
        private static readonly string Dual = string.Format(Resources.ErrorHammingFilterTime, Resources.OperationModeDual);

        [Fact]
        public void HammingLimitsFollowTheNumberOfActiveChannels()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                var time = editor.Value("FilterTimeConstant", 0);
                // Traced on the first channel: 0.5 passes in single mode. Activating channel 2
                // makes 0.5 fail with the dual message, while 6 passes in dual. A value of 60
                // fails, reported on FilterType, and setting FilterType to "1" clears it. With
                // channel 2 off and FilterType back at "0", 60 fails with the single message.
                time.BindingValue = "0.5";
                Assert.False(time.ConstraintError.HasError);
                editor.Channel(1).Activated = true;
                Assert.Equal(Dual, time.ConstraintError.Message);
                time.BindingValue = "6";
                Assert.False(time.ConstraintError.HasError);
                time.BindingValue = "60";
                Assert.Equal(Dual, editor.Value("FilterType", 0).ConstraintError.Message);
                editor.Value("FilterType", 0).BindingValue = "1";
                Assert.False(time.ConstraintError.HasError);
                editor.Channel(1).Activated = false;
                editor.Value("FilterType", 0).BindingValue = "0";
                Assert.Equal(Single, time.ConstraintError.Message);
            }
        }

        [Fact]
        public void ChecksStopOnLeaveAndComeBackOnEnter()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // After Leave, a value of 6 that would fail in single mode is not checked. After
                // the next Enter, a value of 7 is checked and fails.
                editor.Channels.RaiseLeave();
                var time = editor.Value("FilterTimeConstant", 0);
                time.BindingValue = "6";
                Assert.False(time.ConstraintError.HasError);
                editor.Channels.RaiseEnter();
                time.BindingValue = "7";
                Assert.Equal(Single, time.ConstraintError.Message);
            }
        }

        [Fact]
        public void AChannelSwitchedAfterLeavingIsCheckedAgainAfterTheNextEnter()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                editor.Channels.RaiseLeave();
                // A switch made between Leave and Enter does not stop checks. After Enter, the
                // cell of a channel switched off and on again is still checked.
                editor.Channel(0).Activated = false;
                editor.Channel(0).Activated = true;
                editor.Channels.RaiseEnter();
                editor.Channel(0).Activated = false;
                editor.Channel(0).Activated = true;
                var renewed = editor.Value("FilterTimeConstant", 0);
                renewed.BindingValue = "6";
                Assert.Equal(Single, renewed.ConstraintError.Message);
            }
        }

        [Fact]
        public void ChecksFollowTheNewValuesOfAReactivatedChannel()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                var old = editor.Value("FilterTimeConstant", 0);
                // Reactivation replaces the cell object, so anything held from before the switch
                // is stale. The check applies to the new one.
                editor.Channel(0).Activated = false;
                editor.Channel(0).Activated = true;
                var renewed = editor.Value("FilterTimeConstant", 0);
                Assert.NotSame(old, renewed);
                renewed.BindingValue = "6";
                Assert.Equal(Single, renewed.ConstraintError.Message);
            }
        }

        [Fact]
        public void RateErrorGoesWithTheSecondChannelAndNeverHitsOne()
        {
            using (var editor = new Editor())
            {
                var combo = Editor.Find<ComboBox>(editor.Channels, "m_cboxDCR");
                editor.Channels.RaiseEnter();
                editor.Channel(1).Activated = true;
                // Rate 5 with two channels writes the error. Switching channel 2 off removes it,
                // and rate 1 with two channels never raises it.
                combo.SelectedItem = "5";
                Assert.Contains("[error: " + Resources.ErrorDCRDualMode + "]", editor.Written());
                editor.Channel(1).Activated = false;
                Assert.DoesNotContain("[error:", editor.Written());
                editor.Channel(1).Activated = true;
                combo.SelectedItem = "1";
                Assert.DoesNotContain("[error:", editor.Written());
            }
        }

        [Fact]
        public void AutozeroOnTagRowsOnceAndForChannelsSwitchedOnDuringTheVisit()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // Next alone adds no autozero here. TagRows adds it, and a second TagRows does not
                // duplicate it.
                editor.Channels.RaiseValidation(PageEventContext.Next);
                Assert.DoesNotContain("DET2487.UV_VIS_1.Autozero", editor.Steps(SeparationMethodStage.DeviceCommands));
                editor.Channels.RaiseValidation(PageEventContext.TagRows);
                editor.Channels.RaiseValidation(PageEventContext.TagRows);
                Assert.Single(editor.Steps(SeparationMethodStage.DeviceCommands), "DET2487.UV_VIS_1.Autozero");
                // A channel switched on during the visit gets its autozero on Next, placed ahead
                // of the existing one.
                editor.Channel(1).Activated = true;
                editor.Channels.RaiseValidation(PageEventContext.Next);
                Assert.Equal("DET2487.UV_VIS_2.Autozero", editor.Steps(SeparationMethodStage.DeviceCommands)[0]);
            }
        }

        [Fact]
        public void NoStepsChangeOutsideAnOpenSession()
        {
            using (var editor = new Editor())
            {
                // Once the session is closed, Enter and TagRows still run but add no autozero.
                editor.Session.Close();
                editor.Channels.RaiseEnter();
                editor.Channels.RaiseValidation(PageEventContext.TagRows);
                Assert.DoesNotContain("DET2487.UV_VIS_1.Autozero", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void TimeTableCapIsFourWithTwoChannelsAndFreesOnRemove()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // Two active channels lower the cap to four rows. Removing one row re-enables Add
                // and hides the limit label.
                editor.Channel(1).Activated = true;
                editor.Channels.RaiseLeave();
                editor.TimeTable.RaiseEnter();
                var add = Editor.Find<Button>(editor.TimeTable, "m_ButtonAdd");
                for (int i = 0; i < 4; i++)
                    add.PerformClick();
                Assert.False(add.Enabled);
                Editor.Find<Button>(editor.TimeTable, "m_ButtonRemove").PerformClick();
                Assert.True(add.Enabled);
                Assert.False(Editor.Find<Label>(editor.TimeTable, "m_labMaxReached").Visible);
            }
        }

        [Fact]
        public void TimeTableTakesNoRowsWithoutActiveChannel()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // With no active channel, the time table accepts no rows: Add and Insert are both
                // disabled on Enter.
                editor.Channel(0).Activated = false;
                editor.Channels.RaiseLeave();
                editor.TimeTable.RaiseEnter();
                Assert.False(Editor.Find<Button>(editor.TimeTable, "m_ButtonAdd").Enabled);
                Assert.False(Editor.Find<Button>(editor.TimeTable, "m_ButtonInsert").Enabled);
            }
        }
    }
}
