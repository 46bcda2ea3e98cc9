/*
 * Checks the records the calculator picks for rate, response time and peak width, and the rate
 * limit of each model type. It checks that a peak width the box refuses moves no linked value, and
 * that switching one of two channels' wavelengths fails validation. It also checks that transfer
 * from an unknown driver is declined. Calculator builds a bare device with numeric properties so
 * the records can be tested without a session.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.DDK.V2.VVWD.EditorPlugIn;
using Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties;
using Xunit;

namespace VVWD.EditorPlugIn.Tests
{
    /// <summary>The rate, response time and peak width records, the method's validation and the transfer's refusal, that the jobs rest on.</summary>
    public class RuleTests
    {
        private static DcrCalculatorVVWD Calculator(double modelType)
        {
            // The culture is made invariant so the formatted binding values use '.' as the
            // assertions expect.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var device = new Symbol("VWD", Mivotor.Chromeleon.DDK.V2.Symbols.Client.SymbolType.Device, null, default(AuditLevel));
            // The ranges are rate 0 to 250 with one digit, response time 0 to 20 s with three
            // digits and peak width 0 to 10 min with three digits.
            NumericProperty Property(string name, double max, int digits) => new NumericProperty(name, device, default(AuditLevel), new NumericType(0, max, digits, null));
            var model = Property("ModelType", 1, 0);
            // ModelType takes 0 or 1, which selects the rate limit checked below.
            model.OnlineValue = modelType;
            return new DcrCalculatorVVWD(Property("Data_Collection_Rate", 250, 1), Property("ResponseTime", 20, 3), Property("PeakWidth", 10, 3), model, new EditMethod());
        }

        [Fact]
        public void EachValueGivesTheRecordOfTheLargestLegalRateItAllows()
        {
            var calculator = Calculator(1);
            // 10 Hz gives 4 / 10 = 0.4 s and 40 points / 10 Hz = 4 s, which is 0.067 min.
            calculator.CalcFromDcr("10");
            Assert.Equal(new[] { "10.0", "0.400", "0.067" }, new[] { calculator.GetDcrBindingValue(null), calculator.GetResponseTimeBindingValue(null), calculator.GetPeakWidthBindingValue(null) });
            calculator.CalcFromPeakWidth("0.1");          // 40 points in 6 s: 6.7 Hz, down to 5 Hz
            Assert.Equal("5.0", calculator.GetDcrBindingValue(null));
            calculator.CalcFromResponseTime("3");         // 4 / 3 s: 1.3 Hz, down to 1 Hz
            Assert.Equal("0.667", calculator.GetPeakWidthBindingValue(null));
            // Values are compared as records, so "0.4" matches 0.400 while "0.5" matches no record
            // at 10 Hz.
            Assert.True(calculator.IsMatchingDcrListItem("10", "0.4", "0.067"));
            Assert.False(calculator.IsMatchingDcrListItem("10", "0.5", "0.067"));
            // No record pairs 10 Hz with 2 s, so no peak width is returned.
            Assert.Null(calculator.GetPeakWidthFromDcrAndResponseTime(10, 2));
        }

        [Fact]
        public void TheDualChannelModelStopsAt125Hz()
        {
            // ModelType 1 allows 250 Hz, ModelType 0 stops at 125 Hz, and that model's record list
            // also ends at 125 Hz.
            Assert.Equal(250, Calculator(1).GetMaxPossibleDcr());
            Assert.Equal(125, Calculator(0).GetMaxPossibleDcr());
            Assert.Equal(125, Calculator(0).DcrRecordsEx.Last().DataCollectionRate);
        }

        [Fact]
        public void ARefusedPeakWidthDrivesNoLinkedValueUntilTheBoxTakesOne()
        {
            using (var editor = new Editor())
            {
                editor.Channels.RaiseEnter();
                editor.Cell(0, 0, true);
                Editor.Find<System.Windows.Forms.RadioButton>(editor.Channels, "m_rabuAdvanced").Checked = true;
                Editor.Find<System.Windows.Forms.CheckBox>(editor.Channels, "m_CheckBoxLinkAllParameters").Checked = true;
                var peakWidth = Editor.Find<System.Windows.Forms.TextBox>(editor.Channels, "m_TextBoxPeakWidth");
                Editor.Type(peakWidth, "25");                 // above 10 min
                // The refused 25 leaves the rate at 20.0 Hz and the response time at 0.200 s.
                Assert.Contains("VWD.Data_Collection_Rate = 20.0 Hz", editor.Steps(SeparationMethodStage.DeviceCommands));
                Assert.Contains("VWD.ResponseTime = 0.200 s", editor.Steps(SeparationMethodStage.DeviceCommands));
                Editor.Type(peakWidth, "5");                  // the same record as 25: 0.2 Hz, 20 s
                Assert.Contains("VWD.Data_Collection_Rate = 0.2 Hz", editor.Steps(SeparationMethodStage.DeviceCommands));
                // 20 s is 4 / 0.2 Hz, the response time of that record.
                Assert.Contains("VWD.ResponseTime = 20.000 s", editor.Steps(SeparationMethodStage.DeviceCommands));
            }
        }

        [Fact]
        public void SwitchingTheWavelengthOfOneOfTwoChannelsFailsTheMethodsValidation()
        {
            using (var editor = new Editor())
            {
                editor.Cell(0, 0, true);
                editor.Cell(1, 0, true);
                // With two channels active, a wavelength switch typed into the time table is the
                // case validation forbids.
                editor.TimeCell(0, 0, "1");
                editor.TimeCell(0, 2, "300");
                var validation = editor.Session.Finish();
                // The error text is trimmed before it is compared with the resource.
                Assert.Equal(Resources.Err_WavelengthSwitching_For_SingleChannelOnly, validation.Errors.Single().TrimEnd());
                Assert.False(validation.AllowSavingMethodWithErrors);
            }
        }

        [Fact]
        public void TransferFromAnUnknownDriverIsDeclined()
        {
            using (var editor = new Editor())
            {
                var source = SymbolFile.Read(Editor.Sample("VWD3000.symbols")).First();
                // Only the driver id changes, so the decline rests on the driver alone. Run
                // returns false and logs NotPossible.
                source.DriverId = "Other.Detector";
                var log = new StringWriter();
                Assert.False(new MethodTransfer((Symbol)editor.Session.Editor.Symbol).Run((ISupportPlugInInfo)editor.Session.PlugIn, source, new EditMethod(), editor.Method, editor.Channels, log));
                Assert.Equal("translation from Other.Detector: NotPossible", log.ToString().Trim());
            }
        }
    }
}
