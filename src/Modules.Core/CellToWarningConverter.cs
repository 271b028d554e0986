using System.Collections.Generic;

using System.Windows.Controls;

namespace Modules.Core
{
    /// <summary>
    /// Used as class for binding dependency property InfoCellId in modules
    /// </summary>
    public class CellToWarningConverter : CellToResultConverter
    {
        public CellToWarningConverter(ValidationRule rule) : base(rule) { }

        public CellToWarningConverter(List<ValidationRule> rules) : base(rules) { }

        /// <summary>
        /// A failing rule is reported at Warning level, with the message of the first rule that
        /// fails.
        /// </summary>
        protected override CellWarningResult.CellWarningLevel WarningLevel
        {
            get { return CellWarningResult.CellWarningLevel.Warning; }
        }
    }
}
