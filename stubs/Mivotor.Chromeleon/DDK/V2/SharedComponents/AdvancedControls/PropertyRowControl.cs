// Stand-in for the host kit's advanced property controls (V2 shared components): the row both kinds share, a label and an editing control for a property of a device.
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls
{
    public abstract class PropertyRowControl : UserControl
    {
        private readonly Label m_Label;

        protected PropertyRowControl(INumericProperty property, string labelText, Control editor)
        {
            Property = property;
            Editor = editor;
            m_Label = new Label { Text = labelText, AutoSize = true, Location = new Point(0, 4) };
            editor.Location = new Point(m_Label.PreferredWidth + 6, 0);
            editor.Width = 120;
            // Named after the property, as a step of the editor verb finds it.
            editor.Name = property.Name + "Value";
            Controls.Add(m_Label);
            Controls.Add(editor);
            Size = new Size(editor.Right + 4, editor.Height + 4);
        }

        public INumericProperty Property { get; private set; }
        protected Control Editor { get; private set; }
        internal int LabelWidth { get { return m_Label.PreferredWidth; } }

        /// <summary>The page that holds the control, or null while it holds none.</summary>
        protected Page Page { get { return Page.Of(this); } }

        /// <summary>Moves the editing control right of a label column of that width.</summary>
        internal void AlignTo(int labelWidth)
        {
            Editor.Left = labelWidth + 6;
            Width = Editor.Right + 4;
        }
    }
}
