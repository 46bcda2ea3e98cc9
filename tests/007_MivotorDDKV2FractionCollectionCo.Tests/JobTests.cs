using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.DDK.V2.FractionCollection.Components;
using Xunit;

namespace FractionCollection.Components.Tests
{
    public class JobTests
    {
        private const int General = 0, Collecting = 1, PeakDetection = 2;

        /// <summary>Collection by time in a range of the run (with flush) gives the steps at the range's start and stop.</summary>
        [Fact]
        public void GeneralPageWritesTheModeAndTimeFrame()
        {
            using (var editor = new Editor())
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByTime");
                editor.Type(General, "m_TextBoxCollectPeriod", "0.5");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 0, "1");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 1, "5");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 2, true);
                var steps = editor.Steps();
                Assert.Contains("TimeProgram 1.000 FC.CollectFractions = 3", steps);
                Assert.Contains("TimeProgram 1.000 FC.CollectPeriod = 0.50 min", steps);
                Assert.Contains("TimeProgram 1.000 FC.FlushOn = 1", steps);
                Assert.Contains("TimeProgram 5.000 FC.CollectFractions = 0", steps);
                Assert.Contains("TimeProgram 5.000 FC.FlushOn = 0", steps);
            }
        }

        /// <summary>A delay typed on the collecting page moves the PostRun stop of collection (the step found before a later PostRun step).</summary>
        [Fact]
        public void ADelayMovesThePostRunStopOfCollection()
        {
            using (var editor = new Editor())
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByTime");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 0, "1");
                editor.Cell(General, "m_RunTimeRangeGridControl", 0, 1, "Stop");
                editor.Method.PutStep(new SymbolStep(editor.Method.SymbolTable.Child("FC.ManualTubeChange")), SeparationMethodStage.PostRun, 11);
                editor.Enter(Collecting);
                editor.Find<ComboBox>(Collecting, "m_comboBoxPumpDevice").SelectedItem = "Pump";
                editor.Type(Collecting, "m_TextBoxDelayTime", "12");
                // 12 s delay, 1.2 s for the 20 µl needle at 1 ml/min and 3 s safety after the run's 10 min.
                Assert.Equal(new[] { "PostRun 10.270 FC.CollectFractions = 0", "PostRun 11.000 FC.ManualTubeChange" }, editor.Steps().Where(s => s.StartsWith("PostRun")));
            }
        }

        /// <summary>A delay volume is turned into the delay time through the selected pump's flow.</summary>
        [Fact]
        public void CollectingPageWorksOutTheDelayTimeFromThePumpFlow()
        {
            using (var editor = new Editor())
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(Collecting);
                editor.Find<ComboBox>(Collecting, "m_comboBoxPumpDevice").SelectedItem = "Pump";
                editor.Click(Collecting, "m_RadioButtonDelayVolume");
                editor.Type(Collecting, "m_TextBoxDelayVolume", "200");
                Assert.Contains("DeviceCommands 0.000 FC.PumpDevice = Pump", editor.Steps());
                Assert.Contains("DeviceCommands 0.000 FC.DelayVolume = 200.0 µl", editor.Steps());
                // 200 µl at 1 ml/min take 12 s.
                Assert.Equal("12.000", editor.Find<TextBox>(Collecting, "m_TextBoxDelayTimeSimulation").Text);
            }
        }

        /// <summary>The grid's cells of a detection channel write its peak detection steps.</summary>
        [Fact]
        public void PeakDetectionGridWritesTheChannelsThresholds()
        {
            using (var editor = new Editor())
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(PeakDetection);
                // Row 2 is the peak start threshold, column 1 the first detection channel (given the method's channel on entering).
                editor.Cell(PeakDetection, "m_PeakDetectionGrid", 2, 1, "7.5");
                var steps = editor.Steps();
                Assert.Contains("DeviceCommands 0.000 FC.DetectionChannel1.Name = UV_VIS_1", steps);
                Assert.Contains("DeviceCommands 0.000 FC.DetectionChannel1.PeakStartThreshold = 7.500 mAU", steps);
            }
        }

        /// <summary>The logic, as the pages join it, reads the selected pump's flow and works out offsets and run times.</summary>
        [Fact]
        public void LogicWorksOnThePagesMethod()
        {
            using (var editor = new Editor())
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(Collecting);
                editor.Find<ComboBox>(Collecting, "m_comboBoxPumpDevice").SelectedItem = "Pump";
                var page = (CollectingPage)editor.Page(Collecting).Control;
                var logic = page.Logic;
                Assert.Equal(1.0, logic.GetPumpDeviceFlow());
                var channel = logic.GetDetectionChannelSymbols()[0];
                logic.SetNumericPropertyValue(channel.Child("OffsetVolume"), SeparationMethodStage.DeviceCommands, MethodTime.Initial, 500);
                // 500 µl at 1 ml/min: 30 s.
                Assert.Equal(30, logic.CalculateOffsetTime(channel));
                Assert.Equal(MethodTime.Zero, logic.GetStartRunTime());
                Assert.Equal(MethodTime.FromMinutes(10), logic.GetStopRunTime());
            }
        }
    }
}
