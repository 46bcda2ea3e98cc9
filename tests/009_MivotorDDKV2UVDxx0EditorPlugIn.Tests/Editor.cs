/*
 * Test host for the plug-in's editor page. The constructor walks up parent directories from the
 * test's base directory until it finds the sample symbol file, opens an editor session on the
 * first symbol table read from it together with the plug-in assembly, and places the session's
 * only wizard page in a form that is shown. Tests reach the method, the detector, the page and the
 * channel grid through its accessors. Steps turns a stage's symbol steps into strings. Dispose
 * closes the session before disposing the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.UVDxx0.EditorPlugIn;

// The pages are WinForms controls: one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace UVDxx0.EditorPlugIn.Tests
{
    /// <summary>The plug-in started as stubs/Host's editor verb starts it, on the shipped sample symbols, its page in a shown form.</summary>
    internal sealed class Editor : IDisposable
    {
        private readonly Form m_Form = new Form();

        public Editor(EditMode mode = EditMode.InstrumentMethod)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Each pass moves one directory up, so the tests find the samples folder wherever the
            // build output sits below the repository.
            while (!File.Exists(Path.Combine(dir, "samples", "009", "UVD.symbols")))
                dir = Path.GetDirectoryName(dir);
            Session = new EditorSession(SymbolFile.Read(Path.Combine(dir, "samples", "009", "UVD.symbols"))[0], typeof(PlugIn).Assembly);
            // The mode is set before Open; tests that need another mode pass it in, and the
            // default is InstrumentMethod.
            Session.Method.Mode = mode;
            Session.Open();
            // Showing the form gives the page's controls a shown parent, as they have when the
            // host opens the editor.
            m_Form.Controls.Add(Page.Control);
            m_Form.Show();
        }

        public EditorSession Session { get; }
        public EditMethod Method => Session.Method;
        /// <summary>
        /// Single throws unless the session has exactly one detector.
        /// </summary>
        public Detector Detector => Session.Editor.Detectors.Single();
        public Page Page => Session.WizardPages.Single();
        public ChannelGridControl Grid => Find<ChannelGridControl>("m_ChannelGridControl");
        public ChannelEditor Channel(int index) => (ChannelEditor)Grid.ChannelsEditors[index];

        /// <summary>
        /// Searches all nested controls by name; Single fails if the name matches none or more than
        /// one.
        /// </summary>
        public T Find<T>(string name) where T : Control => (T)Page.Control.Controls.Find(name, true).Single();

        /// <summary>
        /// Flattens every time step of the stage in order, so the tests can compare whole step
        /// lists or check for single entries.
        /// </summary>
        public string[] Steps(SeparationMethodStage stage) =>
            Method.Stage(stage).TimeSteps.SelectMany(t => t.SymbolSteps).Select(s => s.ToString()).ToArray();

        public void Dispose()
        {
            Session.Close();
            m_Form.Dispose();
        }
    }
}
