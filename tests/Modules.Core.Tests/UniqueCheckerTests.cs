/*
 * Tests checkers that watch one column and list in Repeated the rows whose values clash. Each test
 * adds, edits or deletes rows and checks that Repeated follows, including after the checker is
 * disabled, enabled or invalidated.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace Modules.Core.Tests
{
    public class UniqueCheckerTests
    {
        private static DataTable NewPluTable()
        {
            DataTable plu = PosDataSet.AddTable(PosDataSet.Create(), "PLU", true, null);
            PosDataSet.AddColumn(plu, "id", typeof(int), "Numer", true, 1);
            PosDataSet.AddColumn(plu, "name", typeof(string), "Nazwa", false, 2);
            PosDataSet.AddColumn(plu, "ean", typeof(string), "EAN", false, 3);
            return plu;
        }

        [Fact]
        public void NameCheckerFindsNamesDifferingInCaseSpacesAndPunctuation()
        {
            DataTable plu = NewPluTable();
            // The checker exists before any row, so rows added later must still be picked up.
            NameUniqueChecker checker = new NameUniqueChecker(plu, "PLU_name");

            DataRow cola = plu.Rows.Add(1, "Coca Cola");
            DataRow colaAgain = plu.Rows.Add(2, "coca-cola!");
            plu.Rows.Add(3, "Fanta");

            // Case, spaces and punctuation are expected not to count, so Coca Cola and coca-cola!
            // clash.
            Assert.Equal(new[] { cola, colaAgain }, checker.Repeated);
            Assert.False(checker.IsUnique("COCACOLA"));
            Assert.Equal(1, checker.RepeatCount("fanta"));

            colaAgain["PLU_name"] = "Sprite";
            Assert.Empty(checker.Repeated);
        }

        [Fact]
        public void DeletingOneOfThreeRepeatsLeavesTheOtherTwo()
        {
            DataTable plu = NewPluTable();
            DataRow first = plu.Rows.Add(1, "Woda");
            DataRow second = plu.Rows.Add(2, "WODA");
            DataRow third = plu.Rows.Add(3, "wo da");
            // Accepting changes first makes Delete mark the row Deleted instead of removing it, so
            // the checker must skip a row still in the table.
            plu.AcceptChanges();
            NameUniqueChecker checker = new NameUniqueChecker(plu, "PLU_name");
            Assert.Equal(3, checker.Repeated.Count);

            second.Delete();

            Assert.Equal(new[] { first, third }, checker.Repeated);

            checker.IsEnabled = false;
            checker.IsEnabled = true;
            Assert.Equal(new[] { first, third }, checker.Repeated);
        }

        [Fact]
        public void BingoEANCheckerIgnoresPlaceholderEANs()
        {
            DataTable plu = NewPluTable();
            BingoEANUniqueChecker checker = new BingoEANUniqueChecker(plu, "PLU_ean");

            // Zero-filled EANs of 8 and 13 digits repeat but are expected to be ignored.
            plu.Rows.Add(1, "A", "00000000");
            plu.Rows.Add(2, "B", "00000000");
            plu.Rows.Add(3, "C", "0000000000000");
            plu.Rows.Add(4, "D", "0000000000000");
            DataRow real = plu.Rows.Add(5, "E", "5901234123457");
            DataRow realAgain = plu.Rows.Add(6, "F", "5901234123457");

            Assert.Equal(new[] { real, realAgain }, checker.Repeated);
        }

        [Fact]
        public void MasterDetailCheckerMarksMasterRowsOfEqualDetailValues()
        {
            DataSet dataSet = PosDataSet.Create();
            DataTable cycles = PosDataSet.AddTable(dataSet, "Cycle", true, null);
            PosDataSet.AddColumn(cycles, "id", typeof(int), "Numer", true, 1);
            PosDataSet.AddColumn(cycles, "value", typeof(int), "Min", false, 2);
            DataTable curves = PosDataSet.AddTable(dataSet, "Curve", true, "Cycle");
            PosDataSet.AddColumn(curves, "cycle", typeof(int), "Cykl", false, 1);
            PosDataSet.AddColumn(curves, "value", typeof(int), "Wartość", false, 2);

            DataRow first = cycles.Rows.Add(1, 10);
            DataRow second = cycles.Rows.Add(2, 20);
            // Curve rows are details, and Curve_value counts as a value of the cycle named in
            // Curve_cycle.
            MasterDetailUniqueChecker<int, int> checker = new MasterDetailUniqueChecker<int, int>(
                cycles, "Cycle_value", value => value, "Cycle_id", new[] { curves }, new[] { "Curve_value" }, new[] { "Curve_cycle" });

            // Cycle 2 now holds 20 and 10, and cycle 1 holds 10, so both masters repeat, in no
            // fixed order. GetSearchableRow maps a detail to its master and a master to itself.
            DataRow curve = curves.Rows.Add(2, 10);

            Assert.Equal(new[] { first, second }, checker.Repeated.OrderBy(row => row["Cycle_id"]));
            Assert.Same(second, checker.GetSearchableRow(curve));
            Assert.Same(first, checker.GetSearchableRow(first));

            // While disabled, the edit to 30 leaves Repeated unchanged. Re-enabling is expected to
            // recompute, giving cycle 1 the value 30 and cycle 2 the values 20 and 10.
            checker.IsEnabled = false;
            first["Cycle_value"] = 30;
            Assert.Equal(2, checker.Repeated.Count);

            checker.IsEnabled = true;
            Assert.Empty(checker.Repeated);

            // The row is filled before it is added. Its value 30 in cycle 2 clashes with cycle 1
            // again.
            DataRow newCurve = curves.NewRow();
            newCurve["Curve_value"] = 30;
            newCurve["Curve_cycle"] = 2;
            curves.Rows.Add(newCurve);
            Assert.Equal(new[] { first, second }, checker.Repeated.OrderBy(row => row["Cycle_id"]));

            // Once changes are accepted, both deletes leave rows marked Deleted, and Invalidate
            // must drop them.
            dataSet.AcceptChanges();
            newCurve.Delete();
            first.Delete();
            checker.Invalidate();
            Assert.Empty(checker.Repeated);
        }
    }
}
