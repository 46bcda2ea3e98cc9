/*
 * Checks the rate calculator built on the editor's detector symbol: its twelve preferred rates,
 * which rate CalcValue picks for a given input, and the peak width GetPeakWidth derives from a
 * rate.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.UVDxx0.EditorPlugIn;
using Xunit;

namespace UVDxx0.EditorPlugIn.Tests
{
    /// <summary>The rate rule the recommendation rests on.</summary>
    public class RuleTests
    {
        [Fact]
        public void RatesStayInTheRangeAndTooNarrowPeaksGetTheFastest()
        {
            using (var editor = new Editor())
            {
                var calculator = new DcrCalculator(editor.Detector.Symbol);
                Assert.Equal(new[] { 0.1, 0.2, 0.5, 1, 2, 2.5, 5, 10, 20, 25, 50, 100 }, calculator.GetPreferredValues(calculator.DcrProperty));
                // An input of 0.001 maps to 100, the largest preferred rate, and 0 maps to null.
                // GetPeakWidth(5) must equal 20/300, about 0.0667, to 9 decimals, and a null rate
                // gives a null width.
                Assert.Equal(100, calculator.CalcValue(0.001, calculator.DcrProperty));
                Assert.Equal(0.5, calculator.CalcValue(1, calculator.DcrProperty));
                Assert.Null(calculator.CalcValue(0, calculator.DcrProperty));
                Assert.Equal(20.0 / 300, calculator.GetPeakWidth(5).Value, 9);
                Assert.Null(calculator.GetPeakWidth(null));
            }
        }
    }
}
