// Stand-in for the maker's raw-file library: a sequence file, read from its text form (one "row KEY=VALUE|..." line a row).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BrimerelFisher.Foundation.IO
{
    public class Sequence
    {
        private readonly List<SequenceRow> m_Rows = new List<SequenceRow>();

        public string FileName { get; private set; }
        public int RowCount { get { return m_Rows.Count; } }

        /// <summary>False when the file is missing or not a sequence.</summary>
        public bool Open(string fileName)
        {
            m_Rows.Clear();
            try
            {
                foreach (string line in File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
                {
                    if (!line.StartsWith("row "))
                        return false;
                    m_Rows.Add(SequenceRow.Parse(line.Substring(4)));
                }
            }
            catch (System.Exception ex) when (ex is IOException || ex is System.FormatException || ex is System.ArgumentException || ex is System.UnauthorizedAccessException)
            {
                return false;
            }
            FileName = Path.GetFullPath(fileName);
            return true;
        }

        public SequenceRow GetRow(int index)
        {
            return m_Rows[index];
        }
    }
}
