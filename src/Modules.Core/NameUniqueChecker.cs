/*
 * Tracks duplicate names in a table column, comparing them upper-cased with every character the
 * regex matches removed, so names differing only in those characters repeat.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;

namespace Modules.Core
{
	public class NameUniqueChecker : UniqueChecker<string, string>
	{
		static Regex regex = new Regex(@"[ -+-:-@\[\]-`]");

		public NameUniqueChecker(DataTable table, string columnName)
			: base(table, columnName, TranslateName)
		{
			
		}

		static string TranslateName(string name)
		{
			return regex.Replace(name.ToUpperInvariant(), "");
		}
	}
}
