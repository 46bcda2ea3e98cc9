/*
 * Hosts the FLD3000 editor plug-in for the tests. The constructor walks up from the test base
 * directory until it finds samples/018/FLD.symbols, opens an EditorSession on the first symbol set
 * read from it, adds every page control of every model to one form and shows it. General, Channels
 * and Channel locate pages and controls by type or name, and Steps flattens a method stage into
 * its symbol-step strings. Dispose closes the session before disposing the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn;

// The pages are WinForms controls: one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FLD3000.EditorPlugIn.Tests
{
    /// <summary>The plug-in started as stubs/Host's editor verb starts it, on the shipped sample symbols, its pages in a shown form.</summary>
    internal sealed class Editor : IDisposable
    {
        private readonly Form m_Form = new Form();

        public Editor()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // If no parent folder holds the sample, GetDirectoryName ends at null and Path.Combine
            // throws, so the constructor fails instead of looping.
            while (!File.Exists(Path.Combine(dir, "samples", "018", "FLD.symbols")))
                dir = Path.GetDirectoryName(dir);
            Session = new EditorSession(SymbolFile.Read(Path.Combine(dir, "samples", "018", "FLD.symbols"))[0], typeof(PlugIn).Assembly);
            Session.Open();
            foreach (var page in Session.Editor.Models.SelectMany(m => m.Pages))
                m_Form.Controls.Add(page.Control);
            m_Form.Show();
        }

        public EditorSession Session { get; }
        public EditMethod Method => Session.Method;
        /// <summary>
        /// Single throws unless exactly one page has a control of that type.
        /// </summary>
        public Page General => Session.Editor.Models.SelectMany(m => m.Pages).Single(p => p.Control is GeneralSettingsPage);
        public Page Channels => Session.Editor.Models.SelectMany(m => m.Pages).Single(p => p.Control is ChannelPage);
        public ChannelEditor Channel(int index) => (ChannelEditor)Find<ChannelGridControl>(Channels, "m_channelGridControl").ChannelsEditors[index];

        /// <summary>
        /// Searches all nested controls and requires exactly one control with that name.
        /// </summary>
        public static T Find<T>(Page page, string name) where T : Control => (T)page.Control.Controls.Find(name, true).Single();

        public string[] Steps(SeparationMethodStage stage) =>
            Method.Stage(stage).TimeSteps.SelectMany(t => t.SymbolSteps).Select(s => s.ToString()).ToArray();

        public void Dispose()
        {
            Session.Close();
            m_Form.Dispose();
        }
    }
}
