/*
 * Tests for the drawing's right-click menu, properties panel and option dialogs, driven through
 * the form of a DrawingBuilder that is shown on screen. xUnit makes a new instance of this class
 * for each test, so each test starts from its own empty drawing. rightClick sends a right
 * MouseDown to the surface and then clicks a path of item texts in the context menu. A dialog that
 * a click opens is answered by a handler given to Ui.Answer, so the handler is registered before
 * the click. Undo goes through the main menu's Edit > Undo.
 */
using System.Linq;
using System.Windows.Forms;
using NP3D;
using Xunit;

namespace PrisaBex.Tests
{
    /// <summary>
    /// The drawing's right-click menu, the properties panel and the option dialogs.
    /// </summary>
    public class RightClickTests
    {
        /// <summary>
        /// Builder holding the document, the form and its drawing surface that every test edits.
        /// </summary>
        DrawingBuilder b = new DrawingBuilder();
        TPDrawingSurface surface;

        /// <summary>
        /// Shows the form so its menus and surface exist as live controls before any mouse events
        /// are sent; Ui.Enter is called on the surface first.
        /// </summary>
        public RightClickTests()
        {
            b.form.Show();
            surface = b.surface;
            Ui.Enter(surface);
        }

        /// <summary>
        /// Opens the context menu with a right-button MouseDown at a screen point, then clicks the
        /// item found by following path from the top level down to the leaf.
        /// </summary>
        void rightClick(System.Drawing.Point at, params string[] path)
        {
            Ui.Mouse(surface, "MouseDown", at.X, at.Y, MouseButtons.Right);
            Ui.Menu(b.form.drawingContextMenu, path).PerformClick();
        }

        /// <summary>
        /// Projects a world point through the surface's camera to the pixel where a click lands on
        /// it.
        /// </summary>
        System.Drawing.Point screen(Point3D p)
        {
            return surface.worldCamera.point2DFromPoint3D(p).asPoint;
        }

        /// <summary>
        /// Registers an OK press for the appliance load dialog, so the next menu item that opens
        /// this dialog completes without a user.
        /// </summary>
        static void okLoad()
        {
            Ui.Answer<TPDiaApplLoad>(d => Ui.Find<Button>(d, "okButton").PerformClick());
        }

        [Fact]
        public void PlacesAppliancesAndFittingsFromTheMenuOntoFreePipeEnds()
        {
            okLoad();
            // The assertion below expects the click at (300, 200) to place the furnace at world
            // (3000, 2000, 0), so at this camera one pixel spans 10 world units.
            rightClick(new System.Drawing.Point(300, 200), "Heating", "Gas Furnace");
            TPApplianceObject furnace = b.doc.tracObjects.OfType<TPApplianceObject>().Single();
            Assert.True(furnace.placePoint.matchPoint(new Point3D(3000, 2000, 0)));
            // 100 is the consumption the load dialog gives a gas furnace when it is accepted
            // unchanged.
            Assert.Equal(100f, furnace.consumption);

            // a fitting, then an appliance, snapped onto free pipe ends
            TPApplianceObject meter = b.Appliance("Gas Meter", 1000, 5000);
            // A null second end leaves the pipe's far end free for a fitting to snap onto.
            TPPipeObject pipe = b.Pipe(meter.connectionPoints[0], null, 10);
            Ui.Answer<TPDiaFittingAttr>(d => Ui.Find<Button>(d, "okButton").PerformClick());
            rightClick(screen(pipe.endPoint), "Fittings", "Tee");
            TPPipeFittingObject tee = b.doc.tracObjects.OfType<TPPipeFittingObject>().Single();
            // Of the tee's connections, exactly one is linked, and its link is the pipe's second
            // connection point.
            Assert.Same(pipe.connectionPoints[1], tee.connectionPoints.Single(cp => cp.linkedTo != null).linkedTo);

            // The branch starts from the first tee connection still unlinked.
            TPPipeObject branch = b.Pipe(tee.connectionPoints.First(cp => cp.linkedTo == null), null, 10);
            okLoad();
            rightClick(screen(branch.endPoint), "Heating", "Space Heater");
            // Last relies on tracObjects keeping insertion order: furnace, meter and then heater.
            TPApplianceObject heater = b.doc.tracObjects.OfType<TPApplianceObject>().Last();
            Assert.Same(branch.connectionPoints[1], heater.connectionPoints[0].linkedTo);
            // Placement moves the heater so its connection sits on the branch's end, not at the
            // clicked pixel.
            Assert.True(heater.connectionPoints[0].connection.matchPoint(branch.endPoint));

            // the gas source is offered only while the drawing has none
            Ui.Mouse(surface, "MouseDown", 600, 600, MouseButtons.Right);
            // The drawing already holds a meter, so the item is present but disabled.
            Assert.False(Ui.Menu(b.form.drawingContextMenu, "Gas Meter").Enabled);
            // No item was clicked, so the menu stays open until it is closed here.
            b.form.drawingContextMenu.Close();
        }

