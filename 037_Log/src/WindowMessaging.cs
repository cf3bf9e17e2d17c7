/*
 * Builds EventHandler delegates that carry a fixed string by wrapping it in one of two small
 * capture objects, whose Handle method becomes the handler.
 */
using System;
using System.Runtime.InteropServices;

internal static partial class WindowMessaging
{
	/// <summary>
	/// lParam is passed as a wide string, so text goes to the window as UTF-16.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
	private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);

	internal static EventHandler CreateTextHandler(string text)
	{
		return new EventHandler(new TextCaptureA
		{
			Text = text
		}.Handle);
	}

	internal static EventHandler CreateSecondaryTextHandler(string text)
	{
		return new EventHandler(new TextCaptureB
		{
			Text = text
		}.Handle);
	}

	private sealed partial class TextCaptureA
	{
		public string Text;
	}

	private sealed partial class TextCaptureB
	{
		public string Text;
	}
}
