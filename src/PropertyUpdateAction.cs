/*
 * Undoable actions for the GuiLabs.Undo framework. Each one swaps a single options object on the
 * document reached through MainForm's ourHappyControl. The constructor captures the document's
 * current object as the undo value. ExecuteCore installs the new object and UnExecuteCore puts the
 * captured one back. Both then refresh whatever depends on that object and repaint the control.
 * changeCnt goes up on execute and down on undo, so a do followed by an undo leaves it where it
 * started.
 */
using System.Windows.Forms;

using GuiLabs.Undo;

namespace PrisaBex
{
    class SystemPropertyUpdateAction : AbstractAction
    {
        MainForm myForm;
        TPGasSupplyProperties undoProperties;
        TPGasSupplyProperties doProperties;

        public SystemPropertyUpdateAction(MainForm myForm, TPGasSupplyProperties newProperties)
        {
            this.myForm = myForm;
            doProperties = newProperties;
            // The undo value is captured when the action is built, not when it runs. If docOptions
            // changes in between, undo restores the value from construction time.
            undoProperties = myForm.ourHappyControl.doc.docOptions;
        }

        protected override void ExecuteCore()
        {
            myForm.ourHappyControl.doc.docOptions = doProperties;
            // After the swap, sizing results are marked stale and menus are rebuilt from the new
            // options before the repaint.
            myForm.ourHappyControl.doc.invalidateSizing();
            myForm.BuildMenus();
            myForm.ourHappyControl.Invalidate();
            myForm.changeCnt++;
        }

        protected override void UnExecuteCore()
        {
            // Undo repeats the same refresh steps in the same order, so the control never shows
            // sizing or menus left over from the discarded options.
            myForm.ourHappyControl.doc.docOptions = undoProperties;
            myForm.ourHappyControl.doc.invalidateSizing();
            myForm.BuildMenus();
            myForm.ourHappyControl.Invalidate();
            myForm.changeCnt--;
        }
    }

    class DesignAttributionUpdateAction : AbstractAction
    {
        MainForm myForm;
        TPDesignAttributions undoProperties;
        TPDesignAttributions doProperties;

        public DesignAttributionUpdateAction(MainForm myForm,
                                             TPDesignAttributions newProperties)
        {
            this.myForm = myForm;
            doProperties = newProperties;
            // Only the reference to the current attributions is kept for undo.
            undoProperties = myForm.ourHappyControl.doc.designAttributions;
        }

        protected override void ExecuteCore()
        {
            myForm.ourHappyControl.doc.designAttributions = doProperties;
            // The attributions are also written to settings, and undo writes the restored object
            // too, so settings follow the attributions currently in force.
            doProperties.saveToSettings();
            myForm.ourHappyControl.Invalidate();
            myForm.changeCnt++;
        }

        protected override void UnExecuteCore()
        {
            myForm.ourHappyControl.doc.designAttributions = undoProperties;
            undoProperties.saveToSettings();
            myForm.ourHappyControl.Invalidate();
            myForm.changeCnt--;
        }
    }

    class DisplayDefaultsUpdateAction : AbstractAction
    {
        MainForm myForm;
        TPDisplayInfo undoProperties;
        TPDisplayInfo doProperties;

        public DisplayDefaultsUpdateAction(MainForm myForm, TPDisplayInfo newProperties)
        {
            this.myForm = myForm;
            doProperties = newProperties;
            undoProperties = myForm.ourHappyControl.doc.displayDefaults;
        }

        protected override void ExecuteCore()
        {
            myForm.ourHappyControl.doc.displayDefaults = doProperties;
            // Outlines are recalculated before Invalidate, so the repaint draws with the new
            // display defaults.
            myForm.ourHappyControl.recalculateAllOutlines();
            myForm.ourHappyControl.Invalidate();
            myForm.changeCnt++;
        }

        protected override void UnExecuteCore()
        {
            myForm.ourHappyControl.doc.displayDefaults = undoProperties;
            myForm.ourHappyControl.recalculateAllOutlines();
            myForm.ourHappyControl.Invalidate();
            myForm.changeCnt--;
        }
    }

    class SizingOptionsUpdateAction : AbstractAction
    {
        MainForm myForm;
        PipeSizingOptions undoProperties;
        PipeSizingOptions doProperties;
        public SizingOptionsUpdateAction(MainForm myForm, PipeSizingOptions newProperties)
        {
            this.myForm = myForm;
            doProperties = newProperties;
            // Captures the current sizing options for undo before any execute replaces them.
            undoProperties = myForm.ourHappyControl.doc.sizingOptions;
        }

        protected override void ExecuteCore()
        {
            myForm.ourHappyControl.doc.sizingOptions = doProperties;
            // Changing sizing options marks existing sizing results stale before repainting, and
            // undo does the same.
            myForm.ourHappyControl.doc.invalidateSizing();
            myForm.ourHappyControl.Invalidate();
            myForm.changeCnt++;
        }

        protected override void UnExecuteCore()
        {
            myForm.ourHappyControl.doc.sizingOptions = undoProperties;
            myForm.ourHappyControl.doc.invalidateSizing();
            myForm.ourHappyControl.Invalidate();
            myForm.changeCnt--;
        }
    }
}
