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
	public class TPDesignAttributesDialog : Form
	{
		public enum WhyWereRunningThisDialog { WWRTD_UpdatingOptions }

		public MainForm owner;
		public WhyWereRunningThisDialog whyWereRunningThisDialog;
		public TPDesignAttributions optionToEdit;
		TPDesignAttributions copy;

		private PropertyGrid grid;
		private Button okButton;
		private Button cancelButton;

		public TPDesignAttributesDialog()
		{
			InitializeComponent();
		}

		void TPDesignAttributesDialog_Load(object sender, EventArgs e)
		{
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
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();

			this.grid.Location = new Point(0, 0);
			this.grid.Name = "grid";
			this.grid.Size = new Size(340, 330);
			this.grid.TabIndex = 0;

			this.okButton.Location = new Point(172, 340);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);

			this.cancelButton.Location = new Point(253, 340);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(340, 375);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TPDesignAttributesDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Design Information";
			this.Load += new EventHandler(this.TPDesignAttributesDialog_Load);
			this.ResumeLayout(false);
		}
	}
}
