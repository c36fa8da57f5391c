using System;

using System.Windows.Forms;
using System.Drawing;
using System.Xml;

using NP3D;

namespace PrisaBex
{
    /// <summary>
    /// Each pipe and appliance has an optional label object to indicate what it represents.  This class
    /// encompasses that optional label object.  Since it's hard to predict when and how labels will be
    /// needed, the objects/functions are written to handle many contingencies.
    /// 
    /// Part of the problem is that an instance of this object will be present whenever possible so that
    /// the user can customize the label's content and location, yet, only one will be visible at any given
    /// time, obtained from TPDisplayInfoUnit information.
    /// </summary>
	public class TPLabel : ICloneable
	{
        /// <summary>
        /// Specific to having text to indicate an object's properties printed alongside.
        /// </summary>
        public enum LabelParts
        {
            /// <summary>Applicable to an appliance: its user-given name.</summary>
            LP_OwnerName        = 1,
            /// <summary>Applicable to a pipe, specifically the "inventoryID," which
            /// is often abbreviated [ID"xx," where xx is one of a thousand legitimate pipe IDs
            /// and two specifically indicating negative regulators, one per each float regulator mode</summary>
            LP_PipeInventoryID_2nd = 2,
            /// <summary>Applicable to appliances only.  Provides a written indication of what
            /// is represented, if no name was given (consumer, supplier, regulator, et cetera).</summary>
            LP_OwnerKind        = 4,
            /// <summary>Applicable to a pipe, indicates the pipe's length </summary>
            LP_OwnerLength      = 8,
            /// <summary>Applicable to an appliance requiring a specific
            /// gas load (DT7 specific hose is specified, for example).</summary>
            LP_OwnerConsumption = 16,
            /// <summary>Applicable to an appliance requiring an inlet pressure
            /// from its gas supply.  Indicates nominal pressure to be applied.</summary>
            LP_OwnerPressure    = 32,
            /// <summary>Applicable to an appliance with a physical size - where
            /// the diameter is known.</summary>
            LP_OwnerSize        = 64
        }

        /// <summary>Reference to the object to which this label belongs.</summary>
        public TPBaseObject owner { get; set; }
        /// <summary>
        /// The information found on the label will depend on the type of
        /// pipe or appliance from which it originates.
        /// </summary>
        public LabelParts partsToShow { get; set; }
        /// <summary>
        /// When true, will render the label.  Only 1 label can be set to visible.
        /// </summary>
        public bool visible { get; set; }
        /// <summary>
        /// Storage for the furthest reach and conclusion of this label taking up space
        /// on the drawing surface.
        /// </summary>
		public Rectangle outline { get; set; }
        /// <summary>
        /// Specific to anchoring the label with the scaling and perspective of the camera.
        /// The offset is a point in the coordinate space of the object, which scales as the
        /// camera scales.  The label is always snapped to the offset relative to the camera's
        /// perspective point.
        /// </summary>
        public Point3D offsetFromOwner { get; set; }
        /// <summary>
        /// The document design element which it represents.
        /// </summary>
        public TTLabelProperties propertyRepresentation { get; set; }

        /// <summary>
        /// What font family should be used to write this label?
        /// </summary>
        public string fontFamilyName { get; set; }
        /// <summary>
        /// The size of font in target device points.
        /// </summary>
        public float fontSize { get; set; }
        /// <summary>
        /// One of Italic, Bold, or Regular.
        /// </summary>
        public FontStyle fontStyle { get; set; }

        /// <summary>
        /// Basic object initialization.
        /// </summary>
		public TPLabel( TPBaseObject theOwner ) 
		{
            owner = theOwner;
            visible = false;
            // A new label has every part flag on, and the tidbit list decides what actually
            // prints.
            partsToShow = LabelParts.LP_OwnerName | LabelParts.LP_PipeInventoryID_2nd | LabelParts.LP_OwnerKind | LabelParts.LP_OwnerLength |
                LabelParts.LP_OwnerConsumption | LabelParts.LP_OwnerPressure | LabelParts.LP_OwnerSize;
            offsetFromOwner = new Point3D( 0.0f, 0.0f, 0.0f );

            fontFamilyName = "Microsoft Sans Serif";
            fontSize = 12.0f;
            fontStyle = FontStyle.Regular;
		}