        [Fact]
        public void PipeFromAFreeApplianceConnection()
        {
            TPApplianceObject meter = b.Appliance("Gas Meter", 1000, 1000);
            // Right-clicking a free appliance connection offers Pipe, which switches the surface
            // to the pipe tool.
            rightClick(screen(meter.connectionPoints[0].connection), "Pipe");
            Assert.Equal(DrawingToolType.DTPipes, surface.drawingTool);
            // The pipe load dialog opens when the pipe is finished, so its answer is registered
            // before the click.
            Ui.Answer<TPDiaPipeLoad>(d => Ui.Find<Button>(d, "okButton").PerformClick());
            Ui.Click(surface, 400, 100);
            TPPipeObject pipe = b.doc.tracObjects.OfType<TPPipeObject>().Single();
            Assert.Same(meter.connectionPoints[0], pipe.connectionPoints[0].linkedTo);
        }

        [Fact]
        public void DeleteAndUndoRestoreLinksAndALabelDeleteOnlyHidesTheLabel()
        {
            TPPipeObject main, toFurnace, toHeater;
            // Builds a main pipe into a tee with branches to a furnace and a space heater.
            b.TeeToTwoAppliances(out main, out toFurnace, out toHeater);
            // The tee connection that toFurnace's inlet is joined to, kept to check the link from
            // the tee's side.
            TPConnectionPoint teeSide = toFurnace.connectionPoints[0].linkedTo;
            rightClick(screen(toFurnace.labelLocus()), "Delete");
            Assert.DoesNotContain(toFurnace, b.doc.tracObjects);
            Assert.Null(teeSide.linkedTo);

            // Undo restores both the pipe and the tee's link back to it.
            Ui.Menu(b.form.MainMenuStrip, "Edit", "Undo").PerformClick();
            Assert.Contains(toFurnace, b.doc.tracObjects);
            Assert.Same(toFurnace.connectionPoints[0], teeSide.linkedTo);

            // on the label, Delete hides the label and keeps the object
            TPApplianceObject furnace = (TPApplianceObject)toFurnace.connectionPoints[1].linkedTo.owner;
            // Computes the outline at the camera so the label outline below is in screen
            // coordinates.
            furnace.calcOutlineAtCamera(surface.worldCamera);
            // Ten pixels inside the label's bottom-right corner, so the hit falls on the label.
            rightClick(new System.Drawing.Point(furnace.objectLabel.outline.Right - 10, furnace.objectLabel.outline.Bottom - 10), "Delete");
            Assert.Contains(furnace, b.doc.tracObjects);
            Assert.False(furnace.objectLabel.visible);
            Ui.Menu(b.form.MainMenuStrip, "Edit", "Undo").PerformClick();
            Assert.True(furnace.objectLabel.visible);

            // on a linked point (the pipe's end lies on top), the object across the link goes
            rightClick(screen(furnace.connectionPoints[0].connection), "Delete Connected Object");
            // Deleting across the link removes the furnace and clears the pipe outlet's link.
            Assert.DoesNotContain(furnace, b.doc.tracObjects);
            Assert.Null(toFurnace.connectionPoints[1].linkedTo);
        }

