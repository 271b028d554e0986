/*
 * Builds in-memory data sets in which each user table has a tablesInfo row and each column a
 * columnInfo row, so tests can drive helpers that read this metadata. Call Create first, then
 * AddTable, then AddColumn on that table.
 */
using System;
using System.Data;

namespace Modules.Core.Tests
{
    /// <summary>
    /// Builds data sets shaped as POSClient.InitializeDataSet and its xml definition make them
    /// </summary>
    internal static class PosDataSet
    {
        public static DataSet Create()
        {
            DataSet dataSet = new DataSet();

            DataTable tablesInfo = dataSet.Tables.Add("tablesInfo");
            tablesInfo.Columns.Add("name", typeof(string));
            tablesInfo.Columns.Add("canExport", typeof(bool));
            tablesInfo.Columns.Add("canAddRows", typeof(bool));
            tablesInfo.Columns.Add("button", typeof(string));
            tablesInfo.Columns.Add("canSend", typeof(bool));
            tablesInfo.Columns.Add("foreignTable", typeof(string));
            tablesInfo.Columns.Add("order", typeof(int));

            DataTable columnInfo = dataSet.Tables.Add("columnInfo");
            columnInfo.Columns.Add("name");
            columnInfo.Columns.Add("displayName");
            columnInfo.Columns.Add("isUnique", typeof(bool));
            columnInfo.Columns.Add("order", typeof(int));

            return dataSet;
        }

        public static DataTable AddTable(DataSet dataSet, string name, bool canAddRows, string foreignTable)
        {
            // Order is the table count before the add; with the two metadata tables, the first
            // user table gets 2 and the next gets 3.
            dataSet.Tables["tablesInfo"].Rows.Add(name, true, canAddRows, name, true, foreignTable, dataSet.Tables.Count);
            return dataSet.Tables.Add(name);
        }

        public static DataColumn AddColumn(DataTable table, string name, Type type, string displayName, bool isUnique, int order)
        {
            // Tests read these columns back as PLU_id and so on, so they rely on GetColumnName
            // joining table and column with an underscore.
            DataColumn column = table.Columns.Add(DataSetHelper.GetColumnName(table.TableName, name), type);
            table.DataSet.Tables["columnInfo"].Rows.Add(column.ColumnName, displayName, isUnique, order);
            return column;
        }
    }
}
