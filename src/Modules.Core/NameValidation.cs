/*
 * Accepts text, possibly empty, made only of printable ASCII characters and Polish letters; XML
 * cannot change the pattern.
 */
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace Modules.Core
{
	public class NameValidation : PatternValidation
	{
		public NameValidation()
		{
			Pattern = "^[ -~ąćęłńóśźżĄĆĘŁŃÓŚŹŻ]*$";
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
