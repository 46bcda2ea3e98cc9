// Stand-in for the host kit's plug-in data blocks of a method (V2 editor).
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.DataBlocks
{
    public interface IPlugInDataBlockCollection : IEnumerable<IPlugInDataBlock>
    {
        /// <summary>The block of that id, or null.</summary>
        IPlugInDataBlock FindData(PlugInDataBlockId id);
        void RemoveData(PlugInDataBlockId id);
        /// <summary>Stores the block (replacing one of the same id) with its report (CmFormattedData XML) and display names.</summary>
        void SetData(PlugInDataBlockId id, byte[] data, string formattedData, string shortName, string longName);
    }
}
