  /*
   * Static helpers over ADO.NET DataSets that describe themselves through two metadata tables:
   * "tablesInfo", with one row per table, and "columnInfo", with one row per column. Column names
   * carry their table name and an underscore as a prefix, and most lookups filter the metadata
   * with DataTable.Select expressions built from that prefix. Other helpers move values between
   * rows and flat object lists, pad or trim text for centering, copy foreign-key constraints
   * between DataSets, and merge or clear tables. Before clearing a table, they first clear the
   * dependent tables whose tablesInfo "foreignTable" names it.
   */
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;
  
  namespace Modules.Core
  {
    public static class DataSetHelper
    {
      /// <summary>
      /// Function that returns the value of a column or a default value
      /// </summary>
      /// <param name="columnName">Name of column</param>
      /// <param name="row">Value of row</param>
      /// <param name="defaultValue">Default value</param>
      /// <returns>Return the value of column if it's not empty,otherwise default value</returns>
      public static object GetValue(string columnName, DataRow row, object defaultValue)
      {
        if (columnName == null)
          throw new ArgumentNullException("columnName");
        if (row == null)
          throw new ArgumentNullException("row");
        
        var value = row[columnName];
        // DBNull.ToString() returns an empty string, so DBNull cells fall back to defaultValue
        // just as empty strings do.
        if (value != null && value.ToString() != string.Empty)
          return value;
        return defaultValue;
      }
  
      /// <summary>
      /// margin1 is the left pad that AddCenter would give the trimmed text, and margin2 is all the
      /// whitespace trimmed from both ends. For example, "  ab" in a field of 7 gives margin1
      /// (7-2)/2=2 and margin2 2, so it counts as centered.
      /// </summary>
      public static bool IsCentered(string line, int fieldLength)
      {
        if (line == null)
          throw new ArgumentNullException("line");
        // Text that fills the field, or all but one character of it, is never treated as centered.
        // For a field of 6, any line of length 5 or more returns false.
        if (line.Length >= fieldLength - 1)
          return false;
        var trimmedLine = line.Trim();
  
        var margin1 = (fieldLength - trimmedLine.Length) / 2;
        var margin2 = line.Length - trimmedLine.Length;
  
        return (Math.Abs(margin1 - margin2) <= 1 || !(Math.Abs(2 * margin1 - margin2) > 1));
      }
  
      public static string RemoveCenter(string line)
      {
        if (line == null)
          throw new ArgumentNullException("line");
        return line.Trim();
      }
  
      /// <summary>
      /// Pads only on the left. "ab" in a field of 7 gets (7-2)/2=2 spaces, giving "  ab", which
      /// IsCentered accepts and RemoveCenter trims back. Math.Max keeps the pad at zero when the
      /// text is longer than the field.
      /// </summary>
      public static string AddCenter(string line, int fieldLength)
      {
        if (line == null)
          throw new ArgumentNullException("line");
        line=line.Trim();
        return new string(' ', Math.Max(0, (fieldLength - line.Length) / 2)) + line;
      }
  
      public static DataTable MergeListsIntoRow(DataTable table, List<IList<object>> list)
      {
        // Works on a copy, so the caller's table is unchanged. The copy must have at least one
        // row, or Rows[0] throws.
        var newTable = table.Copy();
        var dataRow = newTable.Rows[0];
        var numberOfColumns = newTable.Columns.Count;
        int index = 0;
  
        // Values from all the inner lists are written in sequence from column 0. Any value past
        // the last column is dropped silently.
        foreach (var values in list)
          foreach (var item in values)
            if (index < numberOfColumns)
              dataRow[index++] = item;
  
        return newTable;
      }
  
      /// <summary>
      /// Copies values[valuesOffset..valuesOffset+count-1] into row columns starting at rowOffset.
      /// Both ranges must be in bounds.
      /// </summary>
      public static void CopyToRow(DataRow row, int rowOffset, IList<object> values, int valuesOffset, int count)
      {
        for (int i = 0; i < count; i++)
          row[rowOffset + i] = values[valuesOffset + i];
      }
  
      public static void CopyToList(DataRow row, int rowOffset, IList<object> values, int count)
      {
        for (int i = 0; i < count; i++)
          values.Add(row[rowOffset + i]);
      }
  
      /// <summary>
      /// Column names are built with the table prefix, so table "orders" and column "id" read the
      /// cell "orders_id".
      /// </summary>
      public static void CopyToList(DataRow row, string tableName, IList<object> values, params string[] columns)
      {
        foreach (var column in columns)
          values.Add(row[GetColumnName(tableName, column)]);
      }
  
      /// <summary>
      /// Copies from listOffset to the end of the list. With listOffset 2, rowOffset 0 and 5
      /// values, row[0..2] receives values[2..4].
      /// </summary>
      public static void AddListToRow(DataRow row, IList<object> values, int rowOffset, int listOffset)
      {
        int rowIndex = rowOffset;
        for (int i = listOffset; i < values.Count; i++)
          row[rowIndex++] = values[i];
      }
  
      public static void AddRowToList(DataRow row, IList<object> list)
      {
        foreach (var value in row.ItemArray)
          list.Add(value);
      }
  
      public static void AddTableToList(DataTable table, IList<object> list)
      {
        foreach (DataRow row in table.Rows)
          AddRowToList(row, list);
      }
  
      /// <summary>
      /// Flattens every row, in row order, into a single list, then wraps it as the only element.
      /// This matches the shape that MergeListsIntoRow consumes. Two rows of three columns become
      /// one list of six values.
      /// </summary>
      public static List<IList<object>> GetTableIntoOneList(DataTable table)
      {
        var list = new List<object>();
        AddTableToList(table, list);
  
        return new List<IList<object>>(1) { list };
      }
  
      public static string GetColumnName(string tableName, string columnName)
      {
        return tableName + "_" + columnName;
      }
  
      /// <summary>
      /// Returns the text before the first underscore, so "order_line_id" yields "order". A name
      /// with no underscore makes IndexOf return -1, and Substring then throws.
      /// </summary>
      public static string GetTableName(DataRow row)
      {
        var fullName = row["name"].ToString();
        return fullName.Substring(0, fullName.IndexOf('_'));
      }
  
      public static string[] GetColumnNames(string tableName, string[] columnNames)
      {
        var names = new string[columnNames.Length];
        for (int i = 0; i < names.Length; i++)
          names[i] = GetColumnName(tableName, columnNames[i]);
        return names;
      }
  
      /// <summary>
      /// Takes the first metadata row whose "name" matches. If none matches, indexing [0] throws.
      /// Empty or DBNull values return defaultValue.
      /// </summary>
      public static object GetColumnInfo(DataTable dataTable, string columnName, string info, object defaultValue)
      {
        var value = dataTable.Select("name = '" + columnName + "'")[0][info];
        if (value != null && value.ToString() != string.Empty)
          return value;
        return defaultValue;
      }
  
      public static DataRow GetColumnInfo(DataSet dataSet, string tableName, string columnName)
      {
        var colInfos = dataSet.Tables["columnInfo"].Select("name = '" + columnName + "'");
        if (colInfos.Length == 0)
          return null;
        return colInfos[0];
      }
  
      /// <summary>
      /// Looks up the column name as given first, then its prefixed form. For table "orders" and
      /// column "id", "id" is tried before "orders_id". An empty or DBNull value at either step
      /// counts as missing.
      /// </summary>
      public static object GetColumnInfo(DataSet dataSet, string tableName, string columnName, string parameter, object defaultValue)
      {
        var columnInfo = GetColumnInfo(dataSet, tableName, columnName);
        if (columnInfo != null && columnInfo[parameter] != null && columnInfo[parameter].ToString() != string.Empty)
          return columnInfo[parameter];
        columnInfo = GetColumnInfo(dataSet, tableName, GetColumnName(tableName, columnName));
        if (columnInfo != null && columnInfo[parameter] != null && columnInfo[parameter].ToString() != string.Empty)
          return columnInfo[parameter];
        return defaultValue;
      }
  
      /// <summary>
      /// The LIKE filter with the * wildcard keeps the columnInfo rows whose name starts with
      /// tableName plus "_". They are ordered by their "order" value parsed as an int, which throws
      /// if the value is empty or not numeric.
      /// </summary>
      public static IEnumerable<string> GetSortedColumnNames(DataSet dataSet, string tableName)
      {
        Func<DataRow, string> columnNameOf = dataRow => dataRow["name"].ToString();
        Func<DataRow, int> orderOf = dataRow => int.Parse(dataRow["order"].ToString());
  
        return dataSet.Tables["columnInfo"]
                      .Select("name LIKE '" + tableName + "_*' ")
                      .OrderBy(orderOf)
                      .Select(columnNameOf);
      }
  
      /// <summary>
      /// Compares against prefixed names, so the given columns must be prefixed too. The result
      /// follows the metadata order, not the order of the arguments.
      /// </summary>
      public static IEnumerable<string> GetSortedColumnNames(DataSet dataSet, string tableName, params string[] columns)
      {
        return GetSortedColumnNames(dataSet, tableName).Where(c => Array.IndexOf(columns, c) >= 0);
      }
  
      public static DataRow GetTableInfo(DataSet dataSet, string table)
      {
        var tabInfos = dataSet.Tables["tablesInfo"].Select("name = '" + table + "'");
        if (tabInfos.Length == 0)
          return null;
        return tabInfos[0];
      }
  
      /// <summary>
      /// Unboxes the stored value straight to T. The stored type must match exactly: a string cell
      /// read with T = int throws InvalidCastException.
      /// </summary>
      public static T GetTableInfo<T>(DataSet dataSet, string table, string parameter, T defaultValue)
      {
        var tabInfo = GetTableInfo(dataSet, table);
  
        if (tabInfo != null && tabInfo[parameter] != null && tabInfo[parameter].ToString() != string.Empty)
          return (T)tabInfo[parameter];
        return defaultValue;
      }
  
      public static string GetColumnHeader(DataSet dataSet, string tableName, string column)
      {
        // Falls back to the column name itself when no displayName is set.
        return (string)GetColumnInfo(dataSet, tableName, column, "displayName", column);
      }
  
      public static string[] GetColumnHeaders(DataSet dataSet, string tableName, string[] columns)
      {
        var headers = new string[columns.Length];
        for (int i = 0; i < headers.Length; i++)
          headers[i] = GetColumnHeader(dataSet, tableName, columns[i]);
  
        return headers;
      }
  
      /// <summary>
      /// For each source table that also exists in the destination, the rows are imported after the
      /// destination table is optionally emptied. Source tables missing from the destination are
      /// skipped.
      /// </summary>
      public static void MergeDataSets(DataSet source, DataSet destination, bool emptyTable)
      {
        //Copying constraints from destination
        CopyConstraints(destination, source);
  
        //tables
        foreach (DataTable table in source.Tables)
        {
          if (!destination.Tables.Contains(table.TableName))
            continue;
            
          var tableDestination = destination.Tables[table.TableName];
          // Dependent tables are emptied before their parent, so clearing the parent is not
          // blocked by child rows under an enforced foreign key.
          if (emptyTable)
          {
            //clear depend tables
            foreach (var rowTable in destination.Tables["tablesInfo"].Select("foreignTable = '" + table.TableName + "'") )
              destination.Tables[rowTable["name"].ToString()].Rows.Clear();
  
            tableDestination.Clear();
          }
  
          ImportHelper.PerformRenumeration(table, tableDestination); 
  
          //rows
          foreach (DataRow rowSource in table.Rows) {
            // ImportRow copies values and row state into the destination. Columns are matched by
            // name.
            tableDestination.ImportRow(rowSource);
          }
        }
      }
  
      /// <summary>
      /// Keys are prefixed column names and values are display names. A duplicate name makes
      /// Dictionary.Add throw.
      /// </summary>
      public static Dictionary<string, string> GetAllDisplayNames(DataTable columnInfosTable, string tabName)
      {
        var dict= new Dictionary<string, string>();
        foreach (var row in columnInfosTable.Select("name like '" + tabName + "_%'")) {
            dict.Add(row["name"].ToString(),row["displayName"].ToString());
        }
        return dict;
      }
      /// <summary>
      /// Returns null for a null table. Otherwise the rows belong to a new table built by
      /// DataView.ToTable, so changes to them do not reach the source table. Only current rows are
      /// included, which excludes deleted ones.
      /// </summary>
      public static DataRow[] Select(DataTable table, string filter, string sort)
      {
        if (table ==null)
          return null;
        var dataView = new DataView(table)
        {
          RowStateFilter = DataViewRowState.CurrentRows,
          RowFilter = filter, 
          Sort=sort
        };
  
        var dt = dataView.ToTable();
        var dataRows = new DataRow[dt.Rows.Count];
        dt.Rows.CopyTo(dataRows, 0);
        
        return dataRows;
      }
  
      public static void SetConstraints(DataSet myDataSet, string table1, string table2, string column1, string column2)
      {
        // table1.column1 is the parent key and table2.column2 the child. Deletes, updates and
        // accept/reject cascade from the parent to the child.
        var keyRelation = new ForeignKeyConstraint(myDataSet.Tables[table1].Columns[column1],
                                                   myDataSet.Tables[table2].Columns[column2])
        {
          DeleteRule = Rule.Cascade,
          UpdateRule = Rule.Cascade,
          AcceptRejectRule = AcceptRejectRule.Cascade
        };
        myDataSet.Tables[table2].Constraints.Add(keyRelation);
        // Enabling enforcement throws ConstraintException if the existing data already breaks a
        // constraint.
        myDataSet.EnforceConstraints = true;
      }
  
      public static void ClearAllTables(DataSet dataSet)
      {
        // The rows handed to ClearTables come from a copy of tablesInfo. They stay readable while
        // the tables of the DataSet are cleared.
        var tabsInfo = dataSet.Tables["tablesInfo"].Copy();
  
        DataRow[] tabRows = new DataRow[tabsInfo.Rows.Count];
        tabsInfo.Rows.CopyTo(tabRows, 0);
        ClearTables(dataSet, tabRows);
      }
  
      public static void ClearTables(DataSet dataSet, DataRow[] tabsToClear)
      {
        if (dataSet == null)
          throw new ArgumentNullException("dataSet");
  
        // Each entry's dependent tables (those with a matching foreignTable) are emptied first,
        // then the table itself.
        foreach (var tab in tabsToClear)
        {
          var tabName = tab["name"].ToString();
  
          //Clear depended tables
          var table = dataSet.Tables["tablesInfo"].Select("foreignTable = '" + tabName + "'");
          foreach (var row in table)
            dataSet.Tables[row["name"].ToString()].Rows.Clear();
  
          //Clear table
          if (tab["canAddRows"].Equals(true))
            dataSet.Tables[tabName].Rows.Clear();
          else
            foreach (DataRow row in dataSet.Tables[tabName].Rows)
            {
              foreach (DataColumn col in dataSet.Tables[tabName].Columns)
                row[col.ColumnName] = col.DefaultValue;
            }
        }
      }
  
      public static DataTable InitializeTablesToImport(DataSet newDS,DataSet currDS)
      {
        // Builds a summary table, one row per table that exists in currDS and has rows in newDS.
        // ImportRow fills the columns whose names match tablesInfo columns.
        var goodRows = new DataTable();
        goodRows.Columns.Add("name", typeof(string));
        goodRows.Columns.Add("readOnly", typeof(string));
        goodRows.Columns.Add("button", typeof(string));
        goodRows.Columns.Add("badColumns", typeof(string));
        goodRows.Columns.Add("goodColumns", typeof(string));
  
        int index = 0;
        foreach (DataTable tabToImport in newDS.Tables)
          if (currDS.Tables[tabToImport.TableName] != null && newDS.Tables[tabToImport.TableName].Rows.Count>0)
          {
            var infoRows = currDS.Tables["tablesInfo"].Select("name = '" + tabToImport.TableName + "'");
            // The table must have a tablesInfo entry, or [0] throws.
            var infoRow = infoRows[0];
  
            goodRows.ImportRow(infoRow);
  
            // Sorts the current columns by whether the imported table has them and records their
            // display names. If A and B are present and C is missing, goodColumns becomes "A; B; "
            // and badColumns becomes "C; ". The cell starts as DBNull, which concatenates as "".
            foreach (DataColumn col in currDS.Tables[tabToImport.TableName].Columns)
            {
              var rows = currDS.Tables["columnInfo"].Select("name = '" + col.ColumnName + "'");
              if (tabToImport.Columns[col.ColumnName] != null)
                goodRows.Rows[index]["goodColumns"] += rows[0]["displayName"].ToString() + "; ";
              else
                goodRows.Rows[index]["badColumns"] += rows[0]["displayName"].ToString() + "; ";
            }
            // index tracks the row just imported, because goodRows starts empty and gains exactly
            // one row per matching table.
            index++;
          }
  
        return goodRows;
      }
  
      public static DataTable CreateTable(DataSet dataSet, string tableName,string[] names, Type[] types)
      {
        var table = dataSet.Tables.Add(tableName);
        // Pairs names with types only up to the shorter array. Three names and two types create
        // two columns. Adding a table name that already exists throws.
        for (int i = 0; i < Math.Min(names.Length, types.Length); i++)
          table.Columns.Add(DataSetHelper.GetColumnName(tableName, names[i]), types[i]);
        return table;
      }
  
      /// <summary>
      /// Leaves the current value in place when the new value is null, DBNull or an empty string.
      /// </summary>
      public static void SetRowValue(DataRow row, int column, object value)
      {
        if (value != null && value.ToString() != string.Empty)
          row[column] = value;
      }
  
      /// <summary>
      /// Only foreign-key constraints are copied. Every other kind returns false.
      /// </summary>
      public static bool CopyConstraint(DataSet destination, Constraint constraint)
      {
        if (constraint is ForeignKeyConstraint)
          return CopyForeignKeyConstraint(destination, (ForeignKeyConstraint)constraint);
  
        return false;
      }
  
      public static bool CopyForeignKeyConstraint(DataSet destination, ForeignKeyConstraint constraint)
      {
        // Only the first column of a key is considered. The copy is skipped, returning false,
        // unless both tables and both first columns exist in the destination.
        if (constraint == null ||
            !destination.Tables.Contains(constraint.Table.TableName) ||
            !destination.Tables.Contains(constraint.RelatedTable.TableName) ||
            !destination.Tables[constraint.Table.TableName].Columns.Contains(constraint.Columns[0].ColumnName) ||
            !destination.Tables[constraint.RelatedTable.TableName].Columns.Contains(constraint.RelatedColumns[0].ColumnName))
          return false;
  
        var column = destination.Tables[constraint.Table.TableName].Columns[constraint.Columns[0].ColumnName];
        // The related (parent) column comes first and the constrained column second. Delete,
        // update and accept/reject rules are taken from the source constraint.
        var keyRelation = new ForeignKeyConstraint(destination.Tables[constraint.RelatedTable.TableName].Columns[constraint.RelatedColumns[0].ColumnName],
                                                   column)
                      {
                        DeleteRule = constraint.DeleteRule,
                        UpdateRule = constraint.UpdateRule,
                        AcceptRejectRule = constraint.AcceptRejectRule
                      };
        destination.Tables[constraint.Table.TableName].Constraints.Add(keyRelation);
  
        return true;
      }
  
      public static bool CopyUniqueConstraint(DataSet destination, UniqueConstraint constraint)
      {
        if (constraint == null ||
            !destination.Tables.Contains(constraint.Table.TableName) ||
            !destination.Tables[constraint.Table.TableName].Columns.Contains(constraint.Columns[0].ColumnName))
          return false;
  
        var column = destination.Tables[constraint.Table.TableName].Columns[constraint.Columns[0].ColumnName];
        var uniqueConstraint = new UniqueConstraint(column);
        destination.Tables[constraint.Table.TableName].Constraints.Add(uniqueConstraint);
  
        return true;
      }
  
      public static void CopyConstraints(DataSet source, DataSet destination)
      {
        bool enable = false;
        foreach (DataTable table in source.Tables)
          if (destination.Tables.Contains(table.TableName) && table.Constraints.Count > 0)
            foreach (Constraint constraint in table.Constraints)
              if (CopyConstraint(destination, constraint))
                enable = true;
  
        // Enforcement is switched on only when at least one constraint was copied.
        if (enable) destination.EnforceConstraints = true;
      }
  
      public static int GetRecordCount(DataSet dataSet, string tableName)
      {
        // A missing table counts as zero records.
        return dataSet.Tables.Contains(tableName) ? dataSet.Tables[tableName].Rows.Count : 0;
      }
  
      public static DataRow[] GetExportableTables(DataSet dataSet)
      {
        return GetExportableTables(dataSet, true);
      }
  
      public static DataRow[] GetExportableTables(DataSet dataSet, bool filter)
      {
        // Keeps tables flagged canExport with a non-empty button, sorted by button. The filter
        // overload also drops empty tables.
        var exportableTables = dataSet.Tables["tablesInfo"].Select("canExport = 'True' AND button <> ''", "button");
        if (filter)
          exportableTables = FilterNonEmptyTables(dataSet, exportableTables);
        return exportableTables;
      }
  
      public static DataRow[] GetSendableTables(DataSet dataSet)
      {
        // Tables flagged canSend, sorted by "order", keeping only those with rows.
        return FilterNonEmptyTables(dataSet, dataSet.Tables["tablesInfo"].Select("canSend = 'True'", "order"));
      }
  
      public static DataRow[] GetReadableTables(DataSet dataSet)
      {
        // Tables flagged canReadAll, sorted by button, with no empty-table filtering.
        return dataSet.Tables["tablesInfo"].Select("canReadAll = 'True'", "button");
      }
  
      private static DataRow[] FilterNonEmptyTables(DataSet dataSet, DataRow[] tables)
      {
        // Every listed name must be a table in the DataSet. Otherwise Tables[name] is null and
        // reading Rows throws.
        return tables.Where(row => dataSet.Tables[row["name"].ToString()].Rows.Count > 0).ToArray();
      }
    }
  }
