// Stand-in for the host program's integer type (behind ITypeInt): limits plus named values.
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class IntType : DataType, ITypeInt
    {
        private readonly List<KeyValuePair<string, int>> m_Named = new List<KeyValuePair<string, int>>();

        public IntType(int lowerLimit, int upperLimit)
        {
            Minimum = lowerLimit;
            Maximum = upperLimit;
        }

        public int LowerLimit { get { return (int)(Minimum ?? int.MinValue); } }
        public int UpperLimit { get { return (int)(Maximum ?? int.MaxValue); } }

        public override void AddNamedValue(string name, double value)
        {
            AddNamedValue(name, (int)value);
        }

        public override INamedIntList NamedValues { get { return new NamedIntList(m_Named); } }

        private class NamedIntList : INamedIntList, INamedInt
        {
            private readonly List<KeyValuePair<string, int>> m_List;
            private readonly int m_Index;

            public NamedIntList(List<KeyValuePair<string, int>> list, int index = -1)
            {
                m_List = list;
                m_Index = index;
            }

            public int Count { get { return m_List.Count; } }
            public INamedInt this[int index] { get { return new NamedIntList(m_List, index); } }
            public string Name { get { return m_List[m_Index].Key; } }
            public int Value { get { return m_List[m_Index].Value; } }

            public INamedInt Find(int value)
            {
                int i = m_List.FindIndex(p => p.Value == value);
                return i < 0 ? null : this[i];
            }

            public IEnumerator<INamedInt> GetEnumerator()
            {
                for (int i = 0; i < m_List.Count; i++)
                    yield return this[i];
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }

        public void AddNamedValue(string name, int value)
        {
            m_Named.Add(new KeyValuePair<string, int>(name, value));
        }

        public override object Parse(string text)
        {
            foreach (KeyValuePair<string, int> named in m_Named)
                if (string.Equals(named.Key, text, StringComparison.OrdinalIgnoreCase))
                    return named.Value;
            int value = int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            if ((value < LowerLimit || value > UpperLimit || NamedValuesOnly) && NameOf(value) == null)
                throw new ArgumentException(string.Format("{0} is outside {1}..{2}.", value, LowerLimit, UpperLimit));
            return value;
        }

        public override string Format(object value)
        {
            string name = value is int ? NameOf((int)value) : null;
            return base.Format(value) + (name == null ? "" : " (" + name + ")");
        }

        private string NameOf(int value)
        {
            foreach (KeyValuePair<string, int> named in m_Named)
                if (named.Value == value)
                    return named.Key;
            return null;
        }
    }
}
