using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.VVWD.EditorPlugIn;

// The pages are WinForms controls: one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VVWD.EditorPlugIn.Tests
{
    /// <summary>The plug-in started as stubs/Host's editor verb starts it, on the shipped sample symbols, its pages in a shown form.</summary>
    internal sealed class Editor : IDisposable
    {
        private readonly Form m_Form = new Form();

        public Editor(EditMode mode = EditMode.InstrumentMethod)
        {
            Session = new EditorSession(SymbolFile.Read(Sample("VanquishVWD.symbols"))[0], typeof(PlugIn).Assembly);
            Session.Method.Mode = mode;
            Session.Open();
            foreach (var page in Session.Editor.Models.Single().Pages)
                m_Form.Controls.Add(page.Control);
            m_Form.Show();
        }

        public EditorSession Session { get; }
        public EditMethod Method => Session.Method;
        public Page Page(string caption) => Session.Editor.Models.Single().Pages.Single(p => p.Caption == caption);
        public Page Channels => Page("Channel Settings");
        public Page Scan => Page("Scan Settings");
        public Page TimeTable => Page("Time Table Settings");

        public static string Sample(string name)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "samples", "023", name)))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "samples", "023", name);
        }

        public static T Find<T>(Page page, string name) where T : Control => (T)page.Control.Controls.Find(name, true).Single();

        /// <summary>Types into a cell of the channel grid (row; column 0 activates the channel).</summary>
        public void Cell(int row, int column, object value) =>
            Find<Control>(Channels, "m_ChannelsGrid").Controls.OfType<DataGridView>().Single().Rows[row].Cells[column].Value = value;

        /// <summary>Types into a cell of the time table (row; column 0 the time, 2 the first property); the row below the last is empty.</summary>
        public void TimeCell(int row, int column, string value) =>
            Find<Control>(TimeTable, "m_TimeGrid").Controls.OfType<DataGridView>().Single().Rows[row].Cells[column].Value = value;

        /// <summary>Types the text and leaves the control, as the user does.</summary>
        public static void Type(Control control, string text)
        {
            control.Text = text;
            typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        public string[] Steps(SeparationMethodStage stage) =>
            Method.Stage(stage).TimeSteps.SelectMany(t => t.SymbolSteps).Select(s => s.ToString()).ToArray();

        public void Dispose()
        {
            Session.Close();
            m_Form.Dispose();
        }
    }
}
