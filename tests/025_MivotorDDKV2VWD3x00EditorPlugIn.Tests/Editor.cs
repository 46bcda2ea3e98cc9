/*
 * Opens the VWD editor plug-in in an EditorSession for the tests and shows its wizard pages in a
 * visible WinForms form. The session is built from the first device in a sample symbol file, which
 * is found by walking up from the test output directory. Accessors expose the session, its method,
 * the first detector, the two pages by position and controls looked up by name. Steps flattens one
 * method stage into step strings for assertions. Dispose closes the session and then the form, so
 * each test wraps an instance in a using block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.VWD3x00.EditorPlugIn;

// The pages are WinForms controls: one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VWD3x00.EditorPlugIn.Tests
{
    /// <summary>The plug-in started as stubs/Host's editor verb starts it, on the shipped sample symbols, its pages in a shown form.</summary>
    internal sealed class Editor : IDisposable
    {
        private readonly Form m_Form = new Form();

        /// <summary>
        /// Mode is set on the method before Open is called, so the session opens with it already in
        /// place. The tests see different page behaviour for a new method and for
        /// EditMode.EditMethod.
        /// </summary>
        public Editor(EditMode mode = EditMode.InstrumentMethod)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent directories until one holds the sample file. If no ancestor has it,
            // GetDirectoryName eventually returns null and Path.Combine throws
            // ArgumentNullException.
            while (!File.Exists(Path.Combine(dir, "samples", "025", "VWD3000.symbols")))
                dir = Path.GetDirectoryName(dir);
            Session = new EditorSession(SymbolFile.Read(Path.Combine(dir, "samples", "025", "VWD3000.symbols"))[0], typeof(PlugIn).Assembly);
            Session.Method.Mode = mode;
            Session.Open();
            // The page controls get a parent, and the form is shown. Without Show, Control.Visible
            // reads false for every page, and the tests' visibility checks would mean nothing.
            foreach (var page in Session.WizardPages)
                m_Form.Controls.Add(page.Control);
            m_Form.Show();
        }

        public EditorSession Session { get; }
        public EditMethod Method => Session.Method;
        public Detector Detector => Session.Editor.Detectors[0];
        public Page Channels => Session.WizardPages[0];
        public Page TimeTable => Session.WizardPages[1];
        public ChannelGridControl Grid => Find<ChannelGridControl>(Channels, "m_ChannelGrid");
        public ChannelEditor Channel(int index) => (ChannelEditor)Grid.ChannelsEditors[index];

        /// <summary>
        /// Find searches nested controls too. Single throws unless exactly one control has the
        /// name, and the cast throws if that control is of another type.
        /// </summary>
        public static T Find<T>(Page page, string name) where T : Control => (T)page.Control.Controls.Find(name, true).Single();
        public T Find<T>(string name) where T : Control => Find<T>(Channels, name);

        /// <summary>
        /// Keeps the order of time steps and of their symbol steps, so assertions compare texts
        /// such as "VWD.UV_VIS_1.AcqOn".
        /// </summary>
        public string[] Steps(SeparationMethodStage stage) =>
            Method.Stage(stage).TimeSteps.SelectMany(t => t.SymbolSteps).Select(s => s.ToString()).ToArray();

        public void Dispose()
        {
            // The session is closed while its page controls still exist; disposing the form
            // afterwards disposes those controls with it.
            Session.Close();
            m_Form.Dispose();
        }
    }
}
