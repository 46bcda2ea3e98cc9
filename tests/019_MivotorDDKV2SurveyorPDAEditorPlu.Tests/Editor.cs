using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.SurveyorPDA.EditorPlugIn;

// The page is a WinForms control: one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SurveyorPDA.EditorPlugIn.Tests
{
    /// <summary>The plug-in started as stubs/Host's editor verb starts it, on the shipped sample symbols, its page entered in a shown form.</summary>
    internal sealed class Editor : IDisposable
    {
        private readonly Form m_Form = new Form();

        public Editor()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "samples", "019", "SurveyorPDA.symbols")))
                dir = Path.GetDirectoryName(dir);
            Session = new EditorSession(SymbolFile.Read(Path.Combine(dir, "samples", "019", "SurveyorPDA.symbols"))[0], typeof(PlugIn).Assembly);
            Session.Open();
            m_Form.Controls.Add(Page.Control);
            m_Form.Show();
            Page.RaiseEnter();
        }

        public EditorSession Session { get; }
        public EditMethod Method => Session.Method;
        public Page Page => Session.WizardPages.Single();
        public ChannelGridControl Grid => Find<ChannelGridControl>("m_ChannelsGrid");
        public DataGridView Cells => Grid.Controls.OfType<DataGridView>().Single();
        public T Find<T>(string name) where T : Control => (T)Page.Control.Controls.Find(name, true).Single();
        public SymbolValue Value(string property, int channel) => (SymbolValue)Grid.GetSymbolValue(property, channel);

        /// <summary>Types into a grid cell (row; column 0 activates, 4 Wavelength, 5 Bandwidth).</summary>
        public void Cell(int row, int column, object value) => Cells.Rows[row].Cells[column].Value = value;

        /// <summary>Types the text and leaves the box, as the user does.</summary>
        public void Type(string box, string text)
        {
            var control = Find<Control>(box);
            control.Text = text;
            typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        public string[] Steps(SeparationMethodStage stage) =>
            Method.Stage(stage).TimeSteps.SelectMany(t => t.SymbolSteps).Select(s => s.ToString()).ToArray();

        public string Validate() => Page.RaiseValidation(PageEventContext.Next).FailMessage;

        public void Dispose()
        {
            Session.Close();
            m_Form.Dispose();
        }
    }
}
