using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
	/// <summary>
	/// Base of the OK/Cancel dialogs. It makes the two buttons; a dialog wires them up, adds its own
	/// controls and then calls finishDialog from its InitializeComponent.
	/// </summary>
	public class TPDialogForm : Form
	{
		protected Button okButton = newButton("okButton", "OK");
		protected Button cancelButton = newButton("cancelButton", "Cancel");

		static Button newButton(string name, string text)
		{
			Button b = new Button();
			b.Name = name;
			b.Size = new Size(75, 23);
			b.Text = text;
			return b;
		}

		/// <summary>
		/// Sets ClientSize, puts the buttons at its bottom right (Cancel rightmost, 6 apart) after the
		/// dialog's own controls with TabIndex buttonTabIndex and the next, and makes the form a fixed
		/// dialog with no control box, icon or taskbar button. Call it inside the dialog's SuspendLayout:
		/// set earlier (in a constructor), the AutoScale settings left the dialog unscaled under Mono.
		/// </summary>
		protected void finishDialog(Size clientSize, int buttonTabIndex)
		{
			finishDialog(clientSize, buttonTabIndex, 12, 12);
		}

		protected void finishDialog(Size clientSize, int buttonTabIndex, int rightMargin, int bottomMargin)
		{
			this.cancelButton.Location = new Point(clientSize.Width - rightMargin - this.cancelButton.Width,
				clientSize.Height - bottomMargin - this.cancelButton.Height);
			this.okButton.Location = new Point(this.cancelButton.Left - 6 - this.okButton.Width, this.cancelButton.Top);
			this.okButton.TabIndex = buttonTabIndex;
			this.cancelButton.TabIndex = buttonTabIndex + 1;

			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = clientSize;
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
		}
	}

	/// <summary>
	/// Callback of TPDiaApplLoad, TPDiaPipeLoad and TPDiaFittingAttr: OK or Cancel, after which the
	/// dialog closes itself.
	/// </summary>
	public interface TPDiaResult
	{
		void loadDialogCompletion(bool OKed);
	}

	/// <summary>
	/// Callback of TPDiaLabelCompleted. The dialog does not close itself; the caller does.
	/// </summary>
	public interface TPDiaLabelResult
	{
		void labelDialogCompletion(LabelCodes whatsnext);
	}

	public enum LabelCodes { LC_OK, LC_Cancel, LC_Apply }
}
