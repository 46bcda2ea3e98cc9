/*
 * Covers the channel-page rules behind the jobs. These are the one-channel limit in normal mode,
 * the lower visible-mode ceiling for other drivers, and empty values that fail only on page
 * change. They also cover time-table steps removed with their channel, and a response combo
 * disabled when its symbol is absent. Each test builds its own Editor, sometimes with a different
 * driver ID or with symbol lines dropped.
 */
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn.Properties;
using Xunit;

namespace UV2000.EditorPlugIn.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void NormalModeRefusesASecondChannel()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // Mode "0" refuses a second active channel once it has a wavelength, and reports
                // that on TagRows validation.
                editor.DetectionMode.SelectedItem = "0";
                editor.Channel(1).Activated = true;
                editor.Value("Wavelength", 1).BindingValue = "280";
                Assert.Equal(Resources.SecondChannelWithDetectionModeNormal, editor.Channels.RaiseValidation(PageEventContext.TagRows).FailMessage);
            }
        }

        [Fact]
        public void OtherDriversStopVisibleModeAt700()
        {
            // With driver "UVVSVY", the same 750 nm that passes in mode "2" for UV2000 fails with
            // the 366–700 message.
            using (var editor = new Editor("UVVSVY"))
            {
                editor.Channels.RaiseEnter();
                editor.DetectionMode.SelectedItem = "2";
                editor.Value("Wavelength", 0).BindingValue = "750";
                Assert.Equal(Resources.WvlAbove366_Below700, editor.Channels.RaiseValidation(PageEventContext.TagRows).FailMessage);
            }
        }

        [Fact]
        public void EmptyValueFailsOnlyWhenTheUserChangesPages()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                // A newly activated channel with an empty wavelength passes TagRows validation. It
                // fails only on Next, with the recommended-value message naming Wavelength.
                editor.Channel(1).Activated = true;
                Assert.Null(editor.Channels.RaiseValidation(PageEventContext.TagRows).FailMessage);
                Assert.Equal(string.Format(Resources.RecommendedValue, Resources.PropertyNameWavelength), editor.Channels.RaiseValidation(PageEventContext.Next).FailMessage);
            }
        }

        [Fact]
        public void SwitchedOffChannelTakesItsTimeTableStepsAlong()
        {
            using (var editor = new Editor())
            {
                editor.TimeTable.RaiseEnter();
                // The row is added on the time table and the page is left before the channel page
                // is entered, mirroring the order the host uses.
                Editor.Find<Button>(editor.TimeTable, "m_ButtonAdd").PerformClick();
                editor.TimeTable.RaiseLeave();
                editor.Channels.RaiseEnter();
                editor.Channel(0).Activated = false;
                editor.Channels.RaiseValidation(PageEventContext.Next);
                // Checks every step of the method, not just one stage, for anything still under
                // the first channel's path.
                Assert.DoesNotContain(editor.Method.AllSteps(), s => s.Symbol.Path.StartsWith("UV.UV_VIS_1"));
            }
        }

        [Fact]
        public void WithoutResponseSymbolTheComboIsDisabled()
        {
            // Dropping every line that starts with "property UV.Response" removes that symbol, and
            // the combo is then disabled without entering the page.
            using (var editor = new Editor(drop: "property UV.Response"))
                Assert.False(Editor.Find<ComboBox>(editor.Channels, "m_cboxResponse").Enabled);
        }
    }
}
