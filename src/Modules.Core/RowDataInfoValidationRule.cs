/*
 * Checks a row-level binding group so that every column marked unique in the data set's column
 * info holds a non-empty value that no other row of its table shares. The constructor picks those
 * columns once. Validate then walks each edited row and stops at the first failing column.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Data;
using System.Globalization;

namespace Modules.Core
{
	public class RowDataInfoValidationRule : ValidationRule
	{
		private Dictionary<string, string> columns;
		public Dictionary<string, string> Columns
		{
			get
			{
				return columns;
			}
			set
			{
				columns = value;
			}
		}


		public RowDataInfoValidationRule(DataTable table)
		{
			Dictionary<string, string> myCols = new Dictionary<string, string>();

			foreach (DataColumn col in table.Columns)
			{
				// Only columns whose isUnique info is true are kept, keyed by column name, with
				// their displayName info as the text used in messages.
				bool unique = (bool)DataSetHelper.GetColumnInfo(table.DataSet, table.TableName, col.ColumnName, "isUnique", false);
				if (unique)
				{
					myCols[col.ColumnName] = (string)DataSetHelper.GetColumnInfo(table.DataSet, table.TableName, col.ColumnName, "displayName", col.ColumnName);
				}
			}

			this.columns = myCols;
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// The value must be a BindingGroup whose items are DataRowViews.
			BindingGroup bindingGroup = (BindingGroup)value;

			try
			{
				foreach (DataRowView rowView in bindingGroup.Items)
				{
					DataRow row = rowView.Row;
					foreach (KeyValuePair<string, string> pair in this.Columns)
					{
						ValidationResult result = this.ValidateColumn(pair.Key, pair.Value, row);
						// ValidateColumn returns ValidResult itself on success, so anything else
						// is an error to report.
						if (result != ValidationResult.ValidResult)
							return result;
					}
				}
				return ValidationResult.ValidResult;
			}
			catch
			{
				return new ValidationResult(false, "Nieprawidłowe dane");
			}
		}

		private ValidationResult ValidateColumn(string columnName, string displayName, DataRow row)
		{
			object value = row[columnName];

			if (value != null && value != DBNull.Value && !string.IsNullOrEmpty(value.ToString()))
			{
				// Values become DataTable.Select literals: strings are quoted with inner quotes
				// doubled, so a'b becomes 'a''b', and dates become invariant #...# literals.
				if (value is string)
					value = string.Format("'{0}'", value.ToString().Replace("'", "''"));
				else if (value is DateTime)
					value = string.Format(CultureInfo.InvariantCulture, "#{0}#", value);

				DataRow[] rows = row.Table.Select("[" + columnName + "] = " + Convert.ToString(value, CultureInfo.InvariantCulture));
				// A single match that is this row means the value is unique, while more matches or
				// one other row mean a duplicate.
				if(rows.Length > 1 || (rows.Length == 1 && rows[0] != row))
					return new ValidationResult(false, "Kolumna '" + displayName + "' musi być unikalna.");
			}
			else
				return new ValidationResult(false, "Kolumna " + displayName + " nie może być pusta.");

			return ValidationResult.ValidResult;
		}
	}
}
