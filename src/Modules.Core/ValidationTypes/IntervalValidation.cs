/*
 * Checks that a bound number, possibly written with a comma, a percent sign or spaces, lies in an
 * inclusive range of doubles set through the maxval and minval XML attributes.
 */
using System;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Globalization;

namespace Modules.Core
{
	public class IntervalValidation : ValidationRule, IXmlSerializable
	{
        double _min;
        double _max;

        [XmlAttribute]
        public double MinValue
        {
            get { return _min; }
            set { _min = value; }
        }

        [XmlAttribute]
        public double MaxValue
        {
            get { return _max; }
            set { _max = value; }
        }


        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double i;
            // Commas become dots, and percent signs and spaces are removed before invariant
            // parsing, so 8,5 % reads as 8.5. On failure TryParse leaves i at 0, so unreadable
            // text is judged as zero.
            double.TryParse(value.ToString().Replace(',','.').Replace("%","").Replace(" ",""), NumberStyles.Float, CultureInfo.InvariantCulture, out i);
                
            // Both bounds are inclusive, and with the unset range of 0 to 0 only zero passes.
            if((i < MinValue)||(i > MaxValue))
                return new ValidationResult(false, 
                    "Wartość nie należy do wyznaczonego przedziału "+MinValue.ToString()+"-"+MaxValue.ToString());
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
            // Both attributes are required, and they are parsed and written with the current
            // culture, unlike the invariant culture used for input.
            MaxValue = Double.Parse(r.GetAttribute("maxval"));
            MinValue = Double.Parse(r.GetAttribute("minval"));
            r.Read();
        }

        public void WriteXml(System.Xml.XmlWriter w)
        {
            w.WriteAttributeString("maxval", MaxValue.ToString());
            w.WriteAttributeString("minval", MinValue.ToString());
        }

        #endregion
    }
}
