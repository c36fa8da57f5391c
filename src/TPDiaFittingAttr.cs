/*
 * The caller sets identifier, orientation and portCount and then calls populatePulldowns, which
 * fills the orientation list from the catalogue fitting and shows the port box only for a
 * manifold. OK copies the chosen orientation, and for a manifold the port count, back into the
 * properties before calling the owner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
	/// <summary>
	/// Asks for a new fitting's orientation and, for a manifold, its port count. Reports through
	/// owner.loadDialogCompletion and closes itself on OK and on Cancel.
	/// </summary>
	public class TPDiaFittingAttr : TPDialogForm
	{
		public TPDiaResult owner;
		public string identifier { get; set; }
		public TPBaseObject.TracOrientations orientation { get; set; }
		public int portCount { get; set; }

		/// <summary>
		/// Parallel to the items of orientationBox.
		/// </summary>
		List<TPBaseObject.TracOrientations> orientations = new List<TPBaseObject.TracOrientations>();

		private Label orientationLabel;
		private ComboBox orientationBox;
		private Label portLabel;
		private NumericUpDown portBox;

		public TPDiaFittingAttr()
		{
			InitializeComponent();
		}

		public void populatePulldowns()
		{
			orientationBox.Items.Clear();
			orientations.Clear();
			foreach (TPBaseObject.TracOrientations o in TracAvailableObjectLists.availableTracObjects.pipeFittingByIdentifier[identifier].orientations) {
				orientationBox.Items.Add(orientationText(o));
				orientations.Add(o);
			}
			// IndexOf gives -1 when the current orientation is not one the fitting offers, so the
			// first entry is selected instead.
			orientationBox.SelectedIndex = Math.Max(0, orientations.IndexOf(orientation));
			bool manifold = identifier == "manifold";
			portLabel.Visible = portBox.Visible = portBox.Enabled = manifold;
			// Brought into the box's 2 to 12 range, so a portCount of 0 shows as 2.
			portBox.Value = Math.Min(portBox.Maximum, Math.Max(portBox.Minimum, portCount));
		}

		/// <summary>
		/// Readable form of the flag bits, e.g. "Normal", "Rotate 90, flip horizontal".
		/// Rot90 together with Rot180 reads as "Rotate 270".
		/// </summary>
		static string orientationText(TPBaseObject.TracOrientations o)
		{
			bool r90 = (o & TPBaseObject.TracOrientations.TO_Rot90) != 0;
			bool r180 = (o & TPBaseObject.TracOrientations.TO_Rot180) != 0;
			// Rot180 with both flips reads "Rotate 180, flip vertical, flip horizontal"; no bits
			// at all reads "Normal".
			string s = (r90 && r180) ? "Rotate 270" : r90 ? "Rotate 90" : r180 ? "Rotate 180" : "";
			if ((o & TPBaseObject.TracOrientations.TO_FlipVert) != 0) s += (s == "") ? "Flip vertical" : ", flip vertical";
			if ((o & TPBaseObject.TracOrientations.TO_FlipHorz) != 0) s += (s == "") ? "Flip horizontal" : ", flip horizontal";
			return (s == "") ? "Normal" : s;
		}

		void okButton_Click(object sender, EventArgs e)
		{
			// With nothing selected the previous orientation stays; portCount is written back only
			// for a manifold.
			if (orientationBox.SelectedIndex >= 0) orientation = orientations[orientationBox.SelectedIndex];
			if (identifier == "manifold") portCount = (int)portBox.Value;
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
			this.orientationLabel = new Label();
			this.orientationBox = new ComboBox();
			this.portLabel = new Label();
			this.portBox = new NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.portBox)).BeginInit();
			this.SuspendLayout();

			this.orientationLabel.Location = new Point(12, 16);
			this.orientationLabel.Name = "orientationLabel";
			this.orientationLabel.Size = new Size(80, 20);
			this.orientationLabel.Text = "Orientation:";

			this.orientationBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.orientationBox.Location = new Point(95, 13);
			this.orientationBox.Name = "orientationBox";
			this.orientationBox.Size = new Size(180, 21);
			this.orientationBox.TabIndex = 0;

			this.portLabel.Location = new Point(12, 46);
			this.portLabel.Name = "portLabel";
			this.portLabel.Size = new Size(80, 20);
			this.portLabel.Text = "Ports:";

			this.portBox.Minimum = 2;
			this.portBox.Maximum = 12;
			this.portBox.Location = new Point(95, 44);
			this.portBox.Name = "portBox";
			this.portBox.Size = new Size(60, 20);
			this.portBox.TabIndex = 1;

			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

			this.Controls.Add(this.orientationLabel);
			this.Controls.Add(this.orientationBox);
			this.Controls.Add(this.portLabel);
			this.Controls.Add(this.portBox);
			this.finishDialog(new Size(287, 115), 2);
			this.Name = "TPDiaFittingAttr";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Fitting";
			((System.ComponentModel.ISupportInitialize)(this.portBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
