/*
 * Drives an Editor by writing grid cells and typing into named text boxes, then reads back each
 * value's constraint error, the page message from Validate and the generated device command steps.
 * Each test builds its own Editor in a using block, so it is disposed when the test ends. Together
 * the tests fix the wavelength bounds in 2D and 3D, which page error wins when two apply, and how
 * a 3D value typed early survives activating the channel.
 */
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.SurveyorPDA.EditorPlugIn.Properties;
using Xunit;

namespace SurveyorPDA.EditorPlugIn.Tests
{
    /// <summary>The wavelength and bandwidth rules the checks rest on, and the channel's steps.</summary>
    public class RuleTests
    {
        [Fact]
        public void TwoDBandMustStayWithinTheDetectorsRange()
        {
            using (var editor = new Editor())
            {
                // The 5 goes in first, so the wavelength values below are checked with it in
                // place: 192 and 798 pass, 191 fails.
                editor.Cell(0, 5, "5");
                editor.Cell(0, 4, "192");
                Assert.False(editor.Value("Wavelength", 0).ConstraintError.HasError);
                editor.Cell(0, 4, "191");
                // An out-of-range wavelength puts the same message on both the Wavelength and the
                // Bandwidth value, so the clash shows on either field.
                Assert.Equal(Resources.WavelengthOutOfRange, editor.Value("Wavelength", 0).ConstraintError.Message);
                Assert.Equal(Resources.WavelengthOutOfRange, editor.Value("Bandwidth", 0).ConstraintError.Message);
                editor.Cell(0, 4, "798");
                Assert.False(editor.Value("Bandwidth", 0).ConstraintError.HasError);
            }
        }

        [Fact]
        public void AThreeDValueTypedBeforeTheChannelIsActivatedKeepsItsOneStep()
        {
            using (var editor = new Editor())
            {
                // The maximum is typed while row 3 is still inactive; after activation exactly one
                // MaxWavelength step must exist, so activation neither drops the typed value nor
                // adds a second step.
                editor.Type("m_TextBox3DMaxWaveLength", "450");
                editor.Cell(3, 0, true);
                Assert.Equal(new[] { "PDA.PDA_3D.MaxWavelength = 450 nm" }, editor.Steps(SeparationMethodStage.DeviceCommands).Where(s => s.StartsWith("PDA.PDA_3D.MaxWavelength")));
            }
        }

        [Fact]
        public void ThreeDRangeWidenedByHalfTheBandwidthMustStayWithinTheDetectorsRange()
        {
            using (var editor = new Editor())
            {
                editor.Cell(3, 0, true);
                // With 11 in the active 3D row, the test name says each limit widens by half of it
                // (5.5): 195 reaches down to 189.5 and passes, 194 reaches 188.5 and fails; at the
                // top 795 passes and 796 fails.
                editor.Cell(3, 5, "11");
                editor.Type("m_TextBox3DMinWaveLength", "194");
                Assert.Equal(Resources.MinMaxWavelengthOutOfRange, editor.Validate());
                editor.Type("m_TextBox3DMinWaveLength", "195");
                editor.Type("m_TextBox3DMaxWaveLength", "795");
                Assert.Null(editor.Validate());
                editor.Type("m_TextBox3DMaxWaveLength", "796");
                Assert.Equal(Resources.MinMaxWavelengthOutOfRange, editor.Validate());
            }
        }

        [Fact]
        public void EvenThreeDBandwidthFailsThePageOnceTheLimitsAreInRange()
        {
            using (var editor = new Editor())
            {
                editor.Cell(3, 0, true);
                editor.Cell(3, 5, "6");
                // The odd-band message shows only while the limits are valid; a maximum of 195
                // makes the limit check fail and its message replaces the first, so the limit
                // check is made before the odd-band check.
                Assert.Equal(Resources.BandwidthMustBeOdd, editor.Validate());
                editor.Type("m_TextBox3DMaxWaveLength", "195");
                Assert.Equal(Resources.LimitsOutOfRange, editor.Validate());
            }
        }
    }
}
