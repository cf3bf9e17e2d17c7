using System;
using System.Windows.Forms;

internal static partial class WindowMessaging
{
	/// <summary>EM_SETCUEBANNER: grey placeholder text of an edit box.</summary>
	private const int EditSetCueBanner = 0x1501;

	/// <summary>CB_SETCUEBANNER: grey placeholder text of a combo box.</summary>
	private const int ComboSetCueBanner = 0x1703;

	private sealed partial class TextCaptureA
	{
		/// <summary>
		/// Sent on HandleCreated, since the message needs the edit box's window handle.
		/// </summary>
		public void Handle(object sender, EventArgs e)
		{
			SendMessage(((Control)sender).Handle, EditSetCueBanner, 0, Text);
		}
	}

	private sealed partial class TextCaptureB
	{
		public void Handle(object sender, EventArgs e)
		{
			SendMessage(((Control)sender).Handle, ComboSetCueBanner, 0, Text);
		}
	}
}
