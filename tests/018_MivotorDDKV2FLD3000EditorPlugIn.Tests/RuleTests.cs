/*
 * Checks ScanTimeCalculator.GetScanDuration directly: over 250 to 450 every mode gives a positive
 * duration, synchronous scanning takes at least as long as excitation, and widening the emission
 * range to 650 lengthens it.
 */
using Mivotor.DDK.V2.FLD3000.EditorPlugIn;
using Xunit;

namespace FLD3000.EditorPlugIn.Tests
{
    /// <summary>The scan rule the 3D page rests on.</summary>
    public class RuleTests
    {
        [Fact]
        public void ScanDurationFollowsTheMotorsTheModeMoves()
        {
            var calculator = new ScanTimeCalculator();
            long excitation = calculator.GetScanDuration(250, 450, 0, 2, 1, ScanTimeCalculator.ScanModes.Gmex);
            long emission = calculator.GetScanDuration(250, 450, 0, 2, 1, ScanTimeCalculator.ScanModes.Gmem);
            long synchronous = calculator.GetScanDuration(250, 450, 50, 2, 1, ScanTimeCalculator.ScanModes.Sync);
            Assert.True(excitation > 0 && emission > 0 && synchronous > 0);
            Assert.True(synchronous >= excitation);
            Assert.True(calculator.GetScanDuration(250, 650, 0, 2, 1, ScanTimeCalculator.ScanModes.Gmem) > emission);
        }
    }
}
