/*
 * One-way WPF binding converter that runs a list of validation rules on a cell value and turns the
 * outcome into a CellWarningResult; each subclass only picks the warning level reported on
 * failure.
 */
using System;
using System.Collections.Generic;

using System.Globalization;
using System.Windows.Controls;

namespace Modules.Core
{
    public abstract class CellToResultConverter : System.Windows.Data.IValueConverter
    {
        private List<ValidationRule> validationRules;

        protected abstract CellWarningResult.CellWarningLevel WarningLevel { get; }

        public CellToResultConverter(ValidationRule rule) : this(new List<ValidationRule> { rule }) { }

        public CellToResultConverter(List<ValidationRule> rules)
        {
            // The list is stored as given, not copied.
            this.validationRules = rules;
        }

        public virtual object Convert(object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Rules are tried in list order and the first failing one decides the message; an
            // empty list, or every rule passing, yields the shared Valid instance.
            foreach (ValidationRule r in validationRules)
            {
                ValidationResult res = r.Validate(value, culture);
                if (!res.IsValid)
                {
                    return new CellWarningResult((res.ErrorContent != null ? res.ErrorContent.ToString() : string.Empty), WarningLevel);
                }
            }
            return CellWarningResult.Valid;
        }

        public virtual object ConvertBack(object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
