using System;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Xunit;

namespace FractionCollection.Components.Tests
{
    public class RuleTests
    {
        private const int General = 0, Collecting = 1;

        /// <summary>A collect period outside the property's range is refused when the box is left.</summary>
        [Fact]
        public void CollectPeriodOutOfRangeIsRefused()
        {
            using (var editor = new Editor())
            using (new MessageBoxes("OK"))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByTime");
                var box = editor.Find<TextBox>(General, "m_TextBoxCollectPeriod");
                box.Text = "0.001";
                var refused = Assert.Throws<TargetInvocationException>(() => typeof(Control).GetMethod("OnValidating", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(box, new object[] { new System.ComponentModel.CancelEventArgs() }));
                Assert.IsType<PageValidationException>(refused.InnerException);
                box.Text = "0.5";
                typeof(Control).GetMethod("OnValidating", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new System.ComponentModel.CancelEventArgs() });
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
    }
}
