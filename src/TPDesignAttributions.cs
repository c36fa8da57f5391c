/*
 * Holds a design's descriptive fields and a specified flag, and moves them between this object and
 * XML. copyIntoXmlElement and copyInXMLData are the matching pair that write the fields as
 * attributes of one element and read them back. saveToSettings wraps that element in a small
 * versioned XML document and stores its text in the application settings, and loadFromSettings
 * parses that text back through copyInXMLData. Fields left empty are not written, so on reading,
 * each absent attribute falls back to the same default the constructor sets.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace PrisaBex
{
	public class TPDesignAttributions : ICloneable
	{
		/// <summary>
		/// Written as the attribute "specified" only when true, and read as false whenever that
		/// attribute is absent.
		/// </summary>
		bool _specified;

		string _userName;
		string _companyName;
		string _designTitle;
		string _designNumber;
		DateTime _designDate;
		string _jobNumber;
		string _jobDescription;
		string _drawingSize;
		string _rev;

		public bool specified
		{
			get { return _specified; }
			set { _specified = value; }
		}
		
		public string userName
		{
			get { return _userName; }
			set { _userName = value; }
		}
		
		public string companyName
		{
			get { return _companyName; }
			set { _companyName = value; }
		}
		
		public string designTitle
		{
			get { return _designTitle; }
			set { _designTitle = value; }
		}
		
		public string designNumber
		{
			get { return _designNumber; }
			set { _designNumber = value; }
		}
		
		public DateTime designDate
		{
			get { return _designDate; }
			set { _designDate = value; }
		}

		public string jobNumber
		{
			get { return _jobNumber; }
			set { _jobNumber = value; }
		}

		public string jobDescripton
		{
			get { return _jobDescription; }
			set { _jobDescription = value; }
		}

		public string drawingSize
		{
			get { return _drawingSize; }
			set { _drawingSize = value; }
		}

		public string rev
		{
			get { return _rev; }
			set { _rev = value; }
		}

		/// <summary>
		/// These are the same defaults copyInXMLData assigns for absent attributes, including the
		/// current time for designDate, and they leave every string non-null as Clone requires.
		/// </summary>
		public TPDesignAttributions()
		{
			//	defaultValues

			specified = false;

			userName = "";
			companyName = "";
			designTitle = "";
			designNumber = "";
			designDate = DateTime.Now;
			jobNumber = "";
			jobDescripton = "";
			drawingSize = "A";
			rev = "";
		}

		/// <summary>
		/// Starts from a memberwise copy and then reassigns each string and the date; Clone is
		/// called on every string field, so a null set through a property makes this throw a
		/// NullReferenceException.
		/// </summary>
		public Object Clone()
		{
			TPDesignAttributions u = (TPDesignAttributions)MemberwiseClone();

			u.userName = (string)this.userName.Clone();
			u.companyName = (string)this.companyName.Clone();
			u.designTitle = (string)this.designTitle.Clone();
			u.designNumber = (string)this.designNumber.Clone();
			u.designDate = new DateTime(this.designDate.Ticks);
			u.jobNumber = (string)this.jobNumber.Clone();
			u.jobDescripton = (string)this.jobDescripton.Clone();
			u.drawingSize = (string)this.drawingSize.Clone();
			u.rev = (string)this.rev.Clone();

			return u;
		}

		//	MARK: settings

		//	when tpDesignInfo file operations occur we often write/load to previous settings.
		//	these two tpDesignInfo calls centralize those file reads/writes.
		public bool loadFromSettings()
		{
			string x = Properties.Settings.Default.lastDesignInfo;

			// An empty setting returns false without parsing; malformed or mismatched text throws
			// instead, so callers must handle both outcomes.
			if (TPDocumentWriter.Empty(x))
				return false;

			byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(x);
			Stream ms = new MemoryStream(byteArray);

			XmlDocument doc = new XmlDocument();

			// With no resolver, the document does not fetch external resources such as DTDs named
			// in the text.
			doc.XmlResolver = null;
			doc.Load(ms);

			XmlNode root = doc.DocumentElement;

			if (root == null || root.Name != "designInformation")
				throw new Exception("Document is not Design Info settings.");

			XmlAttribute att = root.Attributes["version"];

			if (att == null)
				throw new Exception("Verson not found");

			NPVersion ver = new NPVersion();

			// Text that NPVersion.FromString rejects, or a version that Compare ranks above 1.0.0,
			// throws before any field is touched.
			if (ver.FromString(att.Value) == false || ver.Compare(new NPVersion("1.0.0")) > 0)
				throw new Exception("File version too new for this version of prisaBex");

			return copyInXMLData((XmlElement)root);
		}

		public bool saveToSettings()
		{
			XmlDocument doc = new XmlDocument();
			XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);

			// The new document has no element yet, so root is null and InsertBefore with a null
			// reference node appends the declaration as the first child, ahead of the element
			// appended next.
			XmlElement root = doc.DocumentElement;
			doc.InsertBefore(dec, root);

			XmlElement tpdesignInfoElem = doc.CreateElement("designInformation");

			TPDocumentWriter.AddAttributeToElement(doc, tpdesignInfoElem, "version", "1.0.0");

			doc.AppendChild(tpdesignInfoElem);

			copyIntoXmlElement(doc, tpdesignInfoElem);

			MemoryStream ms = new MemoryStream();

			doc.Save(ms);

			// GetBuffer returns the stream's whole internal array, which can be longer than the
			// written data, so only ms.Length bytes are decoded.
			string x = System.Text.Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length);

			Properties.Settings.Default.lastDesignInfo = x;
			// Writes the settings store now; loadFromSettings reads the same lastDesignInfo
			// property back.
			Properties.Settings.Default.Save();

			return true;
		}

		//	MARK: copy
		public virtual void copyIntoXmlElement(XmlDocument doc, XmlElement baseElement)
		{
			//	organize

			if (this.specified)
				TPDocumentWriter.AddAttributeToElement(doc, baseElement, "specified", "y");

			// Each string field follows this rule: written only when non-empty, so a value cleared
			// to "" leaves no attribute and reads back as its default, which for drawingSize is
			// "A" rather than "".
			if (!TPDocumentWriter.Empty(this.userName))
				TPDocumentWriter.AddAttributeToElement(doc, baseElement, "userName", this.userName);

			if (!TPDocumentWriter.Empty(this.companyName))
				TPDocumentWriter.AddAttributeToElement(doc, baseElement, "companyName", this.companyName);

			if (!TPDocumentWriter.Empty(this.designTitle))
				TPDocumentWriter.AddAttributeToElement(doc, baseElement, "designTitle", this.designTitle);

			if (!TPDocumentWriter.Empty(this.designNumber))
				TPDocumentWriter.AddAttributeToElement(doc, baseElement, "designNumber", this.designNumber);

			// The date is always written in the invariant culture's format, which is the format
			// TryParse expects on load, wherever the file is opened.
			TPDocumentWriter.AddAttributeToElement(doc, baseElement, "designDate", designDate.ToString(CultureInfo.InvariantCulture));

			if (!TPDocumentWriter.Empty(this.jobNumber))
				TPDocumentWriter.AddAttributeToElement(doc, baseElement, "jobNumber", this.jobNumber);

			// The attribute key keeps the property's spelling, jobDescripton, and copyInXMLData
			// reads the same key, so both sides must change together.
			if (!TPDocumentWriter.Empty(this.jobDescripton))
				TPDocumentWriter.AddAttributeToElement(doc, baseElement, "jobDescripton", this.jobDescripton);

			if (!TPDocumentWriter.Empty(this.drawingSize))
				TPDocumentWriter.AddAttributeToElement(doc, baseElement, "drawingSize", this.drawingSize);

			// The rev property is stored under the attribute name "revision".
			if (!TPDocumentWriter.Empty(this.rev))
				TPDocumentWriter.AddAttributeToElement(doc, baseElement, "revision", this.rev);
		}

		public virtual bool copyInXMLData(XmlElement elem)
		{
			//	organize

			XmlAttribute att;

			att = elem.Attributes["specified"];

			// The value is lowercased first, so "y" or "Y" sets the flag and any other value
			// clears it.
			if (att != null)
				this.specified = (att.Value.ToLower() == "y" ? true : false);
			else
				this.specified = false;

			att = elem.Attributes["userName"];

			if (att != null)
				this.userName = att.Value;
			else
				this.userName = "";

			att = elem.Attributes["companyName"];

			if (att != null)
				this.companyName = att.Value;
			else
				this.companyName = "";

			att = elem.Attributes["designTitle"];

			if (att != null)
				this.designTitle = att.Value;
			else
				this.designTitle = "";

			att = elem.Attributes["designNumber"];

			if (att != null)
				this.designNumber = att.Value;
			else
				this.designNumber = "";

			att = elem.Attributes["designDate"];

			if (att != null)
			{
				DateTime dt;

				// A present but unparsable date leaves designDate as it was before this call,
				// while an absent attribute resets it to the current time.
				if (DateTime.TryParse(att.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
					this.designDate = dt;
			}
			else
				this.designDate = DateTime.Now;

			att = elem.Attributes["jobNumber"];

			if (att != null)
				this.jobNumber = att.Value;
			else
				this.jobNumber = "";


			att = elem.Attributes["jobDescripton"];

			if (att != null)
				this.jobDescripton = att.Value;
			else
				this.jobDescripton = "";

			att = elem.Attributes["drawingSize"];

			if (att != null)
				this.drawingSize = att.Value;
			else
				this.drawingSize = "A";

			att = elem.Attributes["revision"];

			if (att != null)
				this.rev = att.Value;
			else
				this.rev = "";

			// Always returns true; apart from the date, every field is taken as raw attribute text
			// with no checking.
			return true;
		}
	}
}
