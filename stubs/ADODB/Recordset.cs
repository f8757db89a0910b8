// Stand-in for the ADO recordset that Redemption's MAPITable.ExecSQL returns: rows of named
// fields, read forward. As in ADO, a column that was not selected throws.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ADODB
{
    public class Recordset
    {
        private readonly List<string> _columns;
        private readonly List<object[]> _rows;
        private int _position;

        internal Recordset(List<string> columns, List<object[]> rows)
        {
            _columns = columns;
            _rows = rows;
        }

        public bool EOF
        {
            get { return _position >= _rows.Count; }
        }

        public int RecordCount
        {
            get { return _rows.Count; }
        }

        public void MoveNext()
        {
            _position++;
        }

        public Fields Fields
        {
            get { return new Fields(_columns, _rows[_position]); }
        }
    }

    public class Fields
    {
        private readonly List<string> _columns;
        private readonly object[] _row;

        internal Fields(List<string> columns, object[] row)
        {
            _columns = columns;
            _row = row;
        }

        public Field this[string name]
        {
            get
            {
                int index = _columns.FindIndex(column => column.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    throw new COMException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
                }
                return new Field(_row[index]);
            }
        }
    }

    public class Field
    {
        internal Field(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
