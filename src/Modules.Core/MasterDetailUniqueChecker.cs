using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;

namespace Modules.Core
{
    /// <summary>
    /// Watches for several tables for unique column values (may be only equals values) on detail tables.
    /// One of watching tables is master.
    /// Implemented for CycleTable and CurveTable 
    /// between "Value1, Value2..." columns in CurveTable and "Min value, Max value..." columns in CycleTable.
    /// Column on both tables contains type K elements.
    /// </summary>
    /// <typeparam name="K">Source column type for master and deatil tables.</typeparam>
    /// <typeparam name="V">Value type for structurize.</typeparam>
    public class MasterDetailUniqueChecker<K, V> : IUniqueChecker
    {
        #region private        
        /// <summary>
        /// Master table that masterColumnName belongs to.
        /// </summary>
        private DataTable masterTable;

        /// <summary>
        /// Master column with type K.
        /// </summary>
        private string masterColumnName;

        /// <summary>
        /// Primary key in master table.
        /// </summary>
        private string masterTableKey;

        /// <summary>
        /// Translate table between K and V.
        /// </summary>
        private Func<K, V> translator;

        /// <summary>
        /// Detail tables which define unique values.
        /// </summary>
        private List<DataTable> detailTables = new List<DataTable>();
        /// <summary>
        /// Keyed by detail table: detailColumnNames holds the watched column, and detailColumnKeys
        /// holds the column matched against masterTableKey in the master table.
        /// </summary>
        private Dictionary<DataTable, string> detailColumnNames = new Dictionary<DataTable, string>();
        private Dictionary<DataTable, string> detailColumnKeys = new Dictionary<DataTable, string>();

        /// <summary>
        /// Contains all distinct values from all participating tables, also repeated values.
        /// </summary>
        private Dictionary<V, List<DataRow>> distinctValues = new Dictionary<V, List<DataRow>>();

        /// <summary>
        /// Stores the rows from all watching tables, which's columns has no unique values.
        /// </summary>
        private BindingList<DataRow> repeated = new BindingList<DataRow> { RaiseListChangedEvents = true };

        /// <summary>
        /// It's last done row in changin handlers.
        /// </summary>
        private DataRow lastDone = null;
        	
        /// <summary>
        /// Starts false so that the constructor's IsEnabled = true passes the equality guard and
        /// subscribes the handlers.
        /// </summary>
        private bool isEnabled = false;
        #endregion

        #region public
        
        /// <summary>
        /// Rows involved in duplicates, grouped by value. A row appears once for each value it
        /// clashes on.
        /// </summary>
        public BindingList<DataRow> Repeated
        {
            get { return repeated; }
        }

        /// <summary>
        /// Enables or disables watching.
        /// Rows should be added using Tables.Rows.Add(DataRow) enpecially to MasterTable.
        /// Rows cannot be commited browsing by CurrentItemChanged i.e. in Navigation Control.
        /// </summary>
        public bool IsEnabled 
        {
            get 
            { 
                return isEnabled;
            }
            set 
            {
                // This guard keeps handlers from being subscribed twice, which would count every
                // change twice.
                if (isEnabled == value) return;
                isEnabled = value;
                if (isEnabled)
                {
                    // Invalidate to current state of matching synchronization so far as constructor doesn't.
                    this.Invalidate();

                    // Assign event handlers.
                    // Clear all values on clearing the whole table.
                    masterTable.TableCleared += new DataTableClearEventHandler(table_TableCleared);

                    // RowDeleting and RowChanging share one handler that acts only on Delete and
                    // Add actions. Value edits are handled in ColumnChanging.
                    masterTable.RowDeleting += new DataRowChangeEventHandler(table_RowChanging);
                    masterTable.RowChanging += new DataRowChangeEventHandler(table_RowChanging);
                    masterTable.ColumnChanging += new DataColumnChangeEventHandler(table_ColumnChanging);

                    foreach (DataTable table in this.detailTables)
                    {
                        table.TableCleared += new DataTableClearEventHandler(detailTable_TableCleared);
                        table.RowDeleting += new DataRowChangeEventHandler(detailTable_RowChanging);
                        table.RowChanging += new DataRowChangeEventHandler(detailTable_RowChanging);
                        table.ColumnChanging += new DataColumnChangeEventHandler(detailTable_ColumnChanging);
                    }
                }
                else
                {
                    // Removing with a new delegate works because delegates compare by target and
                    // method.
                    masterTable.TableCleared -= new DataTableClearEventHandler(table_TableCleared);
                    masterTable.RowDeleting -= new DataRowChangeEventHandler(table_RowChanging);
                    masterTable.RowChanging -= new DataRowChangeEventHandler(table_RowChanging);
                    masterTable.ColumnChanging -= new DataColumnChangeEventHandler(table_ColumnChanging);
                   
                    foreach (DataTable table in this.detailTables)
                    {
                        table.TableCleared -= new DataTableClearEventHandler(detailTable_TableCleared);
                        table.RowDeleting -= new DataRowChangeEventHandler(detailTable_RowChanging);
                        table.RowChanging -= new DataRowChangeEventHandler(detailTable_RowChanging);
                        table.ColumnChanging -= new DataColumnChangeEventHandler(detailTable_ColumnChanging);
                    }
                }
            }
        }
        #endregion

