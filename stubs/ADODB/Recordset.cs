// Stand-in for ADODB.Recordset. Open(source, connection, ...) takes a provider source
// "TABLE:project,instrument.file,sample,injection,channel" and reads the records the Atlas provider
// would give from <connection folder>/TABLE/<key>.xml, a DataSet written with its schema
// (DataSet.WriteXml(path, XmlWriteMode.WriteSchema)), so each field keeps its type.
using System;
using System.Data;
using System.IO;

namespace ADODB
{
    public class Recordset
    {
        private DataTable _table;
        private int _position;

        public Recordset()
        {
            Fields = new Fields(this);
        }

        public Fields Fields { get; }

        /// <summary>
        /// ADO passes Source to the provider and uses CursorType, LockType and Options; this stub
        /// ignores those three and reads a file.
        /// </summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
        {
            // ADO also accepts a connection string here; this stub throws unless given an open
            // Connection.
            var connection = ActiveConnection as Connection;
            if (connection == null || connection.ConnectionString == null)
                throw new InvalidOperationException("The connection is not open.");
            string source = (string)Source;
            int colon = source.IndexOf(':');
            if (colon < 0)
                throw new ArgumentException("Source must be TABLE:key: " + source);
            string path = Path.Combine(connection.ConnectionString, source.Substring(0, colon), source.Substring(colon + 1) + ".xml");
            var set = new DataSet();
            set.ReadXml(path, XmlReadMode.ReadSchema);
            _table = set.Tables.Count > 0 ? set.Tables[0] : new DataTable();
            _position = 0;
        }

        public void Close()
        {
            _table = null;
        }

        public bool BOF { get { return Table().Rows.Count == 0 || _position < 0; } }

        public bool EOF { get { return Table().Rows.Count == 0 || _position >= Table().Rows.Count; } }

        public void MoveFirst()
        {
            _position = 0;
        }

        public void MoveNext()
        {
            if (EOF)
                throw new InvalidOperationException("Either BOF or EOF is True.");
            _position++;
        }

        internal DataTable Table()
        {
            if (_table == null)
                throw new InvalidOperationException("The recordset is closed.");
            return _table;
        }

        internal DataRow CurrentRow()
        {
            if (BOF || EOF)
                throw new InvalidOperationException("Either BOF or EOF is True.");
            return _table.Rows[_position];
        }
    }
}
