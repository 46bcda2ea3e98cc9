// Stand-in for the host kit's separator line (V2 editor components): a horizontal line across the control.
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
            using (var pen = new Pen(LineColor))
                e.Graphics.DrawLine(pen, 0, Height / 2, Width, Height / 2);
        }
    }
}
