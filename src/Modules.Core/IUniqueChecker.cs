/*
 * Contract for tracking duplicate values in one column, exposing the rows that share a value.
 */
using System.ComponentModel;
using System.Data;

namespace Modules.Core
{
	public interface IUniqueChecker
	{
		BindingList<DataRow> Repeated { get; }
		bool IsEnabled { get; set; }
		void Invalidate();
		bool IsUnique(object value);
		int RepeatCount(object value);
		DataRow GetSearchableRow(DataRow row);
	}
}
