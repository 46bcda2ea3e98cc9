// Stand-in for the host kit's view of a fraction collector's logic (V2 editor internal components): what the peak detection grid asks of it; 007's FractionCollectionLogic implements it.
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.PeakDetectionGrid
{
    public enum OffsetMode
    {
        Time,
        Volume,
    }

    public interface IFractionCollectionLogic
    {
        string ChannelName(ISymbol detectionChannelSymbol);
        double? CalculateOffsetTime(ISymbol detectionChannelSymbol);
        double? CalculateOffsetVolume(ISymbol detectionChannelSymbol);
    }

    /// <summary>A row of the grid: the detection channel property it edits (null for a caption row), its caption, whether it is an advanced setting, and the value a new channel gets.</summary>
    public class PeakDetectionGridRowInfo
    {
        public PeakDetectionGridRowInfo(string propertyName, string caption, bool advanced, string defaultValue)
        {
            PropertyName = propertyName;
            Caption = caption;
            Advanced = advanced;
            DefaultValue = defaultValue;
        }

        public string PropertyName { get; private set; }
        public string Caption { get; private set; }
        public bool Advanced { get; private set; }
        public string DefaultValue { get; private set; }
    }

    public class PeakDetectionGridCellEventArgs : System.EventArgs
    {
        public PeakDetectionGridCellEventArgs(int detectionChannelIndex, string propertyName)
        {
            DetectionChannelIndex = detectionChannelIndex;
            PropertyName = propertyName;
        }

        /// <summary>The detection channel of the cell's column, -1 for the caption column.</summary>
        public int DetectionChannelIndex { get; private set; }
        public string PropertyName { get; private set; }
    }
}
