/*
 * Hosts a property grid in a small tool window and reports edits and window moves back to the
 * owning MainForm. After each edit, a one-shot 100 ms timer hands focus back to the owner. Closing
 * the window clears the owner's reference to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;

namespace PrisaBex
{
	public class TPPropertiesPanel : Form
	{
		/// <summary>
		/// Must be assigned before the panel is shown, since every handler dereferences it.
		/// </summary>
		public MainForm owner;
		private System.Timers.Timer aTimer;
		
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.PropertyGrid thePropertiesGrid;
		
		public TPPropertiesPanel()
		{
			InitializeComponent();
		}
				
		void TPPropertiesPanel_LocationChanged(object sender, System.EventArgs e)
		{
			owner.propertiesPosition = this.Location;
		}
		
		void thePropertiesGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			owner.propertyChanged(thePropertiesGrid.SelectedObject);
			
			//return focus to the main form after a short delay
			aTimer = new System.Timers.Timer();
			aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
			aTimer.Interval = 100;
			// One tick only, so a tick that fails on a closed panel does not repeat.
			aTimer.AutoReset = false;
			aTimer.Enabled = true;
		}
		
		private void OnTimedEvent(Object source, ElapsedEventArgs e){
			// Elapsed fires on a thread-pool thread, so Activate is marshalled onto this form's UI
			// thread.
			this.Invoke((MethodInvoker) delegate { owner.Activate(); });
			((System.Timers.Timer)source).Stop();
		}
		
		void TPPropertiesPanel_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			owner.thePropertiesPanel = null;
		}
		
		protected override void Dispose(bool disposing)
		{			
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
			
		void InitializeComponent()
		{
			this.thePropertiesGrid = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			// 
			// thePropertiesGrid
			// 
			this.thePropertiesGrid.LineColor = System.Drawing.SystemColors.ActiveBorder;
			this.thePropertiesGrid.Location = new System.Drawing.Point(0, 2);
			this.thePropertiesGrid.Name = "thePropertiesGrid";
			this.thePropertiesGrid.Size = new System.Drawing.Size(288, 418);
			this.thePropertiesGrid.TabIndex = 0;
			this.thePropertiesGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.thePropertiesGrid_PropertyValueChanged);
			// 
			// TPPropertiesPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 432);
			this.Controls.Add(this.thePropertiesGrid);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TPPropertiesPanel";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Properties";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(TPPropertiesPanel_FormClosing);
			this.LocationChanged += new System.EventHandler(this.TPPropertiesPanel_LocationChanged);
			this.ResumeLayout(false);
		}
	}
}
