/*
 * Represents one cell read from XLSX worksheet XML. The constructor splits the cell reference into
 * column letters and row number. copyInXMLData sets the type from the "t" attribute and keeps the
 * first "v" child's text. The value properties then read that text according to the type, looking
 * up shared-string indices in the owner's commonStrings. copyInXMLData must run before either
 * value property is read.
 */
using System.Xml;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace PrisaBex.NPSimple_XLSX
{
	public class SSCell
	{
		protected NPSimpleSpreadsheet owner;
		protected string rawValue;
		
		public string cellName {get; set;}
		public string cellColumn {get; set;}
		public uint cellRow {get; set;}
		public SSCellTypes cellType {get; set;}
		
		/// <summary>
		/// Takes the leading run of uppercase letters and the digits after it, so "AB12" gives
		/// column "AB" and row 12; lowercase references don't match.
		/// </summary>
		static Regex breaker = new Regex("([A-Z]+)(\\d+)");
		
		public SSCell (string itsCellName, NPSimpleSpreadsheet itsOwner)
		{
			owner = itsOwner;
			cellName = itsCellName;
			cellType = SSCellTypes.SSC_Nothing;
			extractCellColumnFromCellNumber();
		}
		
		/// <summary>
		/// On no match, column and row keep their previous values, and the method still returns
		/// true.
		/// </summary>
		public bool extractCellColumnFromCellNumber()
		{
			Match m = SSCell.breaker.Match(cellName);
			if (m.Success) {
				cellColumn = m.Groups[1].Value;
				cellRow = uint.Parse(m.Groups[2].Value);
			}
			return true;
		}

		public bool copyInXMLData(XmlElement elem)
		{
			// A missing "t" is read as numeric; "b" (boolean) also counts as a number, and any
			// other type code leaves the cell empty.
			XmlAttribute attr = elem.Attributes["t"];
			if (attr != null) {
				if (attr.Value == "s") cellType = SSCellTypes.SSC_IndirectString;
				else if (attr.Value == "str") cellType = SSCellTypes.SSC_LiteralString;
				else if (attr.Value == "n" || attr.Value == "b") cellType = SSCellTypes.SSC_Number;
				else cellType = SSCellTypes.SSC_Nothing;
			} else cellType = SSCellTypes.SSC_Number;

			// A cell element with no children has no value, and neither has one whose children hold
			// no "v", such as a formula without a cached result.
			if (elem.ChildNodes.Count > 0) {
				foreach (XmlNode node in elem.ChildNodes) {
					if (node.Name == "v") {
						rawValue = node.InnerText;
						break;
					}
				}
			} else cellType = SSCellTypes.SSC_Nothing;
			if (rawValue == null) cellType = SSCellTypes.SSC_Nothing;

			return true;
		}
		
		public string valueAsString {
			get {
				switch (cellType) {
					case SSCellTypes.SSC_Nothing:
						return "";
					case SSCellTypes.SSC_IndirectString:
						// rawValue is a zero-based index into the owner's shared string table.
						return owner.commonStrings[int.Parse(rawValue)];
					case SSCellTypes.SSC_Number:
					case SSCellTypes.SSC_LiteralString:
						return rawValue;
					default:
						return "";
				}
			}
		}
		
		public double valueAsFloat {
			get {
				
				switch(cellType) {
					case SSCellTypes.SSC_Nothing:
					case SSCellTypes.SSC_IndirectString:
					case SSCellTypes.SSC_LiteralString:
						return 0.0;
					case SSCellTypes.SSC_Number:
						// Parsed with the invariant culture because the XML stores numbers with a
						// '.' decimal separator whatever the user's locale.
						return double.Parse(rawValue, System.Globalization.CultureInfo.InvariantCulture);
					default:
						return 0.0;
				}
			}
		}
		
	}
}
