  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Reflection;
  using System.Windows.Controls;
  using log4net;
  
  namespace Modules.Core
  {
    public static class ImportHelper
    {
      private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  
      public static void ImportData(POSClient client, DataSet source, System.Collections.ArrayList tablesToImport, bool checkValid)
      {
        if (client == null)
          throw new ArgumentNullException("client");
        if (source == null)
          throw new ArgumentNullException("source");
  
        var destinationDataSet = client.dataSet;
        DataSetHelper.CopyConstraints(client.dataSet, source);
  
        foreach (string name in tablesToImport)
        {
          Log.InfoFormat("Importing table: {0}",name);
          var table = source.Tables[name];
          if (destinationDataSet.Tables[table.TableName] != null)
            ImportTable(client, table, table.TableName, checkValid);
  
          foreach (var row in destinationDataSet.Tables["tablesInfo"].Select("foreignTable = '" + name + "'"))
          {
            if (source.Tables[row["name"].ToString()] != null)
            {
              Log.InfoFormat("Importing dependent table: {0}", row["name"].ToString());
              table = source.Tables[row["name"].ToString()];
              ImportTable(client, table, table.TableName, checkValid);
            }
          }
        }
      }
  
      private static void ImportTable(POSClient client, DataTable tab, string tabName, bool checkValid)
      {
        var destinationDataSet = client.dataSet;
        var destinationTables = destinationDataSet.Tables["tablesInfo"].Copy();
  
        bool ok = false;
        foreach (DataColumn col in tab.Columns)
          if (destinationDataSet.Tables[tab.TableName].Columns[col.ColumnName] != null)
            ok = true;
        if (ok)
        {
          var tabRows = destinationTables.Select("name = '" + tab.TableName + "' AND canAddRows<>'true'");
          bool canAdd = true;
          if (tabRows.Length != 0)
            canAdd = false;
  
          ImportTable(client, tab, tabName, checkValid, canAdd);
        }
      }
  
      private static void GetMaxValues(DataTable table, Dictionary<string, int> cols)
      {
        var colQueryArray = new string[cols.Keys.Count];
        cols.Keys.CopyTo(colQueryArray,0);
        foreach (DataRow row in table.Rows)
        {
          foreach (var col in colQueryArray)
          {
            var thisVal = row[col];
            if (thisVal != null && !thisVal.Equals(System.DBNull.Value) && !string.IsNullOrEmpty(thisVal.ToString()))
            {
              var newVal = Convert.ToInt32(thisVal);
              if (newVal > cols[col])
                cols[col] = AdjustRenumeratorValue(newVal);
            }
          }
        }
      }
  
      private static Dictionary<string, int> GetRenumeratorValues(DataTable source, DataTable destination)
      {
        var renumberedColumns = new Dictionary<string,int>();
        foreach (DataColumn col in destination.Columns)
        {
          if (source.Columns.Contains(col.ColumnName))
          {
            if ((bool)DataSetHelper.GetColumnInfo(destination.DataSet, destination.TableName, col.ColumnName, "isUnique", false) && !col.DataType.Equals(typeof(string)))
            {
              renumberedColumns[col.ColumnName] = 0;
            }
          }
        }
  
        GetMaxValues(source, renumberedColumns);
        GetMaxValues(destination, renumberedColumns);
  
        return renumberedColumns;
      }
  
      private static int AdjustRenumeratorValue(int value)
      {
        int adj = 1;
        while (value > 0)
        {
          adj *= 10;
          value = value / 10;
        }
        return adj;
      }
  
      public static int PerformRenumeration(DataTable source, DataTable destination)
      {
        var renumberedColumns = GetRenumeratorValues(source, destination);
        if (renumberedColumns.Count == 0)
          return 0;
        int num = 0;
  
        foreach (DataRow row in source.Rows)
        {
          foreach (var col in renumberedColumns)
          {
            var thisColumn = row[col.Key];
            if (thisColumn != null && !thisColumn.Equals(DBNull.Value))
            {
              var queryForThisColumn = col.Key + " = " + row[col.Key];
              DataRow[] destRows = destination.Select(queryForThisColumn);
              if (destRows.Length != 0)
              {
                row[col.Key] = Convert.ToInt32(row[col.Key]) + col.Value;
                num++;
              }
            }
          }
        }
        return num;
      }
  
      private static void ImportTable(POSClient client,DataTable tab, string tabName,  bool checkValid, bool canAddRows)
      {
        var destinationTable = client.dataSet.Tables[tabName];
        if (canAddRows)
        {
          int numRenum = PerformRenumeration(tab, destinationTable);
          Log.DebugFormat("Renumerated {0}", numRenum);
        }
  
        int newRowCount = 0;
  
        //table
        foreach (DataRow row in tab.Rows)
        {
          DataRow newRow = destinationTable.NewRow();
          bool isValidRow = true;
  
          //row and columns
          foreach (DataColumn col in destinationTable.Columns)
          {
            if (tab.Columns.Contains(col.ColumnName))
            {
              var value = ConvertValue(destinationTable.Columns[col.ColumnName], row[col.ColumnName]);
              
              if (checkValid)
              {
                //check validation of new row
                foreach (ValidationRule vrule in client.validationRules[col.ColumnName])
                {
                  if (!vrule.Validate(value, null).IsValid)
                  {
                    if (vrule is LengthValidation && value.GetType().Equals(typeof(string)))
                      value = value.ToString().Substring(0, ((LengthValidation)vrule).Lenght);
                    else
                      isValidRow = false;
                  }
                }
              }
  
              if (value.ToString() != "" & isValidRow)
                newRow[col.ColumnName] = value;
            }
          }
  
          // is valid import used when all new row was pass throw validators
          try
          {
            if (isValidRow && client.ImportRow(newRow, tabName))
            {
              ImportRow(canAddRows, destinationTable, newRow, newRowCount);
              newRowCount++;
            }
          }
          catch (System.Exception ex)
          {
            Log.Error("Error inserting row.",ex);
          }
        }
      }
  
      private static void ImportRow(bool canAddRows,DataTable table,DataRow newRow,int i)
      {
        if (canAddRows)
          table.Rows.Add(newRow);
        else
        {
          foreach (DataColumn col in table.Columns)
          {
            if (table.Rows.Count < i + 1)
              return;
  
            table.Rows[i][col.ColumnName] = newRow[col.ColumnName];
          }
        }
      } 
  
      private static object ConvertValue(DataColumn column, object value)
      {
        var type = column.DataType;
        object val = "";
        if (value != null && value.ToString() != "")
        {
          try
          {
            if (type == typeof(bool))
            {
              var s = value.ToString();
              if (s == "1")
                return true;
              if (s == "0")
                return false;
            }
            val = Convert.ChangeType(value, type);
          }
          catch (Exception ex)
          {
            Log.Error("Error converting type. ",ex);
          }
        }
        return val;
      }
  
    }
  }
