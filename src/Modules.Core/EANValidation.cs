/*
 * Validates an EAN-8 or EAN-13 barcode in a WPF binding. Empty input passes and any other length
 * fails. Codes beginning with 2 pass without a check. The rest must pass the weighted check-digit
 * sum. The XML members hold no settings.
 */
using System;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;
using System.Windows;

namespace Modules.Core
{
	public class EANValidation : ValidationRule, IXmlSerializable
	{
		/// <summary>
		/// Weights for the data digits before the check digit: twelve for EAN-13 starting at 1, and
		/// seven for EAN-8 starting at 3.
		/// </summary>
		protected static int[] weights13 = new int[] {1,3,1,3,1,3,1,3,1,3,1,3};
		protected static int[] weights8 = new int[] {3,1,3,1,3,1,3};

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			string barCode = (value == null) ? String.Empty : value.ToString();

			if (barCode.Length == 0)
				return ValidationResult.ValidResult;

			if (barCode.Length != 8 && barCode.Length != 13)
				return new ValidationResult(false, "Kod EAN jest błędnej długości.");

			if (barCode.StartsWith("2"))
				return ValidationResult.ValidResult;

			int checkSum = barCode[barCode.Length - 1] - '0';
			int[] weights = (barCode.Length == 13 ? weights13 : weights8);
			int sum = 0;
			for (int i = 0; i < weights.Length; i++)
				sum += weights[i] * (barCode[i] - '0');

			// Example for EAN-8 96385074: 9*3+6*1+3*3+8*1+5*3+0*1+7*3 = 86, and adding the check
			// digit 4 gives 90, so the code passes.
			if ((sum + checkSum) % 10 == 0)
				return ValidationResult.ValidResult;

			return new ValidationResult(false, "Podany kod EAN jest błędny.");
		}



		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(System.Xml.XmlReader r)
		{
			r.Read();
		}

		public void WriteXml(System.Xml.XmlWriter w)
		{
		}

		#endregion
	}
}
