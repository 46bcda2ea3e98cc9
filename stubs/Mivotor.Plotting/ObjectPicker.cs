// Stand-in for the host's object picker and progress animator (Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker, Mivotor.Common.Controls.ProgressControls): the picker answers with the item URL the host stand-in names (HOST_PICK_URL), the animator shows its text on its panel.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker
{
    public enum ObjectPickerView
    {
        LIST,
        LIST_DETAIL,
    }

    /// <summary>The host's browser of the data store; here the pick is the URL in HOST_PICK_URL, or a cancel where none is set.</summary>
    public class ObjectPickerDialog : IDisposable
    {
        private readonly List<ItemTypeId> m_Filters = new List<ItemTypeId>();

        public string Title { get; set; }
        public string PickButtonText { get; set; }
        public ObjectPickerView DefaultView { get; set; }
        public bool DisableChannelSelection { get; set; }
        public Uri InitialUrl { get; set; }
        public List<Uri> SelectedUrls { get; } = new List<Uri>();

        public void AddFilter(ItemTypeId type)
        {
            m_Filters.Add(type);
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            string url = Environment.GetEnvironmentVariable("HOST_PICK_URL");
            Console.WriteLine("object picker '" + Title + "' (" + string.Join(", ", m_Filters) + ") at " + InitialUrl + ": " + (string.IsNullOrEmpty(url) ? "cancelled" : url));
            if (string.IsNullOrEmpty(url))
                return DialogResult.Cancel;
            SelectedUrls.Add(new Uri(url));
            return DialogResult.OK;
        }

        public void Dispose()
        {
        }
    }
}

namespace Mivotor.Common.Controls.ProgressControls
{
    /// <summary>Shows a running task's text on a panel until it stops.</summary>
    public class ProgressAnimator
    {
        private readonly Label m_Label = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
        private readonly Panel m_Panel;

        public ProgressAnimator(Panel panel)
        {
            m_Panel = panel;
            panel.Controls.Add(m_Label);
        }

        public void StartProgress(string text)
        {
            m_Label.Text = text;
            m_Panel.Visible = true;
        }

        /// <summary>Hides the panel (a panel already disposed stays as it is).</summary>
        public void StopProgress()
        {
            if (!m_Panel.IsDisposed)
                m_Panel.Visible = false;
        }
    }
}
