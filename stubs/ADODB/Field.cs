// Stand-in for ADODB.Field and ADODB.Fields: the named values of a recordset's current record.
using System;
using System.Data;

namespace ADODB
{
    public class Field
    {
        private readonly Recordset _owner;
        private readonly string _name;

        internal Field(Recordset owner, string name)
        {
            _owner = owner;
            _name = name;
        }

        /// <summary>The typed value of the current record (DBNull where it is empty).</summary>
        public object Value { get { return _owner.CurrentRow()[_name]; } }
    }

    public class Fields
    {
        private readonly Recordset _owner;

        internal Fields(Recordset owner)
        {
            _owner = owner;
        }

        public Field this[string name]
        {
            get
            {
                if (!_owner.Table().Columns.Contains(name))
                    throw new IndexOutOfRangeException("Item cannot be found in the collection: " + name);
                return new Field(_owner, name);
            }
        }
    }
}
