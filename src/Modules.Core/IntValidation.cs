/*
 * Checks that a bound value is a whole number within an inclusive range, and allows empty input
 * only when IsNullOrEmpty is set. The range and the nullable flag can be loaded from and saved to
 * XML attributes.
 */
using System;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Globalization;

namespace Modules.Core
{
	public class IntValidation : ValidationRule, IXmlSerializable
	{
		/// <summary>
		/// Defaults: the range is 0 to 999999999 inclusive and empty values are rejected.
		/// </summary>
		int _min =0, _max = 999999999;
        bool isNullOrEmpty = false;

		public int MinValue
		{
			get { return _min; }
			set { _min = value; }
		}

		public int MaxValue
		{
			get { return _max; }
			set { _max = value; }
		}

        public bool IsNullOrEmpty
		{
		    get { return isNullOrEmpty; }
		    set { isNullOrEmpty = value; }
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
            // Null, DBNull and any value whose text is empty all count as empty.
            if (value == null || value is DBNull || value.ToString() == string.Empty)
                if (isNullOrEmpty)
                    return ValidationResult.ValidResult;
                else
                    return new ValidationResult(false, "Wartość nie może być pusta");

			int number;
			// Parses with the current culture, so text that is not a valid int fails here,
			// including numbers beyond the int range. Example: -5 parses but fails against the
			// default minimum of 0.
			if (int.TryParse(value.ToString(), out number))
			{
				if (number < MinValue || number > MaxValue)
					return new ValidationResult(false,
						"Wartość nie należy do wyznaczonego przedziału " + MinValue.ToString() + " - " + MaxValue.ToString());
			}
			else
				return new ValidationResult(false, "Wartość nie jest prawidłową liczbą");

			return ValidationResult.ValidResult;
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(System.Xml.XmlReader r)
		{
			// Each attribute is optional and a missing one keeps the current value, while a
			// present but malformed one makes Parse throw.
			if (r.GetAttribute("maxValue") != null)
				MaxValue = int.Parse(r.GetAttribute("maxValue"));
			if (r.GetAttribute("minValue") != null)
				MinValue = int.Parse(r.GetAttribute("minValue"));
            if (r.GetAttribute("nullable") != null)
                IsNullOrEmpty = bool.Parse(r.GetAttribute("nullable"));
			r.Read();
		}

		public void WriteXml(System.Xml.XmlWriter w)
		{
			// All three attributes are always written, so a later ReadXml restores the same
			// settings.
			w.WriteAttributeString("maxValue", MaxValue.ToString());
			w.WriteAttributeString("minValue", MinValue.ToString());
            w.WriteAttributeString("nullable", IsNullOrEmpty.ToString());
		}

		#endregion
	}
}
