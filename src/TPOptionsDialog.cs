using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
	/// <summary>
	/// A property grid on an options object the caller passes (normally a clone). OK and Cancel only
	/// set DialogResult; the caller records the undo action.
	/// </summary>
	public class TPOptionsDialog : TPDialogForm
	{
		private PropertyGrid grid;

		public TPOptionsDialog(string title, object options)
		{
			InitializeComponent();
			Text = title;
			grid.SelectedObject = options;
		}

		void InitializeComponent()
		{
			this.grid = new PropertyGrid();
			this.SuspendLayout();

			this.grid.Location = new Point(0, 0);
			this.grid.Name = "grid";
			this.grid.Size = new Size(340, 300);
			this.grid.TabIndex = 0;

			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.DialogResult = DialogResult.Cancel;

			this.Controls.Add(this.grid);
			this.finishDialog(new Size(340, 345), 1);
			this.Name = "TPOptionsDialog";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
