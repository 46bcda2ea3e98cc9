// Stand-in for the maker's ConfigHelpers.PumpConfigLimits: a dialog on a pump's Limits node.
using System.Windows.Forms;
using System.Xml;

namespace ConfigHelpers
{
    public class PumpConfigLimits : Form
    {
        public PumpConfigLimits()
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(ok);
            AcceptButton = ok;
        }

        /// <summary>The Limits node the dialog edits.</summary>
        public XmlNode LimitsNode { get; set; }
    }
}
