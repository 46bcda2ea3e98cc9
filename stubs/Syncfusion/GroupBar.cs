// Stand-in for Syncfusion's GroupBar and GroupBarItem (Syncfusion.Windows.Forms.Tools): a panel that shows its selected item's client control and collapses to a narrow strip.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class GroupBarItem : System.ComponentModel.Component
    {
        public Control Client { get; set; }
        public string Text { get; set; }
    }

    public class GroupBarItemCollection : List<GroupBarItem>
    {
    }

    public class GroupBar : Panel, System.ComponentModel.ISupportInitialize
    {
        private bool m_Collapsed;
        private int m_ExpandedWidth;

        public GroupBarItemCollection GroupBarItems { get; } = new GroupBarItemCollection();
        public bool AllowCollapse { get; set; }
        public bool AnimatedSelection { get; set; }
        public Color BorderColor { get; set; }
        public string CollapsedText { get; set; }
        public Image CollapseImage { get; set; }
        public Image ExpandImage { get; set; }
        public string ExpandButtonToolTip { get; set; }
        public string MinimizeButtonToolTip { get; set; }
        public string NavigationPaneTooltip { get; set; }
        public string GroupBarDropDownToolTip { get; set; }
        public bool IndexOnVisibleItems { get; set; }
        public Office2007Theme Office2007Theme { get; set; }
        public VisualStyle VisualStyle { get; set; }
        public Size PopupClientSize { get; set; }
        public int SelectedItem { get; set; }
        public bool StackedMode { get; set; }
        public bool ShowChevron { get; set; }
        /// <summary>The width of the strip the collapsed bar keeps.</summary>
        public int CollapsedWidth { get { return 30; } }
        public event EventHandler StateChanged;

        public int ExpandedWidth
        {
            get { return m_ExpandedWidth; }
            set { m_ExpandedWidth = value; }
        }

        /// <summary>
        /// Setting this in the stub only hides or shows the child controls and raises StateChanged.
        /// It leaves Width as it is, and CollapsedWidth is fixed at 30. Syncfusion's GroupBar
        /// resizes itself between its collapsed and expanded widths, and both of those can be set.
        /// </summary>
        public bool Collapsed
        {
            get { return m_Collapsed; }
            set
            {
                if (m_Collapsed == value || !AllowCollapse)
                    return;
                m_Collapsed = value;
                foreach (Control control in Controls)
                    control.Visible = !value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void HidePopup()
        {
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
