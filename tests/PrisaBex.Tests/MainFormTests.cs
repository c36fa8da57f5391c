/*
 * Drives a real main window through its menus, mouse events and modal dialogs, using the Ui
 * helpers. xUnit makes a new instance per test, so each test starts from a fresh window, empty
 * drawing and select tool. A dialog's answer must be queued before the menu item or click that
 * opens it, because that call blocks until the dialog closes. Placement helpers return the last
 * object of the kind just made, and screen converts a connection's world point to the pixel to
 * click. Screen pixels map to world units at ten units a pixel here.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NP3D;
using Xunit;

namespace PrisaBex.Tests
{
    /// <summary>
    /// The jobs of the main window, run through its menus, its drawing surface and its dialogs.
    /// </summary>
    public class MainFormTests
    {
        MainForm form;
        TPDrawingSurface surface;

        public MainFormTests()
        {
            form = new MainForm();
            // The window is shown so that its controls exist before menus and clicks reach them.
            form.Show();
            surface = form.ourHappyControl;
            Ui.Enter(surface);
        }

        void menu(params string[] path)
        {
            // The path lists the item texts from the top-level menu down, for example "Draw",
            // "Appliance", "Gas Meter".
            Ui.Menu(form.MainMenuStrip, path).PerformClick();
        }

        static void okLoad(float load)
        {
            // Queued before the menu item that opens the load dialog, because that call blocks
            // until the dialog is answered.
            Ui.Answer<TPDiaApplLoad>(d =>
            {
                Ui.Find<NumericUpDown>(d, "loadBox").Value = (decimal)load;
                Ui.Find<Button>(d, "okButton").PerformClick();
            });
        }

        static void okPipe(float length, string size)
        {
            Ui.Answer<TPDiaPipeLoad>(d =>
            {
                Ui.Find<NumericUpDown>(d, "lengthBox").Value = (decimal)length;
                // a new pipe's dialog opens at "--Calculated--"
                if (size != null)
                {
                    ComboBox sizes = Ui.Find<ComboBox>(d, "sizeBox");
                    // The size is picked by its item text, such as "1\"", so the text must match
                    // the list exactly.
                    sizes.SelectedIndex = sizes.Items.IndexOf(size);
                }
                Ui.Find<Button>(d, "okButton").PerformClick();
            });
        }

        TPApplianceObject placeMeter(int x, int y)
        {
            menu("Draw", "Appliance", "Gas Meter");
            Ui.Click(surface, x, y);
            // The new appliance is the last one in the document, because placed objects go on the
            // end.
            return surface.doc.tracObjects.OfType<TPApplianceObject>().Last();
        }

        TPApplianceObject placeFurnace(int x, int y, float load)
        {
            // The load dialog opens from the menu item, before the click that places the furnace.
            menu("Draw", "Appliance", "Heating", "Gas Furnace");
            okLoad(load);
            Ui.Click(surface, x, y);
            return surface.doc.tracObjects.OfType<TPApplianceObject>().Last();
        }

        System.Drawing.Point screen(TPConnectionPoint cp)
        {
            // Converts through the surface's camera, so the result follows any pan or zoom.
            return surface.worldCamera.point2DFromPoint3D(cp.connection).asPoint;
        }

        TPPipeObject drawPipe(System.Drawing.Point from, System.Drawing.Point to, float length)
        {
            menu("Draw", "Pipe");
            // The first click opens the pipe dialog, which okPipe answers. The second click ends
            // the pipe at the target.
            Ui.Click(surface, from.X, from.Y);
            okPipe(length, null);
            Ui.Click(surface, to.X, to.Y);
            return surface.doc.tracObjects.OfType<TPPipeObject>().Last();
        }

        [Fact]
        public void StartsWithAnEmptyDrawingMenusAndHelpLine()
        {
            Assert.Empty(surface.doc.tracObjects);
            Assert.Equal(new[] { "File", "Edit", "Draw", "Design", "Help" },
                form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text.Replace("&", "")));
            Assert.Equal(DrawingToolType.DTSelect, surface.drawingTool);
            Assert.StartsWith("Select", form.Controls.OfType<StatusStrip>().Single().Items[0].Text);
            // A fresh window has no file name yet, which the title shows as Untitled.
            Assert.Equal("PrisaBex - Untitled", form.Text);
        }

        [Fact]
        public void PlacesOneGasSourceAndAppliancesWithTheirLoad()
        {
            TPApplianceObject meter = placeMeter(100, 100);
            Assert.Equal(TPApplianceObject.ApplianceClass.AC_SupplierOnly, meter.appClass);
            // A click at pixel 100,100 lands at world 1000,1000, ten world units to the pixel.
            Assert.True(meter.placePoint.matchPoint(new Point3D(1000, 1000, 0)));
            Assert.True(meter.objectLabel.visible);
            // Once a gas source is in place, the menu item for another meter is disabled.
            Assert.False(Ui.Menu(form.MainMenuStrip, "Draw", "Appliance", "Gas Meter").Enabled);

            TPApplianceObject furnace = placeFurnace(400, 100, 80);
            Assert.Equal(80f, furnace.consumption);
            Assert.Equal(2, surface.doc.tracObjects.Count);
            Assert.True(furnace.selected);
            // The asterisk marks a drawing with unsaved changes.
            Assert.Equal("PrisaBex - Untitled *", form.Text);
            // regulators only with a supply pressure that suits them
            Assert.DoesNotContain(Ui.Menu(form.MainMenuStrip, "Draw", "Appliance").DropDownItems.Cast<ToolStripItem>(), i => i.Text == "Regulators");
        }

        [Fact]
        public void DrawsAPipeBetweenFreeConnections()
        {
            TPApplianceObject meter = placeMeter(100, 100);
            TPApplianceObject furnace = placeFurnace(400, 100, 80);
            TPPipeObject pipe = drawPipe(screen(meter.connectionPoints[0]), screen(furnace.connectionPoints[0]), 25);
            // The pipe's start is linked to the meter, and the furnace's connection is linked to
            // the pipe's end.
            Assert.Same(meter.connectionPoints[0], pipe.connectionPoints[0].linkedTo);
            Assert.Same(pipe.connectionPoints[1], furnace.connectionPoints[0].linkedTo);
            Assert.Equal(25f, pipe.length);
            // The dialog was left at Calculated, so sizing may set this pipe's diameter.
            Assert.True(pipe.flowAdjustable);
            Assert.Equal("P1", pipe.inventoryID);
            // Once the pipe is finished, the tool goes back to Select.
            Assert.Equal(DrawingToolType.DTSelect, surface.drawingTool);

            // press, drag and release draws one too; without Shift or Ctrl it turns a corner
            menu("Draw", "Pipe");
            // Answered before the drag, because the press is what opens the dialog.
            okPipe(40, "1\"");
            Ui.Drag(surface, 500, 300, 600, 350);
            TPPipeObject dragged = surface.doc.tracObjects.OfType<TPPipeObject>().Last();
            Assert.Equal(TPPipeObject.PipeDrawingTypes.PDTInDirect, dragged.pipeDrawingType);
            Assert.Equal(new System.Drawing.Point(600, 350), screen(dragged.connectionPoints[1]));
            // A size chosen in the dialog fixes the diameter, unlike a calculated pipe.
            Assert.False(dragged.flowAdjustable);
            Assert.Equal(1f, dragged.diameter);
            Assert.Equal("P2", dragged.inventoryID);
        }

        [Fact]
        public void PipeEndsRefuseAnotherPipeAndAppliancesSnapOntoThem()
        {
            TPApplianceObject meter = placeMeter(100, 100);
            TPPipeObject pipe = drawPipe(screen(meter.connectionPoints[0]), new System.Drawing.Point(300, 100), 20);
            Assert.Null(pipe.connectionPoints[1].linkedTo);

            // a pipe may not start on a pipe's free end
            string seen = null;
            menu("Draw", "Pipe");
            Ui.AnswerMessage("OK", text => seen = text);
            // Pixel 300,100 is the pipe's free end.
            Ui.Click(surface, 300, 100);
            Assert.Contains("can not connect two pipes", seen);
            Assert.Single(surface.doc.tracObjects.OfType<TPPipeObject>());

            // an appliance dropped near the free end snaps onto it and links
            TPApplianceObject furnace = placeFurnace(326, 103, 60);
            Assert.Same(pipe.connectionPoints[1], furnace.connectionPoints[0].linkedTo);
            Assert.True(furnace.connectionPoints[0].connection.matchPoint(pipe.endPoint));

            // undoing the placement frees the pipe end again; redo links it again
            menu("Edit", "Undo");
            Assert.Null(pipe.connectionPoints[1].linkedTo);
            Assert.DoesNotContain(furnace, surface.doc.tracObjects);
            menu("Edit", "Redo");
            Assert.Same(furnace.connectionPoints[0], pipe.connectionPoints[1].linkedTo);

            // a second click on a connection already linked is refused without the pipe dialog
            TPApplianceObject heater = placeFurnace(326, 300, 40);
            menu("Draw", "Pipe");
            // This answer stays active until disposed. If the pipe dialog opened it would be
            // confirmed, so a single pipe afterwards shows the second click was refused, not
            // cancelled.
            Timer ok = Ui.Answer<TPDiaPipeLoad>(d => Ui.Find<Button>(d, "okButton").PerformClick());
            Ui.Click(surface, screen(heater.connectionPoints[0]).X, screen(heater.connectionPoints[0]).Y);
            Ui.Click(surface, screen(furnace.connectionPoints[0]).X, screen(furnace.connectionPoints[0]).Y);
            // Disposed so it cannot answer a dialog opened later in the test.
            ok.Dispose();
            Assert.Single(surface.doc.tracObjects.OfType<TPPipeObject>());
            Assert.Same(pipe.connectionPoints[1], furnace.connectionPoints[0].linkedTo);
            Assert.Null(heater.connectionPoints[0].linkedTo);
        }

        [Fact]
        public void PlacesFittingsAskingOrientationAndPorts()
        {
            menu("Draw", "Fitting", "Tee");
            Ui.Answer<TPDiaFittingAttr>(d => Ui.Find<Button>(d, "okButton").PerformClick());
            Ui.Click(surface, 200, 200);
            TPPipeFittingObject tee = surface.doc.tracObjects.OfType<TPPipeFittingObject>().Single();
            Assert.Equal("tee", tee.identifier);
            // A tee has three connections.
            Assert.Equal(3, tee.connectionPoints.Count);

            menu("Draw", "Fitting", "Manifold");
            Ui.Answer<TPDiaFittingAttr>(d =>
            {
                // Three ports give four connections, the ports plus one more.
                Ui.Find<NumericUpDown>(d, "portBox").Value = 3;
                Ui.Find<Button>(d, "okButton").PerformClick();
            });
            Ui.Click(surface, 500, 300);
            TPPipeFittingObject manifold = surface.doc.tracObjects.OfType<TPPipeFittingObject>().Last();
            Assert.Equal(4, manifold.connectionPoints.Count);
        }

        [Fact]
        public void PlacesATextLabel()
        {
            menu("Draw", "Label");
            Ui.Answer<TPDiaLabelCompleted>(d =>
            {
                Ui.Find<TextBox>(d, "textBox").Text = "Kitchen";
                // With scaling off, the font does not follow the label's width.
                Ui.Find<CheckBox>(d, "scaleWithWidthBox").Checked = false;
                Ui.Find<Button>(d, "okButton").PerformClick();
            });
            Ui.Click(surface, 200, 200);
            TPDwgLabel label = surface.doc.tracObjects.OfType<TPDwgLabel>().Single();
            Assert.Equal("Kitchen", label.labelText);
            Assert.False(label.fontScalesWithWidth);
            // A plain click gives the default width of 1000 world units.
            Assert.Equal(1000f, label.width, 1);

            // a wide, flat drag sizes the label as dragged
            menu("Draw", "Label");
            Ui.Answer<TPDiaLabelCompleted>(d => Ui.Find<Button>(d, "okButton").PerformClick());
            // A 200-pixel-wide drag gives 2000 world units at ten per pixel. The 3-pixel height
            // keeps the drag flat.
            Ui.Drag(surface, 200, 400, 400, 403);
            label = surface.doc.tracObjects.OfType<TPDwgLabel>().Last();
            Assert.Equal(2000f, label.width, 1);
            Assert.False(label.fontScalesWithWidth);
        }

        [Fact]
        public void PlacesTheThreeReports()
        {
            menu("Draw", "B.O.M.");
            Ui.Click(surface, 50, 300);
            menu("Draw", "SOPL Report");
            Ui.Click(surface, 50, 500);
            menu("Draw", "Title Block");
            Ui.Click(surface, 600, 400);
            Assert.Equal(new[] { typeof(TPPipeBOMGrid), typeof(TPPipeSOPLGrid), typeof(TPEngTitleBlock) },
                surface.doc.tracObjects.Select(o => o.GetType()));
            // A report's outline starts at the click point, in screen pixels.
            Assert.Equal(new System.Drawing.Point(50, 300), surface.doc.tracObjects[0].outline.Location);
            Assert.Equal(PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved, surface.doc.sizingOptions.soplOptions);
        }

        [Fact]
        public void PanMovesTheView()
        {
            TPApplianceObject meter = placeMeter(100, 100);
            menu("Draw", "Pan");
            Ui.Drag(surface, 100, 100, 150, 130);
            // The drag moved 50 and 30 pixels, and the camera offset holds exactly those amounts.
            Assert.Equal(50f, surface.worldCamera.offset.x);
            Assert.Equal(30f, surface.worldCamera.offset.y);
            Assert.Equal(new System.Drawing.Point(150, 130), surface.worldCamera.point2DFromPoint3D(meter.placePoint).asPoint);
        }

        [Fact]
        public void SelectToolSelectsMovesAndResizes()
        {
            TPApplianceObject meter = placeMeter(100, 100);
            TPPipeObject pipe = drawPipe(screen(meter.connectionPoints[0]), new System.Drawing.Point(300, 100), 20);
            // Clears the selection so that the press on the meter below starts a fresh selection.
            surface.clearSelection();

            // drag the meter: the linked pipe end follows, the far end stays
            Ui.Drag(surface, 100, 100, 120, 140);
            Assert.True(meter.selected);
            Assert.True(meter.placePoint.matchPoint(new Point3D(1200, 1400, 0)));
            Assert.True(pipe.startPoint.matchPoint(meter.connectionPoints[0].connection));
            // Only the linked end moves; the free end stays at pixel 300,100.
            Assert.Equal(new System.Drawing.Point(300, 100), screen(pipe.connectionPoints[1]));

            // a rubber band on empty space selects what it touches
            Ui.Drag(surface, 280, 85, 330, 110);
            Assert.Equal(new TPBaseObject[] { pipe }, surface.selectedList);

            // a report's corner handle rescales it
            menu("Draw", "B.O.M.");
            Ui.Click(surface, 50, 300);
            TPPipeBOMGrid bom = surface.doc.tracObjects.OfType<TPPipeBOMGrid>().Single();
            System.Drawing.Rectangle before = bom.outline;
            // A click inside the report selects it and shows its resize handles. Without handles,
            // the next press on the corner would not be a resize.
            Ui.Click(surface, before.Left + 10, before.Top + 10);
            // Dragging the bottom-right handle to twice the width and height should double the
            // scale.
            Ui.Drag(surface, before.Right, before.Bottom, before.Left + before.Width * 2, before.Top + before.Height * 2);
            Assert.Equal(2f, bom.scale, 1);
            // The top-left corner stays where it was.
            Assert.Equal(before.Location, bom.outline.Location);
        }

        [Fact]
        public void SizePipesAsksTheDisclaimerThenSizesOrListsProblems()
        {
            TPApplianceObject meter = placeMeter(100, 100);
            TPApplianceObject furnace = placeFurnace(400, 100, 80);
            TPPipeObject pipe = drawPipe(screen(meter.connectionPoints[0]), screen(furnace.connectionPoints[0]), 25);

            // Queued before the menu, because Size Pipes first asks the disclaimer.
            Ui.AnswerMessage("Yes");
            menu("Design", "Size Pipes");
            Assert.True(pipe.adjusted);
            // 80 MBTU over 25 ft: the 30 ft row gives 94 for 1/2"
            Assert.Equal(0.5f, pipe.adjustedDiameter);
            Assert.Equal(PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved, surface.doc.sizingOptions.soplOptions);

            // This furnace is placed with no pipe, so sizing must report it.
            placeFurnace(400, 400, 40);
            string seen = null;
            Ui.AnswerMessage("OK", text => seen = text);
            menu("Design", "Size Pipes");
            Assert.Contains("Gas Furnace: the object is not connected to the gas source.", seen);
            // The unconnected furnace, placed last, is flagged.
            Assert.True(surface.doc.tracObjects.Last().hasResizeError);
        }

        [Fact]
        public void SavesOpensAndStartsNewDrawings()
        {
            TPApplianceObject meter = placeMeter(100, 100);
            TPApplianceObject furnace = placeFurnace(400, 100, 80);
            drawPipe(screen(meter.connectionPoints[0]), screen(furnace.connectionPoints[0]), 25);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".prisaBex");
            form.saveFile(path);
            // Saving clears the asterisk that marks unsaved changes.
            Assert.DoesNotContain("*", form.Text);

            menu("File", "New");
            Assert.Empty(surface.doc.tracObjects);
            // New also empties the undo history.
            Assert.False(Ui.Menu(form.MainMenuStrip, "Edit", "Undo").Enabled);

            form.openFile(path);
            Assert.Equal(3, surface.doc.tracObjects.Count);
            TPPipeObject pipe = surface.doc.tracObjects.OfType<TPPipeObject>().Single();
            // The pipe's far end is still linked to an appliance after reopening.
            Assert.Equal(TPBaseObject.EvteDexTypes.TPT_Appliance, pipe.connectionPoints[1].linkedTo.owner.objectType);
            Assert.Equal("PrisaBex - " + Path.GetFileNameWithoutExtension(path), form.Text);

            // a drawing saved with sizing problems names them once it is open
            placeFurnace(400, 400, 40);
            // The problems found are kept with the drawing, so opening it can show them.
            form.runSizing();
            form.saveFile(path);
            string seen = null;
            Ui.AnswerMessage("OK", text => seen = text);
            form.openFile(path);
            Assert.Contains("Gas Furnace", seen);
            File.Delete(path);
        }

        [Fact]
        public void ExportsTheSelectedReportAsCsv()
        {
            menu("Draw", "B.O.M.");
            Ui.Click(surface, 50, 300);
            ToolStripMenuItem export = Ui.Menu(form.MainMenuStrip, "File", "Export Report as CSV...");
            Assert.True(export.Enabled);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // The Save As dialog is picked out by its title. Its file name box is the one combo
            // box that is not a drop-down list.
            Ui.Answer(f => f.Text == "Save As", f =>
            {
                Ui.Controls(f).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
                Ui.Controls(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
            });
            // The report placed above is still selected, which is what the export works on.
            export.PerformClick();
            Assert.Equal("Bill of Materials", File.ReadAllLines(path)[0]);
            File.Delete(path);
        }

        [Fact]
        public void AboutShowsTheAboutText()
        {
            string seen = null;
            Ui.AnswerMessage("OK", text => seen = text);
            menu("Help", "About");
            // Only checks that the About text names the program.
            Assert.Contains("PrisaBex", seen);
        }
    }
}