        #region Constructors 

        /// <summary>
        /// Constructor for TUPosConnection purposes.
        /// </summary>
        public MasterDetailUniqueChecker(
            DataTable masterTable,
            string masterColumnName,
            Func<K, V> translator) : this(masterTable, masterColumnName, translator, string.Empty, new DataTable[0], new string[0], new string[0])
        { }

        /// <summary>
        /// Constructor.
        /// Watches for values in masterTable, masterColumnName and at the same time 
        /// watches for values in detailTables, detailColumnNames.
        /// Rows in the detailTable should have the master row with value = detailColumnKey in the masterTable where masterTableKey = masterColumnKey.
        /// Therefore
        /// row in detailTable with the number of value equals to masterValue + 1 valid for curve table masterValue + 0.5 for cycle table as well as in TUPosConnection.
        /// </summary>
        ///  <param name="masterTable">The master table.</param>
        ///  <param name="masterColumnName">The name of the masterColumnName belongs to masterTable. Masetr feature - that masterColumnName is unique in masterTable rows</param>
        ///  <param name="translator">Mapper from K domain to V domain.</param>
        ///  <param name="masterTableKey">Primary key in master table.</param>
        ///  <param name="detailTables">The detail tables which have columns (name from detailColumnNames) defining unique values also.</param>
        ///  <param name="detailColumnNames">The columns names in the tables from detailTables.</param>
        ///  <param name="detailColumnKeys">The columns names row in the detail table references to.</param>
        ///  
        public MasterDetailUniqueChecker(
            DataTable masterTable,
            string masterColumnName,
            Func<K, V> translator,
            string masterTableKey,
            DataTable[] detailTables,
            string[] detailColumnNames,
            string[] detailColumnKeys)
        {
            this.masterTable = masterTable;
            this.masterColumnName = masterColumnName;
            this.translator = translator;
            this.masterTableKey = masterTableKey;
            // Arrays are paired by index, and entries past the end of the shortest array are
            // ignored.
            for (int i = 0; i < Math.Min(detailTables.Length, Math.Min(detailColumnKeys.Length, detailColumnNames.Length)); i++)
            {
                DataTable table = detailTables[i];
                this.detailTables.Add(table);
                this.detailColumnKeys[table] = detailColumnKeys[i];
                this.detailColumnNames[table] = detailColumnNames[i];
            }
            // The job done.
            IsEnabled = true;
        }
        #endregion

        #region handlers
        /// <summary>
        /// Detail values are recorded against the master row they reference, so a clash between a
        /// detail value and a master value marks the master row.
        /// </summary>
        private void detailTable_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            try
            {
                string name = this.detailColumnNames[e.Column.Table];
                // Detached rows are skipped here and counted when they are added to the table.
                // Setting the same value again does nothing.
                if (e.Column.ColumnName == name && e.Row.RowState != DataRowState.Detached && !e.Row[e.Column].Equals(e.ProposedValue))
                {
                    // Marks the row as already counted, so a following Add for it is not counted
                    // again.
                    this.lastDone = e.Row;
                    if (!(e.Row[e.Column] is DBNull))
                    {
                        // The casts unbox, so the column's stored type must be exactly K. For
                        // example, an int K against a long column throws InvalidCastException.
                        DeleteDetailValue((K)e.Row[e.Column], e.Row);
                    }
                    // A null, DBNull or empty proposed value only removes the old value.
                    if (!(e.ProposedValue is DBNull) && e.ProposedValue != null && e.ProposedValue.ToString() != string.Empty)
                    {
                        AddDetailValue((K)e.ProposedValue, e.Row);
                    }
                }
            }
            catch (RowNotInTableException)
            { }
        }
        
