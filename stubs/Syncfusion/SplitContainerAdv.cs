// Stand-in for Syncfusion's SplitContainerAdv (Syncfusion.Windows.Forms.Tools): a WinForms SplitContainer with the members the pages' Designer files set.
using System;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools.Events;

namespace Syncfusion.Drawing
{
    /// <summary>A brush description; a plain one paints nothing special.</summary>
    public class BrushInfo
    {
    }
}

namespace Syncfusion.Windows.Forms
{
    public enum Office2007Theme
    {
        Default,
        Blue,
        Silver,
        Black,
    }

    public enum VisualStyle
    {
        Default,
        Office2007,
    }
}

namespace Syncfusion.Windows.Forms.Tools.Enums
{
    public enum Style
    {
        Default,
        Office2007Blue,
        Office2007Black,
    }
}

namespace Syncfusion.Windows.Forms.Tools.Events
{
    public class SplitterMoveEventArgs : EventArgs
    {
        public SplitterMoveEventArgs(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
    }

    public delegate void SplitterMoveEventHandler(object sender, SplitterMoveEventArgs e);
}

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>The content of one half of the split container.</summary>
    public class SplitterPanelAdv : Panel
    {

        public Syncfusion.Drawing.BrushInfo BackgroundColor { get; set; }
    }

    public class SplitContainerAdv : SplitContainer
    {
        private bool m_Setting;

        /// <summary>The second panel (the preview) keeps its width when the container is resized; only the user's moves of the splitter are reported.</summary>
        public SplitContainerAdv()
        {
            FixedPanel = FixedPanel.Panel2;
            base.SplitterMoved += (sender, e) => { if (!m_Setting) SplitterMoved?.Invoke(this, new SplitterMoveEventArgs(e.X, e.Y)); };
        }

        public new SplitterPanelAdv Panel1 { get { return AsAdv(base.Panel1); } }
        public new SplitterPanelAdv Panel2 { get { return AsAdv(base.Panel2); } }
        public Color HotExpandLine { get; set; }
        public Syncfusion.Windows.Forms.Tools.Enums.Style Style { get; set; }
        public new event SplitterMoveEventHandler SplitterMoved;

        /// <summary>A distance beyond the panels' minimum sizes is clamped into them instead of refused.</summary>
        public new int SplitterDistance
        {
            get { return base.SplitterDistance; }
            set
            {
                int max = (Orientation == Orientation.Vertical ? Width : Height) - Panel2MinSize - SplitterWidth;
                if (max < Panel1MinSize)
                    return;
                m_Setting = true;
                try
                {
                    base.SplitterDistance = Math.Max(Panel1MinSize, Math.Min(max, value));
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Mono's split container refuses some distances inside that range while it is laid out; the last one stays.
                }
                finally
                {
                    m_Setting = false;
                }
            }
        }

        /// <summary>A container shown after its controls were laid out (Mono leaves them) docks this one now.</summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Parent?.PerformLayout();
        }

        private SplitterPanelAdv m_Panel1;
        private SplitterPanelAdv m_Panel2;

        private SplitterPanelAdv AsAdv(SplitterPanel panel)
        {
            // The WinForms panels stay the real halves; each gets one Adv view holding its brush and controls.
            if (panel == base.Panel1)
                return m_Panel1 ?? (m_Panel1 = Wrap(panel));
            return m_Panel2 ?? (m_Panel2 = Wrap(panel));
        }

        private SplitterPanelAdv Wrap(SplitterPanel panel)
        {
            var adv = new SplitterPanelAdv { Dock = DockStyle.Fill };
            panel.Controls.Add(adv);
            return adv;
        }
    }
}
