// Stand-in for the host kit's layout of advanced property controls (V2 shared components): their labels in one column.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents
{
    public class AdvancedControlsLayoutManager
    {
        /// <summary>Every advanced control below the container puts its editing control right of the widest visible label.</summary>
        public void AlignControlsAccordingToLabels(Control container)
        {
            var rows = All(container).OfType<PropertyRowControl>().ToList();
            if (rows.Count == 0)
                return;
            int width = rows.Max(r => r.LabelWidth);
            foreach (var row in rows)
                row.AlignTo(width);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control below in All(child))
                    yield return below;
            }
        }
    }
}
