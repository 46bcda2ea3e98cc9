// Stand-in for the host kit's id of a plug-in data block (V2 editor): driver, symbol and data type.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.DataBlocks
{
    public sealed class PlugInDataBlockId
    {
        public PlugInDataBlockId(string driverId, string symbolName, string dataTypeId)
        {
            DriverId = driverId;
            SymbolName = symbolName;
            DataTypeId = dataTypeId;
        }

        public string DriverId { get; private set; }
        public string SymbolName { get; private set; }
        public string DataTypeId { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as PlugInDataBlockId;
            return other != null && other.DriverId == DriverId && other.SymbolName == SymbolName && other.DataTypeId == DataTypeId;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return DriverId + "/" + SymbolName + "/" + DataTypeId;
        }
    }
}
