/*
 * Validates a bound value against a case-insensitive regular expression held in Pattern, which can
 * come from an XML pattern attribute. Subclasses fix the pattern and override the XML members.
 */
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Schema;
using System.Xml;

namespace Modules.Core
{
	public class PatternValidation : ValidationRule, IXmlSerializable
	{
		string _pattern;
		Regex _regex;

		[XmlAttribute]
		public string Pattern
		{
			get
			{
				return _pattern;
			}
			set
			{
				_pattern = value;
				// The regex is rebuilt on every assignment, so Pattern must be set before Validate
				// runs.
				_regex = new Regex(_pattern, RegexOptions.IgnoreCase);
			}
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// The match is unanchored, so a pattern without ^ and $ passes any text that merely
			// contains a match. A null value fails.
			if (value == null || !_regex.Match(value.ToString()).Success)
				return new System.Windows.Controls.ValidationResult(false, "Wartość nie pasuje do wzorca.");

			return new ValidationResult(true, null);
		}

		#region IXmlSerializable Members

		public virtual XmlSchema GetSchema()
		{
			return null;
		}

		public virtual void ReadXml(XmlReader r)
		{
			Pattern = r.GetAttribute("pattern");
			r.Read();
		}

		public virtual void WriteXml(XmlWriter w)
		{
			w.WriteAttributeString("pattern", Pattern);
		}

		#endregion
	}
}
