using System.Data;

namespace Modules.Core
{
	public class BingoEANUniqueChecker : UniqueChecker<string, string>
	{
		public BingoEANUniqueChecker(DataTable table, string columnName)
			: base(table, columnName, TranslateName)
		{

		}

		static string TranslateName(string name)
		{
			if (string.IsNullOrEmpty(name) || name == "00000000" || name == "0000000000000")
				return string.Empty;
			return name;
		}
	}
}