        private void detailTable_RowChanging(object sender, DataRowChangeEventArgs e)
        {
            // For Delete this runs from RowDeleting, before the row is marked deleted, so its
            // current value is still readable.
            string name = this.detailColumnNames[e.Row.Table];
            switch (e.Action)
            {
                case DataRowAction.Delete:
                    if (!(e.Row[name] is DBNull))
                    {
                            DeleteDetailValue((K)e.Row[name], e.Row);
                    }
                    break;
                case DataRowAction.Add:
                    if (!(e.Row[name] is DBNull))
                    {
                        if (e.Row != lastDone)
                        {
                            AddDetailValue((K)e.Row[name], e.Row);
                        }
                    }
                    break;
            }
            // Refreshes bound views after every row event, including events that changed nothing.
            this.repeated.ResetBindings();
        }

        /// <summary>
        /// Clearing any watched table rebuilds everything from the remaining rows.
        /// </summary>
        private void detailTable_TableCleared(object sender, DataTableClearEventArgs e)
        {
            this.Invalidate();
        }
                        
        private void table_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            try
            {
                // Unlike the detail handler, this one also tracks detached master rows. A value
                // set before Rows.Add is counted here, and lastDone keeps the later Add from
                // counting it again.
                if (e.Column.ColumnName == this.masterColumnName && !e.Row[e.Column].Equals(e.ProposedValue))
                {
                    this.lastDone = e.Row;
                    if (!(e.Row[e.Column] is DBNull))
                    {
                        DeleteValue((K)e.Row[e.Column], e.Row);
                    }
                    if (!(e.ProposedValue is DBNull) && e.ProposedValue != null && e.ProposedValue.ToString() != string.Empty)
                    {
                        AddValue((K)e.ProposedValue, e.Row);
                    }
                }
            }
            catch (RowNotInTableException)
            { }
        }

        private void table_TableCleared(object sender, DataTableClearEventArgs e)
        {
            this.Invalidate();
        }

        private void table_RowChanging(object sender, DataRowChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataRowAction.Delete:
                    if (!(e.Row[this.masterColumnName] is DBNull))
                    {
                            DeleteValue((K)e.Row[this.masterColumnName], e.Row);
                    }
                    break;
                case DataRowAction.Add:
                    if (!(e.Row[this.masterColumnName] is DBNull))
                    {
                        // Only the most recent row is remembered, so the skip applies only to the
                        // row whose column changed last.
                        if (e.Row != this.lastDone)
                        {
                            AddValue((K)e.Row[this.masterColumnName], e.Row);
                        }
                    }
                    break;
            }
            this.repeated.ResetBindings();
        }
        #endregion

        #region Methods 
        private void AddValue(K value, DataRow row)
        {
            if (value != null)
            {
                AddValue(this.translator(value), row);
            }
        }

        /// <summary>
        /// distinctValues maps each translated value to the master rows carrying it, with one entry
        /// per occurrence. A row appears several times when its own value and its detail values
        /// translate alike.
        /// </summary>
        private void AddValue(V value, DataRow row)
        {
            // Null or empty translations are not tracked, so they never count as duplicates.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return;
            }
            List<DataRow> existValue = null;
            if (this.distinctValues.TryGetValue(value, out existValue))
            {
                existValue.Add(row);
                if (existValue.Count > 1)
                {
                    // The second occurrence adds both rows to repeated. If both entries are the
                    // same row, it is added only once.
                    if (existValue.Count == 2)
                    {
                        this.repeated.Add(existValue[0]);
                        if (existValue[0] != existValue[1])
                        {
                            this.repeated.Add(existValue[1]);
                        }
                    }
                    else if (existValue.FindAll(a => a == row).Count == 1)
                    {
                        // Later occurrences are inserted right after the previous row for this
                        // value, which keeps duplicates grouped. A row already listed under this
                        // value is not inserted again.
                        this.repeated.Insert(this.repeated.IndexOf(existValue[existValue.Count - 2]) + 1, row);
                    }
                }
            }
            else
            {
                this.distinctValues[value] = new List<DataRow> { row };
            }
        }

        /// <summary>
        /// Finds the row in the master table with value = detailRow[masterColumnKey]
        /// </summary>
        private DataRow FindMasterRow(DataRow detailRow)
        {
            // Detail rows reach their master row through the key column. With no key value there
            // is no master row, and the detail value is not tracked.
            object masterTableKeyValue = detailRow[detailColumnKeys[detailRow.Table]];
            if (masterTableKeyValue != null && !string.IsNullOrEmpty(masterTableKeyValue.ToString()))
            {
                // The key goes into the filter unquoted; for example, key column Id and value 5
                // give "Id = 5". Select omits deleted rows, and the first match is used.
                DataRow[] masterRows = this.masterTable.Select(this.masterTableKey + " = " + masterTableKeyValue.ToString());
                return (masterRows.Length > 0) ? masterRows[0] : null;
            }
            return null;
        }

        private void AddDetailValue(K value, DataRow row)
        {
            if (value != null && value.ToString() != string.Empty && row != null)
            {
                DataRow masterRow = FindMasterRow(row);
                if (masterRow != null)
                {
                    AddValue(value, masterRow);
                }
            }
        }

        private void DeleteDetailValue(K value, DataRow row)
        {
            if (value != null && value.ToString() != string.Empty && row != null)
            {
                DataRow masterRow = FindMasterRow(row);
                if (masterRow != null)
                {
                    DeleteValue(value, masterRow);
                }
            }
        }

        private void DeleteValue(K value, DataRow row)
        {
            if (value != null && value.ToString() != string.Empty)
            {
                DeleteValue(this.translator(value), row);
            }
        }

        /// <summary>
        /// Removes one occurrence of the row and updates repeated to match the remaining count.
        /// </summary>
        private void DeleteValue(V value, DataRow row)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return;
            }

            List<DataRow> existValue = null;
            if (this.distinctValues.TryGetValue(value, out existValue))
            {
                if (existValue.Remove(row))
                {
                    // With the last occurrence gone the value is dropped. A single entry is never
                    // in repeated.
                    if (existValue.Count == 0)
                    {
                        this.distinctValues.Remove(value);
                        return;
                    }

                    // Once down to one entry the value is no longer duplicated, so the remaining
                    // row and this row both leave repeated.
                    if (existValue.Count == 1)
                    {
                        if (existValue[0] != row)
                        {
                            this.repeated.Remove(existValue[0]);
                        }
                        this.repeated.Remove(row);
                        return;
                    }

                    // With two or more entries left, the row leaves repeated only when it no
                    // longer occurs under this value.
                    if (existValue.FindAll(a => a == row).Count == 0)
                    {
                        this.repeated.Remove(row);
                    }
                }
            }
        }

        private int RepeatCount(V value)
        {
            List<DataRow> existValue = null;
            return (this.distinctValues.TryGetValue(value, out existValue)) ? existValue.Count : 0;
        }

        /// <summary>
        /// Rebuilds both structures from the current table contents, skipping deleted rows and
        /// DBNull values. It runs on enable and after a table is cleared, since changes made while
        /// disabled are not tracked.
        /// </summary>
        public void Invalidate()
        {
            distinctValues.Clear();
            this.repeated.Clear();
            foreach (DataRow row in this.masterTable.Rows)
            {
                if (row.RowState != DataRowState.Deleted && !(row[this.masterColumnName] is DBNull))
                {
                    this.AddValue((K)row[this.masterColumnName], row);
                }
            }

            // Detail rows are looked up against the master table directly, so processing them
            // after the master only affects the order of repeated.
            foreach (DataTable table in this.detailTables)
            {
                string name = this.detailColumnNames[table];
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState != DataRowState.Deleted && !(row[name] is DBNull))
                    {
                        AddDetailValue((K)row[name], row);
                    }
                }
            }
        }
                
        /// <summary>
        /// A value is unique when it occurs fewer than two times after translation, so an unseen
        /// value is unique too.
        /// </summary>
        public bool IsUnique(K value)
        {
            return RepeatCount(value) < 2;
        }

        public int RepeatCount(K value)
        {
            return RepeatCount(this.translator(value));
        }
        #endregion

        #region IUniqueChecker
        /// <summary>
        /// The cast unboxes, so the value must be a boxed K. A null value with a value-type K
        /// throws.
        /// </summary>
        public bool IsUnique(object value)
        {
            return IsUnique((K)value);
        }

        public int RepeatCount(object value)
        {
            return RepeatCount((K)value);
        }
        #endregion

        #region IUniqueChecker
        /// <summary>
        /// Tables are compared by name, so a detail table with the master's name is treated as the
        /// master. Detail rows map to their master row, or to null when none matches.
        /// </summary>
        public DataRow GetSearchableRow(DataRow row)
        {
            return (row.Table.TableName == masterTable.TableName)
                ? row
                : FindMasterRow(row);
        }
        #endregion
    }
}
