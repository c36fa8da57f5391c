namespace PrisaBex
{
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
