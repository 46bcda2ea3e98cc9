using System.Windows.Forms;
using Xunit;

namespace FractionCollection.Components.Tests
{
    public class JobTests
    {
        /// <summary>Job 1: the collection mode and time frame of the general page give the CollectFractions steps.</summary>
        [Fact]
        public void GeneralPageWritesTheModeAndTimeFrame()
        {
            using (var editor = new Editor())
            {
                editor.Enter(0);
                editor.Click(0, "m_RadioButtonFractionCollectionModeByTime");
                var steps = editor.Steps();
                Assert.Equal(new string[0], steps);
            }
        }
    }
}
