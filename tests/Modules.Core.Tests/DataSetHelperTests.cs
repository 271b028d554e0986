/*
 * Tests DataSetHelper on data sets built by PosDataSet, where each table and column is described
 * by rows of tablesInfo and columnInfo. Most tests start from NewShop: a Groups table, and a PLU
 * table whose foreignTable is Groups. Rows are added by position, so their values follow the order
 * in which the columns were added, not their order numbers.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace Modules.Core.Tests
{
    public class DataSetHelperTests
    {
        /// <summary>
        /// PLU columns are added as price, id, name, group, with orders 3, 1, 2, 4. So a row reads
        /// (price, id, name, group), while the sorted names read id, name, price, group.
        /// </summary>
        private static DataSet NewShop(out DataTable groups, out DataTable plu)
        {
            DataSet dataSet = PosDataSet.Create();
            groups = PosDataSet.AddTable(dataSet, "Groups", true, null);
            PosDataSet.AddColumn(groups, "id", typeof(int), "Grupa", true, 1);
            plu = PosDataSet.AddTable(dataSet, "PLU", true, "Groups");
            PosDataSet.AddColumn(plu, "price", typeof(double), "Cena", false, 3);
            PosDataSet.AddColumn(plu, "id", typeof(int), "Numer", true, 1);
            PosDataSet.AddColumn(plu, "name", typeof(string), "Nazwa", true, 2);
            PosDataSet.AddColumn(plu, "group", typeof(int), "Grupa", false, 4);
            DataSetHelper.SetConstraints(dataSet, "Groups", "PLU", "Groups_id", "PLU_group");
            return dataSet;
        }

        [Fact]
        public void ReadsColumnInfoByFullNameThenByTableColumnName()
        {
            DataTable groups, plu;
            DataSet dataSet = NewShop(out groups, out plu);

            // Both the full and the bare column name find the display name, and an unknown column
            // gives the default. GetColumnHeaders is expected to pass an unknown name through
            // unchanged.
            Assert.Equal("Nazwa", DataSetHelper.GetColumnInfo(dataSet, "PLU", "PLU_name", "displayName", "?"));
            Assert.Equal("Nazwa", DataSetHelper.GetColumnInfo(dataSet, "PLU", "name", "displayName", "?"));
            Assert.Equal("?", DataSetHelper.GetColumnInfo(dataSet, "PLU", "vat", "displayName", "?"));
            Assert.Equal(new[] { "Cena", "vat" }, DataSetHelper.GetColumnHeaders(dataSet, "PLU", new[] { "price", "vat" }));
        }

        [Fact]
        public void SortsColumnNamesOfOneTableByOrder()
        {
            DataTable groups, plu;
            DataSet dataSet = NewShop(out groups, out plu);

            Assert.Equal(new[] { "PLU_id", "PLU_name", "PLU_price", "PLU_group" }, DataSetHelper.GetSortedColumnNames(dataSet, "PLU"));
            // Given names out of order, only those names come back, ranked by their orders 1 and
            // 4.
            Assert.Equal(new[] { "PLU_id", "PLU_group" }, DataSetHelper.GetSortedColumnNames(dataSet, "PLU", "PLU_group", "PLU_id"));
        }

        [Fact]
        public void MergeIntoEmptiedTablesClearsDependentTablesAndImportsRows()
        {
            DataTable groups, plu;
            DataSet destination = NewShop(out groups, out plu);
            groups.Rows.Add(1);
            plu.Rows.Add(2.5, 1, "Chleb", 1);

            DataSet source = new DataSet();
            DataTable newGroups = source.Tables.Add("Groups");
            newGroups.Columns.Add("Groups_id", typeof(int));
            newGroups.Rows.Add(7);
            newGroups.Rows.Add(8);

            // With the emptying flag set, Groups holds only the two imported rows. PLU, which
            // depends on Groups, is emptied even though the source has no PLU table.
            DataSetHelper.MergeDataSets(source, destination, true);

            Assert.Empty(plu.Rows);
            Assert.Equal(new object[] { 7, 8 }, groups.Rows.Cast<DataRow>().Select(row => row["Groups_id"]));
        }

        [Fact]
        public void MergeRenumbersClashingUniqueNumbersOnly()
        {
            DataTable groups, plu;
            DataSet destination = NewShop(out groups, out plu);
            groups.Rows.Add(1);
            plu.Rows.Add(2.5, 1, "Chleb", 1);
            plu.Rows.Add(3.0, 2, "Mleko", 1);

            DataSet source = new DataSet();
            source.Tables.Add(plu.Clone());
            source.Tables["PLU"].Rows.Add(4.0, 2, "Mleko", null);
            source.Tables["PLU"].Rows.Add(1.0, 5, "Sok", null);

            DataSetHelper.MergeDataSets(source, destination, false);

            // Imported id 2 clashes and is expected to become 12, while id 5 is kept. Mleko in row
            // 2 shows that the renumbered row is the imported one, appended after the existing
            // rows.
            Assert.Equal(new object[] { 1, 2, 12, 5 }, plu.Rows.Cast<DataRow>().Select(row => row["PLU_id"]));
            Assert.Equal("Mleko", plu.Rows[2]["PLU_name"]);
        }

        [Fact]
        public void ClearTablesEmptiesAddableAndDependentTablesAndResetsTheOthers()
        {
            DataTable groups, plu;
            DataSet dataSet = NewShop(out groups, out plu);
            DataTable header = PosDataSet.AddTable(dataSet, "Header", false, null);
            PosDataSet.AddColumn(header, "line", typeof(string), "Linia", false, 1).DefaultValue = "PARAGON";
            groups.Rows.Add(1);
            plu.Rows.Add(2.5, 1, "Chleb", 1);
            header.Rows.Add("Sklep");

            DataRow[] tablesInfo = dataSet.Tables["tablesInfo"].Select("name IN ('Groups', 'Header')");
            DataSetHelper.ClearTables(dataSet, tablesInfo);

            Assert.Empty(groups.Rows);
            Assert.Empty(plu.Rows);
            // Groups is emptied, and PLU is emptied too as its dependent, though PLU was not
            // passed. Header, which cannot add rows, keeps its one row, with the line reset from
            // Sklep to the column default.
            Assert.Equal("PARAGON", header.Rows[0]["Header_line"]);
        }

        [Fact]
        public void TablesToImportListGoodAndBadColumns()
        {
            DataTable groups, plu;
            DataSet current = NewShop(out groups, out plu);

            DataSet imported = new DataSet();
            DataTable newPlu = imported.Tables.Add("PLU");
            newPlu.Columns.Add("PLU_id", typeof(int));
            newPlu.Columns.Add("PLU_name", typeof(string));
            newPlu.Rows.Add(1, "Chleb");
            imported.Tables.Add("Groups").Columns.Add("Groups_id", typeof(int));
            imported.Tables.Add("Unknown").Rows.Add();

            DataTable tables = DataSetHelper.InitializeTablesToImport(imported, current);

            // Only PLU is listed, because Groups has no rows and Unknown has no match in the
            // current set. goodColumns names the matching columns, and badColumns names the
            // current PLU columns missing from the import, each followed by "; ".
            DataRow row = Assert.Single(tables.Rows.Cast<DataRow>());
            Assert.Equal("PLU", row["name"]);
            Assert.Equal("Numer; Nazwa; ", row["goodColumns"]);
            Assert.Equal("Cena; Grupa; ", row["badColumns"]);
        }

        [Fact]
        public void ExportableAndSendableTablesLeaveOutEmptyTables()
        {
            DataTable groups, plu;
            DataSet dataSet = NewShop(out groups, out plu);
            groups.Rows.Add(1);

            // Only Groups has rows, so the empty PLU is left out; passing false lists both tables.
            Assert.Equal(new[] { "Groups" }, DataSetHelper.GetExportableTables(dataSet).Select(row => row["name"]));
            Assert.Equal(new[] { "Groups" }, DataSetHelper.GetSendableTables(dataSet).Select(row => row["name"]));
            Assert.Equal(2, DataSetHelper.GetExportableTables(dataSet, false).Length);
        }

        [Fact]
        public void CenteredLineIsRecognised()
        {
            // PARAGON padded to width 20 must count as centred, and the bare text must not.
            Assert.True(DataSetHelper.IsCentered(DataSetHelper.AddCenter("PARAGON", 20), 20));
            Assert.False(DataSetHelper.IsCentered("PARAGON", 20));
        }
    }
}
