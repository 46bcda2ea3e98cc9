/*
 * Starts the UV2000 editor plug-in in an EditorSession on one device read from the sample symbol
 * file, hosting every wizard page in a shown form. The constructor locates the sample by walking
 * up from the output directory. It optionally strips symbol lines by prefix, then opens the
 * session before any page is used. The accessors expose the Channels page, the TimeTable page, the
 * channel grid and its cells. Steps flattens a method stage into strings for assertions. Dispose
 * closes the session before disposing the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn;

// The pages are WinForms controls: one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace UV2000.EditorPlugIn.Tests
{
    /// <summary>
    /// The plug-in started as stubs/Host's editor verb starts it, on the shipped sample symbols (for
    /// the given driver, without the lines that start with a dropped prefix), its pages in a shown form.
    /// </summary>
    internal sealed class Editor : IDisposable
    {
        private readonly Form m_Form = new Form();

        public Editor(string driver = "UV2000", string drop = null)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up one directory at a time. If no ancestor holds the sample, GetDirectoryName
            // eventually returns null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "samples", "038", "UV2000.symbols")))
                dir = Path.GetDirectoryName(dir);
            // The filtered copy goes to a temporary file because SymbolFile.Read takes a path. A
            // null drop keeps every line, and the file is deleted once the device has been read.
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(dir, "samples", "038", "UV2000.symbols")).Where(l => drop == null || !l.StartsWith(drop)));
            var device = SymbolFile.Read(file)[0];
            File.Delete(file);
            // The driver ID is set after reading, so the same symbols can be tried under another
            // driver, such as "UVVSVY" in the rule tests.
            device.DriverId = driver;
            Session = new EditorSession(device, typeof(PlugIn).Assembly);
            Session.Open();
            // A WinForms control reports Visible as false while its parent is not shown. Showing
            // the form is what lets the page Visible checks mean anything.
            foreach (var page in Session.WizardPages)
                m_Form.Controls.Add(page.Control);
            m_Form.Show();
        }

        public EditorSession Session { get; }
        public EditMethod Method => Session.Method;
        /// <summary>
        /// Page order follows the session's WizardPages: index 0 is the channel page and index 1 is
        /// the time table.
        /// </summary>
        public Page Channels => Session.WizardPages[0];
        public Page TimeTable => Session.WizardPages[1];
        public ChannelGridControl Grid => Find<ChannelGridControl>(Channels, "m_ChannelGridControl");
        public ChannelEditor Channel(int index) => (ChannelEditor)Grid.ChannelsEditors[index];
        public SymbolValue Value(string property, int channel) => (SymbolValue)Grid.GetSymbolValue(property, channel);
        public PropertyStepComboBox DetectionMode => Find<PropertyStepComboBox>(Channels, "m_ComboBoxDetectionMode");

        /// <summary>
        /// Searches the control tree recursively. Single throws unless exactly one control has that
        /// name, so a renamed control fails loudly.
        /// </summary>
        public static T Find<T>(Page page, string name) where T : Control => (T)page.Control.Controls.Find(name, true).Single();

        /// <summary>
        /// Flattens every time step's symbol steps, in order, into their text form, for example
        /// "UV.Response = 2.0 s".
        /// </summary>
        public string[] Steps(SeparationMethodStage stage) =>
            Method.Stage(stage).TimeSteps.SelectMany(t => t.SymbolSteps).Select(s => s.ToString()).ToArray();

        public void Dispose()
        {
            // Closes the session while the page controls still exist, then disposes the form and
            // its pages.
            Session.Close();
            m_Form.Dispose();
        }
    }
}
