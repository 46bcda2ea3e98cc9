using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.DDK.V2.FractionCollection.Components;
using Mivotor.InstrumentServerInterfaces;
using Xunit;

namespace FractionCollection.Components.Tests
{
    /// <summary>The preview: 007's simulator on the method the pages wrote and the sample injection (peaks at 2, 4.5 and 7 min).</summary>
    public class PreviewTests
    {
        private const int General = 0, Collecting = 1, PeakDetection = 2;

        private static IInjection SampleInjection()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "samples", "007", "purification.seq")))
                dir = Path.GetDirectoryName(dir);
            return (IInjection)ItemCache.GetItem(new Uri(Path.Combine(dir, "samples", "007", "purification.seq", "02_sample.inj")));
        }

        private static AuditTrailMessage[] Simulate(Editor editor)
        {
            return new FractionCollectionSimulator(editor.Method).RunSimulation(SampleInjection()).ToArray();
        }

        private static AuditTrailMessage[] Fractions(AuditTrailMessage[] messages)
        {
            return messages.Where(m => m.Category == AuditTrailMessageCategory.FractionInfo).ToArray();
        }

        /// <summary>Job 4: by peak, one fraction per peak, starting and ending with the peaks, later by the delay.</summary>
        [Fact]
        public void ByPeakGivesOneFractionPerPeakAfterTheDelay()
        {
            using (var editor = new Editor())
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(Collecting);
                editor.Find<ComboBox>(Collecting, "m_comboBoxPumpDevice").SelectedItem = "Pump";
                editor.Type(Collecting, "m_TextBoxDelayTime", "0.2");
                var fractions = Fractions(Simulate(editor));
                Assert.Equal(new[] { 1, 2, 3 }, fractions.Select(f => f.FractionID));
                Assert.Equal(new[] { "1", "2", "3" }, fractions.Select(f => f.FractionPosition));
                Assert.All(fractions.Zip(new[] { 2.0, 4.5, 7.0 }, (f, peak) => new { f, peak }), p => Assert.InRange(p.peak + 0.2, p.f.FractionStartTime, p.f.FractionEndTime));
                Assert.All(fractions, f => Assert.Equal(0.2, f.PeakDetectorInfos.Single().DelayTime));
                Assert.All(fractions, f => Assert.Equal(FractionTriggerReason.PeakStart, f.FractionStartReason));
            }
        }

        /// <summary>By time, a fraction per collect period of the range; a full tube goes on in the next; off, no fractions.</summary>
        [Fact]
        public void ByTimeCutsPeriodsAndChangesFullTubes()
        {
            using (var editor = new Editor())
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByTime");
                editor.Type(General, "m_TextBoxCollectPeriod", "1");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 0, "1");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 1, "3");
                editor.Enter(Collecting);
                editor.Find<ComboBox>(Collecting, "m_comboBoxPumpDevice").SelectedItem = "Pump";
                editor.Type(Collecting, "m_TextBoxTubeMaxVolume", "0.6");
                var messages = Simulate(editor);
                var fractions = Fractions(messages);
                // 1 ml/min: each 1-minute fraction fills a 0.6 ml tube and goes on in the next one.
                Assert.Equal(new[] { 1.0, 1.6, 2.0, 2.6 }, fractions.Select(f => Math.Round(f.FractionStartTime, 3)));
                Assert.Equal(new[] { "1", "2", "3", "4" }, fractions.Select(f => f.FractionPosition));
                Assert.Equal(new[] { "TubeChange", "CollectPeriod", "TubeChange", "CollectPeriod" }, fractions.Select(f => f.FractionEndReason.ToString()));
                Assert.Equal(2, messages.Count(m => m.Category == AuditTrailMessageCategory.Info && m.Message.StartsWith("Tube")));

                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeOff");
                Assert.Empty(Fractions(Simulate(editor)));
            }
        }

        /// <summary>A step of DetectionChannel2 reaches the engine's second channel: only the peak above its threshold is collected.</summary>
        [Fact]
        public void StepsOfASecondDetectionChannelGoToItsChannel()
        {
            using (var editor = new Editor())
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(PeakDetection);
                editor.Cell(PeakDetection, "m_PeakDetectionGrid", 0, 1, "");
                editor.Cell(PeakDetection, "m_PeakDetectionGrid", 0, 2, "UV_VIS_1");
                editor.Cell(PeakDetection, "m_PeakDetectionGrid", 2, 2, "60");
                var fractions = Fractions(Simulate(editor));
                var fraction = Assert.Single(fractions);
                Assert.InRange(4.5, fraction.FractionStartTime, fraction.FractionEndTime);
                Assert.Equal("UV_VIS_1", fraction.PeakDetectorInfos.Single().PeakDetectorDeviceName);
            }
        }
    }
}
