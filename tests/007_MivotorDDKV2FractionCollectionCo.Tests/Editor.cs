using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Host;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.DDK.V2.FractionCollection.Components;
using Mivotor.InstrumentServerInterfaces;

// The pages are WinForms controls: one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FractionCollection.Components.Tests
{
    /// <summary>007's pages started as stubs/Host's editor verb starts them, on the shipped sample symbols, each page in a shown form
    /// (with a preview: the method's sequence is the sample's, as the verb's --sequence gives it).</summary>
    internal sealed class Editor : IDisposable
    {
        private readonly Form m_Form = new Form();

        /// <param name="symbols">Changes the sample symbols' text before they are read.</param>
        public Editor(bool preview = false, Func<string, string> symbols = null)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "samples", "007", "FC.symbols")))
                dir = Path.GetDirectoryName(dir);
            string file = Path.Combine(dir, "samples", "007", "FC.symbols"), text = File.ReadAllText(file);
            if (symbols != null)
                File.WriteAllText(file = Path.GetTempFileName(), symbols(text));
            var devices = SymbolFile.Read(file);
            Session = FractionCollectionEditor.Start(devices, typeof(PlugInHelpers).Assembly);
            MethodFile.Read(Path.Combine(dir, "samples", "007", "run.method"), (Symbol)Session.Method.SymbolTable, Session.Method);
            if (preview)
                Session.Method.ParentLocation = new Uri(Path.Combine(dir, "samples", "007", "purification.seq"));
            Session.Open();
            m_Form.Show();
        }

        public EditorSession Session { get; }
        public EditMethod Method => Session.Method;
        public Page Page(int index) => Session.WizardPages[index];

        /// <summary>Shows the page as the verb does: the one before is left, this one entered.</summary>
        public Page Enter(int index)
        {
            foreach (var page in Session.WizardPages)
                if (m_Form.Controls.Contains(page.Control))
                {
                    page.RaiseLeave();
                    m_Form.Controls.Remove(page.Control);
                }
            var entered = Page(index);
            entered.RaiseEnter();
            m_Form.Controls.Add(entered.Control);
            Application.DoEvents();
            return entered;
        }

        /// <summary>What the entered page's preview shows of a run on the method as it is now: the simulated run's messages
        /// (the second of two runs, as a run the page started may have begun before its last change).</summary>
        public AuditTrailMessage[] Preview()
        {
            var context = m_Form.Controls.OfType<FractionCollectionPageBase>().Single().Context;
            AuditTrailMessage[] shown = null;
            EventHandler<EventArgs> completed = (s, e) => shown = context.SimulatedChromatograms.First(c => c.Error == null).Injection.AuditTrail.Messages.ToArray();
            context.SimulationCompleted += completed;
            for (int run = 0; run < 2; run++)
            {
                shown = null;
                context.StartSimulation();
                for (var end = DateTime.Now.AddMinutes(1); shown == null && DateTime.Now < end; Thread.Sleep(1))
                    Application.DoEvents();
            }
            context.SimulationCompleted -= completed;
            return shown;
        }

        public T Find<T>(int page, string name) where T : Control => (T)Page(page).Control.Controls.Find(name, true).Single();

        /// <summary>Clicks a radio button or check box as the mouse does.</summary>
        public void Click(int page, string name) => ConfigVerbClick(Find<Control>(page, name));

        private static void ConfigVerbClick(Control control) =>
            control.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

        /// <summary>Types text into a box and leaves it, as the verb does.</summary>
        public void Type(int page, string name, string text)
        {
            var box = Find<Control>(page, name);
            box.Text = text;
            EditorVerb.Leave(box);
        }

        /// <summary>Types into a cell of the grid inside the named control, as the verb does.</summary>
        public void Cell(int page, string name, int row, int column, object value)
        {
            var grid = Find<Control>(page, name).Controls.OfType<DataGridView>().Single();
            grid.Rows[row].Cells[column].Value = value;
            Application.DoEvents();
        }

        /// <summary>The method's steps, one "STAGE TIME STEP" line each.</summary>
        public string[] Steps()
        {
            var writer = new StringWriter();
            Method.Write(writer);
            string stage = null;
            return writer.ToString().Split('\n').Select(l => l.TrimEnd()).Where(l => l.Length > 0)
                .Select(l => l.StartsWith(" ") ? stage + " " + string.Join(" ", l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) : (stage = l) == null ? null : null)
                .Where(l => l != null).ToArray();
        }

        public void Dispose()
        {
            Session.Close();
            m_Form.Dispose();
        }
    }
}
