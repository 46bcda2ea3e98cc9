using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn;

// The page is a WinForms control: one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LegacyMSDriver.EditorPlugIn.Tests
{
    /// <summary>
    /// The plug-in started as stubs/Host's editor verb starts it, on an MS device of the given model
    /// (each test its own: the page's per-model mutex outlives a test), its page in a shown form;
    /// message boxes are answered in turn.
    /// </summary>
    internal sealed class Editor : IDisposable
    {
        public const string Driver = "Brimerel.LegacyMSDriver";
        private readonly Form m_Form = new Form();

        public Editor(string model, bool local, string tempDir, params string[] answers)
        {
            var instrument = new Symbol("", SymbolType.System, null, default(AuditLevel));
            var device = new Symbol("MSQ", SymbolType.Device, instrument, default(AuditLevel))
            {
                DriverId = Driver,
                AdditionalInformation = "<Info><_x005C_Description>LTQ Orbitrap</_x005C_Description></Info>",
            };
            new StringProperty("ModelNo", device, default(AuditLevel)) { OnlineValue = model };
            new StringProperty("TempDirectory", device, default(AuditLevel)) { OnlineValue = tempDir };
            var system = new Symbol("System", SymbolType.Device, instrument, default(AuditLevel));
            new StringProperty("ComputerName", system, default(AuditLevel)) { OnlineValue = local ? Environment.MachineName : "INSTRUMENT-PC" };
            Session = new EditorSession(device, typeof(PlugIn).Assembly);
            Boxes = new MessageBoxes(answers);
        }

        public EditorSession Session { get; }
        public MessageBoxes Boxes { get; }
        public Page Page => Session.WizardPages.Single();
        public Button Button => (Button)Page.Control.Controls.Find("buttonCreateMethodEditor", true).Single();

        /// <summary>Opens the session (the plug-in's Initialize, the page's) and shows the page.</summary>
        public Editor Open()
        {
            Session.Open();
            m_Form.Controls.Add(Page.Control);
            m_Form.Show();
            return this;
        }

        public void Dispose()
        {
            Page.RaiseLeave();
            Session.Close();
            Boxes.Dispose();
            m_Form.Dispose();
        }
    }
}
