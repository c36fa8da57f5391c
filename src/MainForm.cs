/*
 * The application window ties the drawing surface, the menus and the status line to one static
 * undo ActionManager. Menu handlers pick a drawing tool with matching help text, record undoable
 * actions, open and save documents through TPDocumentWriter, and run pipe sizing. A change counter
 * shared with the actions drives the unsaved marker in the title. Actions raise and lower it, and
 * saving or loading resets the saved baseline. setMenuEnables re-reads the undo stack, selection
 * and supplier count, so the Undo, Redo, Delete, Properties, Export and gas-source items stay in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using GuiLabs.Undo;
using PrisaBex.Properties;

namespace PrisaBex
{
    /// <summary>
    /// The main window: menus, the drawing surface and a status line for help text.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Static, so there is one undo history for the process; newDocument clears it, so undo
        /// never reaches into a previous document.
        /// </summary>
        public static ActionManager actionManager = new ActionManager();

        public TPDrawingSurface ourHappyControl;
        public ContextMenuStrip drawingContextMenu;
        public TPPropertiesPanel thePropertiesPanel;
        /// <summary>
        /// Where the properties panel opens when it is first created.
        /// </summary>
        public Point propertiesPosition;

        MenuStrip mainMenu;
        StatusStrip statusStrip;
        ToolStripStatusLabel helpLabel;
        ToolStripMenuItem undoItem, redoItem, deleteItem, propertiesItem, exportItem;
        /// <summary>
        /// Menu items for supplier-only appliances, refilled by applianceMenu; setMenuEnables
        /// disables them all while the drawing already holds a supplier.
        /// </summary>
        List<ToolStripMenuItem> gasSourceItems = new List<ToolStripMenuItem>();

        string currentFile;
        /// <summary>
        /// changes is the running count and savedChanges its value at the last save or load.
        /// Comparing the two, rather than testing for zero, lets undoing back to the saved state
        /// clear the marker.
        /// </summary>
        int changes;
        int savedChanges;

        public MainForm()
        {
            ourHappyControl = new TPDrawingSurface();
            // Set before anything else so actions that use the surface's owner reach this form's
            // changeCnt.
            ourHappyControl.owner = this;
            ourHappyControl.Dock = DockStyle.Fill;
            drawingContextMenu = new ContextMenuStrip();
            mainMenu = new MenuStrip();
            statusStrip = new StatusStrip();
            helpLabel = new ToolStripStatusLabel();
            statusStrip.Items.Add(helpLabel);

            Controls.Add(ourHappyControl);
            Controls.Add(mainMenu);
            Controls.Add(statusStrip);
            MainMenuStrip = mainMenu;
            ClientSize = new Size(1000, 700);
            propertiesPosition = new Point(60, 120);

            BuildMenus();
            newDocument(new PrisaBexDocument(), null);
            flipToSelectTool();
        }

        /// <summary>
        /// Counts recorded changes; the title shows "*" while it differs from its value at the
        /// last save or open.
        /// </summary>
        public int changeCnt
        {
            get { return changes; }
            // Every set, including ++ and -- from actions, refreshes the title.
            set
            {
                changes = value;
                updateTitle();
            }
        }

        void updateTitle()
        {
            string name = (currentFile == null) ? "Untitled" : Path.GetFileNameWithoutExtension(currentFile);
            // Example: after a save at 3 changes, one undo gives 2, which differs from 3, so " *"
            // shows; redo returns to 3 and the marker goes.
            Text = "PrisaBex - " + name + (changes != savedChanges ? " *" : "");
        }

        public void setHelpText(string text)
        {
            helpLabel.Text = text;
        }

        public void flipToSelectTool()
        {
            ourHappyControl.drawingTool = DrawingToolType.DTSelect;
            setHelpText("Select: click or drag around objects to select them, drag to move them.");
        }

        #region Menus

        static ToolStripMenuItem item(string text, EventHandler onClick)
        {
            return new ToolStripMenuItem(text, null, onClick);
        }

        /// <summary>
        /// Builds the menus anew; the appliance menu follows the supply pressure in the options.
        /// </summary>
        public void BuildMenus()
        {
            // Both are cleared first, since applianceMenu adds to gasSourceItems and old items
            // would otherwise still be switched by setMenuEnables.
            mainMenu.Items.Clear();
            gasSourceItems.Clear();

            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(item("&New", (s, e) => newDocument(new PrisaBexDocument(), null)));
            file.DropDownItems.Add(item("&Open...", (s, e) => openWithDialog()));
            file.DropDownItems.Add(item("&Save", (s, e) => save(false)));
            file.DropDownItems.Add(item("Save &As...", (s, e) => save(true)));
            // Kept in a field, like undoItem, redoItem, deleteItem and propertiesItem, so
            // setMenuEnables can enable or disable it.
            exportItem = item("&Export Report as CSV...", (s, e) => exportReport());
            file.DropDownItems.Add(exportItem);
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add(item("E&xit", (s, e) => Close()));
            mainMenu.Items.Add(file);

            ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
            undoItem = item("&Undo", (s, e) => undoRedo(true));
            undoItem.ShortcutKeys = Keys.Control | Keys.Z;
            redoItem = item("&Redo", (s, e) => undoRedo(false));
            redoItem.ShortcutKeys = Keys.Control | Keys.Y;
            deleteItem = item("&Delete", (s, e) => deleteSelection());
            propertiesItem = item("&Properties...", (s, e) => bringUpThePropertiesPanel());
            edit.DropDownItems.AddRange(new ToolStripItem[] { undoItem, redoItem, new ToolStripSeparator(), deleteItem, propertiesItem });
            mainMenu.Items.Add(edit);

            ToolStripMenuItem draw = new ToolStripMenuItem("&Draw");
            draw.DropDownItems.Add(item("&Select", (s, e) => flipToSelectTool()));
            draw.DropDownItems.Add(item("Pa&n", (s, e) => chooseTool(DrawingToolType.DTPanning, "Pan: drag to move the view.")));
            draw.DropDownItems.Add(item("&Pipe", (s, e) => chooseTool(DrawingToolType.DTPipes,
                "Drawing Pipes: Click the mouse where you want the pipe to start. Hold shift for direct line or cntl for orthogonal.")));
            draw.DropDownItems.Add(applianceMenu());
            ToolStripMenuItem fittings = new ToolStripMenuItem("&Fitting");
            foreach (EvteDexFittingObject fitting in TracAvailableObjectLists.availableTracObjects.pipeFittingList)
            {
                // Each handler captures its own kind string.
                string kind = fitting.kind;
                fittings.DropDownItems.Add(item(kind, (s, e) =>
                {
                    // chooseTool comes first because setting drawingTool makes the surface create
                    // the fitting tool, which the following cast reads from currentTool.
                    chooseTool(DrawingToolType.DTPipeFittings, "Fitting: click where the " + kind + " goes.");
                    ((DTDrawPipeFittingTool)ourHappyControl.currentTool).whichFittingAmI = kind;
                }));
            }
            draw.DropDownItems.Add(fittings);
            draw.DropDownItems.Add(item("&Label", (s, e) => chooseTool(DrawingToolType.DTDrawingLabel, "Label: click, or click and drag a box.")));
            draw.DropDownItems.Add(new ToolStripSeparator());
            draw.DropDownItems.Add(item("&B.O.M.", (s, e) => chooseTool(DrawingToolType.DTBOM, "B.O.M.: click where its top-left corner goes.")));
            draw.DropDownItems.Add(item("S&OPL Report", (s, e) => chooseTool(DrawingToolType.DTSOPL, "SOPL Report: click where its top-left corner goes.")));
            draw.DropDownItems.Add(item("&Title Block", (s, e) => chooseTool(DrawingToolType.DTEngTitleBlock, "Title Block: click where its top-left corner goes.")));
            mainMenu.Items.Add(draw);

            ToolStripMenuItem design = new ToolStripMenuItem("De&sign");
            design.DropDownItems.Add(item("&Size Pipes", (s, e) => sizePipes()));
            design.DropDownItems.Add(new ToolStripSeparator());
            design.DropDownItems.Add(item("&Gas Supply Options...", (s, e) => editGasSupplyOptions()));
            design.DropDownItems.Add(item("Si&zing Options...", (s, e) => editSizingOptions()));
            design.DropDownItems.Add(item("&Display Defaults...", (s, e) => editDisplayDefaults()));
            design.DropDownItems.Add(item("Design &Information...", (s, e) => editDesignInformation()));
            mainMenu.Items.Add(design);

            ToolStripMenuItem help = new ToolStripMenuItem("&Help");
            help.DropDownItems.Add(item("&About", (s, e) => MessageBox.Show(this, Resources.AboutText, "About PrisaBex")));
            mainMenu.Items.Add(help);

            setMenuEnables();
        }

        /// <summary>
        /// Appliances by category, in catalogue order; regulators only when the supply pressure
        /// suits them.
        /// </summary>
        ToolStripMenuItem applianceMenu()
        {
            ToolStripMenuItem appliances = new ToolStripMenuItem("&Appliance");
            Dictionary<string, ToolStripMenuItem> categories = new Dictionary<string, ToolStripMenuItem>();
            // Read when the menus are built, so the listed regulators match the pressure at the
            // last BuildMenus call.
            float supply = ourHappyControl.doc.docOptions.supplyPressureLo;
            foreach (TracApplianceObject anApp in TracAvailableObjectLists.availableTracObjects.applianceList)
            {
                if (anApp.legacy || !anApp.regulatorAppropriateForThisSystemPressure(supply))
                    continue;
                string kind = anApp.kind;
                ToolStripMenuItem kindItem = item(kind, (s, e) =>
                {
                    // As with fittings, chooseTool creates the appliance tool before the cast sets
                    // the kind to place.
                    chooseTool(DrawingToolType.DTAppliances, "Appliance: click where the " + kind + " goes.");
                    ((DTDrawApplianceTool)ourHappyControl.currentTool).newApplianceKind = kind;
                });
                if (anApp.inferredAppClass == TPApplianceObject.ApplianceClass.AC_SupplierOnly)
                    gasSourceItems.Add(kindItem);
                ToolStripMenuItem parent = appliances;
                // An empty category puts the item straight in the Appliance menu. Otherwise the
                // category's submenu is made the first time it is seen, so categories appear in
                // the order of their first listed appliance.
                if (anApp.category.Length > 0)
                {
                    if (!categories.TryGetValue(anApp.category, out parent))
                    {
                        parent = new ToolStripMenuItem(anApp.category);
                        categories.Add(anApp.category, parent);
                        appliances.DropDownItems.Add(parent);
                    }
                }
                parent.DropDownItems.Add(kindItem);
            }
            return appliances;
        }

        void chooseTool(DrawingToolType tool, string help)
        {
            ourHappyControl.drawingTool = tool;
            setHelpText(help);
        }

        public void setMenuEnables()
        {
            undoItem.Enabled = actionManager.CanUndo;
            redoItem.Enabled = actionManager.CanRedo;
            List<TPBaseObject> selection = ourHappyControl.selectedList;
            // Delete needs any selection, Properties exactly one object, and Export a single
            // selected report.
            deleteItem.Enabled = selection.Count > 0;
            propertiesItem.Enabled = selection.Count == 1;
            exportItem.Enabled = selectedReport() != null;
            // Any supplier-only appliance on the surface disables every gas-source item.
            bool haveSource = ourHappyControl.countOfApplianceClass(TPApplianceObject.ApplianceClass.AC_SupplierOnly) > 0;
            foreach (ToolStripMenuItem sourceItem in gasSourceItems)
                sourceItem.Enabled = !haveSource;
        }

        TPReoGrid selectedReport()
        {
            List<TPBaseObject> selection = ourHappyControl.selectedList;
            // Only a single selected BOM or SOPL report qualifies, and the cast relies on those
            // objects being TPReoGrid.
            if (selection.Count == 1 && (selection[0].objectType == TPBaseObject.EvteDexTypes.TPT_BOM ||
                selection[0].objectType == TPBaseObject.EvteDexTypes.TPT_SOPLRpt))
                return (TPReoGrid)selection[0];
            return null;
        }

        #endregion

        #region Selection and properties

        public void currentSelection(List<TPBaseObject> selection)
        {
            // With no panel open only the menu enables are updated; an empty or multi-object
            // selection clears the grid.
            if (thePropertiesPanel != null)
                thePropertiesPanel.thePropertiesGrid.SelectedObject =
                    (selection.Count == 1) ? selection[0].generatePropertyRepresentation(true) : null;
            setMenuEnables();
        }

        public void bringUpThePropertiesPanel()
        {
            // The panel is created once and reused, so later calls only refresh what it shows.
            if (thePropertiesPanel == null)
            {
                thePropertiesPanel = new TPPropertiesPanel();
                thePropertiesPanel.owner = this;
                thePropertiesPanel.Location = propertiesPosition;
                thePropertiesPanel.Show(this);
            }
            currentSelection(ourHappyControl.selectedList);
        }

        /// <summary>
        /// An edit in the properties panel goes to the object it represents.
        /// </summary>
        public void propertyChanged(object representation)
        {
            // A label representation leads to the label's owner object; any other representation
            // is cast to TTObjectProperties, and a different type makes the cast throw.
            TPBaseObject target = (representation is TTLabelProperties) ?
                ((TTLabelProperties)representation).represents.owner : ((TTObjectProperties)representation).represents;
            // The edit goes straight to the object and only bumps changeCnt; no action is
            // recorded, so Undo does not reverse it.
            target.updateFromPropertyRepresentation();
            if (target.pipeRunObject)
                ourHappyControl.doc.invalidateSizing();
            ourHappyControl.recalculateAllOutlines();
            ourHappyControl.Invalidate();
            changeCnt++;
        }

        public void weWantPipesTool(Point startAt, TPConnectionPoint startConnection)
        {
            // Empty help text clears the status line; the pipe tool then starts at startAt with
            // startConnection highlighted.
            chooseTool(DrawingToolType.DTPipes, "");
            DTDrawPipeTool pipeTool = (DTDrawPipeTool)ourHappyControl.currentTool;
            pipeTool.highlightedConnectionPoint = startConnection;
            pipeTool.setFirstPipePoint(startAt);
        }

        void deleteSelection()
        {
            List<TPBaseObject> selection = ourHappyControl.selectedList;
            if (selection.Count == 0)
                return;
            // RecordAction executes the action and keeps it for undo; the action copies the
            // selection list, so later selection changes do not affect it.
            actionManager.RecordAction(new DwgObjectDeleteAction(this, selection));
            setMenuEnables();
        }

        void undoRedo(bool undo)
        {
            // The active tool is reset first so no in-progress tool state outlives the change to
            // the drawing.
            ourHappyControl.currentTool.resetTool();
            if (undo)
                actionManager.Undo();
            else
                actionManager.Redo();
            ourHappyControl.resetDrawing();
            currentSelection(ourHappyControl.selectedList);
        }

        #endregion

        #region Files

        void newDocument(PrisaBexDocument doc, string path)
        {
            ourHappyControl.currentTool.resetTool();
            ourHappyControl.doc = doc;
            // A fresh camera restores the default zoom and a zero offset.
            ourHappyControl.worldCamera = new NP3D.Camera();
            // Cleared because the recorded actions hold objects of the old document.
            actionManager.Clear();
            currentFile = path;
            // Set directly, bypassing the changeCnt setter; updateTitle at the end shows the
            // result.
            changes = savedChanges = 0;
            // Rebuilt because the appliance list depends on this document's supply pressure.
            BuildMenus();
            ourHappyControl.resetDrawing();
            currentSelection(ourHappyControl.selectedList);
            updateTitle();
        }

        public void openFile(string path)
        {
            newDocument(TPDocumentWriter.openDocument(path), path);
            // Objects saved with sizing problems are named once all loading has finished.
            List<string> lines = new List<string>();
            foreach (TPBaseObject o in ourHappyControl.doc.tracObjects)
                if (o.hasResizeError)
                    lines.Add(o.textIdentifierForErrorMsg());
            if (lines.Count > 0)
                MessageBox.Show(this, "These objects had sizing problems when the drawing was saved:" + Environment.NewLine +
                    string.Join(Environment.NewLine, lines), "Pipe Sizing Problems");
        }

        public void saveFile(string path)
        {
            // If saveDocument throws, currentFile and savedChanges stay as they were and the title
            // keeps its marker.
            TPDocumentWriter.saveDocument(ourHappyControl.doc, path);
            currentFile = path;
            savedChanges = changes;
            updateTitle();
        }

        void openWithDialog()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "PrisaBex drawings (*.prisaBex)|*.prisaBex|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                // Any exception from reading or from the error scan is shown as a message. The
                // previous document stays only if openDocument itself failed, since newDocument
                // runs right after it.
                openFile(dialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Could not open " + dialog.FileName + ": " + ex.Message, Application.ProductName);
            }
        }

        void save(bool askForName)
        {
            string path = currentFile;
            // Save As always asks; plain Save asks only for an untitled drawing.
            if (askForName || path == null)
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "PrisaBex drawings (*.prisaBex)|*.prisaBex";
                dialog.DefaultExt = "prisaBex";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                path = dialog.FileName;
            }
            saveFile(path);
        }

        void exportReport()
        {
            TPReoGrid report = selectedReport();
            if (report == null)
                return;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "CSV files (*.csv)|*.csv";
            dialog.DefaultExt = "csv";
            if (dialog.ShowDialog(this) == DialogResult.OK)
                report.ExportCSV(dialog.FileName);
        }

        #endregion

        #region Design

        /// <summary>
        /// Runs the five sizing passes, stopping at the first that fails, and marks each object
        /// named in the errors.
        /// </summary>
        public TPPipeSizingErrorList runSizing()
        {
            PrisaBexDocument doc = ourHappyControl.doc;
            TPGasSupplyProperties options = doc.docOptions;
            TPBLMPipeSizeCalculator calculator = new TPBLMPipeSizeCalculator(ourHappyControl);
            TPPipeSizingErrorList errors = new TPPipeSizingErrorList();
            // Pass 2 gets the low supply pressure and allowed drop, pass 3 the source kind and
            // allowed drop.
            bool sized = calculator.sizingPass1(errors) &&
                calculator.sizingPass2(options.supplyPressureLo, options.maxPressureDrop, errors) &&
                calculator.sizingPass3(options.sourceKind, options.maxPressureDrop, errors) &&
                calculator.sizingPass4(errors) &&
                calculator.sizingPass5(errors);
            // Flags are set for every reported error whether or not sizing finished; nothing here
            // clears the flag on objects without errors.
            foreach (TPPipeSizingError error in errors)
                error.obj.hasResizeError = true;
            // The validity message is cleared only after full success; a failure leaves the
            // previous message in place.
            if (sized)
                doc.sizingOptions.sizingValidityMsg = "";
            return errors;
        }

        void sizePipes()
        {
            PipeSizingOptions sizing = ourHappyControl.doc.sizingOptions;
            // The disclaimer is asked until accepted once. Acceptance is stored in the document's
            // sizing options directly, not through an action.
            if (sizing.soplOptions != PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved)
            {
                if (MessageBox.Show(this, Resources.SOPL_DisclaimerText, Application.ProductName, MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return;
                sizing.soplOptions = PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved;
            }
            TPPipeSizingErrorList errors = runSizing();
            ourHappyControl.resetDrawing();
            if (errors.Count > 0)
            {
                List<string> lines = new List<string>();
                foreach (TPPipeSizingError error in errors)
                    lines.Add(error.message);
                MessageBox.Show(this, string.Join(Environment.NewLine, lines), "Pipe Sizing Problems");
            }
        }

        void editGasSupplyOptions()
        {
            // Edited on a clone so Cancel leaves the document's options untouched; only OK records
            // an action with the edited copy.
            TPGasSupplyProperties copy = (TPGasSupplyProperties)ourHappyControl.doc.docOptions.Clone();
            if (new TPOptionsDialog("Gas Supply Options", copy).ShowDialog(this) == DialogResult.OK)
            {
                actionManager.RecordAction(new SystemPropertyUpdateAction(this, copy));
                setMenuEnables();
            }
        }

        void editSizingOptions()
        {
            // Same pattern as the gas supply options: clone, edit, and record an action only on
            // OK.
            PipeSizingOptions copy = (PipeSizingOptions)ourHappyControl.doc.sizingOptions.Clone();
            if (new TPOptionsDialog("Sizing Options", copy).ShowDialog(this) == DialogResult.OK)
            {
                actionManager.RecordAction(new SizingOptionsUpdateAction(this, copy));
                setMenuEnables();
            }
        }

        void editDisplayDefaults()
        {
            TPDisplayDefaultsDialog dialog = new TPDisplayDefaultsDialog();
            dialog.owner = this;
            // The dialog gets a clone; anything applied on OK happens inside the dialog.
            dialog.displayDefaults = (TPDisplayInfo)ourHappyControl.doc.displayDefaults.Clone();
            dialog.populateControls();
            dialog.ShowDialog();
        }

        /// <summary>
        /// As the title block's menu does: unspecified information comes from the settings, or
        /// the defaults when there are none.
        /// </summary>
        void editDesignInformation()
        {
            PrisaBexDocument doc = ourHappyControl.doc;
            if (!doc.designAttributions.specified && !doc.designAttributions.loadFromSettings())
                doc.designAttributions = new TPDesignAttributions();
            TPDesignAttributesDialog dialog = new TPDesignAttributesDialog();
            dialog.owner = this;
            dialog.whyWereRunningThisDialog = TPDesignAttributesDialog.WhyWereRunningThisDialog.WWRTD_UpdatingOptions;
            // The dialog is given the document's own object, not a copy as the option dialogs
            // above are.
            dialog.optionToEdit = doc.designAttributions;
            dialog.ShowDialog();
        }

        #endregion
    }
}
