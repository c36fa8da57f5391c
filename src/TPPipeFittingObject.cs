/*
 * Models a pipe fitting drawn as a row of part images laid end to end along a world-space centre
 * line anchored at leftCenterLine. calculateParts looks the fitting up in the available-fitting
 * catalogue by identifier, picks one JointPart per outlet (or a single part), loads each part's
 * image and totals the required connections. createConnectionPoints, drawMe and
 * calcOutlineAtCamera then walk those parts in order from the anchor, applying the reorientation
 * flags, to place connectors, paint images and compute the screen outline. Drawing and outline
 * code read parts and partDescriptions at the same index. Property edits call calculateParts and
 * then createConnectionPoints, and XML save and load keep part names so a loaded document keeps
 * its own part list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Media;
using NP3D;
using PrisaBex.Properties;

namespace PrisaBex
{
	//
	// class TPPipeFittingObject
	//
	class TPPipeFittingObject : TPBaseObject
	{
		/// <summary>
		/// Flag set tested bitwise against FlipVert, FlipHorz, Rot90 and Rot180; TO_Normal is
		/// treated as no reorientation, and several flags may be set at once.
		/// </summary>
		public TracOrientations reorientation;

		// same sort of thing that pipe uses; the location of a point
		//	halfway down the outside of the d shaped sheath of pipe

		NP3D.Point3D _leftCenterLine;
		/// <summary>
		/// Anchor for every layout pass: connector placement, drawing and outline each start from a
		/// clone of it, so only moveBy and loading change the stored point.
		/// </summary>
		public NP3D.Point3D leftCenterLine
		{
			get { return _leftCenterLine; }
			set { _leftCenterLine = value; }
		}

		// parts that make up this fitting

		List<Image> _parts;
		/// <summary>
		/// Images loaded from the application resources, one per entry in partDescriptions, in
		/// left-to-right order.
		/// </summary>
		public List<Image> parts
		{ get { return _parts; } set { _parts = value; } }

		List<JointPart> _partDescriptions;
		/// <summary>
		/// Catalogue part descriptions chosen by calculateParts or restored by name from a
		/// document; their image rectangles, scales and centre-line offsets drive all layout maths.
		/// </summary>
		public List<JointPart> partDescriptions
		{ get { return _partDescriptions; } set { _partDescriptions = value; } }

		/// <summary>
		/// Key into the catalogue's pipeFittingByIdentifier table; the value "manifold" also
		/// changes the required connection count and the property dialog used.
		/// </summary>
		string _identifier;
		public string identifier { get { return _identifier; } set { _identifier = value; } }

		/// <summary>
		/// For multi-part fittings, the number of parts calculateParts builds; a value of 1 forces
		/// the single-part form.
		/// </summary>
		int _numOutlets;
		public int numOutlets { get { return _numOutlets; } set { _numOutlets = value; } }

		/// <summary>
		/// Copied from the catalogue entry each time calculateParts runs.
		/// </summary>
		bool _firstConnMustBeConsumer;
		public bool firstConnMustBeConsumer
		{ get { return _firstConnMustBeConsumer; } set { _firstConnMustBeConsumer = value; } }

		//
		// TPPipeFittingObject::TPPipeFittingObject (creator)
		//
		public TPPipeFittingObject (PrisaBexDocument ownerDoc)
			: base(ownerDoc)
		{
			// Defaults describe a four-outlet straight fitting with no reorientation; the part
			// lists stay empty until calculateParts or copyInXMLData fills them.
			objectType = EvteDexTypes.TPT_PipeFitting;

			parts = new List<Image> ();
			partDescriptions = new List<JointPart> ();
			identifier = "straightFitting";
			numOutlets = 4;
			firstConnMustBeConsumer = false;
			reorientation = TracOrientations.TO_Normal;
		}

		//
		// TPPipeFittingObject::clone
		//
		public override object Clone ()
		{
			// The copy gets its own lists, so adding or removing parts on it leaves this object's
			// lists alone; the Image objects themselves are shared, while part descriptions are
			// cloned.
			TPPipeFittingObject newObj = (TPPipeFittingObject)base.Clone ();
			newObj.leftCenterLine = (Point3D)leftCenterLine.Clone ();
			newObj.parts = new List<Image> ();
			foreach (Image img in parts)
				newObj.parts.Add (img);
			newObj.partDescriptions = new List<JointPart> ();
			foreach (JointPart part in partDescriptions)
				newObj.partDescriptions.Add ((JointPart)part.Clone ());
			newObj.identifier = (string)identifier.Clone ();
			return newObj;
		}

		//
		// TPPipeFittingObject::copyIntoXmlElement
		//
		public override void copyIntoXmlElement (XmlDocument doc,
			                                        XmlElement baseElement)
		{
			// Base attributes are written first; the fitting adds the centre line, part names and
			// its own attributes to the same element.
			base.copyIntoXmlElement (doc, baseElement);
			leftCenterLine.createXmlElement (doc, baseElement,
				"leftCenterLine");
			// Only part names are stored, and the element is left out entirely when there are no
			// parts; loading resolves the names back through the catalogue.
			if (partDescriptions.Count > 0) {
				XmlElement partList = doc.CreateElement ("partDescriptions");
				foreach (JointPart part in partDescriptions) {
					XmlElement xmlPart = doc.CreateElement ("partDescription");
					TPDocumentWriter.AddAttributeToElement (doc, xmlPart,
						"name", part.identifier);
					partList.AppendChild (xmlPart);
				}
				baseElement.AppendChild (partList);
			}
			TPDocumentWriter.AddAttributeToElement (doc, baseElement,
				"fittingType", identifier);
			TPDocumentWriter.AddAttributeToElement (doc, baseElement,
				"outletCount", numOutlets.ToString ());
			TPDocumentWriter.AddAttributeToElement (doc, baseElement,
				"firstIsConsumer", 
				(firstConnMustBeConsumer == true) ? "y" : "n");
			// Writes set flags as a comma list, e.g. FlipHorz plus Rot90 gives "flipHorz,rot90";
			// the trailing comma is stripped, and if no known flag is set the attribute is not
			// written.
			if (reorientation != TracOrientations.TO_Normal) {
				StringBuilder sb = new StringBuilder (100);
				if ((reorientation & TracOrientations.TO_FlipVert) != 0)
					sb.Append ("flipVert,");
				if ((reorientation & TracOrientations.TO_FlipHorz) != 0)
					sb.Append ("flipHorz,");
				if ((reorientation & TracOrientations.TO_Rot90) != 0)
					sb.Append ("rot90,");
				if ((reorientation & TracOrientations.TO_Rot180) != 0)
					sb.Append ("rot180,");
				if (sb.Length > 0) {
					sb.Remove (sb.Length - 1, 1);
					TPDocumentWriter.AddAttributeToElement (doc, baseElement,
						"reorientation", sb.ToString ());
				}
			}
		}

		//
		// TPPipeFittingObject::copyInXmlData
		//
		public override bool copyInXMLData (XmlElement element)
		{
			// Both lists are emptied before anything is read, so a load that returns false or
			// throws leaves no parts from earlier state.
			parts.Clear ();
			partDescriptions.Clear ();
			if (!base.copyInXMLData (element))
				return false;
			Dictionary<string, JointPart> partsByName = 
				TracAvailableObjectLists.availableTracObjects.jointPartByName;
			JointPart part;
			// get the centerline
			XmlElement xmlLeftCenterLine = (XmlElement)element.
				SelectSingleNode ("leftCenterLine");
			// A fresh point is created to receive the saved coordinates, so the loaded fitting
			// does not share a point with anything else.
			leftCenterLine = new Point3D (0, 0, 0);
			leftCenterLine.copyInXMLData (xmlLeftCenterLine);
			// get the fitting type (before we moved to textTypeIdentifiers)
			//..it's either a new identifier or a legend
			XmlAttribute typeAttribute = element.Attributes ["fittingType"];
			if (typeAttribute != null)
				identifier = typeAttribute.Value;
			else {
				// Older documents carry a "kind" legend instead of fittingType: "Joint" is renamed
				// "Straight Fitting" and "Cross Joint" becomes "Joint", then the legend is looked
				// up in pipeFittingByKind to get the identifier; a missing or unknown kind throws.
				typeAttribute = element.Attributes ["kind"];
				if (typeAttribute != null) {
					string kind = typeAttribute.Value;
					if (kind == "Joint")
						kind = "Straight Fitting";
					else if (kind == "Cross Joint")
						kind = "Joint";
					EvteDexFittingObject base_fitting;
					if (TracAvailableObjectLists.availableTracObjects.
						    pipeFittingByKind.TryGetValue (kind,
							    out base_fitting))
						identifier = base_fitting.identifier;
					else
						throw new Exception (".prisaBex document error.");
				}
				else
					throw new Exception (".prisaBex document error.");
			}
			// get the rest of fitting properties..
			typeAttribute = element.Attributes ["outletCount"];
			// Absent attributes keep the constructor defaults; a non-numeric outletCount makes
			// int.Parse throw.
			if (typeAttribute != null)
				numOutlets = int.Parse (typeAttribute.Value);
			typeAttribute = element.Attributes ["firstIsConsumer"];
			if (typeAttribute != null)
				firstConnMustBeConsumer = (typeAttribute.Value == "y");
			// Reset first so flags are built only from the document; tokens are matched exactly
			// and unknown ones are ignored, e.g. "flipVert,rot180" sets two flags.
			reorientation = TracOrientations.TO_Normal;
			typeAttribute = element.Attributes ["reorientation"];
			if (typeAttribute != null) {
				char[] comma = { ',' };
				string[] directions = typeAttribute.Value.Split (comma);
				foreach (string dir in directions) {
					if (dir == "flipVert")
						reorientation |= TracOrientations.TO_FlipVert;
					if (dir == "flipHorz")
						reorientation |= TracOrientations.TO_FlipHorz;
					if (dir == "rot90")
						reorientation |= TracOrientations.TO_Rot90;
					if (dir == "rot180")
						reorientation |= TracOrientations.TO_Rot180;
				}
			}
			// gather the parts there were at the time the document was
			//	created..(this allows us to change parts list later)
			XmlNode partList = element.SelectSingleNode ("partDescriptions");
			// Parts come from the stored names rather than from calculateParts, so the catalogue's
			// recipe can change without altering saved fittings; any name not in the catalogue
			// throws. Without this element no parts or images are loaded.
			if (partList != null) {
				foreach (XmlElement xmlPart in partList.ChildNodes) {
					string partName = xmlPart.Attributes ["name"].Value;
					if (partsByName.TryGetValue (partName, out part))
						partDescriptions.Add (part);
					else
						throw new Exception (".prisaBex document error.");
				}
				// account for the right number if manifolds are used
				if (requiredConnections == 0)
					requiredConnections = (uint)connectionPoints.Count;
				if (identifier == "manifold")
					requiredConnections -= 1;
				// Resource names are the part's image file name without folder or extension, e.g.
				// "parts/tee.png" becomes "tee"; a missing resource throws rather than leaving the
				// two lists out of step.
				foreach (JointPart jPart in partDescriptions) {
					string imageName =
					                  Path.GetFileNameWithoutExtension (jPart.imageName);
					Image img =
					           (Image)Resources.ResourceManager.GetObject (imageName);
					if (img != null)
						this.parts.Add (img);
					else
						throw new Exception (".prisaBex document error.");
				}
			}
			return true;
		}

		//
		//	TPPipeFittingObject::dwgObjectTypename
		//
		public override string dwgObjectTypename ()
		{
			return "joint";
		}

		// 
		// TPPipeFittingObject::createConnectionPoints
		//
		//		returns 'true' if the connection points are 
		//		created, false otherwise..
		//
		public override bool createConnectionPoints ()
		{
			// Returns false without touching existing connectors while the object is incomplete;
			// otherwise old connectors are discarded and rebuilt from each part's potential
			// connections.
			if (objectIsComplete == false)
				return false;
			// reset out current idea of what's out there for connections
			// then build connection points..we'll base this on the 
			//	centerline of the joint contents..
			resetConnectionPoints ();
			Point3D leftCtrLine = (Point3D)leftCenterLine.Clone ();
			// save the top point of the first one to measure against
			bool first = true;
			// Scaled width of the first part; every connector is shifted left by half of it,
			// matching drawMe, which centres every image on the first part's width.
			float firstHFC = 0F;
			foreach (JointPart part in partDescriptions) {
				foreach (PotentialConnection potential in part.connectionPoints) {
					// calculate user unit sizes..
					float width = part.imageRect.endPt.x -
					               part.imageRect.startPt.x;
					float height = part.imageRect.endPt.y -
					                part.imageRect.startPt.y;
					// Image units become world units through part.scale * 10 * scale; the same
					// factor scales the oriented local point below.
					float scaledWidth = width * part.scale * 10 * scale;
					float scaledHeight = height * part.scale * 10 * scale;
					// shift according to the part's centerline height
					Point3D connPoint = (Point3D)potential.connPoint.Clone ();
					float ctrLineFromBottom = 
						part.centerLineOffset * part.scale * 10 * scale;
					Point3D pt = (Point3D)leftCtrLine.Clone ();
					// Each branch maps the potential connection from image coordinates to
					// coordinates about the part's centre line. FlipVert is tested first, so it
					// overrides any rotation. Unflipped example with height 40 and
					// centerLineOffset 15: y 40 becomes 40 - 25 = 15, while under FlipVert it
					// becomes -40 - (15 - 40) = -15. FlipHorz alone takes the plain branch and
					// only matters inside the Rot90 case.
					if ((reorientation & TracOrientations.TO_FlipVert) != 0)
						connPoint.y = -connPoint.y - 
						(part.centerLineOffset - height);
					else if ((reorientation & TracOrientations.TO_Rot90) != 0 &&
					          (reorientation & TracOrientations.TO_Rot180) != 0) {
						float temp;
						temp = connPoint.y - part.centerLineOffset;
						connPoint.y = connPoint.x - height / 2 - 
							(height - part.centerLineOffset) / 4;
						connPoint.x = -temp + width / 2;
					} else if ((reorientation & TracOrientations.TO_Rot90) != 0) {
						float temp = connPoint.y - (height
							- part.centerLineOffset);
						connPoint.y = -connPoint.x + width / 2;
						if ((reorientation & TracOrientations.TO_FlipHorz) != 0)
							connPoint.x = -temp + width / 2;
						else
							connPoint.x = temp + width / 2;
					} else if ((reorientation & TracOrientations.TO_Rot180) != 0) {
						// A half turn mirrors both axes: y about the centre line, and x about the
						// part width, so x 10 in a 60-wide part becomes 50.
						float temp = connPoint.y - part.centerLineOffset;
						connPoint.y = -temp;
						connPoint.x = -(connPoint.x - width);
					}
					else
						connPoint.y -= (height - part.centerLineOffset);
					// adjust for first & last
					if (first)
						firstHFC = scaledWidth;
					// adjust this to the right point; drawMe centres every part on the first
					// part's width, so the connectors do too
					pt.x -= firstHFC / 2;
					pt.x += connPoint.x * part.scale * 10 * scale;
					pt.y += connPoint.y * part.scale * 10 * scale;
					pt.z += connPoint.z * part.scale * 10 * scale;
					TPConnectionPoint connector = addConnectionPoint (
						                               new TPConnectionPoint (this,
                            pt, potential.type, potential.side));
					// Keeps the oriented, unscaled local position alongside the world point.
					connector.relativeToOwner = connPoint;
					first = false;
				}
				// set up for the next part..
				if ((reorientation & TracOrientations.TO_Rot90) != 0)
					leftCtrLine.y -= (part.imageRect.endPt.x - 
						part.imageRect.startPt.x - 2) * part.scale * 10 * scale;
				else
					leftCtrLine.x += (part.imageRect.endPt.x -
						part.imageRect.startPt.x - 2) * part.scale * 10 * scale;
			}
			return true;
		}

		//
		// TPPipeFittingObject::resetConnectionPointsTomatchReality
		//
		public void resetConnectionPointsToMatchReality (
			TPConnectionPoint consumerPoint)
		{
			// Unlinked connectors become input/output; linked ones become suppliers except
			// consumerPoint, which becomes the consumer. A null consumerPoint makes every linked
			// connector a supplier.
			foreach (TPConnectionPoint tcp in connectionPoints) {
				if (tcp.linkedTo == null)
					tcp.type = TPConnectionPoint.ConnectionTypes.CT_IO;
				else {
					if (tcp == consumerPoint)
						tcp.type = TPConnectionPoint.ConnectionTypes.CT_Consumer;
					else
						tcp.type = TPConnectionPoint.ConnectionTypes.CT_Supplier;
				}
			}
		}

		#region Drawing

		//
		// TPPipeFittingObject::drawMe
		//
		public override void drawMe (Graphics g, Camera c, 
			bool showConnectionPoints, bool printing)
		{
			// Walks the parts in the same order and with the same advance as
			// createConnectionPoints, painting each image through a transform built from the
			// reorientation flags.
			Point3D leftCtrLine = (Point3D)leftCenterLine.Clone ();
			Size requestedSize = new Size ();
			float firstHFC = 0F;
			for (int i = 0; i < parts.Count; i++) {
				Image img = parts [i];
				JointPart thisPart = partDescriptions [i];
				// calc initial part centerline
				float ctrLineFromBottom = 
					thisPart.centerLineOffset * thisPart.scale * 10 * scale;
				// Moves from the centre line to the image's top edge: unflipped it rises by the
				// scaled height minus the centre-line offset, and flipped by the offset alone,
				// because flipping puts the offset at the top.
				Point3D connPoint = (Point3D)leftCtrLine.Clone ();
				// calculate orientation
				if ((reorientation & TracOrientations.TO_FlipVert) != 0)
					connPoint.y -= ctrLineFromBottom;
				else
					connPoint.y -=
					    ((thisPart.imageRect.endPt.y -
					      thisPart.imageRect.startPt.y) *
					     thisPart.scale * 10 * scale - ctrLineFromBottom);
				// Unscaled image height of the first part; in the Rot90 case without FlipHorz,
				// later parts are shifted in x by the scaled difference from this height, so
				// rotated parts of differing heights line up on one edge.
				if (i == 0)
					firstHFC = thisPart.imageRect.endPt.y -
					            thisPart.imageRect.startPt.y;
				if (i > 0 && (reorientation & (TracOrientations.TO_FlipHorz | 
					    TracOrientations.TO_Rot90)) == TracOrientations.TO_Rot90)
					connPoint.x += (firstHFC - (thisPart.imageRect.endPt.y -
						thisPart.imageRect.startPt.y)) * thisPart.scale * 10 * scale;
				// then orientation
				Point pt = c.point2DFromPoint3D (connPoint).asPoint;
				// Size in pixels is the image size times part scale, object scale and the camera's
				// display scaling times ten. Width is rounded up, which helps overlapping images
				// join without a one-pixel gap; height is truncated.
				Size size = new Size (
					                (int)((thisPart.imageRect.endPt.x -
					                   thisPart.imageRect.startPt.x) *
					                   thisPart.scale * scale),
					                (int)((thisPart.imageRect.endPt.y -
					                   thisPart.imageRect.startPt.y) *
					                   thisPart.scale * scale));
				// adjust to current zoom
				size.Width = (int)Math.Ceiling (size.Width * 
					(c.displayScaling (connPoint) * 10));
				size.Height = (int)(size.Height * (c.displayScaling (connPoint) * 10));
				if (i == 0)
					requestedSize = size;
				// Every part is shifted by half the first part's width rather than its own,
				// keeping the row centred on one axis.
				pt.X -= (requestedSize.Width / 2);
				// Transforms apply in order: move to the image corner, then flip or turn about the
				// image's own area, so drawing at 0,0 lands in place. Rotations pivot about the
				// image centre.
				Matrix t = new Matrix ();
				t.Translate (pt.X, pt.Y);
				if ((reorientation & TracOrientations.TO_FlipVert) != 0) {
					t.Translate (0, size.Height);
					t.Scale (1, -1);
				}
				if ((reorientation & TracOrientations.TO_FlipHorz) != 0) {
					t.Translate (size.Width, 0);
					t.Scale (-1, 1);
				}
				if ((reorientation & TracOrientations.TO_Rot90) != 0) {
					t.Translate (size.Width / 2F, size.Height / 2F);
					t.Rotate (-90);
					t.Translate (-size.Width / 2F, -size.Height / 2F);
				}
				if ((reorientation & TracOrientations.TO_Rot180) != 0) {
					t.Translate (size.Width / 2F, size.Height / 2F);
					t.Rotate (-180);
					t.Translate (-size.Width / 2F, -size.Height / 2F);
				}
				// The transform is disposed and the graphics transform reset after each image, so
				// later parts and the connection points are drawn untransformed.
				g.Transform = t;
				g.DrawImage (img, 0, 0, size.Width, size.Height);
				t.Dispose ();
				g.ResetTransform ();
				if ((reorientation & TracOrientations.TO_Rot90) != 0)
					leftCtrLine.y -= (thisPart.imageRect.endPt.x -
						thisPart.imageRect.startPt.x - 2) * thisPart.scale * 10 * scale;
				else
					leftCtrLine.x += (thisPart.imageRect.endPt.x -
						thisPart.imageRect.startPt.x - 2) * thisPart.scale * 10 * scale;
			}
			// at end, draw both points
			if (printing == false && (showConnectionPoints == true ||
				                    requiredConnections > affectedConnectionCount)) {
				drawConnectionPoints (g, c);
			}
			if (objectLabel != null && objectLabel.visible == true)
				objectLabel.drawMe (g, c, printing);
		}

		//
		// TPPipeFittingObject::drawIfSelected
		//
		public override void drawIfSelected (Graphics g, NP3D.Camera c)
		{
			// The label gets its own selection pass even when the fitting itself is not selected.
			if (objectLabel != null)
				objectLabel.drawIfSelected (g, c);
			// we aren't 'movely'
			if (selected == false)
				return;
			// it's selected, but does it have label focus?
			Pen p = (hasResizeError ? new Pen (doc.errorColor) :
                                new Pen (doc.highLightColor));
			p.Width = 2.0F;
			g.DrawRectangle (p, outline);
			p.Dispose ();
		}

		//
		// TPPipeFittingObject::drawResizeHandles
		//
		public override void drawResizeHandles (Graphics g, NP3D.Camera c)
		{
			// nada
		}

		//
		// TPPipeFittingObject::calcOutlineAtCamera
		//
		public override void calcOutlineAtCamera (NP3D.Camera c)
		{
			// Builds the screen rectangle from the parts in order and stores it in outline, which
			// hit testing, rubber-band intersection and the selection frame all use.
			Point3D leftCtrLine = (Point3D)leftCenterLine.Clone ();
			Rectangle bounds = Rectangle.Empty;
			for (int i = 0; i < parts.Count; i++) {
				Image img = parts [i];
				JointPart thisPart = partDescriptions [i];
				// calc initial part centerline
				float ctrLineFromBottom = thisPart.centerLineOffset *
					thisPart.scale * 10 * scale;
				Point3D connPoint = (Point3D)leftCtrLine.Clone ();
				// calculate orientation
				if ((reorientation & TracOrientations.TO_FlipVert) != 0)
					connPoint.y -= ctrLineFromBottom;
				else if ((reorientation & TracOrientations.TO_Rot90) != 0)
					connPoint.y -= ((thisPart.imageRect.endPt.y -
					                  thisPart.imageRect.startPt.y +
					                  thisPart.imageRect.endPt.x -
					                  thisPart.imageRect.startPt.x) *
					                 thisPart.scale * 10 * scale) / 2 - 
						ctrLineFromBottom;
				else
					connPoint.y -= ((thisPart.imageRect.endPt.y -
					                  thisPart.imageRect.startPt.y) *
					                 thisPart.scale * 10 * scale -
					                 ctrLineFromBottom);
				// then orientation
				Size size = new Size (
					                (int)((thisPart.imageRect.endPt.x -
					                   thisPart.imageRect.startPt.x) *
					                   thisPart.scale),
					                (int)((thisPart.imageRect.endPt.y -
					                   thisPart.imageRect.startPt.y) *
					                   thisPart.scale));
				size.Width = (int)(size.Width * (c.displayScaling (connPoint) * 
					10 * scale));
				size.Height = (int)(size.Height * (c.displayScaling (connPoint) * 
					10 * scale));
				// A turned part occupies its height across and its width down, so the two are
				// swapped before building bounds.
				if ((reorientation & TracOrientations.TO_Rot90) != 0) 
					size = new Size (size.Height, size.Width);
				Point pt = c.point2DFromPoint3D (connPoint).asPoint;
				pt.X -= size.Width / 2;
				// The first part sets the rectangle. Later parts widen it to the right, or under
				// Rot90 move its top up and grow its height by the same amount, since rotated
				// parts stack upward.
				if (i == 0)
					bounds = new Rectangle (pt, size);
				else {
					if ((reorientation & TracOrientations.TO_Rot90) != 0) {
						bounds.Location = new Point (bounds.Location.X,
							bounds.Location.Y - size.Height);
						bounds.Size = new Size (bounds.Size.Width,
							bounds.Size.Height + size.Height);
					} else
						bounds.Size = new Size (bounds.Size.Width + size.Width,
							bounds.Height);
				}
				// setup for next part
				if ((reorientation & TracOrientations.TO_Rot90) != 0)
					leftCtrLine.y -= thisPart.imageRect.endPt.x - 
						thisPart.imageRect.startPt.x;
				else
					leftCtrLine.x += thisPart.imageRect.endPt.x - 
						thisPart.imageRect.startPt.x;
			}
			outline = bounds;
			if (objectLabel != null)
				objectLabel.calcOutlineAtCamera (c);
		}

		#endregion

		// TPPipeFittingObject::labelLocus
		public override Point3D labelLocus ()
		{
			// A copy is returned so callers cannot move the fitting by changing the point.
			return (Point3D)leftCenterLine.Clone ();
		}

		// TPPipeFittingObject::initialLabelOffset
		public override Point initialLabelOffset ()
		{
			// Places the label left by half and above by the full height of the first part's
			// scaled image end point, plus 20; e.g. end point (60, 40) at scale 1 gives (-30,
			// -60). With no parts it sits 20 to the right.
			if (parts != null && parts.Count > 0) {
				JointPart part = partDescriptions [0];
				return new Point (-(int)(part.imageRect.endPt.x * 
					part.scale / 2), -((int)(part.imageRect.endPt.y * 
					part.scale) + 20));
			} else
				return new Point (20, 0);
		}

		// TPPipeFittingObject::objectKindForLabel
		public override string objectKindForLabel ()
		{
			EvteDexFittingObject fitting;
			// Unknown identifiers produce "?" instead of throwing, so labels and error messages
			// still render.
			if (TracAvailableObjectLists.availableTracObjects.
				pipeFittingByIdentifier.TryGetValue (identifier, out fitting))
				return fitting.legend;
			else
				return "?";
		}

		//
		// TPPipeFittingObject::textIdentifierForErrorMsg
		//
		public override string textIdentifierForErrorMsg ()
		{
			return "Pipe fitting: " + objectKindForLabel ();
		}

		#region Editing

		//
		// TPPipeFittingObject::onObject
		//
		public override NP3D.HitPoints onObject (Point mousePt, NP3D.Camera c,
			                                        out TPConnectionPoint hitConn)
		{
			hitConn = null;
			// Connectors are hit-tested only while required connections remain unmade; a hit
			// connector wins over the label, and the label over the fitting's outline.
			if (requiredConnections > affectedConnectionCount) {
				// first look for connectors..
				foreach (TPConnectionPoint conn in connectionPoints) {
					if (conn.hitTest (mousePt, c)) {
						hitConn = conn;
						return NP3D.HitPoints.HP_ConnP;
					}
				}
			}
			if (objectLabel != null && objectLabel.visible == true &&
				objectLabel.onObject (mousePt, c) == NP3D.HitPoints.HP_Label) {
				return (NP3D.HitPoints.HP_Label);
			}
			return (outline.Contains (mousePt) ? NP3D.HitPoints.HP_Fitting :
					NP3D.HitPoints.HP_NoWhere);
		}

		//
		// TPPipeFittingObject::intersect
		//
		public override bool intersect (Rectangle trackRectangle, NP3D.Camera c)
		{
			return outline.IntersectsWith (trackRectangle);
		}

		//
		// TPPipeFittingObject::moveBy
		//	
		//		drag move this object by offset..
		//
		public override void moveBy (Point3D offset, NP3D.Camera c)
		{
			// don't move it, move the label..it's only movable via label
			if (selected == false && labelSelected && objectLabel != null) {
				objectLabel.moveBy (offset, c);
				return;
			}
			// move in the world
			leftCenterLine.x += offset.x;
			leftCenterLine.y += offset.y;
			leftCenterLine.z += offset.z;
			// adjust connection points..this will fix the outline..
			foreach (TPConnectionPoint tcp in connectionPoints)
				tcp.moveBy (offset, c);
			calcOutlineAtCamera (c);
		}

		//
		// TPPipeFittingObject::LinkerMoveBy
		//
		public override void LinkerMoveBy (TPConnectionPoint pointMoved,
			                                  TPConnectionPoint snappedPoint,
			                                  Point3D offset, NP3D.Camera c)
		{
			// nada
		}

		//
		// TPPipeFittingObject::MoveHandleBy
		//
		public override void MoveHandleBy (NP3D.HitPoints handleSelected,
			                                  Point newLocInWindow,
			                                  Point3D offset, NP3D.Camera c)
		{
			// nada..
		}

		//
		// TPPipeFittingObject::sexObject
		//
		//	we can have connections to this object..
		//
		public override bool sexObject ()
		{
			// Always accepts connections, for any connector and any propagation request.
			return true;
		}

		//
		// TPPipeFittingObject::sexConnection
		//	
		//	may be hooked to by pipe..
		//
		public override bool sexConnection (TPConnectionPoint connectionOnObject)
		{
			return true;
		}

		//
		// TPPipeFittingObject::propagateConnection 
		//	
		//	consumers on the other end may be screaming 'feeeed me'
		//
		public override bool propagateConnection (TPConnectionPoint connectedTo)
		{
			return true;
		}

		#endregion

		#region Property handling

		//
		// TPPipeFittingObject::generatePropertyRepresentation
		//
		public override TTPropertyBase generatePropertyRepresentation (bool save)
		{
			// if it's a label going, answer that
			if (objectLabel != null && selected == false && labelSelected) {
				TTPropertyBase label = objectLabel.generatePropertyRepresentation (save);
				if (save)
					propertyRepresentation = label;
				return label;
			}
			EvteDexFittingObject fitting;
			// The lookup result is passed on even when it fails, in which case fitting is null.
			TracAvailableObjectLists.availableTracObjects.pipeFittingByIdentifier.
				TryGetValue (identifier, out fitting);
			TTObjectProperties dial;
			// Manifolds get a dialog that also edits the outlet count; other fittings use the
			// plain fitting dialog.
			if (identifier == "manifold")
				dial = new TTManifoldProperties (name, partNo, 
					(objectLabel != null && objectLabel.visible),
					objectKindForLabel (), numOutlets, reorientation, fitting);
			else
				dial = new TTPipeFittingProperties (name, partNo, (objectLabel != null &&
					objectLabel.visible), objectKindForLabel (), numOutlets, reorientation,
					fitting);
			dial.represents = this;
			if (save)
				propertyRepresentation = dial;
			return dial;
		}

		//
		// TPPipeFittingObject::updateFromPropertyRepresentation
		//
		public override bool updateFromPropertyRepresentation ()
		{
			bool updatedLongLength = false;
			// Label edits are delegated entirely to the label.
			if (propertyRepresentation.GetType () ==
				                    typeof (TTLabelProperties))
				return objectLabel.updateFromPropertyRepresentation ();
			updatedLongLength |= base.updateFromPropertyRepresentation ();
			TTObjectProperties dial = (TTObjectProperties)propertyRepresentation;
			if (dial is TTManifoldProperties) {
				if (numOutlets != ((TTManifoldProperties)dial).ports ||
					reorientation != ((TTManifoldProperties)dial).orientation) {
					// Shape changes are refused with a beep while any connection is attached,
					// since rebuilding would discard linked connectors. Otherwise the parts are
					// recalculated before the connectors, which are laid out from the new parts.
					if (affectedConnectionCount != 0)
						SystemSounds.Beep.Play ();
					else {
						// Returns true when the outlet count changes, as the fitting's length
						// changes with it.
						if (numOutlets != ((TTManifoldProperties)dial).ports)
							updatedLongLength = true;
						numOutlets = ((TTManifoldProperties)dial).ports;
						reorientation = ((TTManifoldProperties)dial).orientation;
						// recreate..
						calculateParts ();
						createConnectionPoints ();
					}
				}
			} else if (dial is TTPipeFittingProperties) {
				// orientations..
				if (reorientation != ((TTPipeFittingProperties)dial).orientation) {
					if (affectedConnectionCount != 0)
						SystemSounds.Beep.Play ();
					else {
						reorientation = ((TTPipeFittingProperties)dial).orientation;
						// recreate..
						calculateParts ();
						createConnectionPoints ();
					}
				}
			}
			return updatedLongLength;
		}

		//
		// TPPipeFittingObject::calculateParts
		//
		//		calculate the parts list for this fitting based
		//		on port count
		//
		public bool calculateParts ()
		{
			// The lists are cleared before the lookup, so an unknown identifier returns false with
			// no parts.
			parts.Clear ();
			partDescriptions.Clear ();
			EvteDexFittingObject baseFitting;
			if (TracAvailableObjectLists.availableTracObjects.
				pipeFittingByIdentifier.TryGetValue (identifier,
					out baseFitting) == false)
				return false;
			firstConnMustBeConsumer = baseFitting.firstConsumer;
			JointPart part;
			// Without a front part, or with one outlet, the fitting is the single part. Otherwise
			// one part is made per outlet: front first, end last, middle between, e.g. 4 outlets
			// give front, middle, middle, end, and 2 give front, end. Missing positions are
			// skipped, and zero outlets give no parts.
			if (baseFitting.multiPart.TryGetValue (EvteDexFittingObject.FittingPartPosition.FPP_Front, out part) == false || numOutlets == 1) {
				JointPart jPart;
				if (baseFitting.multiPart.TryGetValue (EvteDexFittingObject.FittingPartPosition.FPP_Single, out jPart))
					partDescriptions.Add (jPart);
			} else {
				for (int i = 0; i < numOutlets; i++) {
					EvteDexFittingObject.FittingPartPosition pos = EvteDexFittingObject.FittingPartPosition.FPP_Middle;
					if (i == numOutlets - 1)
						pos = EvteDexFittingObject.FittingPartPosition.FPP_End;
					else if (i == 0)
						pos = EvteDexFittingObject.FittingPartPosition.FPP_Front;
					JointPart jPart;
					if (baseFitting.multiPart.TryGetValue (pos, out jPart))
						partDescriptions.Add (jPart);
				}
			}
			// compute requiredConnections..(the other side of the 
			//	same logic as establishFittingParts)
			requiredConnections = 0;
			foreach (JointPart p in partDescriptions) {
				string imageName = Path.GetFileNameWithoutExtension (p.imageName);
				Image img = (Image)Resources.ResourceManager.GetObject (imageName);
				if (img != null)
					this.parts.Add (img);
				requiredConnections += (uint)p.connectionPoints.Count;
			}
			// account for the right number if manifolds are used
			if (identifier == "manifold")
				requiredConnections -= 1;
			return true;
		}

		#endregion
	}
}
