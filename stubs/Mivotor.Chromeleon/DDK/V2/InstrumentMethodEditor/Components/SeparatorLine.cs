// Stand-in for the host kit's separator line (V2 editor components): a section's heading (its Text) and a horizontal line across the rest of the control.
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class SeparatorLine : Control
    {
        public SeparatorLine()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public Color LineColor { get; set; } = Color.Gray;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = string.IsNullOrEmpty(Text) ? 0 : TextRenderer.MeasureText(e.Graphics, Text, Font).Width;
            TextRenderer.DrawText(e.Graphics, Text, Font, new Point(0, (Height - Font.Height) / 2), ForeColor);
            using (var pen = new Pen(LineColor))
                e.Graphics.DrawLine(pen, x, Height / 2, Width, Height / 2);
        }
    }
}
