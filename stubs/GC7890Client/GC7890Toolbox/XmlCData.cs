// Stand-in for GC7890Toolbox.XmlCData of the maker's GC7890 driver library.
using System;
using System.Collections.Generic;

namespace GC7890Toolbox
{
    /// <summary>
    /// Splits a text into pieces that can each stand in one CDATA section. A CDATA section cannot
    /// hold "]]>", so every "]]>" becomes an empty piece of its own; joining the pieces with each
    /// empty piece read as "]]>" gives the text back.
    /// </summary>
    public class XmlCData
    {
        private const string End = "]]>";
        private readonly string[] m_Pieces;

        public XmlCData(string text)
        {
            List<string> pieces = new List<string>();
            string[] parts = text.Split(new[] { End }, StringSplitOptions.None);
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0) pieces.Add("");
                if (parts[i].Length > 0) pieces.Add(parts[i]);
            }
            m_Pieces = pieces.ToArray();
        }

        public string[] CDataStrings
        {
            get { return m_Pieces; }
        }
    }
}
