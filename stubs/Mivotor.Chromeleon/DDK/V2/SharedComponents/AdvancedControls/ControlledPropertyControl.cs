// Stand-in for the host kit's controlled property control (V2 shared components): a label and an edit control bound to a property of a device, with its own editor component.
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls.Frame
{
    /// <summary>Bound to the method once it is on a page (its controller is made on first use).</summary>
    public class ControlledPropertyControl : UserControl
    {
        private PropertyStepTextController m_Controller;

        protected ControlledPropertyControl(ISymbol property, string labelText, Control editControl)
        {
            Property = property;
            EditControl = editControl;
            PropertyLabel = new Label { Text = labelText, AutoSize = true, Location = new Point(0, 4), Name = "laPropertyName" };
            editControl.Location = new Point(120, 0);
            editControl.Width = 100;
            editControl.Name = property.Name + "Value";
            Size = new Size(330, 26);
            Controls.Add(PropertyLabel);
            Controls.Add(editControl);
            if (property is NumericProperty)
                Controls.Add(new Label { Text = ((NumericProperty)property).DataType.RangeText, AutoSize = true, Location = new Point(226, 4), Name = "laRange" });
        }

        public ISymbol Property { get; private set; }
        public Label PropertyLabel { get; private set; }
        protected Control EditControl { get; private set; }

        /// <summary>The property's own component on the page: enabling it enables the control.</summary>
        public IEditorComponent EditorComponent
        {
            get { return Controller.EditorComponent; }
        }

        public PropertyStepTextController Controller
        {
            get { return m_Controller ?? (m_Controller = new PropertyStepTextController(Page.Of(this), EditControl, Property)); }
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            var page = Page.Of(this);
            if (m_Controller == null && page != null && page.Method != null)
                m_Controller = new PropertyStepTextController(page, EditControl, Property);
        }
    }
}