        /// <summary>
        /// Copies the visibility and offset
        /// </summary>
        public object Clone()
        {
            // The copy shares owner and propertyRepresentation with the source. The offset point
            // gets its own copy because moveBy changes it in place, which would otherwise move
            // both labels.
            TPLabel cp = (TPLabel)this.MemberwiseClone();
            //memberwise copy yields another reference to the same point object
            cp.offsetFromOwner = (Point3D)this.offsetFromOwner.Clone();
            return cp;
        }

        /// <summary>
        /// Reduce this object's properties to their XML element equivalent.
        /// </summary>
        public void copyIntoXmlElement( XmlDocument doc, XmlElement baseElement ) {
            //the part flags
            if( ( partsToShow & LabelParts.LP_OwnerConsumption ) != 0 ) TPDocumentWriter.AddAttributeToElement( doc, baseElement, "showConsumption", "y" );
            if( ( partsToShow & LabelParts.LP_OwnerKind ) != 0 ) TPDocumentWriter.AddAttributeToElement( doc, baseElement, "showOwnerKind", "y" );
            if( ( partsToShow & LabelParts.LP_OwnerLength ) != 0 ) TPDocumentWriter.AddAttributeToElement( doc, baseElement, "showOwnerLength", "y" );
            if( ( partsToShow & LabelParts.LP_OwnerName ) != 0 ) TPDocumentWriter.AddAttributeToElement( doc, baseElement, "showOwnerName", "y" );
            if( ( partsToShow & LabelParts.LP_PipeInventoryID_2nd ) != 0 ) TPDocumentWriter.AddAttributeToElement( doc, baseElement, "showPipeInventoryIDs", "y" );
            if( ( partsToShow & LabelParts.LP_OwnerPressure ) != 0 ) TPDocumentWriter.AddAttributeToElement( doc, baseElement, "showOwnerPressure", "y" );
            if ((partsToShow & LabelParts.LP_OwnerSize) != 0) TPDocumentWriter.AddAttributeToElement(doc, baseElement, "showSize", "y");
            //the visibility flag
            TPDocumentWriter.AddAttributeToElement( doc, baseElement, "visible", visible ? "y" : "n" );
            //the outline
            XmlElement outlineElement = doc.CreateElement( "outline" );
            // Bottom and Right are Top+Height and Left+Width, which copyInXMLData turns back into
            // a size.
            TPDocumentWriter.AddAttributeToElement( doc, outlineElement, "top", outline.Top.ToString() );
            TPDocumentWriter.AddAttributeToElement( doc, outlineElement, "left", outline.Left.ToString() );
            TPDocumentWriter.AddAttributeToElement( doc, outlineElement, "bottom", outline.Bottom.ToString() );
            TPDocumentWriter.AddAttributeToElement( doc, outlineElement, "right", outline.Right.ToString() );
            baseElement.AppendChild( outlineElement );
            //the offset point
            offsetFromOwner.createXmlElement( doc, baseElement, "offsetPt" );
            //the label font
            TPDocumentWriter.AddFontElement(doc, baseElement, "labelFont", fontFamilyName, fontSize, fontStyle);
        }
        /// <summary>
        /// Recompose reduced definition back into an instance of this object.
        /// </summary>
        public bool copyInXMLData( XmlElement elem ) {
            XmlAttribute attr;
            //part flags
            partsToShow = 0;
            attr = elem.Attributes[ "showConsumption" ];
            if( attr != null && attr.Value == "y" ) partsToShow |= LabelParts.LP_OwnerConsumption;
            attr = elem.Attributes["showOwnerKind"];
            if( attr != null && attr.Value == "y" ) partsToShow |= LabelParts.LP_OwnerKind;
            attr = elem.Attributes["showOwnerLength"];
            if( attr != null && attr.Value == "y" ) partsToShow |= LabelParts.LP_OwnerLength;
            attr = elem.Attributes["showPipeInventoryIDs"];
            if( attr != null && attr.Value == "y" ) partsToShow |= LabelParts.LP_PipeInventoryID_2nd;
            attr = elem.Attributes["showOwnerName"];
            if( attr != null && attr.Value == "y" ) partsToShow |= LabelParts.LP_OwnerName;
            attr = elem.Attributes["showOwnerPressure"];
            if( attr != null && attr.Value == "y" ) partsToShow |= LabelParts.LP_OwnerPressure;
            attr = elem.Attributes["showSize"];
            // A missing showSize turns LP_OwnerSize on only for documents whose version compares
            // at or below PRE_LABELPARTS_OWNER. In newer documents a missing showSize leaves it
            // off, like every other flag.
            if (attr != null && attr.Value == "y") partsToShow |= LabelParts.LP_OwnerSize;
            else if( attr == null && owner.doc.dwgVersion.Compare( new NPVersion( PrisaBexDocument.PRE_LABELPARTS_OWNER ) ) <= 0 )
                partsToShow |= LabelParts.LP_OwnerSize;
            //visibility flag
            attr = elem.Attributes[ "visible" ];
            // A missing visible attribute leaves the current visibility unchanged.
            if( attr != null ) visible = ( attr.Value == "y" );
            //the outline
            XmlElement outlineElem = (XmlElement)elem.SelectSingleNode( "outline" );
            int outTop, outLeft, outBottom, outRight;
            // The outline is stored as edges and rebuilt as position plus size. For example, left
            // 10 and right 110 give width 100. When the outline element is present, all four
            // attributes must be there as integers, otherwise Int32.Parse throws.
            if( outlineElem != null ) {
                attr = outlineElem.Attributes[ "top" ];
                outTop = Int32.Parse( attr.Value );
                attr = outlineElem.Attributes[ "left" ];
                outLeft = Int32.Parse( attr.Value );
                attr = outlineElem.Attributes[ "bottom" ];
                outBottom = Int32.Parse( attr.Value );
                attr = outlineElem.Attributes[ "right" ];
                outRight = Int32.Parse( attr.Value );
                outline = new Rectangle( outLeft, outTop, outRight - outLeft, outBottom - outTop );
            } else
                outline = new Rectangle();
            //the offset point
            offsetFromOwner = new Point3D( 0.0f, 0.0f, 0.0f );
            // The offset is reset to the origin first, so a missing offsetPt element loads as zero
            // rather than keeping the previous offset.
            XmlElement offsetElem = (XmlElement)elem.SelectSingleNode( "offsetPt" );
            if( offsetElem != null ) offsetFromOwner.copyInXMLData( offsetElem );

            //label font
            XmlElement fontElem = (XmlElement)elem.SelectSingleNode("labelFont");
            if (fontElem != null)
            {
                string fontName;
                float fontSize;
                FontStyle fontStyle;

                // A labelFont element that fails to parse returns false and keeps the current
                // font. Flags, visibility, outline and offset have already been replaced by then.
                // A missing labelFont keeps the current font and still returns true.
                if (TPDocumentWriter.copyInXMLData(fontElem, out fontName, out fontSize, out fontStyle))
                {
                    this.fontFamilyName = fontName;
                    this.fontSize = fontSize;
                    this.fontStyle = fontStyle;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This is where the label is written on the screen - directly over the owner's
        /// physical location... plus its offset.
        /// </summary>
        private Point drawLocation( Camera c ) {
            Point3D ownerPt = owner.labelLocus();
            ownerPt.x = ownerPt.x + offsetFromOwner.x;
            ownerPt.y = ownerPt.y + offsetFromOwner.y;
            ownerPt.z = ownerPt.z + offsetFromOwner.z;
            return c.point2DFromPoint3D( ownerPt ).asPoint;
        }

        /// <summary>
        /// Construct the text that will be written on the screen.
        /// </summary>
        private string composeText( TPDisplayInfoUnit labelDefaults ) {
            string labelContent = "";
            bool prependDiamSlash = false;

            // A label type with no display defaults shows no text.
            if( labelDefaults == null ) return labelContent;

            // Lines appear in the order of labelDefaults.tidbits. Each added piece ends in "\r\n",
            // which the join below and the final trim depend on.
            foreach( TPDisplayInfoUnit.TPDisplayTidbit tdt in labelDefaults.tidbits ) {
                switch (tdt) {
                    case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Name:
                        if (owner.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)
                        {
                            // Pipes ignore LP_OwnerName and LP_PipeInventoryID_2nd here. The name
                            // is shown if present, otherwise the inventory ID, otherwise nothing.
                            if (!TPDocumentWriter.Empty(owner.name)) labelContent += owner.name + "\r\n";
                            else if (!TPDocumentWriter.Empty(((TPPipeObject)(owner)).inventoryID)) labelContent += ((TPPipeObject)(owner)).inventoryID + "\r\n";
                        }
                        else
                        {
                            //name will always be present if it's there and we want to - name or pipe inventory ID
                            if (!TPDocumentWriter.Empty(owner.name) && ((this.partsToShow & LabelParts.LP_OwnerName) != 0)) labelContent += owner.name + "\r\n";
                            //and we only want this if we've asked for it and there's no name to write instead
                            else if ((this.partsToShow & LabelParts.LP_OwnerKind) != 0) labelContent += owner.objectKindForLabel() + "\r\n";
                        }
                        break;
                    case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_SourceType:
                        // The gas-type line is skipped for an owner with no document. Any source
                        // kind other than natural gas prints as propane.
                        if (owner.doc != null)
                        {
                            if (owner.doc.docOptions.sourceKind == GasSource.GS_NaturalGas)
                                labelContent += "Natural Gas\r\n";
                            else
                                labelContent += "Propane\r\n";
                        }
                        break;
                    case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PipeMaterialFull:
                        labelContent += owner.objectKindForLabel() + "\r\n";
                        break;
                    case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PipeMaterialAbbrev:
                        if (owner.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)
                        {
                            EvteDexObject tpObj;
                            // Nothing is added when the pipe's identifier is not in the available
                            // pipe list.
                            if (TracAvailableObjectLists.availableTracObjects.pipeByIdentifier.TryGetValue(((TPPipeObject)(owner)).pipeIdentifier, out tpObj))
                                labelContent += tpObj.BOMLegend + "\r\n";
                        }
                        break;
                    case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PartNo:
                        if (!TPDocumentWriter.Empty(owner.partNo)) labelContent += owner.partNo + "\r\n";
                        break;
                    case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Diameter:
                        if (owner.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)
                        {
                            // Set only for pipes, so a regulator's placeholder line is never
                            // joined to a length.
                            prependDiamSlash = true;
                            //owner is a pipe
                            labelContent += ((TPPipeObject)(owner)).diameterForLabel + "\r\n";
                        }
                        // regulators get a placeholder instead of a diameter
                        else if (owner.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance &&
                                ((TPApplianceObject)(owner)).appClass == TPApplianceObject.ApplianceClass.AC_Regulator)
                            labelContent += "**port size based on part no.**" + "\r\n";
                        break;
                    case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Length:
                        if (owner.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)
                        {
                            // This runs only when a Diameter tidbit came earlier in the list. The
                            // diameter line's trailing "\r\n" is swapped for ", " so both share
                            // one line. For example "D\r\n" followed by length 25 gives "D, 25
                            // ft\r\n". If Length comes before Diameter in the tidbit order, the
                            // two stay on separate lines.
                            if (prependDiamSlash)
                            {
                                //we have to remove the "\r\n" from the end of the label text
                                labelContent = labelContent.Substring(0, labelContent.Length - 2) + ", ";
                            }
                            
                            labelContent = labelContent + ((TPPipeObject)(owner)).length.ToString() + " ft\r\n";
                        }
                        break;
                    case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Pressure:
                        if (owner.doc != null && owner.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance)
                        {
                            TPApplianceObject appO = (TPApplianceObject)(owner);
                            switch (appO.appClass)
                            {
                                case TPApplianceObject.ApplianceClass.AC_SupplierOnly:
                                    // The substitution markers are expanded by the document.
                                    // Appliance classes other than supplier-only and the two
                                    // regulator classes get no pressure line.
                                    labelContent = labelContent + owner.doc.parseAndProcessSubstitutions("&supply\r\n");
                                    break;
                                case TPApplianceObject.ApplianceClass.AC_Regulator:
                                case TPApplianceObject.ApplianceClass.AC_UserSetRegulator:
                                    labelContent = labelContent + owner.doc.parseAndProcessSubstitutions("&regpress\r\n");
                                    break;
                            }
                        }
                        break;
                    case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_MBTULoad:
                        //handled two ways, since regulators use consumption but supplies (and other unrelated appliances) use workingLoad
                        //for these values
                        bool gotMBTU = false;
                        // Consumer-only appliances always print consumption, even when it is zero.
                        // Every other owner prints workingLoad only when it is non-zero.
                        if (owner.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance)
                        {
                            TPApplianceObject appliance = (TPApplianceObject)(owner);

                            if (appliance.appClass == TPApplianceObject.ApplianceClass.AC_ConsumerOnly)
                            {
                                labelContent = labelContent + appliance.consumption.ToString() + " MBTU\r\n";
                                gotMBTU = true;
                            }
                        }

                        if (!gotMBTU && owner.workingLoad != 0.0f)
                            labelContent = labelContent + owner.workingLoad.ToString() + " MBTU\r\n";

                        break;
                } //end switch( tidbit )
            } //end foreach( tidbit )

            //some things like length and tolerance that must be inserted in a certain order
            //make that difficult to pull from the document element in some instances and have
            //a sensible order to the parts of the label.  That is why these routines do it.
            //Since they always end in a newline, we want to take that off before returning.
            if (labelContent.Length >= 2 && labelContent.Substring(labelContent.Length - 2, 2).Equals("\r\n"))
                labelContent = labelContent.Substring(0, labelContent.Length - 2);
            
            return labelContent;
        }

        /// <summary>
        /// Draw this label at its assignee's location.
        /// </summary>
        public void drawMe( Graphics g, Camera c, bool printing ) {
            TPDisplayInfoUnit labelDefaults = null;
            if( owner.doc != null )
                owner.doc.displayDefaults.unitsByType.TryGetValue( owner.labelType, out labelDefaults );

            // A label still at 12 points, the constructor default, takes the per-type
            // labelFontSize from the display defaults. Any other stored size is used as set, so an
            // explicit choice of 12 also yields the type default.
            float printFontSize = ( labelDefaults != null && this.fontSize == 12.0f ) ?
                labelDefaults.labelFontSize : fontSize;
            
            //do paint text
            Color labelColor = Color.Black;
            // Printing always uses black. On screen, the selection highlight takes precedence over
            // the resize-error colour.
            if( owner.labelSelected && !printing )
                labelColor = owner.doc.highLightColor;
            else if( owner.hasResizeError && !printing )
                labelColor = owner.doc.errorColor;

            printFontSize *= TPDrawingSurface.fontScaling;
            // The drawn size is the chosen size times fontScaling, times displayScaling at the
            // offset, times 15. For example, 12 with fontScaling 1 and displayScaling 0.1 draws at
            // 12 × 0.1 × 15 = 18. calcOutlineAtCamera uses the same product.
            using( Brush labelBrush = new SolidBrush( labelColor ) )
            using( Font labelFont = new Font( this.fontFamilyName, printFontSize * c.displayScaling( offsetFromOwner ) * 15.0f, this.fontStyle ) )
                g.DrawString( composeText( labelDefaults ), labelFont, labelBrush, drawLocation( c ) );
        }

        /// <summary>
        /// Draw a selection rectangle if the owner is selected.
        /// </summary>
        public void drawIfSelected( Graphics g, Camera c ) {
            // This draws the cached outline, so it shows the size from the last
            // calcOutlineAtCamera call.
            if( !owner.labelSelected ) return;

            Pen hlPen = new Pen( owner.doc.highLightColor );
            hlPen.Width = 2.0f;
            g.DrawRectangle( hlPen, outline );
            hlPen.Dispose();
        }
        
        /// <summary>
        /// Calculates the rectangular bounding screen space for this label.
        /// </summary>
        public void calcOutlineAtCamera( Camera c ) {
			float printFontSize;

            //find out what size the font should be scaled to
            TPDisplayInfo di;
            TPDisplayInfoUnit labelDefaults = null;
            if( owner.doc != null )
                di = owner.doc.displayDefaults;
            else {
                // Without a document, a fresh default TPDisplayInfo supplies the per-type font
                // size and tidbit list.
                di = new TPDisplayInfo();
                di.generateDefaultInfo();
            }
            di.unitsByType.TryGetValue( owner.labelType, out labelDefaults );

            // This must pick the size the same way drawMe does, or the measured outline will not
            // match the drawn text and hit testing will miss.
            printFontSize = ( labelDefaults != null && this.fontSize == 12.0f ) ?
                labelDefaults.labelFontSize : fontSize;
			Point projectMe = drawLocation( c );
            //use h,&w->outline...
            printFontSize *= TPDrawingSurface.fontScaling; 

			Font measureFont = new Font( this.fontFamilyName, printFontSize * c.displayScaling( offsetFromOwner ) * 15.0f, this.fontStyle );
			Size textSize = TextRenderer.MeasureText( composeText( labelDefaults ), measureFont );
			measureFont.Dispose();
			// The outline's top-left is the projected draw location and its size is the measured
			// text. onObject, intersect and drawIfSelected all rely on this cached rectangle.
			outline = new Rectangle( projectMe, textSize );
        }

        /// <summary>
        /// Returns which part of this label is present at the given mouse location.
        /// </summary>
        public HitPoints onObject( Point mousePt, Camera c ) {
            // The test uses the outline from the last calcOutlineAtCamera, and the camera argument
            // is not used. A stale outline gives stale hits.
            return ( outline.Contains( mousePt ) ) ? HitPoints.label : HitPoints.none;
        }

        public bool intersect( Rectangle trackRectangle, Camera c ) {
            return ( outline.IntersectsWith( trackRectangle ) );
        }

        /// <summary>
        /// Moves this label by the indicated offset.
        /// </summary>
        public void moveBy( Point3D offset, Camera c ) {
            offsetFromOwner.x += offset.x;
            offsetFromOwner.y += offset.y;
            offsetFromOwner.z += offset.z;
            // The outline is recomputed so hit testing follows the moved label straight away.
            calcOutlineAtCamera( c );
        }
        
        /// <summary>
        /// Data conversion, this label will represent its design element.
        /// </summary>
        public TTPropertyBase generatePropertyRepresentation( bool save ) {
            TTLabelProperties labelProps = new TTLabelProperties();

            labelProps.represents = this;
            labelProps.labelVisible = visible;
            labelProps.fontName = fontFamilyName;
            labelProps.fontSize = fontSize;
            labelProps.isBold = ( fontStyle & FontStyle.Bold ) == 0 ? false : true;
            labelProps.isItalic = ( fontStyle & FontStyle.Italic ) == 0 ? false : true;

            // updateFromPropertyRepresentation reads propertyRepresentation. It therefore needs an
            // earlier call with save true, or an assignment to that property.
            if( save )
                this.propertyRepresentation = labelProps;
            return labelProps;
        }

        /// <summary>
        /// Set our render properties to the ones provided by this label's design element
        /// and record that element.
        /// </summary>
        public bool updateFromPropertyRepresentation() {
            visible = propertyRepresentation.labelVisible;
            // Making the label visible also selects it, and hiding it deselects it.
            owner.labelSelected = visible;

            //storage for label font characteristics
            float fontSize = propertyRepresentation.fontSize;
            //one of the few static ranges in EvteDex
            if (fontSize < 1.0f) fontSize = 1.0f; //min label font size
            if (fontSize > 150.0f) fontSize = 150.0f; //max label font size

            // The clamped value is written back into the property object, so the panel shows what
            // is used. For example, 200 becomes 150 and 0.5 becomes 1.
            this.fontSize = propertyRepresentation.fontSize = fontSize;
            fontFamilyName = propertyRepresentation.fontName;

            // Only the Bold and Italic bits are changed. Any other FontStyle bits already set are
            // kept.
            if( propertyRepresentation.isBold ) this.fontStyle |= FontStyle.Bold; else this.fontStyle &= ~FontStyle.Bold;
            if( propertyRepresentation.isItalic ) this.fontStyle |= FontStyle.Italic; else this.fontStyle &= ~FontStyle.Italic;

            // This always returns false.
            return false;
        }
    }
}
