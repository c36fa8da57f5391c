/*
 * Dialog for choosing a pipe's kind, length and size. The caller sets pipeIdentifier, length and
 * diameter, then calls populatePulldowns to build the kind list and the matching size list.
 * Changing the kind rebuilds the size list and keeps the chosen diameter when the new kind offers
 * it. OK writes the three selections back into the properties before notifying owner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
	/// <summary>
	/// Asks for a new pipe's kind, length and size. A diameter of 0 means "Calculated" (sized later).
	/// Reports through owner.loadDialogCompletion and closes itself on OK and on Cancel.
	/// </summary>
	public class TPDiaPipeLoad : TPDialogForm
	{
		public TPDiaResult owner;
		public string pipeIdentifier { get; set; }
		public float length { get; set; }
		public float diameter { get; set; }

		/// <summary>
		/// Parallel to the items of kindBox and sizeBox; sizeDiameters[0] is 0 for "--Calculated--".
		/// </summary>
		List<string> kindIdentifiers = new List<string>();
		List<float> sizeDiameters = new List<float>();

		private Label kindLabel;
		private ComboBox kindBox;
		private Label lengthLabel;
		private NumericUpDown lengthBox;
		private Label sizeLabel;
		private ComboBox sizeBox;

		public TPDiaPipeLoad()
		{
			InitializeComponent();
		}

		public void populatePulldowns()
		{
			kindBox.SelectedIndexChanged -= kindBox_SelectedIndexChanged;
			kindBox.Items.Clear();
			kindIdentifiers.Clear();
			foreach (EvteDexObject p in TracAvailableObjectLists.availableTracObjects.pipeByIdentifier.Values) {
				kindBox.Items.Add(p.kind);
				kindIdentifiers.Add(p.identifier);
			}
			// IndexOf returns -1 for an unknown or null identifier, and Math.Max turns that into
			// the first kind.
			kindBox.SelectedIndex = Math.Max(0, kindIdentifiers.IndexOf(pipeIdentifier));
			fillSizes(diameter);
			// The length is clamped to lengthBox's 0..100000 range because an out-of-range Value
			// throws.
			lengthBox.Value = Math.Min(lengthBox.Maximum, Math.Max(lengthBox.Minimum, Math.Round((decimal)length, 1)));
			kindBox.SelectedIndexChanged += kindBox_SelectedIndexChanged;
		}

		/// <summary>
		/// Lists the standard sizes valid for the selected kind and selects the one matching
		/// selectDiameter, else "--Calculated--".
		/// </summary>
		void fillSizes(float selectDiameter)
		{
			bool iron = kindIdentifiers[kindBox.SelectedIndex] == "iron";
			sizeBox.Items.Clear();
			sizeDiameters.Clear();
			sizeBox.Items.Add("--Calculated--");
			sizeDiameters.Add(0);
			int selection = 0;
			foreach (EvteDexSizeObject s in TracAvailableObjectLists.availableTracObjects.standardPipeSizes) {
				if (iron ? s.validForBlackIron : s.validForCS) {
					// Floats are matched within 0.001. selection takes Count before the Add, which
					// is the index the new item will get. A diameter of 0 never matches, so
					// "--Calculated--" stays selected.
					if (selectDiameter != 0 && Math.Abs(s.diameter - selectDiameter) < 0.001f) selection = sizeDiameters.Count;
					sizeBox.Items.Add(s.label);
					sizeDiameters.Add(s.diameter);
				}
			}
			sizeBox.SelectedIndex = selection;
		}

		void kindBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// If the new kind does not offer the current diameter, fillSizes falls back to index 0
			// ("--Calculated--"). Math.Max guards against a SelectedIndex of -1.
			fillSizes(sizeDiameters[Math.Max(0, sizeBox.SelectedIndex)]);
		}

		void okButton_Click(object sender, EventArgs e)
		{
			pipeIdentifier = kindIdentifiers[kindBox.SelectedIndex];
			length = (float)lengthBox.Value;
			// A diameter of 0 is passed on when "--Calculated--" is chosen.
			diameter = sizeDiameters[sizeBox.SelectedIndex];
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
			this.kindLabel = new Label();
			this.kindBox = new ComboBox();
			this.lengthLabel = new Label();
			this.lengthBox = new NumericUpDown();
			this.sizeLabel = new Label();
			this.sizeBox = new ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.lengthBox)).BeginInit();
			this.SuspendLayout();

			this.kindLabel.Location = new Point(12, 16);
			this.kindLabel.Name = "kindLabel";
			this.kindLabel.Size = new Size(80, 20);
			this.kindLabel.Text = "Pipe:";

			this.kindBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.kindBox.Location = new Point(95, 13);
			this.kindBox.Name = "kindBox";
			this.kindBox.Size = new Size(180, 21);
			this.kindBox.TabIndex = 0;

			this.lengthLabel.Location = new Point(12, 46);
			this.lengthLabel.Name = "lengthLabel";
			this.lengthLabel.Size = new Size(80, 20);
			this.lengthLabel.Text = "Length (feet):";

			this.lengthBox.DecimalPlaces = 1;
			this.lengthBox.Minimum = 0;
			this.lengthBox.Maximum = 100000;
			this.lengthBox.Location = new Point(95, 44);
			this.lengthBox.Name = "lengthBox";
			this.lengthBox.Size = new Size(100, 20);
			this.lengthBox.TabIndex = 1;

			this.sizeLabel.Location = new Point(12, 76);
			this.sizeLabel.Name = "sizeLabel";
			this.sizeLabel.Size = new Size(80, 20);
			this.sizeLabel.Text = "Size:";

			this.sizeBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.sizeBox.Location = new Point(95, 73);
			this.sizeBox.Name = "sizeBox";
			this.sizeBox.Size = new Size(180, 21);
			this.sizeBox.TabIndex = 2;

			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

			this.Controls.Add(this.kindLabel);
			this.Controls.Add(this.kindBox);
			this.Controls.Add(this.lengthLabel);
			this.Controls.Add(this.lengthBox);
			this.Controls.Add(this.sizeLabel);
			this.Controls.Add(this.sizeBox);
			this.finishDialog(new Size(287, 145), 3);
			this.Name = "TPDiaPipeLoad";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Pipe";
			((System.ComponentModel.ISupportInitialize)(this.lengthBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
