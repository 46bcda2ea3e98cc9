/*
 * Checks the rules behind the Channels page. The maximum data collection rate shrinks with the
 * number of active channels and the spread of their wavelengths. The recommended rate and time
 * constant stay within the rate range at extreme peak widths. Validation fails on a bad peak width
 * or an inactive first channel. The detector's calculator answers for its own two properties and
 * refuses others. Each test opens a fresh Editor and reads label texts, validation results or
 * calculator values.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VWD3x00.EditorPlugIn;
using Xunit;

namespace VWD3x00.EditorPlugIn.Tests
{
    /// <summary>The rules and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void MaximumRateFollowsTheActiveChannelsAndTheirWavelengthSpread()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                var range = editor.Find<Label>("m_RangeLabelDataCollectionRate");
                // With only UV_VIS_1 active the full range shows. The unit follows the upper bound
                // with no space between them.
                Assert.Equal("[0.20..200.00Hz]", range.Text);
                editor.Channel(1).Activated = true;     // 254, 280 nm: within 30 nm, 10 / 2
                Assert.Equal("[0.20..5.00Hz]", range.Text);
                editor.Channel(2).Activated = true;     // 230..280 nm: 50 nm over the 40 nm of three, 1000 / (300 + 5 + 5)
                Assert.Equal("[0.20..3.22Hz]", range.Text);
                editor.Channel(0).Activated = false;    // 230, 280 nm: 1000 / (200 + 10 + 10), floored
                Assert.Equal("[0.20..4.54Hz]", range.Text);
            }
        }

        [Fact]
        public void RecommendedRateSnapsDownToAPreferredRateAndTimeConstantStaysInItsRange()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                var peakWidth = editor.Find<TextBox>("m_TextBoxPeakwidth");
                var rate = editor.Find<Label>("m_LabelProposedDcr");
                var timeConstant = editor.Find<Label>("m_LabelProposedTimeConstant");
                // A peak width of 10 drives the rate down to the 0.20 Hz lower bound, with a time
                // constant of 10.00 s.
                peakWidth.Text = "10";
                Assert.Equal("Recommended: 0.20 Hz", rate.Text);
                Assert.Equal("Recommended: 10.00 s", timeConstant.Text);
                // A peak width of 0 gives the 200.00 Hz upper bound and 0.01 s, so neither end
                // falls outside the rate range.
                peakWidth.Text = "0";
                Assert.Equal("Recommended: 200.00 Hz", rate.Text);
                Assert.Equal("Recommended: 0.01 s", timeConstant.Text);
            }
        }

        [Fact]
        public void ValidationFailsOnABadPeakWidthOnlyWhileItDrivesTheValues()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                var peakWidth = editor.Find<TextBox>("m_TextBoxPeakwidth");
                // The value -1 fails with the invalid-value message, and the fail control is the
                // peak-width box itself. The rate command still reads 10.00 Hz, so the bad value
                // was not applied.
                peakWidth.Text = "-1";
                var args = editor.Channels.RaiseValidation(PageEventContext.Next);
                Assert.Equal(Resource.InvalidValueErrorMessage, args.FailMessage);
                Assert.Same(peakWidth, args.FailControl);
                Assert.Contains("VWD.Data_Collection_Rate = 10.00 Hz", editor.Steps(SeparationMethodStage.DeviceCommands));
                // Once recommendations are off, the peak width drives nothing, and the same -1
                // passes.
                editor.Find<CheckBox>("m_CheckBoxUseRecommendedValues").Checked = false;
                Assert.Null(editor.Channels.RaiseValidation(PageEventContext.Next).FailMessage);
            }
        }

        [Fact]
        public void ValidationFailsWhileTheFirstChannelIsNotActive()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                editor.Channel(1).Activated = true;
                // UV_VIS_2 active with UV_VIS_1 inactive fails. Adding UV_VIS_3 still fails, and
                // only reactivating UV_VIS_1 passes. The message always names UV_VIS_1.
                editor.Channel(0).Activated = false;
                Assert.Equal(string.Format(Resource.FirstChannelActivationErrorMessage, "UV_VIS_1"), editor.Channels.RaiseValidation(PageEventContext.Next).FailMessage);
                editor.Channel(2).Activated = true;
                Assert.Equal(string.Format(Resource.FirstChannelActivationErrorMessage, "UV_VIS_1"), editor.Channels.RaiseValidation(PageEventContext.Next).FailMessage);
                editor.Channel(0).Activated = true;
                Assert.Null(editor.Channels.RaiseValidation(PageEventContext.Next).FailMessage);
            }
        }

        [Fact]
        public void CalculatorReadsTheMethodsWavelengthsAndKnowsOnlyItsTwoProperties()
        {
            using (var editor = new Editor())
            {
                var calculator = editor.Detector.DcrCalculator;
                var properties = calculator.GetProperties().ToList();
                // The calculator's property order is data collection rate first, then time
                // constant, each with its display name from Resource.
                Assert.Equal(new[] { Resource.DataCollectionRateDisplayName, Resource.TimeConstantDisplayName }, properties.Select(calculator.GetDisplayName));
                Assert.Equal(10, calculator.CalcValue(0.02, properties[0]));
                editor.Channel(1).Activated = true;
                // The calculator follows the current activation. With two channels within 30 nm,
                // 0.02 gives 5 instead of 10, matching the 5.00 Hz cap on the range label.
                Assert.Equal(5, calculator.CalcValue(0.02, properties[0]));
                var wavelength = (INumericProperty)editor.Session.Editor.Symbol.Child("UV_VIS_1").Child("Wavelength");
                // For a property outside its two, CalcValue returns null, while GetDisplayName
                // throws InvalidOperationException.
                Assert.Null(calculator.CalcValue(0.02, wavelength));
                Assert.Throws<InvalidOperationException>(() => calculator.GetDisplayName(wavelength));
            }
        }
    }
}
