// Stand-in for the Vanquish communication library's firmware file scanner: reads the tags ("Name=Value" lines before
// the S-records) of a firmware file.
using System;
using System.Collections.Generic;
using System.IO;

namespace Brimerel.Vanquish.Communication
{
    public class MScanSRecHexFile : IDisposable
    {
        private readonly List<KeyValuePair<string, string>> m_Tags = new List<KeyValuePair<string, string>>();
        private int m_Next;

        public void rewind(string filename)
        {
            m_Tags.Clear();
            m_Next = 0;
            if (!File.Exists(filename))
                return;
            foreach (string line in File.ReadAllLines(filename))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("S"))
                    break;
                if (equals > 0)
                    m_Tags.Add(new KeyValuePair<string, string>(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()));
            }
        }

        public bool ScanFirstTag()
        {
            m_Next = 0;
            return m_Tags.Count > 0;
        }

        public bool ScanNextTag(ref string name, ref string value)
        {
            if (m_Next >= m_Tags.Count)
                return false;
            name = m_Tags[m_Next].Key;
            value = m_Tags[m_Next].Value;
            m_Next++;
            return true;
        }

        public void Dispose()
        {
            m_Tags.Clear();
        }
    }
}
