using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.InstrumentServerInterfaces;
using Xunit;

namespace FractionCollection.Components.Tests
{
    /// <summary>The preview: what the page shows of 007's simulator run on the method the pages wrote and the sample injection (peaks at 2, 4.5 and 7 min).</summary>
    public class PreviewTests
    {
        private const int General = 0, Collecting = 1, PeakDetection = 2;

        private static AuditTrailMessage[] Fractions(Editor editor)
        {
            return editor.Preview().Where(m => m.Category == AuditTrailMessageCategory.FractionInfo).ToArray();
        }

        /// <summary>By peak, one fraction per peak, starting and ending with the peaks, later by the delay (a time in seconds).</summary>
        [Fact]
        public void ByPeakGivesOneFractionPerPeakAfterTheDelay()
        {
            using (var editor = new Editor(preview: true))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(Collecting);
                editor.Find<ComboBox>(Collecting, "m_comboBoxPumpDevice").SelectedItem = "Pump";
                editor.Type(Collecting, "m_TextBoxDelayTime", "12");
                var fractions = Fractions(editor);
                Assert.Equal(new[] { 1, 2, 3 }, fractions.Select(f => f.FractionID));
                Assert.Equal(new[] { "1", "2", "3" }, fractions.Select(f => f.FractionPosition));
                Assert.All(fractions.Zip(new[] { 2.0, 4.5, 7.0 }, (f, peak) => new { f, peak }), p => Assert.InRange(p.peak + 0.2, p.f.FractionStartTime, p.f.FractionEndTime));
                Assert.All(fractions, f => Assert.Equal(0.2, f.PeakDetectorInfos.Single().DelayTime, 6));
                Assert.All(fractions, f => Assert.Equal(FractionTriggerReason.PeakStart, f.FractionStartReason));
            }
        }

        /// <summary>A delay volume switched to a delay time: the seconds the volume takes at the pump's flow are written, and the preview keeps its shift.</summary>
        [Fact]
        public void DelayVolumeSwitchedToTimeWritesItsSeconds()
        {
            using (var editor = new Editor(preview: true))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(Collecting);
                editor.Find<ComboBox>(Collecting, "m_comboBoxPumpDevice").SelectedItem = "Pump";
                var undelayed = Fractions(editor);
                editor.Click(Collecting, "m_RadioButtonDelayVolume");
                editor.Type(Collecting, "m_TextBoxDelayVolume", "125");
                editor.Click(Collecting, "m_RadioButtonDelayTime");
                // 125 µl at 1 ml/min take 7.5 s: every fraction comes 0.125 min later.
                Assert.Contains("DeviceCommands 0.000 FC.DelayTime = 7.500 s", editor.Steps());
                var delayed = Fractions(editor);
                Assert.Equal(3, delayed.Length);
                Assert.All(undelayed.Zip(delayed, (u, d) => d.FractionStartTime - u.FractionStartTime), shift => Assert.Equal(0.125, shift, 6));
            }
        }

        private static string[] Tubes(Editor editor) =>
            Fractions(editor).Select(f => string.Format(CultureInfo.InvariantCulture, "{0} {1:0.000}-{2:0.000}", f.FractionPosition, f.FractionStartTime, f.FractionEndTime)).ToArray();

        /// <summary>By time, a fraction per collect period of the range: a range of whole periods whose ends fall off a tick
        /// (2.03 and 4.88 min truncate to the tick before) ends with its last period; off, no fractions.</summary>
        [Fact]
        public void ByTimeCutsTheRangeIntoPeriods()
        {
            using (var editor = new Editor(preview: true))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByTime");
                editor.Type(General, "m_TextBoxCollectPeriod", "0.95");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 0, "2.03");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 1, "4.88");
                Assert.Equal(new[] { "1 2.030-2.980", "2 2.980-3.930", "3 3.930-4.880" }, Tubes(editor));

                editor.Click(General, "m_RadioButtonFractionCollectionModeOff");
                Assert.Empty(Fractions(editor));
            }
        }

        /// <summary>A full tube: the collection goes on in the next tube, and the next fraction takes a new one.</summary>
        [Fact]
        public void AFullTubeIsChanged()
        {
            using (var editor = new Editor(preview: true))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByTime");
                editor.Type(General, "m_TextBoxCollectPeriod", "1");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 0, "1");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 1, "3");
                editor.Enter(Collecting);
                editor.Find<ComboBox>(Collecting, "m_comboBoxPumpDevice").SelectedItem = "Pump";
                editor.Type(Collecting, "m_TextBoxTubeMaxVolume", "0.6");
                // 1 ml/min: 0.6 ml fill a tube in 0.6 min.
                Assert.Equal(new[] { "1 1.000-1.600", "2 1.600-2.000", "3 2.000-2.600", "4 2.600-3.000" }, Tubes(editor));
            }
        }

        /// <summary>A step of DetectionChannel2 reaches the engine's second channel: only the peak above its threshold is collected.</summary>
        [Fact]
        public void StepsOfASecondDetectionChannelGoToItsChannel()
        {
            using (var editor = new Editor(preview: true))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(PeakDetection);
                editor.Cell(PeakDetection, "m_PeakDetectionGrid", 0, 1, "");
                editor.Cell(PeakDetection, "m_PeakDetectionGrid", 0, 2, "UV_VIS_1");
                editor.Cell(PeakDetection, "m_PeakDetectionGrid", 2, 2, "60");
                var fraction = Assert.Single(Fractions(editor));
                Assert.InRange(4.5, fraction.FractionStartTime, fraction.FractionEndTime);
                Assert.Equal("UV_VIS_1", fraction.PeakDetectorInfos.Single().PeakDetectorDeviceName);
            }
        }

        /// <summary>Any channel: a fraction is delayed by the channel that saw its peak, not by another channel's offset.</summary>
        [Fact]
        public void AFractionTakesTheDelayOfTheChannelThatSawIt()
        {
            using (var editor = new Editor(preview: true))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(PeakDetection);
                editor.Find<ComboBox>(PeakDetection, "m_ComboBoxChannelEvaluation").SelectedItem = "Any";
                var alone = Fractions(editor);
                // Channel 2 follows a signal the injection lacks, 6 s (0.1 min) behind channel 1.
                editor.Click(PeakDetection, "checkBoxShowAdvancedSettings");
                editor.Cell(PeakDetection, "m_PeakDetectionGrid", 0, 2, "UV_VIS_2");
                editor.Cell(PeakDetection, "m_PeakDetectionGrid", 1, 2, "6");
                var fractions = Fractions(editor);
                Assert.Equal(3, fractions.Length);
                Assert.Equal(alone.Select(f => f.FractionStartTime), fractions.Select(f => f.FractionStartTime));
                Assert.All(fractions, f => Assert.Equal(0.1, f.PeakDetectorInfos[1].DelayTime, 6));
            }
        }
    }
}
