/*
 * Adapts drawing objects to the properties grid. TTObjectProperties holds the fields every object
 * shares and links back to the object being edited. The type converters control how the grid shows
 * and reads values: fitting orientations come from one static fitting, a capacity of 0 is shown as
 * text, a pipe diameter is shown as its size name, and font names come from the system.
 * FittingOrientationConverter keeps its state in a static field, so whoever set it last decides
 * the choices every grid sees.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace PrisaBex
{
    /// <summary>
    /// Base of every object shown in the properties panel.
    /// </summary>
    public class TTPropertyBase
    {
        public TTPropertyBase()
        {
        }
    }

    /// <summary>
    /// The properties every drawing object shares: name, part number and label visibility.
    /// represents links back to the object the grid edits.
    /// </summary>
    public class TTObjectProperties : TTPropertyBase
    {
        [DisplayName("Name")]
        [Description("Name of the object, shown on its label and in the reports.")]
        [Category("General")]
        public string name { get; set; }

        [DisplayName("Part Number")]
        [Description("Part number for purchasing.")]
        [Category("General")]
        public string partNo { get; set; }

        [DisplayName("Label Visible")]
        [Description("The label for the drawing object is visible.")]
        [Category("General")]
        public bool labelVisible { get; set; }

        /// <summary>
        /// Browsable(false) hides this link from the grid, so users edit only name, part number and
        /// label visibility. The constructor leaves it null, so the caller must set it.
        /// </summary>
        [Browsable(false)]
        public TPBaseObject represents { get; set; }

        public TTObjectProperties(string name, bool labelVisible, string partNo)
        {
            this.name = name;
            this.labelVisible = labelVisible;
            this.partNo = partNo;
        }
    }

    /// <summary>
    /// Offers the orientations of the fitting whose property entry was built last.
    /// </summary>
    public class FittingOrientationConverter : EnumConverter
    {
        /// <summary>
        /// One value shared by every instance of this converter. Set it before the grid asks for
        /// standard values, or the grid offers whatever fitting was set earlier.
        /// </summary>
        public static EvteDexFittingObject fittingInfo;

        public FittingOrientationConverter()
            : base(typeof(TPBaseObject.TracOrientations))
        {
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive, so the grid offers a drop-down list only and typed orientations are not
            // accepted.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // With no fitting set, every value of TracOrientations is offered.
            if (fittingInfo == null)
                return base.GetStandardValues(context);
            return new StandardValuesCollection(fittingInfo.orientations);
        }
    }

    /// <summary>
    /// Shows a capacity of 0 as not specified.
    /// </summary>
    public class SupplierCapacityConverter : SingleConverter
    {
        static string NOT_SPECIFIED = "Not specified";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only an exact 0 becomes the text; a value such as 0.001 is still shown as a number.
            if (destinationType == typeof(string) && value is float && (float)value == 0)
                return NOT_SPECIFIED;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            // Blank text and the label itself both read back as 0, so "Not specified" survives a
            // round trip. Any other text goes to SingleConverter's number parsing.
            if (text != null && (text.Trim().Length == 0 || text == NOT_SPECIFIED))
                return 0f;
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Shows a pipe diameter as its standard size name, such as 3/4".
    /// </summary>
    public class PipeSizeConverter2 : SingleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is float)
            {
                // The first standard size whose diameter is exactly equal wins, so a diameter not
                // in the list is shown as an empty string.
                foreach (EvteDexSizeObject size in TracAvailableObjectLists.availableTracObjects.standardPipeSizes)
                    if (size.diameter == (float)value)
                        return size.label;
                return "";
            }
            // There is no ConvertFrom override, so typed text is read as a plain number, not a
            // size name.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Offers the installed font families; any other name may still be typed.
    /// </summary>
    public class FontnameStringConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // GetStandardValuesExclusive keeps StringConverter's default of false, which lets the
            // user type a font that is not installed.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> names = new List<string>();
            // The list is rebuilt from the installed families each time the grid asks.
            foreach (FontFamily family in FontFamily.Families)
                names.Add(family.Name);
            return new StandardValuesCollection(names);
        }
    }
}
