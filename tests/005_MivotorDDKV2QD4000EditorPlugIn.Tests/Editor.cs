using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.QD4000.EditorPlugIn;

// The pages are WinForms controls: one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QD4000.EditorPlugIn.Tests
{
    /// <summary>The plug-in started as stubs/Host's editor verb starts it, on the shipped sample symbols, its page in a shown form.</summary>
    internal sealed class Editor : IDisposable
    {
        private readonly Form m_Form = new Form();

        public Editor(EditMode mode = EditMode.InstrumentMethod, Action<EditMethod> before = null)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "samples", "005", "QD.symbols")))
                dir = Path.GetDirectoryName(dir);
            Device = SymbolFile.Read(Path.Combine(dir, "samples", "005", "QD.symbols"))[0];
            Session = new EditorSession(Device, typeof(PlugIn).Assembly);
            Session.Method.Mode = mode;
            before?.Invoke(Session.Method);
            Session.Open();
            m_Form.Controls.Add(Page.Control);
            m_Form.Show();
        }

        public Symbol Device { get; }
        public EditorSession Session { get; }
        public EditMethod Method => Session.Method;
        public Page Page => Session.WizardPages.Single();
        public Detector Detector => Session.Editor.Detectors.Single();

        public T Find<T>(string name) where T : Control => (T)Page.Control.Controls.Find(name, true).Single();

        public string[] Steps(SeparationMethodStage stage) =>
            Method.Stage(stage).TimeSteps.SelectMany(t => t.SymbolSteps).Select(s => s.ToString()).ToArray();

        /// <summary>The wizard's Finish as the editor verb does it.</summary>
        public void Finish()
        {
            // With no channel checked the page asks whether to go on: the user says Yes.
            using (new MessageBoxes("Yes"))
                Xunit.Assert.Null(Page.RaiseValidation(PageEventContext.TagRows).FailMessage);
            Page.RaiseLeave();
            Session.Finish();
        }

        public void Dispose()
        {
            Session.Close();
            m_Form.Dispose();
        }
    }
}
