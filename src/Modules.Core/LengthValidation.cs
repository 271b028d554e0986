/*
 * Fails a bound value whose text is longer than the configured maximum, which is read from and
 * written to an XML length attribute.
 */
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Globalization;

namespace Modules.Core
{
	public class LengthValidation : ValidationRule, IXmlSerializable
	{
		int _lenght;

		[XmlAttribute]
		public int Lenght
		{
			get
			{
				return _lenght;
			}
			set
			{
				_lenght = value;
			}
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// The limit is inclusive: with Lenght 10 a ten-character value passes and an
			// eleven-character one fails.
			if (value.ToString().Length > Lenght)
				return new ValidationResult(false, "Pole nie może być dłuzsze niż " + Lenght.ToString());
			else
				return new ValidationResult(true, null);
		}


		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(System.Xml.XmlReader r)
		{
			// The length attribute is required, because without it int.Parse receives null and
			// throws.
			Lenght = int.Parse(r.GetAttribute("length"));
			r.Read();
		}

		public void WriteXml(System.Xml.XmlWriter w)
		{
			w.WriteAttributeString("length", Lenght.ToString());
		}

		#endregion
	}
}
