/*
 * Carries a label's font family, size, style and alignment so they can be taken from one
 * TPDwgLabel with pickFromLabel and applied to another with placeIntoLabel.
 */
using System.Drawing;

namespace PrisaBex
{
	public class TPFontCharacteristics
	{
		string _fontFamilyName;
		float _fontSize;
		FontStyle _fontStyle;
		StringAlignment _hAlignment;

		public string fontFamilyName
		{
			get { return _fontFamilyName; }
			set { _fontFamilyName = value; }
		}

		public float fontSize
		{
			get { return _fontSize; }
			set { _fontSize = value; }
		}

		public FontStyle fontStyle
		{
			get { return _fontStyle; }
			set { _fontStyle = value; }
		}

		public StringAlignment alignment
		{
			get { return _hAlignment; }
			set { _hAlignment = value; }
		}

		/// <summary>
		/// The defaults are regular Microsoft Sans Serif at size 12, aligned Near.
		/// </summary>
		public TPFontCharacteristics()
		{
			fontFamilyName = "Microsoft Sans Serif";
			fontSize = 12.0f;
			fontStyle = FontStyle.Regular;
			alignment = StringAlignment.Near;
		}

		public void pickFromLabel(TPDwgLabel label)
		{
			// Clone is called on the family name here and in placeIntoLabel, so the source name
			// must be non-null in both directions.
			fontFamilyName = (string)label.fontFamilyName.Clone();
			fontSize = label.fontSize;
			fontStyle = label.fontStyle;
			alignment = label.alignment;
		}

		public void placeIntoLabel(TPDwgLabel label)
		{
			label.fontFamilyName = (string)fontFamilyName.Clone();
			label.fontSize = fontSize;
			label.fontStyle = fontStyle;
			label.alignment = alignment;
		}
	}
}
