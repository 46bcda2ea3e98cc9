// Stand-in for the host kit's detector of the instrument system (V2).
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IDetector
    {
        /// <summary>The detector's device.</summary>
        IDevice Symbol { get; }
        IChannelDescriptionCollection Channels { get; }
        /// <summary>True when the method uses the detector.</summary>
        bool Selected { get; }
        event EventHandler<EventArgs> SelectedChanged;
        /// <summary>Raised after the user's selection of the detector is applied.</summary>
        event EventHandler<DetectorSelectionChangedArgs> OnApplyDetectorSelection;
        /// <summary>Works out the detector's signal parameters from a peak width (the time table page offers it).</summary>
        IDcrCalculator DcrCalculator { get; set; }
    }
}
