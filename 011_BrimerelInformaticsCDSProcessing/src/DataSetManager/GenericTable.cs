/*
 * Base class for the table classes: rows are kept as objects in an ArrayList, and a cursor made of
 * CurrentRow and the RSBOF and RSEOF flags moves over them. Open builds a record key from the data
 * id and the sample, injection and channel numbers. It opens an ADODB recordset named
 * "TableID:Key", collects rows through CallReadRecord, and fills a DataSet from the same
 * recordset. Each Move method that lands on a valid row clears both flags and calls the subclass's
 * CallReadValues. InsertNew, Update and the data-table accessors also delegate to subclass hooks,
 * and SetData, SetDataArray or AddData load rows without a recordset.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

using ADODB;


namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
    abstract class GenericTable
    {
        protected ADODB.Recordset Rset;
        /// <summary>
        /// Backing list; Open and WriteTo point Rows at a synchronized wrapper over it, so both
        /// names then reach the same items.
        /// </summary>
        protected ArrayList UnSyncRows = new ArrayList();
        /// <summary>
        /// Index of the row the subclass hooks read, insert at or replace; the Move methods keep it
        /// within 0..Count-1 when rows exist.
        /// </summary>
        protected int CurrentRow;
        public String DataFilename;
        public ArrayList Rows = new ArrayList();
        protected System.IO.StreamWriter strmWrite;
        protected bool WriteHeader = true;

        private OleDbDataAdapter m_dAdapter;
        protected DataSet m_dSet;
        protected DataTable _dataTable;
        protected bool _RSBOF;
        protected bool _RSEOF;

        //call to read a single row
        abstract protected void CallReadValues();
        //call to create a new empty row and insert it within rows at currentrow
        abstract protected void CallInsertNew();
        //call to replace current row
        abstract protected void CallUpdate();

        abstract protected void CallGetAsDataTable();
        abstract protected void CallSetFromDataTable();

        /// <summary>
        /// Reading calls CallGetAsDataTable before returning _dataTable. Setting stores the value
        /// first, then calls CallSetFromDataTable.
        /// </summary>
        public DataTable dataTable
        {
            get
            {
                CallGetAsDataTable();
                return _dataTable;
            }
            set
            {
                _dataTable = value;
                CallSetFromDataTable();
            }
        }
        //dataID is string containing project,instrument.fileName
        public Boolean Open(ADODB.Connection conAtlas, String dataID, int sam, int inj, int chan, String TableID)
        {
            // Only recordset failures turn the result false; a failure while naming DataFilename
            // is just written to the console.
            Boolean success = true;
            String Key;

            // For dataID "proj,inst.run", sam 2, inj 3 and chan 1, Key is "proj,inst.run,2,3,1"
            // and the recordset source becomes "ANA:proj,inst.run,2,3,1" for table "ANA".
            Key = dataID + "," + sam.ToString() + "," + inj.ToString() + "," + chan.ToString();
            try
            {
                String[] strArr = dataID.Split(new char[] { ',', '.' });
                int intCnt = strArr.GetUpperBound(0);
                // Uses the last part of the id, giving "ANA-run_2_3_1.csv" for the example above.
                this.DataFilename = TableID + "-" + strArr[intCnt] + "_" + sam.ToString() + "_" + inj.ToString() + "_" + chan.ToString() + ".csv";
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
            try
            {
                Rset = new ADODB.Recordset();
                Rset.Open(TableID + ":" + Key, conAtlas, CursorTypeEnum.adOpenUnspecified,
                            LockTypeEnum.adLockOptimistic, -1);
                // Rows is rebound to a synchronized view of UnSyncRows and cleared, so rows from
                // an earlier Open or load are dropped.
                Rows = ArrayList.Synchronized(UnSyncRows);
                Rows.Clear();
                PopulateArray();

                m_dAdapter = new OleDbDataAdapter();
                m_dSet = new DataSet("Recordset");
                // The DataSet table takes the subclass's GetTableName value, such as "ANA".
                m_dAdapter.Fill(m_dSet, Rset, this.GetTableName());

                // CurrentRow is reset but no row is read; a Move call is needed before current
                // holds data.
                CurrentRow = 0;
            }
            catch (Exception e)
            {
                Console.Write(e);
                success = false;
            }
            return success;
        }

        public void Close()
        {
            this.Rows.Clear();
            // Needs a recordset from an earlier Open.
            Rset.Close();
        }

        public int GetRowCount()
        {
            return Rows.Count;
        }

        public bool RSBOF { get { return _RSBOF; } }
        public bool RSEOF { get { return _RSEOF; } }

        /// <summary>
        /// An in-range row is read into current. Below zero it goes to row 0 and sets RSBOF, and
        /// past the end it goes to the last row and sets RSEOF, in both cases without reading. With
        /// no rows both flags are set.
        /// </summary>
        public void Move(int row)
        {
            int rowcount = GetRowCount();
            if (rowcount > 0)
            {
                if (row >= 0 && row < rowcount)
                {
                    CurrentRow = row;
                    PopulateValues();
                }
                else if (row < 0)
                {
                    CurrentRow = 0;
                    _RSBOF = true;
                }
                else if (row >= rowcount)
                {
                    CurrentRow = rowcount - 1;
                    _RSEOF = true;
                }
            }
            else
            {
                //initial case no rows
                _RSBOF = true;
                _RSEOF = true;
            }
        }

        public void MoveFirst()
        {
            if (GetRowCount() > 0)
            {
                CurrentRow = 0;
                PopulateValues();
            }
            else
            {
                _RSBOF = true;
                _RSEOF = true;
            }
        }

        public void MoveLast()
        {
            int rowcount = GetRowCount();
            if (rowcount > 0)
            {
                CurrentRow = rowcount - 1;
                PopulateValues();
            }
            else
            {
                _RSBOF = true;
                _RSEOF = true;
            }
        }

        /// <summary>
        /// On the last row only RSEOF is set, and CurrentRow and current stay as they were. A loop
        /// of MoveFirst, then work and MoveNext while !RSEOF, therefore visits each row once.
        /// </summary>
        public void MoveNext()
        {
            int rowcount = GetRowCount();
            if (rowcount > 0)
            {
                if (CurrentRow < rowcount - 1)
                {
                    CurrentRow++;
                    PopulateValues();
                }
                else
                {
                    _RSEOF = true;
                }
            }
            else
            {
                _RSBOF = true;
                _RSEOF = true;
            }
        }

        public void MovePrev()
        {
            int rowcount = GetRowCount();
            if (rowcount > 0)
            {
                if (CurrentRow > 0)
                {
                    CurrentRow--;
                    PopulateValues();
                }
                else
                {
                    _RSBOF = true;
                }
            }
            else
            {
                _RSBOF = true;
                _RSEOF = true;
            }
        }

        /// <summary>
        /// With 3 rows and CurrentRow 2, insertAfter makes CurrentRow 3, so the hook appends at
        /// index 3 and Move(3) reads the new row. With no rows, CurrentRow stays 0 either way.
        /// </summary>
        public void InsertNew(bool insertAfter)
        {
            int rowcount = GetRowCount();
            if (insertAfter)
            {
                if (CurrentRow < rowcount)
                    CurrentRow++;
            }
            // Otherwise the new row takes CurrentRow's index, ahead of the current row.
            CallInsertNew();
            Move(CurrentRow);
        }


        public void Edit()
        {
            // Re-reads the stored row into current, replacing any edits that Update has not yet
            // saved.
            Move(CurrentRow);
        }

        public void Update()
        {
            try
            {
                // Errors from the hook are only written to the console, so the caller is not told
                // the row was not saved.
                CallUpdate();
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
        }

        //Beware this will destroy the data stored on the spot
        public void DeleteAll()
        {
            // CurrentRow goes back to 0, but RSBOF, RSEOF and current are left as they were.
            Rows.Clear();
            CurrentRow = 0;
        }

        public void WriteTo(GenericTable table)
        {
            // The target's Rows is rebound to its own backing list without clearing it, then this
            // table's row objects are appended, the same objects and not copies.
            table.Rows = ArrayList.Synchronized(table.UnSyncRows);
            int count = Rows.Count;
            if (count > 0)
            {
                IEnumerator myEnumerator = Rows.GetEnumerator();
                while (myEnumerator.MoveNext())
                    table.Rows.Add(myEnumerator.Current);
            }
        }

        public void Delete()
        {
            // CurrentRow is not adjusted or re-read; after removing the last row it points one
            // past the end until the next Move.
            Rows.RemoveAt(CurrentRow);
        }

        private void PopulateValues()
        {
            // Both flags are cleared on every successful positioning, so the if below always
            // holds.
            _RSBOF = false;
            _RSEOF = false;
            if (!_RSBOF && !_RSEOF)
            {
                CallReadValues();
            }
        }
        //call to add the recordset's current record as a new row; tables whose row type has no reader add none
        virtual protected void CallReadRecord() { }

        private void PopulateArray()
        {
            // BOF and EOF together mean an empty recordset, which MoveFirst must not be called on.
            if (Rset.BOF && Rset.EOF)
                return;
            // Each record is offered to CallReadRecord. The base version adds nothing, so
            // subclasses that do not override it get no rows from Open.
            for (Rset.MoveFirst(); !Rset.EOF; Rset.MoveNext())
                CallReadRecord();
        }

        public DataSet ReturnAsDataSet()
        {
            return m_dSet;
        }

        /// <summary>
        /// Used as the DataSet table name in Open; the subclasses shown override it.
        /// </summary>
        virtual protected string GetTableName()
        {
            string strName = "Generic";
            return (strName);
        }

        public void InitData()
        {
            Rows.Clear();
        }

        public void AddData(Object inData)
        {
            // The new row is appended, but the cursor moves to the first row, not to the added
            // one.
            Rows.Add(inData);
            this.MoveFirst();
        }

        public void SetData(Object inData)
        {
            Rows.Clear();
            // A null argument leaves the table empty, and MoveFirst then sets both RSBOF and
            // RSEOF.
            if (inData != null)
                Rows.Add(inData);
            this.MoveFirst();
        }

        public void SetDataArray(Object[] inArr)
        {
            // Replaces all rows with the array's items in order; a null array gives an empty
            // table.
            Rows.Clear();
            if (inArr != null)
            {
                int count = inArr.Length;
                for (int i = 0; i < count; i++)
                {
                    Rows.Add(inArr[i]);
                }
            }

            this.MoveFirst();
        }



        public DataTable GetAsDataTable()
        {
            CallGetAsDataTable();
            return _dataTable;
        }

        public void SetFromDataTable()
        {
            CallSetFromDataTable();
        }
    }
}
