// Stand-in for the maker's Brimerel.GCMS.Hermes.Controls.Config editor pages: IConfigEditor and a plain page of labelled rows each page builds on.
using System;
using System.Linq;
using System.Windows.Forms;

namespace Brimerel.GCMS.Hermes.Controls.Config
{
    /// <summary>A page that shows part of a configuration and writes the user's edits back into one.</summary>
    public interface IConfigEditor
    {
        void SetConfig(HermesConfig config);

        void CommitConfig(HermesConfig config);
    }

    /// <summary>A page of rows, each a label and the control that edits one setting.</summary>
    public abstract class EditorControl : UserControl, IConfigEditor
    {
        private int m_Top = 8;

        protected EditorControl()
        {
            Dock = DockStyle.Fill;
        }

        public abstract void SetConfig(HermesConfig config);

        public abstract void CommitConfig(HermesConfig config);

        protected T Row<T>(string name, string label, T control) where T : Control
        {
            if (label != null)
                Controls.Add(new Label { Text = label, Left = 8, Top = m_Top + 3, Width = 140 });
            control.Name = name;
            control.Left = label == null ? 8 : 150;
            control.Top = m_Top;
            control.Width = label == null ? 300 : 180;
            Controls.Add(control);
            m_Top += 28;
            return control;
        }

        protected ComboBox Combo<TEnum>(string name, string label)
        {
            var combo = Row(name, label, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            combo.Items.AddRange(Enum.GetValues(typeof(TEnum)).Cast<object>().ToArray());
            return combo;
        }

        protected NumericUpDown Number(string name, string label)
        {
            return Row(name, label, new NumericUpDown { Minimum = -100, Maximum = 450 });
        }
    }
}
