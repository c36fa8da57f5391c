/*
 * Dialog for editing a label's text and font. setDialogFromCharacteristics copies workingLabel
 * into the controls, so workingLabel must be set before it runs. Each public property reads its
 * control live when asked, so the caller should read the values before the dialog is disposed. The
 * OK and Cancel handlers only pass a code to caller, which must be set before either button is
 * pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
	/// <summary>
	/// Edits a drawing label's text and font. The edited values are read from this dialog's own
	/// properties; workingLabel is never written. OK and Cancel report through
	/// caller.labelDialogCompletion, and the caller closes the dialog.
	/// </summary>
	public class TPDiaLabelCompleted : TPDialogForm
	{
		public TPDiaLabelResult caller;
		public TPDwgLabel workingLabel;

		/// <summary>
		/// Style bits other than bold and italic (underline, strikeout) are kept from the label.
		/// </summary>
		FontStyle otherStyleBits = FontStyle.Regular;

		private Label textLabel;
		private TextBox textBox;
		private Label fontLabel;
		private ComboBox fontBox;
		private Label sizeLabel;
		private NumericUpDown sizeBox;
		private CheckBox boldBox;
		private CheckBox italicBox;
		private Label alignLabel;
		private ComboBox alignBox;
		private CheckBox scaleWithWidthBox;

		public TPDiaLabelCompleted(TPDrawingSurface owningSurface)
		{
			InitializeComponent();
			// fontBox is an editable DropDown, so a family name that is not in this list can still
			// be shown or typed.
			foreach (FontFamily f in FontFamily.Families) fontBox.Items.Add(f.Name);
		}

		public string fontFamilyName { get { return fontBox.Text; } }
		public float fontSize { get { return (float)sizeBox.Value; } }
		public FontStyle fontStyle
		{
			// For example, a label saved as Bold|Underline leaves otherStyleBits at Underline;
			// unchecking Bold then yields Underline alone.
			get { return otherStyleBits | (boldBox.Checked ? FontStyle.Bold : 0) | (italicBox.Checked ? FontStyle.Italic : 0); }
		}
		public StringAlignment alignment { get { return (StringAlignment)alignBox.SelectedIndex; } }
		public string labelText { get { return textBox.Text; } }
		public bool fontScalesWithWidth { get { return scaleWithWidthBox.Checked; } }

		public void setDialogFromCharacteristics()
		{
			textBox.Text = workingLabel.labelText;
			fontBox.Text = workingLabel.fontFamilyName;
			// Setting Value outside Minimum..Maximum throws, so the size is first rounded to one
			// decimal and then clamped to 1..150. For example, 200 becomes 150 and 0.4 becomes 1.
			sizeBox.Value = Math.Min(sizeBox.Maximum, Math.Max(sizeBox.Minimum, Math.Round((decimal)workingLabel.fontSize, 1)));
			boldBox.Checked = (workingLabel.fontStyle & FontStyle.Bold) != 0;
			italicBox.Checked = (workingLabel.fontStyle & FontStyle.Italic) != 0;
			// Masking out Bold and Italic keeps the remaining bits. For example, Bold|Strikeout
			// stores Strikeout here and checks Bold.
			otherStyleBits = workingLabel.fontStyle & ~(FontStyle.Bold | FontStyle.Italic);
			// StringAlignment Near, Center, Far are 0, 1, 2, the order of alignBox's items.
			alignBox.SelectedIndex = (int)workingLabel.alignment;
			scaleWithWidthBox.Checked = workingLabel.fontScalesWithWidth;
		}

		void okButton_Click(object sender, EventArgs e)
		{
			caller.labelDialogCompletion(LabelCodes.LC_OK);
		}

		void cancelButton_Click(object sender, EventArgs e)
		{
			caller.labelDialogCompletion(LabelCodes.LC_Cancel);
		}

		void InitializeComponent()
		{
			this.textLabel = new Label();
			this.textBox = new TextBox();
			this.fontLabel = new Label();
			this.fontBox = new ComboBox();
			this.sizeLabel = new Label();
			this.sizeBox = new NumericUpDown();
			this.boldBox = new CheckBox();
			this.italicBox = new CheckBox();
			this.alignLabel = new Label();
			this.alignBox = new ComboBox();
			this.scaleWithWidthBox = new CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.sizeBox)).BeginInit();
			this.SuspendLayout();

			this.textLabel.Location = new Point(12, 12);
			this.textLabel.Name = "textLabel";
			this.textLabel.Size = new Size(80, 18);
			this.textLabel.Text = "Text:";

			this.textBox.AcceptsReturn = true;
			this.textBox.Multiline = true;
			this.textBox.ScrollBars = ScrollBars.Vertical;
			this.textBox.Location = new Point(12, 32);
			this.textBox.Name = "textBox";
			this.textBox.Size = new Size(300, 90);
			this.textBox.TabIndex = 0;

			this.fontLabel.Location = new Point(12, 135);
			this.fontLabel.Name = "fontLabel";
			this.fontLabel.Size = new Size(70, 18);
			this.fontLabel.Text = "Font:";

			this.fontBox.DropDownStyle = ComboBoxStyle.DropDown;
			this.fontBox.Location = new Point(85, 132);
			this.fontBox.Name = "fontBox";
			this.fontBox.Size = new Size(227, 21);
			this.fontBox.TabIndex = 1;

			this.sizeLabel.Location = new Point(12, 164);
			this.sizeLabel.Name = "sizeLabel";
			this.sizeLabel.Size = new Size(70, 18);
			this.sizeLabel.Text = "Size:";

			this.sizeBox.DecimalPlaces = 1;
			this.sizeBox.Minimum = 1;
			this.sizeBox.Maximum = 150;
			this.sizeBox.Location = new Point(85, 162);
			this.sizeBox.Name = "sizeBox";
			this.sizeBox.Size = new Size(70, 20);
			this.sizeBox.TabIndex = 2;

			this.boldBox.Location = new Point(170, 162);
			this.boldBox.Name = "boldBox";
			this.boldBox.Size = new Size(60, 20);
			this.boldBox.TabIndex = 3;
			this.boldBox.Text = "Bold";

			this.italicBox.Location = new Point(235, 162);
			this.italicBox.Name = "italicBox";
			this.italicBox.Size = new Size(70, 20);
			this.italicBox.TabIndex = 4;
			this.italicBox.Text = "Italic";

			this.alignLabel.Location = new Point(12, 193);
			this.alignLabel.Name = "alignLabel";
			this.alignLabel.Size = new Size(70, 18);
			this.alignLabel.Text = "Alignment:";

			this.alignBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.alignBox.Items.AddRange(new object[] { "Left", "Center", "Right" });
			this.alignBox.Location = new Point(85, 190);
			this.alignBox.Name = "alignBox";
			this.alignBox.Size = new Size(100, 21);
			this.alignBox.TabIndex = 5;

			this.scaleWithWidthBox.Location = new Point(12, 220);
			this.scaleWithWidthBox.Name = "scaleWithWidthBox";
			this.scaleWithWidthBox.Size = new Size(250, 20);
			this.scaleWithWidthBox.TabIndex = 6;
			this.scaleWithWidthBox.Text = "Font scales with the label's width";

			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

			this.Controls.Add(this.textLabel);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.fontLabel);
			this.Controls.Add(this.fontBox);
			this.Controls.Add(this.sizeLabel);
			this.Controls.Add(this.sizeBox);
			this.Controls.Add(this.boldBox);
			this.Controls.Add(this.italicBox);
			this.Controls.Add(this.alignLabel);
			this.Controls.Add(this.alignBox);
			this.Controls.Add(this.scaleWithWidthBox);
			this.finishDialog(new Size(324, 287), 7);
			this.Name = "TPDiaLabelCompleted";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Label";
			((System.ComponentModel.ISupportInitialize)(this.sizeBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
