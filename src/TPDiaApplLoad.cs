/*
 * Edits a load value that the caller sets before showing the dialog; OK copies the box's value
 * back into consumption before notifying the owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
	/// <summary>
	/// Asks for a consumer appliance's load in MBTU. Reports through owner.loadDialogCompletion and
	/// closes itself on OK and on Cancel.
	/// </summary>
	public class TPDiaApplLoad : TPDialogForm
	{
		public TPDiaResult owner;
		float _consumption;

		private Label loadLabel;
		private NumericUpDown loadBox;

		public TPDiaApplLoad()
		{
			InitializeComponent();
		}

		public float consumption
		{
			get { return _consumption; }
			set
			{
				_consumption = value;
				// The box accepts 0 to 100000 with one decimal, so 123.456 shows as 123.5 and -5
				// as 0, while _consumption keeps the value as given until OK reads the box back.
				loadBox.Value = Math.Min(loadBox.Maximum, Math.Max(loadBox.Minimum, Math.Round((decimal)value, 1)));
			}
		}

		void okButton_Click(object sender, EventArgs e)
		{
			consumption = (float)loadBox.Value;
			owner.loadDialogCompletion(true);
			Close();
		}

		void cancelButton_Click(object sender, EventArgs e)
		{
			owner.loadDialogCompletion(false);
			Close();
		}

		void InitializeComponent()
		{
			this.loadLabel = new Label();
			this.loadBox = new NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.loadBox)).BeginInit();
			this.SuspendLayout();

			this.loadLabel.Location = new Point(12, 16);
			this.loadLabel.Name = "loadLabel";
			this.loadLabel.Size = new Size(90, 20);
			this.loadLabel.Text = "Load (MBTU):";

			this.loadBox.DecimalPlaces = 1;
			this.loadBox.Minimum = 0;
			this.loadBox.Maximum = 100000;
			this.loadBox.Location = new Point(105, 14);
			this.loadBox.Name = "loadBox";
			this.loadBox.Size = new Size(100, 20);
			this.loadBox.TabIndex = 0;

			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

			this.Controls.Add(this.loadLabel);
			this.Controls.Add(this.loadBox);
			this.finishDialog(new Size(217, 85), 1);
			this.Name = "TPDiaApplLoad";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Appliance Load";
			((System.ComponentModel.ISupportInitialize)(this.loadBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
