// Stand-in for the host kit's plug-in data block (V2 editor): a plug-in's own data stored in the method.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.DataBlocks
{
    public interface IPlugInDataBlock
    {
        PlugInDataBlockId PlugInDataBlockId { get; }
        byte[] BinaryData { get; }
    }
}
