/*
 * Uses a fixed pattern that accepts values such as 23, 8,5 %, zw or --; XML reading only advances
 * the reader.
 */
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace Modules.Core
{
	public class PTUValidation : PatternValidation
	{
		public PTUValidation()
		{
			Pattern = @"^([0-9]{1,2}([.,][0-9]{0,2})?) ?%?$|^zw$|^\-\-?$";
		}

		public override void ReadXml(XmlReader r)
		{
			r.Read();
		}

		public override void WriteXml(XmlWriter w)
		{
		}
	}
}
