/*
 * Checks that a drawing survives a save and reopen, that malformed files are refused, that the two
 * report grids export the expected CSV, that a manifold gets one part and one required connection
 * per port, and that pipe labels follow the display defaults. Most tests build the same meter, tee
 * and two-appliance network through DrawingBuilder and run sizing before comparing results. Each
 * temporary file gets a fresh name in the system temp folder and is deleted at the end of the test
 * that wrote it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using NP3D;
using Xunit;

namespace PrisaBex.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// The GUID in "N" form is 32 hex digits with no dashes, so no two calls share a path. With
        /// an empty extension, as in the export tests, the result names a folder that does not
        /// exist, so any file placed inside it cannot be created.
        /// </summary>
        static string tempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// The report as drawn at the drawing's camera, as PNG bytes.
        /// </summary>
        static byte[] picture(TPBaseObject report, DrawingBuilder b)
        {
            // The canvas size is fixed, so two calls draw on canvases of the same size and their
            // PNG bytes can be compared directly.
            using (Bitmap bitmap = new Bitmap(1200, 900))
            using (MemoryStream png = new MemoryStream())
            {
                // The Graphics lives only for the one draw call, so it is released before the
                // bitmap is encoded.
                using (Graphics g = Graphics.FromImage(bitmap))
                    report.drawMe(g, b.surface.worldCamera, false, false);
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                return png.ToArray();
            }
        }

        /// <summary>
        /// Builds a network with every kind of report and some non-default options, sizes it, saves
        /// it, opens it into a second window, and compares the two documents object by object.
        /// </summary>
        [Fact]
        public void SavedDrawingReopensWithObjectsLinksLabelsOptionsAndSizes()
        {
            DrawingBuilder b = new DrawingBuilder();
            TPPipeObject main, toFurnace, toHeater;
            b.TeeToTwoAppliances(out main, out toFurnace, out toHeater);
            TPDwgLabel text = new TPDwgLabel(b.doc, new Point3D(500, 4000, 0));
            text.labelText = "Kitchen";
            text.width = 1000;
            b.Report(text);
            b.Report(new TPPipeBOMGrid(b.doc, new Point3D(0, 5000, 0)));
            b.Report(new TPPipeSOPLGrid(b.doc, new Point3D(0, 9000, 0)));
            b.Report(new TPEngTitleBlock(b.doc, new Point3D(8000, 5000, 0)));
            b.doc.designAttributions.designTitle = "Smith House";
            b.doc.docOptions.defaultRegulatorOutput = 8f;
            b.doc.designAttributions.designDate = new DateTime(2026, 3, 4, 10, 20, 30);
            b.doc.displayDefaults.unitsByType[TPBaseObject.EvteDexTypes.TPT_Pipe].labelFontSize = 10.5f;
            // runSizing returns the problems it found. An empty result means the pipes were sized,
            // so the file holds adjusted diameters to compare after reopening.
            Assert.Empty(b.form.runSizing());

            // saved where the decimal separator is a comma, opened where it is a point
            string path = tempFile(".prisaBex");
            DrawingBuilder reopened = new DrawingBuilder();
            // The thread culture is restored in the finally block so that a failed save or open
            // cannot leave the German culture in place for the tests that follow on this thread.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under de-DE a culture-bound writer would put 10.5 down as "10,5", and the en-US
                // reader would then misread it. The later checks on labelFontSize and
                // defaultRegulatorOutput would catch that.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                b.form.saveFile(path);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                reopened.form.openFile(path);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            PrisaBexDocument doc = reopened.form.ourHappyControl.doc;

            // Objects must come back in the same order, because the loop below pairs them up by
            // index.
            Assert.Equal(b.doc.tracObjects.Select(o => o.GetType()), doc.tracObjects.Select(o => o.GetType()));
            Assert.Equal(b.doc.tracObjects.Select(o => o.serial), doc.tracObjects.Select(o => o.serial));
            for (int i = 0; i < doc.tracObjects.Count; i++)
            {
                TPBaseObject before = b.doc.tracObjects[i], after = doc.tracObjects[i];
                // Compared to 4 decimal places, so rounding in the written text does not fail the
                // test.
                Assert.Equal(before.sectionPressureDrop, after.sectionPressureDrop, 4);
                for (int j = 0; j < after.connectionPoints.Count; j++)
                {
                    TPConnectionPoint was = before.connectionPoints[j].linkedTo, now = after.connectionPoints[j].linkedTo;
                    Assert.Equal(was == null, now == null);
                    if (now != null)
                    {
                        // The reopened link must point at the new document's object with the same
                        // serial, not at an object from the first drawing. Assert.Same checks
                        // identity, not equality.
                        Assert.Same(doc.tracObjects.First(o => o.serial == was.owner.serial), now.owner);
                        Assert.Equal(was.connIndex, now.connIndex);
                        // Links are two-way: the partner's own linkedTo leads back to this
                        // connection point.
                        Assert.Same(after.connectionPoints[j], now.linkedTo);
                    }
                }
                // Sources are compared by serial, with 0 standing in this comparison for an object
                // that has no pressure source.
                Assert.Equal(before.pressureSource == null ? 0 : before.pressureSource.serial,
                    after.pressureSource == null ? 0 : after.pressureSource.serial);
            }
            TPPipeObject pipe = (TPPipeObject)doc.tracObjects.First(o => o.serial == toFurnace.serial);
            Assert.True(pipe.adjusted);
            Assert.Equal(toFurnace.adjustedDiameter, pipe.adjustedDiameter);
            Assert.Equal(toFurnace.inventoryID, pipe.inventoryID);
            Assert.Equal(30f, pipe.length);
            Assert.True(pipe.objectLabel.visible);
            Assert.Equal("Kitchen", doc.tracObjects.OfType<TPDwgLabel>().Single().labelText);
            Assert.Equal("Smith House", doc.designAttributions.designTitle);
            Assert.Equal(new DateTime(2026, 3, 4, 10, 20, 30), doc.designAttributions.designDate);
            Assert.Equal(10.5f, doc.displayDefaults.unitsByType[TPBaseObject.EvteDexTypes.TPT_Pipe].labelFontSize);
            Assert.Equal(8f, doc.docOptions.defaultRegulatorOutput);
            Assert.Equal(PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved, doc.sizingOptions.soplOptions);
            // serials go on above the highest one read
            Assert.True(doc.handoutSerial > b.doc.tracObjects.Max(o => o.serial));
            File.Delete(path);
        }

        /// <summary>
        /// A truncated document and one with an unknown object type must both end in the same
        /// general message.
        /// </summary>
        [Fact]
        public void DocumentThatDoesNotParseIsRefused()
        {
            string path = tempFile(".prisaBex");
            File.WriteAllText(path, "<prisaBexDocument version=\"1.1.0\"><objects>");
            // xUnit's Throws requires the exact type Exception, so a more specific exception type
            // would fail this check.
            Exception broken = Assert.Throws<Exception>(() => TPDocumentWriter.openDocument(path));
            Assert.Equal(".prisaBex document error.", broken.Message);
            File.WriteAllText(path, "<prisaBexDocument version=\"1.1.0\"><objects><dwgObject type=\"teapot\"/></objects></prisaBexDocument>");
            Assert.Equal(".prisaBex document error.", Assert.Throws<Exception>(() => TPDocumentWriter.openDocument(path)).Message);
            File.Delete(path);
        }

        /// <summary>
        /// Exports the bill of materials before and after sizing and then checks every line of the
        /// second export.
        /// </summary>
        [Fact]
        public void BomCsvListsPipesSubtotalsBySizeAndTotal()
        {
            DrawingBuilder b = new DrawingBuilder();
            TPPipeObject main, toFurnace, toHeater;
            b.TeeToTwoAppliances(out main, out toFurnace, out toHeater);
            TPPipeBOMGrid bom = b.Report(new TPPipeBOMGrid(b.doc, new Point3D(0, 5000, 0)));
            string path = tempFile(".csv");
            Assert.True(bom.ExportCSV(path));
            // a calculated pipe has no size until the sizing gives it one
            Assert.StartsWith("P1,Calculated,STEEL,20'", File.ReadAllLines(path)[2]);
            Assert.Empty(b.form.runSizing());

            Assert.True(bom.ExportCSV(path));
            string[] lines = File.ReadAllLines(path);
            Assert.Equal("Bill of Materials", lines[0]);
            Assert.Equal("ID,Size,Type,Length,Load(MBTU),From,To", lines[1]);
            // P1 carries 140, the furnace's 100 plus the heater's 40. Sizes are quoted and their
            // inch mark is doubled, as CSV requires for a field that holds a quote.
            Assert.Equal("P1,\"3/4\"\"\",STEEL,20',140,Gas Meter,Tee", lines[2]);
            Assert.Equal("P2,\"3/4\"\"\",STEEL,30',100,Tee,Gas Furnace", lines[3]);
            Assert.Equal("P3,\"1/2\"\"\",STEEL,10',40,Tee,Gas Hot Water Heater", lines[4]);
            Assert.Equal(",,,,,,", lines[5]);
            // Subtotals are listed smallest size first. The 3/4" row sums P1 and P2, 20' + 30' =
            // 50'.
            Assert.Equal("Sum by Size,\"1/2\"\"\",STEEL,10',,,", lines[6]);
            Assert.Equal(",\"3/4\"\"\",STEEL,50',,,", lines[7]);
            // The length total is 20 + 30 + 10 = 60'. The load column shows 140, the meter pipe's
            // load, not the 280 that adding the three rows would give.
            Assert.Equal("Sum,,,60',140,,", lines[8]);
            File.Delete(path);

            // a failed export leaves the report drawing its cells
            byte[] drawn = picture(bom, b);
            // ThrowsAny also accepts subtypes such as DirectoryNotFoundException, which is what a
            // path inside a missing folder gives.
            Assert.ThrowsAny<IOException>(() => bom.ExportCSV(Path.Combine(tempFile(""), "bom.csv")));
            // The PNG bytes must match exactly, so a failed export must not change how the grid
            // draws.
            Assert.Equal(drawn, picture(bom, b));
        }

        [Fact]
        public void SoplCsvShowsPressuresFallingAlongEachPipe()
        {
            DrawingBuilder b = new DrawingBuilder();
            TPPipeObject main, toFurnace, toHeater;
            b.TeeToTwoAppliances(out main, out toFurnace, out toHeater);
            TPPipeSOPLGrid sopl = b.Report(new TPPipeSOPLGrid(b.doc, new Point3D(0, 5000, 0)));
            Assert.Empty(b.form.runSizing());

            string path = tempFile(".csv");
            sopl.ExportCSV(path);
            string[] lines = File.ReadAllLines(path);
            Assert.Equal("Sum of Pressure Loss Calculations", lines[0]);
            // A title line and four more, with the first pipe row at index 2.
            Assert.Equal(4 + 1, lines.Length);
            string[] first = lines[2].Split(',');
            Assert.Equal("P1", first[0]);
            // Column 7 is a pipe's starting pressure and column 8 its end pressure. The first pipe
            // leaves the source at 7.000.
            Assert.Equal("7.000", first[7]);
            float end = float.Parse(first[8]);
            Assert.True(end < 7f && end > 6.5f);
            // Column 6 holds the drop, start minus end, to three decimals. For example, an end of
            // 6.812 gives "0.188".
            Assert.Equal((7f - end).ToString("F3"), first[6]);
            Assert.Equal("Gas Source", first[9]);
            string[] second = lines[3].Split(',');
            // The second row starts at the pressure where the first ended, so pressures chain
            // along the network.
            Assert.Equal(first[8], second[7]);
            File.Delete(path);

            byte[] drawn = picture(sopl, b);
            Assert.ThrowsAny<IOException>(() => sopl.ExportCSV(Path.Combine(tempFile(""), "sopl.csv")));
            Assert.Equal(drawn, picture(sopl, b));
        }

        /// <summary>
        /// Uses a bare document with no window, and tries both a small and a larger port count.
        /// </summary>
        [Fact]
        public void ManifoldHasAPartAndARequiredConnectionPerPort()
        {
            PrisaBexDocument doc = new PrisaBexDocument();
            foreach (int ports in new int[] { 2, 5 })
            {
                TPPipeFittingObject manifold = new TPPipeFittingObject(doc);
                manifold.identifier = "manifold";
                manifold.numOutlets = ports;
                manifold.leftCenterLine = new Point3D(0, 0, 0);
                Assert.True(manifold.calculateParts());
                manifold.objectIsComplete = true;
                manifold.createConnectionPoints();
                Assert.Equal((uint)ports, manifold.requiredConnections);
                Assert.Equal(ports, manifold.parts.Count);
            }
        }

        [Fact]
        public void PipeLabelShowsWhatTheDisplayDefaultsAskFor()
        {
            DrawingBuilder b = new DrawingBuilder();
            TPPipeObject main, toFurnace, toHeater;
            b.TeeToTwoAppliances(out main, out toFurnace, out toHeater);
            // composeText is not public, so it is reached by reflection and invoked with the pipe
            // entry of the display defaults.
            MethodInfo compose = typeof(TPLabel).GetMethod("composeText", BindingFlags.NonPublic | BindingFlags.Instance);
            TPDisplayInfoUnit pipeUnit = b.doc.displayDefaults.unitsByType[TPBaseObject.EvteDexTypes.TPT_Pipe];
            // The default pipe entry gives three lines joined by CRLF: the inventory ID, the pipe
            // name, and the size (or "Calculated") with the length.
            Assert.Equal("P2\r\nBlack Iron Pipe\r\nCalculated, 30 ft", compose.Invoke(toFurnace.objectLabel, new object[] { pipeUnit }));
            // The comma list sets both which fields appear and their order: the length first, then
            // the material abbreviation.
            pipeUnit.populateTidbitsFrom("length,pipeMAbbrev");
            Assert.Equal("30 ft\r\nSTEEL", compose.Invoke(toFurnace.objectLabel, new object[] { pipeUnit }));

            // display defaults with no pipe entry, as in a file that lacks it: the label is blank
            b.doc.displayDefaults.unitsByType.Remove(TPBaseObject.EvteDexTypes.TPT_Pipe);
            using (Bitmap picture = new Bitmap(800, 600))
            using (Graphics g = Graphics.FromImage(picture))
            {
                // The outline is computed first; with no pipe entry to compose from, it must come
                // out zero wide rather than throw.
                toFurnace.objectLabel.calcOutlineAtCamera(b.surface.worldCamera);
                toFurnace.drawMe(g, b.surface.worldCamera, false, false);
            }
            Assert.Equal(0, toFurnace.objectLabel.outline.Width);
        }
    }
}
