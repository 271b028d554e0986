/*
 * Keeps a map from each translated value in one DataTable column to the rows holding it, plus a
 * bindable list of the rows whose value is shared. Enabling builds the map from the table and
 * subscribes to its clear, row and column events, which then update the map incrementally.
 * Disabling unsubscribes. The translator turns raw column values of type K into comparison keys of
 * type V, and null or empty keys are never recorded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Modules.Core
{
	public class UniqueChecker<K, V> : IUniqueChecker
	{
		/// <summary>
		/// Each list keeps its rows in the order they were added, and a value is present only while
		/// at least one row holds it.
		/// </summary>
		Dictionary<V, List<DataRow>> distinctValues = new Dictionary<V, List<DataRow>>();
		/// <summary>
		/// Rows of duplicated values, kept so that the rows of each value sit next to each other.
		/// </summary>
		BindingList<DataRow> repeated = new BindingList<DataRow>() { RaiseListChangedEvents = true };
		DataTable table;
		string columnName;
		Func<K, V> translator;
		/// <summary>
		/// The row most recently seen changing the watched column, so that its later Add event is
		/// not counted again.
		/// </summary>
		DataRow lastDone;
		bool isEnabled;

		public BindingList<DataRow> Repeated
		{
			get { return repeated; }
		}

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				if (isEnabled == value)
					return;

				isEnabled = value;

				// Enabling rebuilds from the current table before subscribing, since changes made
				// while disabled were not tracked. Removing handlers with new delegate instances
				// works because delegates compare equal by target and method.
				if (isEnabled)
				{
					Invalidate();

					table.TableCleared += new DataTableClearEventHandler(table_TableCleared);
					table.RowDeleting += new DataRowChangeEventHandler(table_RowChanging);
					table.RowChanging += new DataRowChangeEventHandler(table_RowChanging);
					table.ColumnChanging += new DataColumnChangeEventHandler(table_ColumnChanging);
				}
				else
				{
					table.TableCleared -= new DataTableClearEventHandler(table_TableCleared);
					table.RowDeleting -= new DataRowChangeEventHandler(table_RowChanging);
					table.RowChanging -= new DataRowChangeEventHandler(table_RowChanging);
					table.ColumnChanging -= new DataColumnChangeEventHandler(table_ColumnChanging);
				}
			}
		}

		public UniqueChecker(DataTable table, string columnName, Func<K, V> translator)
		{
			this.table = table;
			this.columnName = columnName;
			this.translator = translator;

			// isEnabled starts false, so this assignment runs the setter and builds the initial
			// map.
			IsEnabled = true;
		}

		void table_ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			try
			{
				// Acts only on the watched column and only when the value really changes. The old
				// value is removed before the new one is added, so a row is never counted under
				// two keys.
				if (e.Column.ColumnName == columnName && !e.Row[e.Column].Equals(e.ProposedValue))
				{
					lastDone = e.Row;
					// Column values must be of type K or the cast throws.
					if (!(e.Row[e.Column] is DBNull)) DeleteValue((K)e.Row[e.Column], e.Row);
					if (!(e.ProposedValue is DBNull) && e.ProposedValue != null && e.ProposedValue.ToString() != string.Empty) AddValue((K)e.ProposedValue, e.Row);
				}
			}
			catch (RowNotInTableException)
			{
			}
		}


		void table_TableCleared(object sender, DataTableClearEventArgs e)
		{
			Invalidate();
		}

		void table_RowChanging(object sender, DataRowChangeEventArgs e)
		{
			// RowDeleting and RowChanging share this handler, so deletions and additions both
			// arrive here, and other actions only refresh the bindings.
			switch (e.Action)
			{
				case DataRowAction.Delete:
					if (!(e.Row[columnName] is DBNull)) DeleteValue((K)e.Row[columnName], e.Row);
					break;
				case DataRowAction.Add:
					// A row whose value was already recorded through ColumnChanging is skipped,
					// and only the last such row is remembered.
					if (!(e.Row[columnName] is DBNull) && e.Row != lastDone)
					{
						AddValue((K)e.Row[columnName], e.Row);
					}
					break;
			}

			// Notifies bound views that the list may have changed.
			repeated.ResetBindings();
		}

		/// <summary>
		/// Even when K and V are the same type, as in the string subclasses, these overloads are
		/// bound when the generic class is compiled, so the K overload always translates before the
		/// V overload records.
		/// </summary>
		void AddValue(K value, DataRow row)
		{
			if (value != null)
				AddValue(translator(value), row);
		}

		void AddValue(V value, DataRow row)
		{
			if (value == null || string.IsNullOrEmpty(value.ToString()))
				return;

			List<DataRow> rows = null;
			if (distinctValues.TryGetValue(value, out rows))
			{
				rows.Add(row);
				if (rows.Count > 1)
				{
					// At the second row both rows join the list, and later rows are inserted right
					// after the previous row of the same value. Example: A and B share X, giving
					// [A, B]; then C with X goes after B, giving [A, B, C].
					if (rows.Count == 2)
					{
						foreach (DataRow existingRow in rows)
							repeated.Add(existingRow);
					}
					else
						repeated.Insert(repeated.IndexOf(rows[rows.Count -2]) + 1, row);
				}
			}
			else
				distinctValues[value] = new List<DataRow> { row };
		}

		void DeleteValue(K value, DataRow row)
		{
			if (value != null && value.ToString() != string.Empty)
				DeleteValue(translator(value), row);
		}

		void DeleteValue(V value, DataRow row)
		{
			if (value == null || string.IsNullOrEmpty(value.ToString()))
				return;

			List<DataRow> rows = null;
			// Nothing happens if the row was not recorded under this value.
			if (distinctValues.TryGetValue(value, out rows) && rows.Remove(row))
			{
				// With one row left the value is no longer duplicated, so the remaining row and
				// the removed one both leave the list. Example: removing B from [A, B] leaves A
				// alone, and both leave the list.
				if (rows.Count == 0)
					distinctValues.Remove(value);
				else if (rows.Count == 1)
				{
					foreach (DataRow existingRow in rows)
						repeated.Remove(existingRow);
					repeated.Remove(row);
				}
				else
					repeated.Remove(row);
			}
		}

		int RepeatCount(V value)
		{
			List<DataRow> rows = null;
			if (!distinctValues.TryGetValue(value, out rows))
				return 0;
			return rows.Count;
		}

		#region IUniqueChecker Members

		/// <summary>
		/// Rebuilds from scratch, skipping deleted rows and DBNull values; it runs on enabling and
		/// after the table is cleared.
		/// </summary>
		public void Invalidate()
		{
			distinctValues.Clear();
			repeated.Clear();
			foreach (DataRow row in table.Rows)
				if (row.RowState != DataRowState.Deleted && !(row[columnName] is DBNull))
					AddValue((K)row[columnName], row);
		}

		/// <summary>
		/// A value held by no row or by a single row counts as unique.
		/// </summary>
		public bool IsUnique(K value)
		{
			 return RepeatCount(value) < 2;
		}


		public int RepeatCount(K value)
		{
			return RepeatCount(translator(value));
		}

		/// <summary>
		/// The object overloads cast to K, so passing another type throws.
		/// </summary>
		public bool IsUnique(object value)
		{
			return IsUnique((K)value);
		}

		public int RepeatCount(object value)
		{
			return RepeatCount((K)value);
		}


		/// <summary>
		/// No mapping is needed here, so the same row is returned.
		/// </summary>
		public DataRow GetSearchableRow(DataRow row)
		{
			return row;
		}

		#endregion
	}
}
