using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Xunit;

namespace FractionCollection.Components.Tests
{
    public class RuleTests
    {
        private const int General = 0, Collecting = 1;

        /// <summary>A collect period outside the property's range is refused when the box is left: the user is told, no value is written.</summary>
        [Fact]
        public void CollectPeriodOutOfRangeIsRefused()
        {
            using (var editor = new Editor())
            using (var user = new MessageBoxes("OK"))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByTime");
                editor.Type(General, "m_TextBoxCollectPeriod", "20");
                Assert.Equal(": '20' is outside [0.01 .. 10.00 min]. -> OK", Assert.Single(user.Shown));
                Assert.DoesNotContain(editor.Steps(), s => s.Contains("FC.CollectPeriod = 20"));
            }
        }

        /// <summary>Off chosen on the general page of an online method that collects stays Off when the page is shown again.</summary>
        [Fact]
        public void OffChosenInAnOnlineMethodStaysOff()
        {
            using (var editor = new Editor())
            {
                editor.Method.Mode = EditMode.OnlineMethod;
                editor.Method.PutStep(new SymbolStep(editor.Method.SymbolTable.Child("FC.CollectFractions")) { Value = 3 }, SeparationMethodStage.StartRun, 0);
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeOff");
                editor.Enter(Collecting);
                editor.Enter(General);
                Assert.Contains("DeviceCommands 0.000 FC.CollectFractions = 0", editor.Steps());
                Assert.DoesNotContain(editor.Steps(), s => s.Contains("FC.CollectFractions = 3"));
            }
        }

        /// <summary>Delay by volume without a pump whose flow is known tells the user so.</summary>
        [Fact]
        public void DelayVolumeWithoutPumpFlowIsReported()
        {
            using (var editor = new Editor())
            using (var user = new MessageBoxes("OK"))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(Collecting);
                editor.Click(Collecting, "m_RadioButtonDelayVolume");
                Assert.Single(user.Shown);
                Assert.Contains("pump is unknown", user.Shown[0]);
            }
        }

        /// <summary>A delay volume estimated from the tubing (of a fraction collector below its module) that comes out negative is
        /// reported, and the delay time entered stays: no negative volume is written.</summary>
        [Fact]
        public void ANegativeDelayVolumeEstimateLeavesTheDelayTime()
        {
            using (var editor = new Editor(symbols: s => s.Replace(" FC.", " FC.FCA.").Replace("online=FC-540", "online=FCA_Multi")
                .Replace("names=No:0,Yes:1 online=0", "names=No:0,Yes:1 online=1")
                .Replace("device FC driver=FractionCollector", "device FC driver=FractionCollector\nproperty FC.DelayVolumeTubing type=double min=0 max=10000 unit=µl online=0.5\ndevice FC.FCA")))
            using (var user = new MessageBoxes("OK"))
            {
                editor.Method.Mode = EditMode.UserDefined;
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(Collecting);
                editor.Find<ComboBox>(Collecting, "m_comboBoxPumpDevice").SelectedItem = "Pump";
                editor.Type(Collecting, "m_TextBoxDelayTime", "12");
                editor.Enter(General);
                // 0.5 µl of tubing less 0.04 min of detector delay at 1 ml/min.
                editor.Enter(Collecting);
                Assert.Contains("does not fit", Assert.Single(user.Shown));
                Assert.Contains("DeviceCommands 0.000 FC.FCA.DelayTime = 12.000 s", editor.Steps());
                Assert.Equal("12.000", editor.Find<Control>(Collecting, "m_TextBoxDelayTime").Text);
                Assert.Equal("", editor.Find<Control>(Collecting, "m_TextBoxDelayVolume").Text);
            }
        }
    }
}
