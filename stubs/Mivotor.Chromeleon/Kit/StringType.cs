// Stand-in for the host program's string type (behind ITypeString): a maximum length.
using System;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class StringType : DataType, ITypeString
    {
        public StringType(int maxLength)
        {
            MaxLength = maxLength;
        }

        public int MaxLength { get; private set; }

        public override void AddNamedValue(string name, double value)
        {
            throw new NotSupportedException("A string type has no named values.");
        }

        public override object Parse(string text)
        {
            if (text.Length > MaxLength)
                throw new ArgumentException(text + " is longer than " + MaxLength + " characters.");
            return text;
        }
    }
}
