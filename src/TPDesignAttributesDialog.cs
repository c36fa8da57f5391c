/*
 * Loads a copy of the design information into a property grid; OK marks that copy as specified,
 * records it as an undoable update on the owner and refreshes the menus, while Cancel discards it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
	/// <summary>
	/// Edits the design information in a property grid. The grid works on a clone of optionToEdit,
	/// so that DesignAttributionUpdateAction, recorded on OK, can capture the previous object for
	/// undo.
	/// </summary>
	public class TPDesignAttributesDialog : TPDialogForm
	{
		public enum WhyWereRunningThisDialog { WWRTD_UpdatingOptions }

		public MainForm owner;
		public WhyWereRunningThisDialog whyWereRunningThisDialog;
		public TPDesignAttributions optionToEdit;
		TPDesignAttributions copy;

		private PropertyGrid grid;

		public TPDesignAttributesDialog()
		{
			InitializeComponent();
		}

		void TPDesignAttributesDialog_Load(object sender, EventArgs e)
		{
			// owner and optionToEdit must be set before the dialog loads; because the grid edits
			// only the copy, Cancel leaves optionToEdit unchanged.
			copy = (TPDesignAttributions)optionToEdit.Clone();
			grid.SelectedObject = copy;
		}

		void okButton_Click(object sender, EventArgs e)
		{
			copy.specified = true;
			MainForm.actionManager.RecordAction(new DesignAttributionUpdateAction(owner, copy));
			owner.setMenuEnables();
			DialogResult = DialogResult.OK;
			Close();
		}

		void cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		void InitializeComponent()
		{
			this.grid = new PropertyGrid();
			this.SuspendLayout();

			this.grid.Location = new Point(0, 0);
			this.grid.Name = "grid";
			this.grid.Size = new Size(340, 330);
			this.grid.TabIndex = 0;

			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

			this.Controls.Add(this.grid);
			this.finishDialog(new Size(340, 375), 1);
			this.Name = "TPDesignAttributesDialog";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Design Information";
			this.Load += new EventHandler(this.TPDesignAttributesDialog_Load);
			this.ResumeLayout(false);
		}
	}
}
