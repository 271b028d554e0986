/*
 * Result object that cell bindings compare against: it carries a message and a level, with shared
 * static instances for each plain level and equality based on the level alone.
 */
using System;

using System.Windows.Controls;

namespace Modules.Core
{
    /// <summary>
    /// Used as class for binding dependency property InfoCellId in modules
    /// </summary>
    public class CellWarningResult
    {
        /// <summary>
        /// These shared instances are returned by the static properties below;
        /// CellToResultConverter hands back Valid when every rule passes.
        /// </summary>
        protected static CellWarningResult WarningCell = new CellWarningResult() { WarningLevel = CellWarningLevel.Warning };
        protected static CellWarningResult InfoCell = new CellWarningResult() { WarningLevel = CellWarningLevel.Info };
        protected static CellWarningResult HintCell = new CellWarningResult() { WarningLevel = CellWarningLevel.Hint };
        protected static CellWarningResult ValidCell = new CellWarningResult();

        public enum CellWarningLevel
        {
            None,
            Error,
            Warning,
            Info,
            Hint
        }

        public string ErrorMessage;
        public CellWarningLevel WarningLevel;

        public CellWarningResult() : this(string.Empty, CellWarningLevel.None) {}

        public CellWarningResult(string errorMessage, CellWarningLevel warningLevel)
        {
            this.ErrorMessage = errorMessage;
            this.WarningLevel = warningLevel;
        }

        /// <summary>
        /// Only WarningLevel is compared, so a result with any message equals the shared instance
        /// of the same level, e.g. a Warning with text equals CellWarningResult.Warning.
        /// </summary>
        public bool Equals(CellWarningResult obj)
        {
            return obj != null && WarningLevel == obj.WarningLevel;
        }

        public override bool Equals(Object obj)
        {
            return obj != null && obj is CellWarningResult && Equals((CellWarningResult)obj);
        }

        public override int GetHashCode()
        {
            // Hashing the level alone keeps GetHashCode consistent with Equals.
            return WarningLevel.GetHashCode();
        }

        public static CellWarningResult Warning
        {
            get
            {
                return WarningCell;
            }
        }

        public static CellWarningResult Info
        {
            get
            {
                return InfoCell;
            }
        }

        public static CellWarningResult Hint
        {
            get
            {
                return HintCell;
            }
        }

        public static CellWarningResult Valid
        {
            get
            {
                return ValidCell;
            }
        }

        public override string ToString()
        {
            // Yields the message, or empty when it is null, so a bound text shows the validation
            // text.
            return ErrorMessage ?? string.Empty;
        }
    }
}