        [Fact]
        public void ObjectMenuTogglesLabelsSizesPipesAndPicksPipesFromReports()
        {
            TPPipeObject main, toFurnace, toHeater;
            b.TeeToTwoAppliances(out main, out toFurnace, out toHeater);
            // Toggling the label is a change to the document, so the title gains the " *" marker.
            rightClick(screen(toFurnace.labelLocus()), "Label visible");
            Assert.False(toFurnace.objectLabel.visible);
            Assert.Equal(" *", b.form.Text.Substring(b.form.Text.Length - 2));

            // Picking a size fixes the diameter and makes the pipe no longer adjustable by sizing;
            // "--Calculated--" gives it back to sizing.
            rightClick(screen(toFurnace.labelLocus()), "Size", "1\"");
            Assert.Equal(1f, toFurnace.diameter);
            Assert.False(toFurnace.flowAdjustable);
            rightClick(screen(toFurnace.labelLocus()), "Size", "--Calculated--");
            Assert.True(toFurnace.flowAdjustable);

            TPPipeBOMGrid bom = b.Report(new TPPipeBOMGrid(b.doc, new Point3D(0, 5000, 0)));
            // Refresh draws the grid so its outline exists before rows are hit-tested.
            surface.Refresh();
            // Rows are taken as 30 pixels high: an offset of 30*3+5 = 95 lands in the row showing
            // main, and 30*4+5 = 125 in the next row, which shows toFurnace.
            System.Drawing.Point second = bom.outline.Location + new System.Drawing.Size(10, 30 * 4 + 5);
            Assert.Same(main, bom.onPipeLine(bom.outline.Location + new System.Drawing.Size(10, 30 * 3 + 5), surface.worldCamera));
            rightClick(second, "Highlight pipe");
            // Highlight pipe replaces the selection with just that pipe.
            Assert.Equal(new TPBaseObject[] { toFurnace }, surface.selectedList);
            // Opened from the grid, the dialog starts on the B.O.M. tab and is cancelled.
            Ui.Answer<TPDisplayDefaultsDialog>(d =>
            {
                Assert.Equal("B.O.M.", Ui.Find<TabControl>(d, "tabs").SelectedTab.Text);
                Ui.Find<Button>(d, "cancelButton").PerformClick();
            });
            rightClick(new System.Drawing.Point(bom.outline.Right - 5, bom.outline.Bottom - 5), "B.O.M. Display Defaults...");
        }

        [Fact]
        public void PropertiesPanelEditsTheSelectionAndRefusesPortChangesOnAConnectedManifold()
        {
            TPApplianceObject furnace = b.Appliance("Gas Furnace", 3000, 1000);
            // Properties... loads a TTConsumerProperties for the furnace into the panel's grid.
            rightClick(screen(furnace.placePoint), "Properties...");
            PropertyGrid grid = b.form.thePropertiesPanel.thePropertiesGrid;
            TTConsumerProperties props = (TTConsumerProperties)grid.SelectedObject;
            props.consumption = 55;
            // The edit reaches the furnace once propertyChanged is called with the edited object.
            b.form.propertyChanged(props);
            Assert.Equal(55f, furnace.consumption);

            // A manifold with 2 outlets has 3 connection points, as the last assertion counts.
            TPPipeFittingObject manifold = b.Fitting("manifold", 1000, 3000, 2);
            b.Pipe(manifold.connectionPoints[1], furnace.connectionPoints[0], 10);
            surface.clearSelection();
            manifold.selected = true;
            // currentSelection reloads the panel's grid for the manifold now selected.
            b.form.currentSelection(surface.selectedList);
            TTManifoldProperties ports = (TTManifoldProperties)grid.SelectedObject;
            // An outlet is joined to a pipe, so the change to 4 ports is refused and outlets and
            // connection points stay at 2 and 3.
            ports.ports = 4;
            b.form.propertyChanged(ports);
            Assert.Equal(2, manifold.numOutlets);
            Assert.Equal(3, manifold.connectionPoints.Count);
        }

