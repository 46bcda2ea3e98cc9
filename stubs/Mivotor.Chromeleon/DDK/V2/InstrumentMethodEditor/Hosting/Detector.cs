// Stand-in for the host program's detector of the instrument system (V2 editor): its channels and whether the method uses it.
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class Detector : IDetector
    {
        private bool m_Selected;

        public Detector(ISymbol symbol, bool selected)
        {
            Symbol = symbol;
            m_Selected = selected;
            Channels = new ChannelDescriptionCollection();
        }

        public ISymbol Symbol { get; private set; }
        IDevice IDetector.Symbol { get { return (IDevice)Symbol; } }
        public IChannelDescriptionCollection Channels { get; private set; }
        public event EventHandler<EventArgs> SelectedChanged;
        public event EventHandler<DetectorSelectionChangedArgs> OnApplyDetectorSelection;
        public IDcrCalculator DcrCalculator { get; set; }

        /// <summary>The user's choice: SelectedChanged, then the selection applied with the method to follow.</summary>
        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                if (m_Selected == value)
                    return;
                m_Selected = value;
                SelectedChanged?.Invoke(this, EventArgs.Empty);
                OnApplyDetectorSelection?.Invoke(this, new DetectorSelectionChangedArgs(true));
            }
        }
    }
}
