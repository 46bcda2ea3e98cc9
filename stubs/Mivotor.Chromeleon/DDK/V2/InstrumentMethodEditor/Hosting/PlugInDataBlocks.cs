// Stand-in for the host program's plug-in data blocks of a method (V2 editor): kept in memory with their reports and names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.DataBlocks;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class PlugInDataBlocks : IPlugInDataBlockCollection
    {
        private readonly List<Block> m_Blocks = new List<Block>();

        public IPlugInDataBlock FindData(PlugInDataBlockId id)
        {
            return m_Blocks.FirstOrDefault(b => b.PlugInDataBlockId.Equals(id));
        }

        public void RemoveData(PlugInDataBlockId id)
        {
            m_Blocks.RemoveAll(b => b.PlugInDataBlockId.Equals(id));
        }

        public void SetData(PlugInDataBlockId id, byte[] data, string formattedData, string shortName, string longName)
        {
            RemoveData(id);
            m_Blocks.Add(new Block { PlugInDataBlockId = id, BinaryData = data, FormattedData = formattedData, ShortName = shortName, LongName = longName });
        }

        public IEnumerator<IPlugInDataBlock> GetEnumerator()
        {
            return m_Blocks.Cast<IPlugInDataBlock>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Reads blocks from a file, one a line: <c>DRIVER SYMBOL DATATYPE BASE64</c> (the data as the method stores it).</summary>
        public void Read(string fileName)
        {
            foreach (string line in File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 4)
                    throw new FormatException(fileName + ": expected DRIVER SYMBOL DATATYPE BASE64, got '" + line + "'");
                SetData(new PlugInDataBlockId(words[0], words[1], words[2]), Convert.FromBase64String(words[3]), null, null, null);
            }
        }

        /// <summary>Writes each block: id, names, size and report.</summary>
        public void Write(TextWriter writer)
        {
            foreach (var block in m_Blocks)
                writer.WriteLine("  " + block.PlugInDataBlockId + ": " + block.BinaryData.Length + " bytes"
                    + (block.ShortName == null ? "" : ", '" + block.ShortName + "' / '" + block.LongName + "', report " + block.FormattedData));
        }

        public sealed class Block : IPlugInDataBlock
        {
            public PlugInDataBlockId PlugInDataBlockId { get; internal set; }
            public byte[] BinaryData { get; internal set; }
            public string FormattedData { get; internal set; }
            public string ShortName { get; internal set; }
            public string LongName { get; internal set; }
        }
    }
}
