/*
 * Dialog for editing the display defaults. The caller sets displayDefaults, lastTabIndex and
 * owner, then calls populateControls, which builds one tab for each type that displayDefaults
 * holds. Each tab has a checklist of tidbits, a label font size and an object scale. OK reads
 * every tab back through the page's Tag and the checklist's Tag into its unit, then records a
 * DisplayDefaultsUpdateAction for owner. Cancel writes nothing to the units.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
	/// <summary>
	/// Edits displayDefaults (a clone of the document's) with one tab per object type. OK writes the
	/// tabs back into the units and records DisplayDefaultsUpdateAction.
	/// </summary>
	public class TPDisplayDefaultsDialog : TPDialogForm
	{
		public MainForm owner;
		public int lastTabIndex;
		public TPDisplayInfo displayDefaults;

		/// <summary>
		/// The tab order, with each type's tab title.
		/// </summary>
		static readonly TPBaseObject.EvteDexTypes[] pageTypes = {
			TPBaseObject.EvteDexTypes.TPT_GasSource, TPBaseObject.EvteDexTypes.TPT_Pipe,
			TPBaseObject.EvteDexTypes.TPT_Appliance, TPBaseObject.EvteDexTypes.TPT_Regulator,
			TPBaseObject.EvteDexTypes.TPT_PipeFitting, TPBaseObject.EvteDexTypes.TPT_BOM,
			TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPBaseObject.EvteDexTypes.TPT_EngTitleBlock };
		/// <summary>
		/// This array is indexed in step with pageTypes, so both must keep the same length and
		/// order.
		/// </summary>
		static readonly string[] pageTitles = {
			"Gas Source", "Pipe", "Appliance", "Regulator", "Fitting", "B.O.M.", "SOPL Report", "Title Block" };

		private TabControl tabs;

		public TPDisplayDefaultsDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each page's Tag holds its unit, and its tidbitsBox's Tag the tidbits parallel to the items.
		/// </summary>
		public void populateControls()
		{
			tabs.TabPages.Clear();
			for (int i = 0; i < pageTypes.Length; i++) {
				TPDisplayInfoUnit unit;
				// A type that displayDefaults lacks gets no tab, so tab positions can differ from
				// pageTypes indexes. lastTabIndex counts tab positions.
				if (!displayDefaults.unitsByType.TryGetValue(pageTypes[i], out unit)) continue;

				List<TPDisplayInfoUnit.TPDisplayTidbit> order = new List<TPDisplayInfoUnit.TPDisplayTidbit>();
				// The items are built in two passes. First come the unit's shown tidbits in their
				// stored order, and these are the checked ones. Then come the remaining enum
				// values that have text, unchecked. Tidbits with empty text are never listed. For
				// example, tidbits [B, A] with a C that has text gives B, A, C, with the first two
				// checked.
				foreach (TPDisplayInfoUnit.TPDisplayTidbit t in unit.tidbits)
					if (unit.tidbitAsString(t) != "" && !order.Contains(t)) order.Add(t);
				int checkedCount = order.Count;
				foreach (TPDisplayInfoUnit.TPDisplayTidbit t in Enum.GetValues(typeof(TPDisplayInfoUnit.TPDisplayTidbit)))
					if (unit.tidbitAsString(t) != "" && !order.Contains(t)) order.Add(t);

				CheckedListBox tidbitsBox = new CheckedListBox();
				tidbitsBox.CheckOnClick = true;
				tidbitsBox.Location = new Point(8, 8);
				// okButton_Click finds this control and the two NumericUpDowns by these Names
				// through page.Controls[...], so each name must stay unique within its page.
				tidbitsBox.Name = "tidbitsBox";
				tidbitsBox.Size = new Size(200, 220);
				tidbitsBox.Tag = order;
				for (int j = 0; j < order.Count; j++) tidbitsBox.Items.Add(unit.tidbitAsString(order[j]), j < checkedCount);

				Label fontSizeLabel = new Label();
				fontSizeLabel.Location = new Point(216, 10);
				fontSizeLabel.Name = "fontSizeLabel";
				fontSizeLabel.Size = new Size(100, 18);
				fontSizeLabel.Text = "Label font size:";

				NumericUpDown fontSizeBox = new NumericUpDown();
				fontSizeBox.DecimalPlaces = 1;
				fontSizeBox.Minimum = 1;
				fontSizeBox.Maximum = 150;
				fontSizeBox.Location = new Point(216, 30);
				fontSizeBox.Name = "fontSizeBox";
				fontSizeBox.Size = new Size(80, 20);
				fontSizeBox.Value = Math.Min(fontSizeBox.Maximum, Math.Max(fontSizeBox.Minimum, Math.Round((decimal)unit.labelFontSize, 1)));

				Label scaleLabel = new Label();
				scaleLabel.Location = new Point(216, 62);
				scaleLabel.Name = "scaleLabel";
				scaleLabel.Size = new Size(100, 18);
				scaleLabel.Text = "Object scale (%):";

				NumericUpDown scaleBox = new NumericUpDown();
				scaleBox.Minimum = 10;
				scaleBox.Maximum = 1000;
				scaleBox.Location = new Point(216, 82);
				scaleBox.Name = "scaleBox";
				scaleBox.Size = new Size(80, 20);
				// The scale is clamped to 10..1000 because an out-of-range Value throws.
				scaleBox.Value = Math.Min(scaleBox.Maximum, Math.Max(scaleBox.Minimum, unit.objectScaleX100));

				TabPage page = new TabPage(pageTitles[i]);
				page.Name = pageTypes[i].ToString();
				page.Tag = unit;
				page.Controls.Add(tidbitsBox);
				page.Controls.Add(fontSizeLabel);
				page.Controls.Add(fontSizeBox);
				page.Controls.Add(scaleLabel);
				page.Controls.Add(scaleBox);
				tabs.TabPages.Add(page);
			}
			// A stored index is applied only when it falls inside the current tab count; otherwise
			// the first tab stays selected.
			if (lastTabIndex >= 0 && lastTabIndex < tabs.TabPages.Count) tabs.SelectedIndex = lastTabIndex;
		}

		void okButton_Click(object sender, EventArgs e)
		{
			foreach (TabPage page in tabs.TabPages) {
				TPDisplayInfoUnit unit = (TPDisplayInfoUnit)page.Tag;
				CheckedListBox tidbitsBox = (CheckedListBox)page.Controls["tidbitsBox"];
				List<TPDisplayInfoUnit.TPDisplayTidbit> order = (List<TPDisplayInfoUnit.TPDisplayTidbit>)tidbitsBox.Tag;
				unit.tidbits.Clear();
				// CheckedIndices run in ascending order, so the saved tidbits follow the list's
				// display order. Unchecked items are dropped.
				foreach (int j in tidbitsBox.CheckedIndices) unit.tidbits.Add(order[j]);
				unit.labelFontSize = (float)((NumericUpDown)page.Controls["fontSizeBox"]).Value;
				unit.objectScaleX100 = (int)((NumericUpDown)page.Controls["scaleBox"]).Value;
			}
			MainForm.actionManager.RecordAction(new DisplayDefaultsUpdateAction(owner, displayDefaults));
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
			this.tabs = new TabControl();
			this.SuspendLayout();

			this.tabs.Location = new Point(8, 8);
			this.tabs.Name = "tabs";
			this.tabs.Size = new Size(330, 265);
			this.tabs.TabIndex = 0;

			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

			this.Controls.Add(this.tabs);
			this.finishDialog(new Size(346, 315), 1, 8, 10);
			this.Name = "TPDisplayDefaultsDialog";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Display Defaults";
			this.ResumeLayout(false);
		}
	}
}
