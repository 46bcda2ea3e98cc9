// Stand-in for the maker's result-set table (Brimerel.Informatics.CDS.Processing.AtlasDataReaders.ADRTable<T>):
// a cursor over the rows of one result-set file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataReaders
{
    internal abstract class ADRTableBase
    {
        /// <summary>
        /// Fills the table from a result-set file: a tab-separated header of column names, then one row a line.
        /// The key columns #sam, #inj and #chan, where present, keep only the rows of the sample, injection and
        /// channel asked for ("*" matches any); every other column is set on the row by name. Lines starting
        /// with "//" are comments.
        /// </summary>
        internal abstract void Load(string[] lines, int sample, int injection, int channel);
    }

    internal class ADRTable<T> : ADRTableBase where T : class, new()
    {
        readonly List<T> _rows = new List<T>();
        int _position;
        T _blank;

        /// <summary>The row under the cursor; an empty row where there is none.</summary>
        public T current
        {
            get
            {
                if (_position >= 0 && _position < _rows.Count)
                    return _rows[_position];
                return _blank ?? (_blank = new T());
            }
        }

        public bool RSEOF { get { return _position >= _rows.Count; } }

        public bool RSBOF { get { return _position < 0 || _rows.Count == 0; } }

        public void MoveFirst() { _position = 0; }

        public void MoveNext() { if (_position < _rows.Count) _position++; }

        /// <summary>Moves to the 0-based row.</summary>
        public void Move(int row)
        {
            if (row < 0 || row >= _rows.Count)
                throw new ArgumentOutOfRangeException("row");
            _position = row;
        }

        public int GetRowCount() { return _rows.Count; }

        public T[] GetArray() { return _rows.ToArray(); }

        internal override void Load(string[] lines, int sample, int injection, int channel)
        {
            string[] header = null;
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0 || line.StartsWith("//"))
                    continue;
                string[] cells = line.Split('\t');
                if (header == null)
                {
                    header = cells;
                    continue;
                }
                T row = new T();
                bool keep = true;
                for (int i = 0; i < header.Length && i < cells.Length; i++)
                {
                    string column = header[i].Trim(), value = cells[i].Trim();
                    if (column.StartsWith("#"))
                        keep &= value == "*" || value == KeyValue(column, sample, injection, channel).ToString(CultureInfo.InvariantCulture);
                    else
                        Set(row, column, value);
                }
                if (keep)
                    _rows.Add(row);
            }
        }

        static int KeyValue(string column, int sample, int injection, int channel)
        {
            switch (column)
            {
                case "#sam": return sample;
                case "#inj": return injection;
                case "#chan": return channel;
            }
            throw new FormatException("Unknown key column " + column);
        }

        static void Set(T row, string column, string value)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            PropertyInfo property = typeof(T).GetProperty(column, flags);
            FieldInfo field = property == null ? typeof(T).GetField(column, flags) : null;
            Type type = property != null ? property.PropertyType : field != null ? field.FieldType : null;
            if (type == null)
                throw new FormatException(string.Format("{0} has no column {1}", typeof(T).Name, column));
            object converted = type.IsEnum ? Enum.Parse(type, value, true)
                : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (property != null)
                property.SetValue(row, converted, null);
            else
                field.SetValue(row, converted);
        }
    }
}
