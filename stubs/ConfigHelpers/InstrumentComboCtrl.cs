// Stand-in for the maker's ConfigHelpers.InstrumentComboCtrl: the instruments a device serves, checked in a list;
// each change is offered to the dialog (InstrumentMapChanged) before it is taken.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ConfigHelpers
{
    /// <summary>The dialog's check of a new instrument map: it sets <see cref="SelectedInstrumentMapValidatingArgs.Validated"/>.</summary>
    public delegate void SelectedInstrumentMapValidating(object sender, SelectedInstrumentMapValidatingArgs args);

    public class SelectedInstrumentMapValidatingArgs
    {
        public SelectedInstrumentMapValidatingArgs(long newValue)
        {
            NewValue = newValue;
        }

        public long NewValue { get; }

        public bool Validated { get; set; } = true;
    }

    public class InstrumentComboCtrl : UserControl
    {
        private readonly CheckedListBox checkedListBoxInstruments = new CheckedListBox { Name = "checkedListBoxInstruments", Dock = DockStyle.Fill, CheckOnClick = true };
        private List<InstrumentInfo> m_Instruments = new List<InstrumentInfo>();
        private bool m_Filling;

        public event SelectedInstrumentMapValidating InstrumentMapChanged;

        public InstrumentComboCtrl()
        {
            Size = new Size(200, 60);
            Controls.Add(checkedListBoxInstruments);
            checkedListBoxInstruments.ItemCheck += CheckedListBoxInstruments_ItemCheck;
        }

        /// <summary>The map saved last (and the one set from the configuration).</summary>
        public long InstrumentMap
        {
            get { return m_InstrumentMap; }
            set
            {
                m_InstrumentMap = CurrentInstrumentMap = value;
                m_Filling = true;
                for (int i = 0; i < m_Instruments.Count; ++i)
                    checkedListBoxInstruments.SetItemChecked(i, (value & m_Instruments[i].ID) != 0);
                m_Filling = false;
            }
        }
        private long m_InstrumentMap;

        /// <summary>The map as checked now.</summary>
        public long CurrentInstrumentMap { get; private set; }

        public void SetInstruments(List<InstrumentInfo> instruments)
        {
            m_Instruments = instruments;
            checkedListBoxInstruments.Items.Clear();
            foreach (InstrumentInfo instrument in instruments)
                checkedListBoxInstruments.Items.Add(instrument);
        }

        public void SaveSettings()
        {
            m_InstrumentMap = CurrentInstrumentMap;
        }

        private void CheckedListBoxInstruments_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (m_Filling)
                return;
            long bit = m_Instruments[e.Index].ID;
            var args = new SelectedInstrumentMapValidatingArgs(e.NewValue == CheckState.Checked ? CurrentInstrumentMap | bit : CurrentInstrumentMap & ~bit);
            InstrumentMapChanged?.Invoke(this, args);
            if (args.Validated)
                CurrentInstrumentMap = args.NewValue;
            else
                e.NewValue = e.CurrentValue;
        }
    }
}
