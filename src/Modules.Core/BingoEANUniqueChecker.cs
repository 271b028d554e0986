/*
 * Tracks duplicate EAN codes in a table column through UniqueChecker; the all-zero 8- and 13-digit
 * codes become empty, which the checker never records.
 */
using System.Data;

namespace Modules.Core
{
	public class BingoEANUniqueChecker : UniqueChecker<string, string>
	{
		public BingoEANUniqueChecker(DataTable table, string columnName)
			: base(table, columnName, TranslateEAN)
		{

		}

		static string TranslateEAN(string ean)
		{
			if (string.IsNullOrEmpty(ean) || ean == "00000000" || ean == "0000000000000")
				return string.Empty;
			return ean;
		}
	}
}
