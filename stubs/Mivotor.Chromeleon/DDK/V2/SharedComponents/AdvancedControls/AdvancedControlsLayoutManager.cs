// Stand-in for the host kit's layout manager of property controls (V2 shared components): lines up the edit controls of a panel's property controls behind their labels.
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls.Frame;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls.Layout
{
    public class AdvancedControlsLayoutManager
    {
        /// <summary>Every property control's edit control starts where the widest label ends.</summary>
        public void AlignControlsAccordingToLabels(Control container)
        {
            var controls = container.Controls.OfType<ControlledPropertyControl>().ToList();
            if (controls.Count == 0)
                return;
            int left = controls.Max(c => c.PropertyLabel.PreferredWidth) + 6;
            foreach (var control in controls)
                foreach (Control child in control.Controls)
                    if (child != control.PropertyLabel)
                        child.Left += left - 120;
        }
    }
}
