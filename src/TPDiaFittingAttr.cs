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
	public class TPDiaFittingAttr : Form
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
		private Button okButton;
		private Button cancelButton;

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
			orientationBox.SelectedIndex = Math.Max(0, orientations.IndexOf(orientation));
			bool manifold = identifier == "manifold";
			portLabel.Visible = portBox.Visible = portBox.Enabled = manifold;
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
			string s = (r90 && r180) ? "Rotate 270" : r90 ? "Rotate 90" : r180 ? "Rotate 180" : "";
			if ((o & TPBaseObject.TracOrientations.TO_FlipVert) != 0) s += (s == "") ? "Flip vertical" : ", flip vertical";
			if ((o & TPBaseObject.TracOrientations.TO_FlipHorz) != 0) s += (s == "") ? "Flip horizontal" : ", flip horizontal";
			return (s == "") ? "Normal" : s;
		}

		void okButton_Click(object sender, EventArgs e)
		{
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
			this.okButton = new Button();
			this.cancelButton = new Button();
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

			this.okButton.Location = new Point(119, 80);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);

			this.cancelButton.Location = new Point(200, 80);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(287, 115);
			this.Controls.Add(this.orientationLabel);
			this.Controls.Add(this.orientationBox);
			this.Controls.Add(this.portLabel);
			this.Controls.Add(this.portBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TPDiaFittingAttr";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Fitting";
			((System.ComponentModel.ISupportInitialize)(this.portBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
