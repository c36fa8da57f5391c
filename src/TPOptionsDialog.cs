using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
	/// <summary>
	/// A property grid on an options object the caller passes (normally a clone). OK and Cancel only
	/// set DialogResult; the caller records the undo action.
	/// </summary>
	public class TPOptionsDialog : Form
	{
		private PropertyGrid grid;
		private Button okButton;
		private Button cancelButton;

		public TPOptionsDialog(string title, object options)
		{
			InitializeComponent();
			Text = title;
			grid.SelectedObject = options;
		}

		void InitializeComponent()
		{
			this.grid = new PropertyGrid();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();

			this.grid.Location = new Point(0, 0);
			this.grid.Name = "grid";
			this.grid.Size = new Size(340, 300);
			this.grid.TabIndex = 0;

			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(172, 310);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";

			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(253, 310);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";

			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(340, 345);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TPOptionsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
