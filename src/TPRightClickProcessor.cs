/*
 * Handles right-clicks on the drawing surface. It hit-tests the objects under the cursor, builds a
 * context menu that fits what was hit (a connection point, an object, a pipe row in a report grid,
 * or empty space), and carries out the chosen item. OnRightClick stores the click point, hit
 * object, connection point and hit kind in fields, and every later menu handler reads them, so it
 * must run before any handler. Placing an appliance or fitting creates the object in a click
 * handler and may open a modal dialog. loadDialogCompletion then finishes or abandons the
 * placement, and a completion method snaps the object to the clicked pipe end, records an undoable
 * action and selects it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;



using NP3D;

namespace PrisaBex
{
	public class TPRightClickProcessor : TPDiaResult, TPDiaLabelResult
	{
		/// <summary>
		/// Values stored in menu item Tags; misc_Click casts the Tag back and switches on it, so
		/// every item wired to misc_Click needs one of these as its Tag.
		/// </summary>
		public enum MiscMenuItems { MMI_Delete, MMI_DeletedConnectedObject, MMI_SwitchLabel, MMI_HighlightOwner,
									MMI_HighlightLabel, MMI_Properties, MMI_DwgLabelProperties, MMI_DesignInformation,
									MMI_BOMDisplayDefaults, MMI_SOPLDisplayDefaults }
		/// <summary>
		/// Set only while a consumer-only appliance's load dialog is open; loadDialogCompletion
		/// reads its consumption and then clears it.
		/// </summary>
		TPDiaApplLoad loadDialog;
		TPDiaFittingAttr fittingDialog;
		/// <summary>
		/// Non-null only while an appliance is being placed; OnPaint draws it as a preview, and
		/// loadDialogCompletion checks it before newFitting to tell which placement is pending.
		/// </summary>
		TPApplianceObject newAppliance = null;
		TPPipeFittingObject newFitting = null;
		public TPDrawingSurface owner { get; set; }
		/// <summary>
		/// Control coordinates of the right-click; later reused as the placement point, the pipe
		/// tool's start point and the anchor for dialog positions.
		/// </summary>
		Point selectDownPoint;
        TPBaseObject foundObject;
		/// <summary>
		/// True when a report grid click landed on a pipe row and foundObject was swapped for that
		/// pipe.
		/// </summary>
		bool wereDoingAPipeReportClick;
		TPConnectionPoint foundConnectionPoint;
		/// <summary>
		/// Hit kind from the last onObject call. If nothing matched, it keeps the last object's
		/// non-matching result, or HP_None when the hit list is empty.
		/// </summary>
		HitPoints hitOn;
		TPDiaLabelCompleted labelDialog = null;
		public ContextMenuStrip drawingContextMenu { get; set; }

		public TPRightClickProcessor(TPDrawingSurface itsOwner)
		{
			owner = itsOwner;
		}

		public void OnRightClick(MouseEventArgs e)
		{
			// The menu belongs to the surface's owning form and is fetched again on every click.
			drawingContextMenu = (owner.owner).drawingContextMenu;
			selectDownPoint = new Point(e.X, e.Y);
			// Results from the previous click are cleared so a miss cannot reuse a stale object or
			// connection point.
			foundObject = null;
			foundConnectionPoint = null;
			wereDoingAPipeReportClick = false;
			hitOn = HitPoints.HP_None;

			List<TPBaseObject> hitList = owner.HitList();

			TPConnectionPoint foundCP;

			// The first object in hit-list order that reports a body, label or connection point
			// hit wins. A label hit sets foundObject to the label's owner, and hitOn records that
			// the label was hit.
			foreach (TPBaseObject theObject in hitList)
			{
                hitOn = theObject.onObject(selectDownPoint, owner.worldCamera, out foundCP);

				if ((hitOn == HitPoints.HP_ObjectBody) || (hitOn == HitPoints.HP_Label))
				{
					foundObject = theObject;
					break;
				}
				else if (hitOn == HitPoints.HP_ConnP)
				{
					foundConnectionPoint = foundCP;
					foundObject = theObject;
					break;
				}
			}
			// The menu is built from the fields set above before it is shown at the click
			// location.
			BuildContextMenu();
			drawingContextMenu.Show(owner, e.Location);
		}

		/// <summary>
		/// Draws the appliance being placed. applianceType_Click invalidates the surface before
		/// opening the load dialog, so the preview appears behind it.
		/// </summary>
		public void OnPaint(PaintEventArgs pe, Camera worldCamera)
		{
			if (newAppliance != null)
				newAppliance.drawMe(pe.Graphics, worldCamera, false, false);
		}
		/// <summary>
		/// Picks the menu in priority order: a hit connection point, then a hit object, and
		/// otherwise empty space, which gets the full add-device list with fittings, pipes and a
		/// label item.
		/// </summary>
		protected void BuildContextMenu()
		{
			drawingContextMenu.Items.Clear();
			ToolStripMenuItem newIt;

			// On a connection point, a linked end offers deleting the object on the far side. A
			// free end on an appliance or fitting offers starting a pipe. Any other free end, such
			// as a pipe end, offers appliances and fittings, and the new device then snaps to it.
			if (foundConnectionPoint != null)
			{
				if (foundConnectionPoint.linkedTo != null)
				{
					newIt = new ToolStripMenuItem("Delete Connected Object", null, new EventHandler(misc_Click));
					newIt.Tag = MiscMenuItems.MMI_DeletedConnectedObject;
					newIt.Size = new System.Drawing.Size(139, 70);
					drawingContextMenu.Items.Add(newIt);
				}
				else if ((foundObject.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance) ||
												(foundObject.objectType == TPBaseObject.EvteDexTypes.TPT_PipeFitting))
				{
					// pipesType_Click starts the pipe tool from foundConnectionPoint.
					newIt = new ToolStripMenuItem("Pipe", null, new EventHandler(pipesType_Click));
					newIt.Size = new System.Drawing.Size(139, 70);
					drawingContextMenu.Items.Add(newIt);
				}
				else
					BuildAddDeviceItems(true, false);
			}
			else if (foundObject != null)
			{
				// These type checks are independent ifs. Each adds its special item and then falls
				// through to the common Delete, label, highlight and properties items below.
				if (foundObject.objectType == TPBaseObject.EvteDexTypes.TPT_DrawingLabel)
				{
					newIt = new ToolStripMenuItem("Edit Label...", null, new EventHandler(misc_Click));
					newIt.Tag = MiscMenuItems.MMI_DwgLabelProperties;
					newIt.Size = new System.Drawing.Size(139, 70);
					drawingContextMenu.Items.Add(newIt);
				}

				if (foundObject.objectType == TPBaseObject.EvteDexTypes.TPT_EngTitleBlock)
				{
					newIt = new ToolStripMenuItem("Design Information...", null, new EventHandler(misc_Click));
					newIt.Tag = MiscMenuItems.MMI_DesignInformation;
					newIt.Size = new System.Drawing.Size(139, 70);
					drawingContextMenu.Items.Add(newIt);
				}

				// On a BOM grid, a click on a pipe row replaces foundObject with that pipe, so
				// every later item acts on the pipe and not the report. A click elsewhere on the
				// grid offers the BOM display defaults.
				if (foundObject.objectType == TPBaseObject.EvteDexTypes.TPT_BOM)
				{
					TPPipeObject pipeHit = ((TPReoGrid)foundObject).onPipeLine(selectDownPoint, owner.worldCamera);
					if (pipeHit != null)
					{
						wereDoingAPipeReportClick = true;
						foundObject = pipeHit;
					}
					else
					{
						newIt = new ToolStripMenuItem("B.O.M. Display Defaults...", null, new EventHandler(misc_Click));
						newIt.Tag = MiscMenuItems.MMI_BOMDisplayDefaults;
						newIt.Size = new System.Drawing.Size(139, 70);
						drawingContextMenu.Items.Add(newIt);
					}
				}

				// Same handling for the SOPL report. This check runs against foundObject as it may
				// have been replaced above.
				if (foundObject.objectType == TPBaseObject.EvteDexTypes.TPT_SOPLRpt)
				{
					TPPipeObject pipeHit = ((TPReoGrid)foundObject).onPipeLine(selectDownPoint, owner.worldCamera);
					if (pipeHit != null)
					{
						wereDoingAPipeReportClick = true;
						foundObject = pipeHit;
					}
					else
					{
						newIt = new ToolStripMenuItem("SOPL Report Display Defaults...", null, new EventHandler(misc_Click));
						newIt.Tag = MiscMenuItems.MMI_SOPLDisplayDefaults;
						newIt.Size = new System.Drawing.Size(139, 70);
						drawingContextMenu.Items.Add(newIt);
					}
				}

				// For a report click the label names the pipe. It uses inventoryID when the pipe's
				// name counts as empty to TPDocumentWriter.Empty, and the name otherwise.
				String deleteString = "Delete";
				if (wereDoingAPipeReportClick)
				{
					deleteString = "Delete Pipe: ";
					TPPipeObject currentPipe = foundObject as TPPipeObject;
					if (TPDocumentWriter.Empty(currentPipe.name))
						deleteString += currentPipe.inventoryID;
					else
						deleteString += currentPipe.name;
				}
				// Delete is added for every found object, whatever its type.
				newIt = new ToolStripMenuItem(deleteString, null, new EventHandler(misc_Click));
				newIt.Tag = MiscMenuItems.MMI_Delete;
				newIt.Size = new System.Drawing.Size(139, 70);
				drawingContextMenu.Items.Add(newIt);

				if (foundObject.pipeRunObject)
				{
					newIt = new ToolStripMenuItem("Label visible", null, new EventHandler(misc_Click));
					newIt.Tag = MiscMenuItems.MMI_SwitchLabel;
					newIt.Size = new System.Drawing.Size(139, 70);
					// The check mark shows whether the object has a label that is currently
					// visible. A missing label shows unchecked.
					newIt.Checked = ((foundObject.objectLabel != null) && foundObject.objectLabel.visible);
					drawingContextMenu.Items.Add(newIt);
				}

				// For a report click foundObject is the pipe, so the MMI_HighlightOwner handler
				// selects that pipe on the drawing.
				if (wereDoingAPipeReportClick)
				{
					newIt = new ToolStripMenuItem("Highlight pipe", null, new EventHandler(misc_Click));
					newIt.Tag = MiscMenuItems.MMI_HighlightOwner;
					newIt.Size = new System.Drawing.Size(139, 70);
					drawingContextMenu.Items.Add(newIt);
				}

				// A label hit offers selecting the label's owner. A pipe-run object hit on its
				// body offers selecting its label.
				if (hitOn == HitPoints.HP_Label)
				{
					newIt = new ToolStripMenuItem("Highlight owner", null, new EventHandler(misc_Click));
					newIt.Tag = MiscMenuItems.MMI_HighlightOwner;
					newIt.Size = new System.Drawing.Size(139, 70);
					drawingContextMenu.Items.Add(newIt);
				}
				else if (foundObject.pipeRunObject)
				{
					newIt = new ToolStripMenuItem("Highlight label", null, new EventHandler(misc_Click));
					newIt.Tag = MiscMenuItems.MMI_HighlightLabel;
					newIt.Size = new System.Drawing.Size(139, 70);
					drawingContextMenu.Items.Add(newIt);
				}

				// Only pipes get the Size submenu. Its first entry stands for a calculated size,
				// followed by one entry per standard pipe size.
				if (foundObject.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)
				{
					drawingContextMenu.Items.Add(new ToolStripSeparator());

					TPPipeObject pipeHit = (TPPipeObject)foundObject;
					ToolStripMenuItem size = new ToolStripMenuItem("Size");
					size.Tag = 0;
					drawingContextMenu.Items.Add(size);

					// A null Tag marks the calculated choice; size_Click turns it into diameter 0.
					// It is checked when the pipe's flow is adjustable.
					ToolStripMenuItem sizeIt = new ToolStripMenuItem("--Calculated--", null, new EventHandler(size_Click));
					sizeIt.Tag = null;
					sizeIt.Checked = pipeHit.flowAdjustable;
					sizeIt.Size = new System.Drawing.Size(139, 70);
					size.DropDownItems.Add(sizeIt);

					foreach (EvteDexSizeObject aSize in TracAvailableObjectLists.availableTracObjects.standardPipeSizes)
					{
						sizeIt = new ToolStripMenuItem(aSize.label, null, new EventHandler(size_Click));
						sizeIt.Tag = aSize;
						// A standard size is checked only for a fixed-size pipe whose diameter
						// exactly equals that size's diameter, so at most one fixed entry normally
						// shows checked.
						sizeIt.Checked = ((!pipeHit.flowAdjustable) && (pipeHit.diameter == aSize.diameter));
						sizeIt.Size = new System.Drawing.Size(139, 70);
						size.DropDownItems.Add(sizeIt);
					}
				}

				// Properties is offered only for pipe-run objects.
				if (foundObject.pipeRunObject)
				{
					drawingContextMenu.Items.Add(new ToolStripSeparator());
					newIt = new ToolStripMenuItem("Properties...", null, new EventHandler(misc_Click));
					newIt.Tag = MiscMenuItems.MMI_Properties;
					newIt.Size = new System.Drawing.Size(139, 70);
					drawingContextMenu.Items.Add(newIt);
				}
			}
			else
				BuildAddDeviceItems(true, true);
		}

		/// <summary>
		/// Lists the available appliances. An appliance with a category goes into a submenu for
		/// that category, created the first time the category is seen and looked up by its string
		/// after that. An appliance with an empty category goes at the top level. A submenu's
		/// position follows the first appliance of its category.
		/// </summary>
		void BuildAddDeviceItems(bool inclFittings, bool inclPipes)
		{
			TracAvailableObjectLists gd = TracAvailableObjectLists.availableTracObjects;

			Dictionary<string, ToolStripMenuItem> catsAddressed = new Dictionary<string, ToolStripMenuItem>();
			Dictionary<string, ToolStripMenuItem> subCatsAddressed = new Dictionary<string, ToolStripMenuItem>();

			ToolStripMenuItem newIt, parent, parent1;

			// Counted once up front. A supplier-only appliance can be added only while the drawing
			// has none, so its item is disabled once the count reaches 1.
			int countOfSO = owner.countOfApplianceClass(TPApplianceObject.ApplianceClass.AC_SupplierOnly);

			foreach (TracApplianceObject anApp in gd.applianceList)
			{
				// Legacy appliances are never offered.
				if (anApp.legacy)
					continue;

				// Regulators unsuited to the document's low supply pressure are left out entirely.
				// Regulators that remain are still disabled when supplyPressureLo is below 28; for
				// example, 20 gives Enabled false.
				if (((anApp.inferredAppClass == TPApplianceObject.ApplianceClass.AC_Regulator) ||
						(anApp.inferredAppClass == TPApplianceObject.ApplianceClass.AC_UserSetRegulator)) &&
							!(anApp.regulatorAppropriateForThisSystemPressure(owner.doc.docOptions.supplyPressureLo)))
				{
					continue;
				}

				parent = null;
				if (anApp.category.Length > 0)
				{
					if (catsAddressed.ContainsKey(anApp.category))
						parent = catsAddressed[anApp.category];
					else
					{
						parent = new ToolStripMenuItem(anApp.category);
						catsAddressed.Add(anApp.category, parent);
						drawingContextMenu.Items.Add(parent);
					}
				}

				newIt = new ToolStripMenuItem(anApp.kind, null, new EventHandler(applianceType_Click));
				if (anApp.inferredAppClass == TPApplianceObject.ApplianceClass.AC_SupplierOnly)
					newIt.Enabled = (countOfSO < 1);
				else if ((anApp.inferredAppClass == TPApplianceObject.ApplianceClass.AC_Regulator) ||
						(anApp.inferredAppClass == TPApplianceObject.ApplianceClass.AC_UserSetRegulator))
					newIt.Enabled = (owner.doc.docOptions.supplyPressureLo >= 28);
				// applianceType_Click reads the catalogue entry back from this Tag.
				newIt.Tag = anApp;
				if (parent == null)
					drawingContextMenu.Items.Add(newIt);
				else
					parent.DropDownItems.Add(newIt);
			}

			// Fittings are grouped under one "Fittings" submenu, each tagged with its catalogue
			// entry for fittingsType_Click.
			if (inclFittings)
			{
				ToolStripMenuItem topItem = new ToolStripMenuItem();
				topItem.Size = new System.Drawing.Size(139, 70);
				topItem.Text = "Fittings";
				foreach (EvteDexFittingObject aFit in gd.pipeFittingList)
				{
					newIt = new ToolStripMenuItem(aFit.kind, null, new EventHandler(fittingsType_Click));
					newIt.Tag = aFit;
					topItem.DropDownItems.Add(newIt);
				}
				drawingContextMenu.Items.Add(topItem);
			}

			// Pipe and Label are only offered for empty space. On a free pipe end this is called
			// with inclPipes false.
			if (inclPipes)
			{
				newIt = new ToolStripMenuItem("Pipe", null, new EventHandler(pipesType_Click));
				newIt.Size = new System.Drawing.Size(139, 70);
				drawingContextMenu.Items.Add(newIt);

				newIt = new ToolStripMenuItem("Label", null, new EventHandler(newLabel_Click));
				newIt.Size = new System.Drawing.Size(139, 70);
				drawingContextMenu.Items.Add(newIt);
			}
		}

		/// <summary>
		/// Builds the new appliance at the click point, projected back into world space at z = 0.
		/// It takes a serial from the document. A consumer-only appliance first opens the modal
		/// load dialog; any other class is completed at once. A catalogue entry with no image
		/// creates nothing.
		/// </summary>
		void applianceType_Click(Object sender, EventArgs e)
		{
			Size aSize;
			TracApplianceObject anApp = (TracApplianceObject)(((ToolStripMenuItem)sender).Tag);
			// The integer cast truncates toward zero, so a width of 47.9 becomes 47.
			aSize = new Size((int)anApp.imageWidth, (int)anApp.imageHeight);
			if (anApp.image != null)
			{
				newAppliance = new TPApplianceObject(owner.doc);
				newAppliance.applianceKind = anApp.kind;
				newAppliance.placePoint = owner.worldCamera.point3DBackFromPoint2D(new Point2D(selectDownPoint.X, selectDownPoint.Y), 0);
				newAppliance.representation = anApp.image;
				newAppliance.repWidth = aSize.Width;
				newAppliance.repHeight = aSize.Height;
				newAppliance.setInitialScale();
				newAppliance.serial = owner.doc.handoutSerial;
				if (newAppliance.appClass == TPApplianceObject.ApplianceClass.AC_ConsumerOnly) {
					loadDialog = new TPDiaApplLoad();
					loadDialog.owner = this;
					// The dialog is given the magnitude; loadDialogCompletion applies the sign
					// afterwards.
					loadDialog.consumption = Math.Abs(newAppliance.consumption);
					owner.Invalidate();
					Point dparLoc = owner.PointToScreen(selectDownPoint);
					// The dialog opens 50 pixels up and left of the click in screen coordinates.
					dparLoc.Offset(-50, -50);
					loadDialog.Location = dparLoc;
					loadDialog.ShowDialog(owner);
				} else
					applianceCompletion(false);
			}
		}

		/// <summary>
		/// Takes a placement dialog's result. A pending appliance is handled before a pending
		/// fitting. On OK the consumption is stored positive for consumer-only appliances and
		/// negative otherwise, and the appliance is completed. On cancel the serial is returned and
		/// the appliance is dropped. The fitting's cancel branch has no serial to return, because
		/// fittingCompletion hands one out only after the dialog.
		/// </summary>
		public void loadDialogCompletion(bool OKed)
		{
			if (newAppliance != null)
			{
				if (OKed)
				{
					if (newAppliance.appClass == TPApplianceObject.ApplianceClass.AC_ConsumerOnly)
						newAppliance.consumption = loadDialog.consumption;
					else
						newAppliance.consumption = -loadDialog.consumption;
					loadDialog = null;
					applianceCompletion(false);
				}
				else
				{
					owner.doc.returnSerial(newAppliance.serial);
					newAppliance = null;
					loadDialog = null;
					owner.owner.flipToSelectTool();
					owner.Invalidate();
				}
			}
			else if (newFitting != null)
			{
				if (OKed)
				{
					newFitting.numOutlets = fittingDialog.portCount;
					newFitting.reorientation = fittingDialog.orientation;
					fittingDialog = null;
					fittingCompletion();
				}
				else
				{
					fittingDialog = null;
					owner.owner.flipToSelectTool();
					owner.Invalidate();
				}
			}
		}

		/// <summary>
		/// Finishes an appliance placement. When started from a free pipe end, it picks the
		/// appliance connection point nearest the pipe's other end. oldConnections is built
		/// parallel to connectionPoints, holding the clicked end in that point's slot and null in
		/// every other slot.
		/// </summary>
		void applianceCompletion(bool showProperties)
		{
			newAppliance.objectIsComplete = true;
			newAppliance.createConnectionPoints();

			TPConnectionPoint[] oldConnections = null;
			if (foundConnectionPoint != null)
			{
				oldConnections = new TPConnectionPoint[newAppliance.connectionPoints.Count];
				TPConnectionPoint nowUnmatchedCP = ((TPPipeObject)(foundConnectionPoint.owner)).theOtherEnd(foundConnectionPoint);
				TPConnectionPoint bestMatchingCP = null;
				// 1e9 acts as a distance larger than any real one, so the first connection point
				// always becomes the initial best.
				float bestDist = 1e9f;
				foreach (TPConnectionPoint cp in newAppliance.connectionPoints)
				{
					float dist = cp.connection.distanceTo(nowUnmatchedCP.connection);
					if (dist < bestDist)
					{
						bestDist = dist;
						bestMatchingCP = cp;
					}
				}
				for (int ii = 0; ii < newAppliance.connectionPoints.Count; ii++)
					if (newAppliance.connectionPoints[ii] == bestMatchingCP)
						oldConnections[ii] = foundConnectionPoint;
					else
						oldConnections[ii] = null;
				// The offset runs from the chosen connection point to placePoint. For example,
				// placePoint (100, 50) and a point at (120, 50) give an offset of (-20, 0), which
				// brings that point onto the placement position.
				Point3D offset = new Point3D(newAppliance.placePoint.x - bestMatchingCP.connection.x,
											newAppliance.placePoint.y - bestMatchingCP.connection.y, 0);
				newAppliance.moveBy(offset, owner.worldCamera);
			}

			newAppliance.objectLabel = new TPLabel(newAppliance);
			Point temppt = newAppliance.initialLabelOffset();
			// initialLabelOffset's result is multiplied by 10 to get the label's world offset; (3,
			// -2) becomes (30, -20, 0).
			newAppliance.objectLabel.offsetFromOwner = new Point3D(temppt.X * 10, temppt.Y * 10, 0);
			newAppliance.objectLabel.visible = true;

			// The new object is recorded as an undoable action at index tracObjects.Count, the end
			// of the list, together with the connection slots built above.
			MainForm.actionManager.RecordAction(new NewTPObjectAction(
				newAppliance, owner, owner.doc.tracObjects, owner.doc.tracObjects.Count, oldConnections));
			(owner.owner).setMenuEnables();

			// The selection is cleared and the select tool restored before the new appliance
			// becomes the only selection. newAppliance is then nulled, which stops the OnPaint
			// preview and marks no appliance as pending.
			owner.clearSelection();
			(owner.owner).flipToSelectTool();
			if (showProperties)
				(owner.owner).bringUpThePropertiesPanel();
			newAppliance.selected = true;
			List<TPBaseObject> newSel = new List<TPBaseObject>();
			newSel.Add(newAppliance);
			(owner.owner).currentSelection(newSel);
			newAppliance = null;
		}

		/// <summary>
		/// Starts a fitting at the click point. Its scale comes from the document's display
		/// defaults for pipe fittings, where objectScaleX100 of 150 gives 1.5; with no entry the
		/// scale stays as constructed. Fittings with several orientations, and manifolds, open the
		/// attribute dialog first.
		/// </summary>
		void fittingsType_Click(Object sender, EventArgs e)
		{
			// The drawing units settings may have been changed while tools
			// are switched back and forth. So now we need to update the fitting scale.

			TPDisplayInfoUnit diu;
			owner.doc.displayDefaults.unitsByType.TryGetValue(TPBaseObject.EvteDexTypes.TPT_PipeFitting, out diu);

			EvteDexFittingObject aPFit = (EvteDexFittingObject)(((ToolStripMenuItem)sender).Tag);
			newFitting = new TPPipeFittingObject(owner.doc);
			newFitting.identifier = aPFit.identifier;

			newFitting.leftCenterLine = owner.worldCamera.point3DBackFromPoint2D(new Point2D(selectDownPoint.X, selectDownPoint.Y), 0);
			if (diu != null)
				newFitting.scale = diu.objectScaleX100 / 100f;
			if ((aPFit.orientations.Count > 1) || (newFitting.identifier == "manifold"))
			{
				fittingDialog = new TPDiaFittingAttr();
				fittingDialog.identifier = newFitting.identifier;
				fittingDialog.orientation = newFitting.reorientation;
				fittingDialog.portCount = newFitting.numOutlets;
				fittingDialog.populatePulldowns();
				fittingDialog.owner = this;
				Point dparLoc = owner.PointToScreen(selectDownPoint);
				dparLoc.Offset(-50, -50);
				fittingDialog.Location = dparLoc;
				fittingDialog.ShowDialog(owner);
			}
			else
				fittingCompletion();
		}

		/// <summary>
		/// Finishes a fitting placement. calculateParts runs before the outline and connection
		/// points are created, which are built from the fitting's current settings. The serial is
		/// taken here, so a cancelled dialog uses none.
		/// </summary>
		void fittingCompletion()
		{
			TPConnectionPoint[] oldConnections = null;
			newFitting.calculateParts();

			newFitting.serial = owner.doc.handoutSerial;
			newFitting.calcOutlineAtCamera(owner.worldCamera);
			newFitting.objectIsComplete = true;
			newFitting.createConnectionPoints();

			if (foundConnectionPoint != null)
			{
				oldConnections = new TPConnectionPoint[newFitting.connectionPoints.Count];
				TPConnectionPoint nowUnmatchedCP = ((TPPipeObject)(foundConnectionPoint.owner)).theOtherEnd(foundConnectionPoint);
				TPConnectionPoint bestMatchingCP = null;
				float bestDist = 1e9f;
				foreach (TPConnectionPoint cp in newFitting.connectionPoints)
				{
					float dist = cp.connection.distanceTo(nowUnmatchedCP.connection);
					if (dist < bestDist)
					{
						bestDist = dist;
						bestMatchingCP = cp;
					}
				}
				for (int ii = 0; ii < newFitting.connectionPoints.Count; ii++)
					if (newFitting.connectionPoints[ii] == bestMatchingCP)
						oldConnections[ii] = foundConnectionPoint;
					else
						oldConnections[ii] = null;
				// The same snap as for appliances, measured from leftCenterLine instead of
				// placePoint.
				Point3D offset = new Point3D(newFitting.leftCenterLine.x - bestMatchingCP.connection.x,
											newFitting.leftCenterLine.y - bestMatchingCP.connection.y, 0);
				newFitting.moveBy(offset, owner.worldCamera);
			}

			newFitting.objectLabel = new TPLabel(newFitting);
			Point temppt = newFitting.initialLabelOffset();
			newFitting.objectLabel.offsetFromOwner = new Point3D(temppt.X * 10, temppt.Y * 10, 0);
			newFitting.objectLabel.visible = true;

			MainForm.actionManager.RecordAction(new NewTPObjectAction(
				newFitting, owner, owner.doc.tracObjects, owner.doc.tracObjects.Count, oldConnections));

			(owner.owner).setMenuEnables();

			owner.clearSelection();
			(owner.owner).flipToSelectTool();
			newFitting.selected = true;
			List<TPBaseObject> newSel = new List<TPBaseObject>();
			newSel.Add(newFitting);
			(owner.owner).currentSelection(newSel);
			newFitting = null;
		}

		/// <summary>
		/// foundConnectionPoint is null when the click was on empty space, so the pipe then starts
		/// at the bare click point.
		/// </summary>
		void pipesType_Click(Object sender, EventArgs e)
		{
			(owner.owner).weWantPipesTool(selectDownPoint, foundConnectionPoint);
		}

		/// <summary>
		/// Only switches the surface's tool; the label is placed by a later click on the surface.
		/// </summary>
		void newLabel_Click(Object sender, EventArgs e)
		{
			owner.drawingTool = DrawingToolType.DTDrawingLabel;
		}

		/// <summary>
		/// foundObject is a pipe here, because the Size submenu is only built for pipes. The
		/// calculated entry's null Tag becomes diameter 0 in the resize action.
		/// </summary>
		void size_Click(Object sender, EventArgs e)
		{
			TPPipeObject currentPipe = (TPPipeObject)(foundObject);
			EvteDexSizeObject newSizeObj = (EvteDexSizeObject)(((ToolStripMenuItem)sender).Tag);
			float newSize = (newSizeObj == null) ? 0 : newSizeObj.diameter;
			MainForm.actionManager.RecordAction(new PipeResizeAction(owner.owner, currentPipe, newSize));
			(owner.owner).setMenuEnables();
		}

		void misc_Click(Object sender, EventArgs e)
		{
			List<TPBaseObject> nextSelection;
			// Every item wired to this handler carries a MiscMenuItems Tag.
			MiscMenuItems whatToDo = (MiscMenuItems)(((ToolStripMenuItem)sender).Tag);

			switch (whatToDo)
			{
			// Marks the label as selected on a label hit, or the object otherwise, before
			// recording the delete of the single found object.
			case MiscMenuItems.MMI_Delete:
				List<TPBaseObject> deleteList = new List<TPBaseObject>();
				deleteList.Add(foundObject);
				if (hitOn == HitPoints.HP_Label)
				{
					foundObject.labelSelected = true;
					foundObject.selected = false;
				}
				else
					foundObject.selected = true;
				MainForm.actionManager.RecordAction(new DwgObjectDeleteAction(owner.owner, deleteList));
				(owner.owner).setMenuEnables();
				break;
			// Deletes the object on the far side of the clicked connection. hitOn is HP_ConnP
			// whenever foundConnectionPoint is set, so the object itself is marked selected.
			case MiscMenuItems.MMI_DeletedConnectedObject:
				foundObject = foundConnectionPoint.linkedTo.owner;
				deleteList = new List<TPBaseObject>();
				deleteList.Add(foundObject);
				if (hitOn == HitPoints.HP_Label)
				{
					foundObject.labelSelected = true;
					foundObject.selected = false;
				}
				else
					foundObject.selected = true;
				MainForm.actionManager.RecordAction(new DwgObjectDeleteAction(owner.owner, deleteList));
				(owner.owner).setMenuEnables();
				break;
			// Visibility is toggled through a recorded action, so it can be undone.
			case MiscMenuItems.MMI_SwitchLabel:
				if (foundObject.objectLabel != null)
				{
					MainForm.actionManager.RecordAction(new LabelVisibilityUpdateAction(owner, foundObject));
					(owner.owner).setMenuEnables();
				}
				break;
			// Makes the found object, not its label, the only selection.
			case MiscMenuItems.MMI_HighlightOwner:
				owner.clearSelection();
				foundObject.selected = true;
				foundObject.labelSelected = false;
				nextSelection = new List<TPBaseObject>();
				nextSelection.Add(foundObject);
				(owner.owner).currentSelection(nextSelection);
				(owner.owner).setMenuEnables();
				owner.Invalidate();
				break;
			// A hidden label is first made visible through a recorded action, then selected on its
			// own, with its owner left unselected.
			case MiscMenuItems.MMI_HighlightLabel:
				if ((foundObject.objectLabel != null) && !foundObject.objectLabel.visible)
					MainForm.actionManager.RecordAction(new LabelVisibilityUpdateAction(owner, foundObject));
				owner.clearSelection();
				foundObject.selected = false;
				foundObject.labelSelected = true;
				nextSelection = new List<TPBaseObject>();
				nextSelection.Add(foundObject);
				(owner.owner).currentSelection(nextSelection);
				(owner.owner).setMenuEnables();
				owner.Invalidate();
				break;
			// Switches to the select tool and shows the properties panel before selecting the
			// label or the object, depending on which one was hit.
			case MiscMenuItems.MMI_Properties:
				owner.clearSelection();
				(owner.owner).flipToSelectTool();
				(owner.owner).bringUpThePropertiesPanel();
				if (hitOn == HitPoints.HP_Label)
					foundObject.labelSelected = true;
				else
					foundObject.selected = true;
				nextSelection = new List<TPBaseObject>();
				nextSelection.Add(foundObject);
				(owner.owner).currentSelection(nextSelection);
				owner.resetDrawing();
				owner.Invalidate();
				break;
			case MiscMenuItems.MMI_DwgLabelProperties:
				owner.resetDrawing();
				owner.clearSelection();
				foundObject.selected = true;
				nextSelection = new List<TPBaseObject>();
				nextSelection.Add(foundObject);
				(owner.owner).currentSelection(nextSelection);
				(owner.owner).setMenuEnables();
				owner.Invalidate();

				// The dialog gets this processor as caller; labelDialogCompletion handles its
				// result using the labelDialog field.
				labelDialog = new TPDiaLabelCompleted(owner);
				labelDialog.caller = this;
				labelDialog.workingLabel = (TPDwgLabel)(foundObject);

				labelDialog.setDialogFromCharacteristics();

				// The dialog opens 50 pixels up and left of the label's projected position, with
				// its top kept at least 5. A label at screen y 30 gives -20, which is raised to 5.
				Point labelLoc = owner.PointToScreen(owner.worldCamera.point2DFromPoint3D(labelDialog.workingLabel.placePoint).asPoint);
				labelLoc.Offset(-50, -50);
				if (labelLoc.Y < 5)
					labelLoc.Y = 5;
				labelDialog.Location = labelLoc;
				labelDialog.ShowDialog(owner);
				break;
			case MiscMenuItems.MMI_DesignInformation:
				owner.resetDrawing();
				owner.clearSelection();
				foundObject.selected = true;
				nextSelection = new List<TPBaseObject>();
				nextSelection.Add(foundObject);
				(owner.owner).currentSelection(nextSelection);
				(owner.owner).setMenuEnables();
				owner.Invalidate();

				TPDesignAttributesDialog pDialog = new TPDesignAttributesDialog();
				pDialog.owner = owner.owner;
				pDialog.whyWereRunningThisDialog = TPDesignAttributesDialog.WhyWereRunningThisDialog.WWRTD_UpdatingOptions;
				// Attributes not yet specified are loaded from settings. If that fails, a fresh
				// set replaces them before the dialog edits them.
				if (!owner.doc.designAttributions.specified)
				{
					if (!owner.doc.designAttributions.loadFromSettings())
						owner.doc.designAttributions = new TPDesignAttributions();
				}
				pDialog.optionToEdit = owner.doc.designAttributions;
				pDialog.ShowDialog();
				break;
			case MiscMenuItems.MMI_BOMDisplayDefaults:
			case MiscMenuItems.MMI_SOPLDisplayDefaults:

				owner.resetDrawing();
				owner.clearSelection();
				foundObject.selected = true;
				nextSelection = new List<TPBaseObject>();
				nextSelection.Add(foundObject);
				(owner.owner).currentSelection(nextSelection);
				(owner.owner).setMenuEnables();
				owner.Invalidate();

				TPDisplayDefaultsDialog dDialog = new TPDisplayDefaultsDialog();
				dDialog.owner = owner.owner;
				// The Tag is read again to open the SOPL page (index 6) or the BOM page (index 5).
				if (((MiscMenuItems)(((ToolStripMenuItem)sender).Tag)) == MiscMenuItems.MMI_SOPLDisplayDefaults)
					dDialog.lastTabIndex = 6;
				else
					dDialog.lastTabIndex = 5;
				// The dialog edits a clone of the document's display defaults, not the live
				// object.
				dDialog.displayDefaults = (TPDisplayInfo)(owner.doc.displayDefaults.Clone());
				dDialog.populateControls();
				dDialog.ShowDialog();
				break;
			}
		}

		/// <summary>
		/// On OK, a clone of the edited label receives the dialog's font, alignment and text, and
		/// an update action is recorded with both the old and new label. Turning width-scaling off
		/// also resets height to 500. Cancel only closes the dialog, and other codes do nothing.
		/// </summary>
		public void labelDialogCompletion(LabelCodes whatsnext)
		{
			switch (whatsnext)
			{
				case LabelCodes.LC_OK:
					TPDwgLabel newLabel = (TPDwgLabel)(labelDialog.workingLabel.Clone());
					newLabel.fontFamilyName = labelDialog.fontFamilyName;
					newLabel.fontSize = labelDialog.fontSize;
					newLabel.fontStyle = labelDialog.fontStyle;
					newLabel.alignment = labelDialog.alignment;
					newLabel.labelText = labelDialog.labelText;
					if (newLabel.fontScalesWithWidth != labelDialog.fontScalesWithWidth)
					{
						newLabel.fontScalesWithWidth = labelDialog.fontScalesWithWidth;
						if (!newLabel.fontScalesWithWidth)
							newLabel.height = 500;
					}
					MainForm.actionManager.RecordAction(
						new DwgLabelUpdateAction(owner.owner, labelDialog.workingLabel, newLabel));
					(owner.owner).setMenuEnables();
					if (labelDialog != null)
						labelDialog.Close();
					break;
				case LabelCodes.LC_Cancel:
					if (labelDialog != null)
						labelDialog.Close();
					break;
			}
		}
	}
}
