/*
 * Drives the VAS editor plug-in through an EditorSession opened on the AS device of the
 * VanquishSampler sample symbols, and checks the steps each wizard page writes into the session's
 * method. The constructor finds the samples folder by walking up from the test's base directory,
 * opens the session and puts all wizard pages on one shown form; Dispose closes the session before
 * disposing the form. Helpers enter a page, find controls by name, set text and raise validation,
 * and list a method stage's steps as text. The last two tests take a WPS3000 method over into the
 * session's method through MethodTransfer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.VAS.EditorPlugIn;
using Xunit;

// The pages are WinForms controls: one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VAS.EditorPlugIn.Tests
{
    /// <summary>One test per job, through the plug-in as stubs/Host's editor verb starts it on the shipped sample.</summary>
    public sealed class JobTests : IDisposable
    {
        private readonly Form m_Form = new Form();
        private readonly EditorSession m_Session;

        public JobTests()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up parent folders until one holds samples/030 with the symbols file. If none
            // does, GetDirectoryName finally returns null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "samples", "030", "VanquishSampler.symbols")))
                dir = Path.GetDirectoryName(dir);
            var devices = SymbolFile.Read(Path.Combine(dir, "samples", "030", "VanquishSampler.symbols"));
            // Single throws unless exactly one device in the file is named AS.
            m_Session = new EditorSession(devices.Single(d => d.Name == "AS"), typeof(PlugIn).Assembly);
            m_Session.Open();
            // The page controls sit on a form that is shown, so they get created handles as in a
            // running editor.
            foreach (var page in m_Session.WizardPages)
                m_Form.Controls.Add(page.Control);
            m_Form.Show();
        }

        public void Dispose()
        {
            m_Session.Close();
            m_Form.Dispose();
        }

        private Page Page(string caption)
        {
            var page = m_Session.WizardPages.Single(p => p.Caption == caption);
            // RaiseEnter runs the page's enter handling before the test touches its controls, as
            // opening the page in the editor would.
            page.RaiseEnter();
            return page;
        }

        /// <summary>
        /// The search includes nested controls, and Single throws if the name is missing or used
        /// twice.
        /// </summary>
        private static T Find<T>(Page page, string name) where T : Control => (T)page.Control.Controls.Find(name, true).Single();

        private static void Type(Control control, string text)
        {
            control.Text = text;
            // Setting Text alone does not raise Validated, so the protected OnValidated is called
            // through reflection to run the handlers that react to validation.
            typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        private string[] Steps(SeparationMethodStage stage) =>
            m_Session.Method.Stage(stage).TimeSteps.SelectMany(t => t.SymbolSteps).Select(s => s.ToString()).ToArray();

        [Fact]
        public void OneInjectorGetsItsFivePages()
        {
            Assert.Equal(new[] { "General", "User Defined Program", "Inject Preparation", "Method Transfer", "Temperature Control" }, m_Session.WizardPages.Select(p => p.Caption));
            Assert.Equal("AS.Sampler", m_Session.Editor.Injectors.Single().Symbol.Path);
        }

        [Fact]
        public void GeneralPageWritesTheSamplersSettingsAndPicksThePump()
        {
            var general = Page("General");
            Type(Find<TextBox>(general, "m_TextBoxDrawSpeed"), "7.5");
            // The typed draw speed is written with its unit. The pump device step and the combo
            // box show Pump although the test made no choice there.
            Assert.Contains("AS.Sampler.DrawSpeed = 7.5 µl/s", Steps(SeparationMethodStage.DeviceCommands));
            Assert.Contains("AS.Sampler.Pump = Pump", Steps(SeparationMethodStage.DeviceCommands));
            Assert.Equal("Pump", Find<ComboBox>(general, "m_ComboBoxPumpDevice").Text);
            // The inject mode, not chosen, is no step of the written method.
            var written = new StringWriter();
            m_Session.Method.Write(written);
            Assert.DoesNotContain("InjectMode", written.ToString());
        }

        [Fact]
        public void AUserDefinedProgramIsFramedByBeginEndAndExecute()
        {
            var udp = Page("User Defined Program");
            // The first click adds the command selected by default, and the second adds the one at
            // index 1. Together they give a program body framed by UDP_Begin and UDP_End in
            // Pneumatic1, plus a separate UDP_Execute in Pneumatic4.
            Find<Button>(udp, "m_ButtonAddCommand").PerformClick();
            Find<ComboBox>(udp, "m_ComboBoxCommands").SelectedIndex = 1;
            Find<Button>(udp, "m_ButtonAddCommand").PerformClick();
            Assert.Equal(new[] { "AS.Sampler.UDP_Begin LiquidHandling", "AS.Sampler.UDP_Dispense", "AS.Sampler.UDP_Draw", "AS.Sampler.UDP_End" }, Steps(SeparationMethodStage.Pneumatic1));
            Assert.Equal(new[] { "AS.Sampler.UDP_Execute" }, Steps(SeparationMethodStage.Pneumatic4));
            for (int i = 0; i < 2; i++)
            {
                // Removing the first list entry twice empties the list. With no command left, the
                // framing steps and the execute step must go too.
                Find<ListBox>(udp, "m_ListBoxSteps").SelectedIndex = 0;
                Find<Button>(udp, "m_ButtonRemoveCommand").PerformClick();
            }
            Assert.Empty(Steps(SeparationMethodStage.Pneumatic1).Concat(Steps(SeparationMethodStage.Pneumatic4)));
        }

        [Fact]
        public void PreparingThisInjectionPutsTheCommandBeforeTheInjection()
        {
            var preparation = Page("Inject Preparation");
            Find<RadioButton>(preparation, "m_RadioNonOverlapped").Checked = true;
            // Unlike Type, this sets Text without raising Validated; the value is expected to
            // reach the method when RaiseLeave runs, placing PrepareThisInjection at time −5.
            Find<TextBox>(preparation, "m_TextBoxPreparationTime").Text = "-5";
            preparation.RaiseLeave();
            Assert.Contains("AS.Sampler.PrepareThisInjection", Steps(SeparationMethodStage.TimeProgram));
            Assert.Equal(-5, m_Session.Method.Stage(SeparationMethodStage.TimeProgram).TimeSteps.Cast<TimeStep>().Single(t => t.SymbolSteps.Any(s => s.Symbol.Name == "PrepareThisInjection")).Time);
        }

        [Fact]
        public void PreparingTheNextInjectionInARunWithoutTimedStepsIsWritten()
        {
            var preparation = Page("Inject Preparation");
            Find<RadioButton>(preparation, "m_RadioOverlapped").Checked = true;
            preparation.RaiseLeave();
            // With the overlapped choice in a method that has no other timed steps,
            // PrepareNextInjection must be the only step in TimeProgram.
            Assert.Equal(new[] { "AS.Sampler.PrepareNextInjection" }, Steps(SeparationMethodStage.TimeProgram));
        }

        [Fact]
        public void TemperatureControlSwitchesOn()
        {
            var temperature = Page("Temperature Control");
            Find<CheckBox>(temperature, "m_CheckBoxUseTemperatureControl").Checked = true;
            // Checking the box writes TempCtrl on the AS device itself rather than on its Sampler.
            Assert.Contains("AS.TempCtrl = 1", Steps(SeparationMethodStage.DeviceCommands));
        }

        [Fact]
        public void AnAdjustedIdleVolumeIsWrittenWithAWaitForReady()
        {
            var transfer = Page("Method Transfer");
            Find<CheckBox>(transfer, "m_CheckBoxAdjustableGDV").Checked = true;
            Find<TextBox>(transfer, "m_TextBoxVolume").Text = "100";
            transfer.RaiseLeave();
            // An adjustable idle volume is written together with a wait that holds until the
            // sampler is ready.
            Assert.Contains("AS.Sampler.IdleVolume = 100 µl", Steps(SeparationMethodStage.DeviceCommands));
            Assert.Contains("Wait AS.Sampler.Ready Hold Infinite", Steps(SeparationMethodStage.DeviceCommands));
        }
    
        [Fact]
        public void AWps3000MethodIsTakenOverWithItsValveCommandAsSwitchValve()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Same upward search as in the constructor, here for the WPS3000 symbols.
            while (!File.Exists(Path.Combine(dir, "samples", "030", "WPS3000.symbols")))
                dir = Path.GetDirectoryName(dir);
            var source = SymbolFile.Read(Path.Combine(dir, "samples", "030", "WPS3000.symbols")).First();
            // The source method gets the source device's symbol table before MethodFile.Read fills
            // it from the sample method file.
            var sourceMethod = new EditMethod { SymbolTable = source.Parent };
            MethodFile.Read(Path.Combine(dir, "samples", "030", "WPS3000.method"), source.Parent, sourceMethod);
            var log = new StringWriter();
            // Run returns true on success and writes its mapping to the log. The session's method
            // is the target, and the first wizard page is passed along.
            Assert.True(new MethodTransfer((Symbol)m_Session.Editor.Symbol).Run((ISupportPlugInInfo)m_Session.PlugIn, source, sourceMethod, m_Session.Method, m_Session.WizardPages[0], log));
            Assert.Contains("target of WPS: AS.Sampler (SeriesPerfectMatch)", log.ToString());
            Assert.Contains("dropped: WPS.PunctureSpeed", log.ToString());
            Assert.Contains("AS.Sampler.DrawSpeed = 4.0 µl/s", Steps(SeparationMethodStage.DeviceCommands));
            Assert.Contains("AS.Sampler.SwitchValve 2", Steps(SeparationMethodStage.TimeProgram));
        }

        [Fact]
        public void AWps3000MethodWithASettingTheSamplerLacksIsTakenOver()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "samples", "030", "WPS3000.symbols")))
                dir = Path.GetDirectoryName(dir);
            string symbols = Path.GetTempFileName(), method = Path.GetTempFileName();
            // The copied symbol file gains two WPS properties and the method gains a DrawDelay
            // command, so the source holds settings the target sampler lacks; the transfer must
            // still succeed and keep the draw speed.
            File.WriteAllText(symbols, File.ReadAllText(Path.Combine(dir, "samples", "030", "WPS3000.symbols"))
                + "property WPS.PumpDevice type=string\nproperty WPS.DrawDelay type=double digits=1 min=0 max=10 unit=s\n");
            File.WriteAllText(method, File.ReadAllText(Path.Combine(dir, "samples", "030", "WPS3000.method")) + "DeviceCommands 0 WPS.DrawDelay 2\n");
            var source = SymbolFile.Read(symbols).First();
            var sourceMethod = new EditMethod { SymbolTable = source.Parent };
            MethodFile.Read(method, source.Parent, sourceMethod);
            Assert.True(new MethodTransfer((Symbol)m_Session.Editor.Symbol).Run((ISupportPlugInInfo)m_Session.PlugIn, source, sourceMethod, m_Session.Method, m_Session.WizardPages[0], new StringWriter()));
            Assert.Contains("AS.Sampler.DrawSpeed = 4.0 µl/s", Steps(SeparationMethodStage.DeviceCommands));
            File.Delete(symbols);
            File.Delete(method);
        }
    }
}