        [Fact]
        public void EditLabelIsUndoable()
        {
            TPDwgLabel label = new TPDwgLabel(b.doc, new Point3D(2000, 2000, 0));
            label.labelText = "Kitchen";
            label.width = 1000;
            b.Report(label);
            // The edit dialog's answer replaces the text with "Dining".
            Ui.Answer<TPDiaLabelCompleted>(d =>
            {
                Ui.Find<TextBox>(d, "textBox").Text = "Dining";
                Ui.Find<Button>(d, "okButton").PerformClick();
            });
            rightClick(label.outline.Location + new System.Drawing.Size(5, 5), "Edit Label...");
            Assert.Equal("Dining", b.doc.tracObjects.OfType<TPDwgLabel>().Single().labelText);
            Ui.Menu(b.form.MainMenuStrip, "Edit", "Undo").PerformClick();
            // After undo, exactly one label remains, and it is the instance created above.
            Assert.Same(label, b.doc.tracObjects.OfType<TPDwgLabel>().Single());
        }

        [Fact]
        public void OptionDialogsChangeTheDrawingAndUndo()
        {
            // gas supply: a 2 psi supply brings the regulators into the menus
            Ui.Answer<TPOptionsDialog>(d =>
            {
                ((TPGasSupplyProperties)Ui.Find<PropertyGrid>(d, "grid").SelectedObject).supplyPressureLo = 55.36f;
                // 55.36 in. W.C. is 2 × 27.68, i.e. 2 psi.
                Ui.Find<Button>(d, "okButton").PerformClick();
            });
            Ui.Menu(b.form.MainMenuStrip, "Design", "Gas Supply Options...").PerformClick();
            Assert.Equal(55.36f, b.doc.docOptions.supplyPressureLo);
            // With the higher supply, a Regulators submenu appears under Draw > Appliance and in
            // the context menu.
            Assert.NotNull(Ui.Menu(b.form.MainMenuStrip, "Draw", "Appliance", "Regulators", "Line Regulator"));
            Ui.Mouse(surface, "MouseDown", 600, 600, MouseButtons.Right);
            Assert.True(Ui.Menu(b.form.drawingContextMenu, "Regulators", "Line Regulator").Enabled);
            b.form.drawingContextMenu.Close();
            // Undo returns the default 7 in. W.C. supply and removes the Regulators submenu.
            Ui.Menu(b.form.MainMenuStrip, "Edit", "Undo").PerformClick();
            Assert.Equal(7f, b.doc.docOptions.supplyPressureLo);
            Assert.DoesNotContain(Ui.Menu(b.form.MainMenuStrip, "Draw", "Appliance").DropDownItems.Cast<ToolStripItem>(), i => i.Text == "Regulators");

            // display defaults: the object scale of the appliance tab
            Ui.Answer<TPDisplayDefaultsDialog>(d =>
            {
                // Tabs are keyed by object type name, and scaleBox on the appliance tab sets
                // objectScaleX100.
                TabPage appliances = Ui.Find<TabControl>(d, "tabs").TabPages["TPT_Appliance"];
                ((NumericUpDown)appliances.Controls.Find("scaleBox", false)[0]).Value = 200;
                Ui.Find<Button>(d, "okButton").PerformClick();
            });
            Ui.Menu(b.form.MainMenuStrip, "Design", "Display Defaults...").PerformClick();
            Assert.Equal(200, b.doc.displayDefaults.unitsByType[TPBaseObject.EvteDexTypes.TPT_Appliance].objectScaleX100);

            // design information, shown by the title block
            Ui.Answer<TPDesignAttributesDialog>(d =>
            {
                ((TPDesignAttributions)Ui.Find<PropertyGrid>(d, "grid").SelectedObject).designTitle = "Smith House";
                Ui.Find<Button>(d, "okButton").PerformClick();
            });
            Ui.Menu(b.form.MainMenuStrip, "Design", "Design Information...").PerformClick();
            Assert.Equal("Smith House", b.doc.designAttributions.designTitle);
            // Saving design information also marks it as specified.
            Assert.True(b.doc.designAttributions.specified);
            Ui.Menu(b.form.MainMenuStrip, "Edit", "Undo").PerformClick();
            Assert.NotEqual("Smith House", b.doc.designAttributions.designTitle);
        }
    }
}
