/*
 * Property-sheet model for a drawing object's label. Visibility, font name, font size, bold and
 * italic appear under "Label". The TPLabel being described is held in represents, which is hidden
 * from the grid. Unlike the object property classes, this one derives from TTPropertyBase, and its
 * constructor sets nothing. Every value therefore starts at its default of false, null or zero
 * until a caller fills it in.
 */
using System.ComponentModel;

namespace PrisaBex
{
    [DefaultPropertyAttribute("labelVisible")]
    public class TTLabelProperties : TTPropertyBase
    {
        bool _labelVisible;

        TPLabel _represents;
        string _fontName;
        float _fontSize;
        bool _isBold;
        bool _isItalic;

        [DisplayName("Label Visible")]
        [DescriptionAttribute("The label for the drawing object is visible.")]
        [Category("Label")]
        public bool labelVisible
        {
            get { return _labelVisible; }
            set { _labelVisible = value; }
        }

        /// <summary>
        /// Hidden from the grid; it links this sheet back to the TPLabel it describes and is null
        /// until assigned.
        /// </summary>
        [BrowsableAttribute(false)]
        public TPLabel represents
        {
            get { return _represents; }
            set { _represents = value; }
        }



        /// <summary>
        /// FontnameStringConverter supplies the font choices the grid offers; the stored value is
        /// just the name string.
        /// </summary>
        [Category("Label")]
        [TypeConverterAttribute(typeof(FontnameStringConverter))]
        [Description("The name of the font used to display the label.")]
        [DisplayName("Font")]
        public string fontName
        {
            get { return _fontName; }
            set { _fontName = value; }
        }

        /// <summary>
        /// There is no range check, so the size stays zero until set, and any value, including a
        /// negative one, is accepted.
        /// </summary>
        [Description("The height of the font used to display the label.")]
        [Category("Label")]
        [DisplayName("Font size")]
        public float fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        [Description("Display the label in Bold.")]
        [Category("Label")]
        [DisplayName("Bold")]
        public bool isBold
        {
            get { return _isBold; }
            set { _isBold = value; }
        }

        [Description("Display the label in Italics.")]
        [Category("Label")]
        [DisplayName("Italic")]
        public bool isItalic
        {
            get { return _isItalic; }
            set { _isItalic = value; }
        }

        public TTLabelProperties()
            : base()
        {

        }
    }
}
