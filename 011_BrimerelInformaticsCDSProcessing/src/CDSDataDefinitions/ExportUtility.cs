using System;
using System.IO;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// Writer for the C# initialiser text the rows' ExportInitializer methods produce: each line
    /// starts with Indent tabs.
    /// </summary>
    internal class ExportUtility
    {
        private readonly TextWriter _writer;
        private bool _lineStart = true;

        public ExportUtility(TextWriter writer)
        {
            _writer = writer;
        }

        public int Indent { get; set; }

        public void Write(string text)
        {
            if (_lineStart && text.Length > 0)
            {
                _writer.Write(new string('\t', Math.Max(Indent, 0)));
                _lineStart = false;
            }
            _writer.Write(text);
        }

        public void WriteLine(string text)
        {
            Write(text);
            WriteLine();
        }

        public void WriteLine()
        {
            _writer.WriteLine();
            _lineStart = true;
        }

        /// <summary>
        /// The C# expression of an enum value: "Type.Member", flags joined by " | ".
        /// </summary>
        public static string describe_enum(Enum value)
        {
            string type = value.GetType().Name;
            string[] names = value.ToString().Split(new[] { ", " }, StringSplitOptions.None);
            for (int i = 0; i < names.Length; i++)
                names[i] = type + "." + names[i];
            return string.Join(" | ", names);
        }
    }
}
