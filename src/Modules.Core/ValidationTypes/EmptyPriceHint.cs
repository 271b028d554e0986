/*
 * Flags a bound price that parses to exactly zero, using Message as the error text, while empty
 * and unparsable values pass. Message can be loaded from and saved to an XML message attribute.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Xml.Schema;
using System.Xml;
using System.Globalization;

namespace Modules.Core
{
    public class EmptyPriceHint : ValidationRule, IXmlSerializable
    {
        public string Message { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null || value is DBNull || value.ToString() == string.Empty)
                return ValidationResult.ValidResult;
            
            double number;
            // Parsing uses the current culture. For example, 0 fails, while 12 and text that is
            // not a number pass.
            if (double.TryParse(value.ToString(), out number) && number == 0) 
                return new ValidationResult(false, Message ?? string.Empty);
            return ValidationResult.ValidResult;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader r)
        {
            // The message attribute is optional and, without it, Message keeps its value. A null
            // Message gives an empty error text.
            if (r.GetAttribute("message") != null)
                Message = r.GetAttribute("message");
            r.Read();
        }

        public void WriteXml(System.Xml.XmlWriter w)
        {
            w.WriteAttributeString("message", Message);
        }

        #endregion
    }
}
