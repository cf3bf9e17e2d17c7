/*
 * WinForms helpers that resolve the device identifier from the context and build image lists. They
 * also run actions on, or close, controls and forms from any thread without failing while those
 * are being disposed.
 */
using System;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.Utilities;
using ZalvaRel;
using ZalvaRel.IoC;

internal static class ControlExtensions2
{
	internal static int GetDeviceIdentifier(this UdPluginApi.Framework.IUdContext context)
	{
		return context.Resolve<UdPluginApi.Framework.Context.IUdContextInfo>().DeviceIdentifier;
	}
	internal static ImageList CreateDefaultImageList()
	{
		// The two images get indexes 0 and 1, in the order they are added.
		return new ImageList
		{
			Images =
			{
				ConfigValues.Ico16_DB2MotionEmpty(),
				ConfigValues.Ico16_DB2MotionCrossed()
			}
		};
	}

	internal static ImageList CreateClassImageList()
	{
		// Images are keyed by the ClassID name so that IndexOfClass can find them. Reader reuses
		// the keypad icon.
		return new ImageList
		{
			Images =
			{
				{ ClassID.Door.ToString(), ConfigValues.Ico_Door() },
				{ ClassID.Camera.ToString(), ConfigValues.Ico_Camera() },
				{ ClassID.Module.ToString(), ConfigValues.Ico_M() },
				{ ClassID.Printer.ToString(), ConfigValues.Ico_Printer() },
				{ ClassID.Keypad.ToString(), ConfigValues.Ico_Keypad() },
				{ ClassID.Reader.ToString(), ConfigValues.Ico_Keypad() },
				{ ClassID.Intercom.ToString(), ConfigValues.Ico_Intercom() },
				{ ClassID.Lift.ToString(), ConfigValues.Ico_Lift() },
				{ ClassID.Gpio.ToString(), ConfigValues.Ico_GPIO() }
			}
		};
	}
	internal static int IndexOfClass(this ImageList list, ClassID key)
	{
		// Returns -1 when the class has no image in the list.
		return list.Images.IndexOfKey(key.ToString());
	}
	internal static void InvokeSafely(this Control control, Action action)
	{
		if (!control.IsDisposed)
		{
			try
			{
				if (control.InvokeRequired)
				{
					// Marshals the call to the control's UI thread and waits for it to finish.
					control.Invoke(action);
				}
				else
				{
					action();
				}
			}
			catch (ObjectDisposedException)
			{
				// Control can be disposed asynchronously.
			}
		}
	}
	/// <summary>
	/// Off the UI thread, retries Invoke for about 1000 ms, sleeping 1 ms after each
	/// InvalidOperationException. It stops quietly once the form is disposed or the time runs out.
	/// </summary>
	internal static void CloseSafely(this Form form)
	{
		if (!form.InvokeRequired)
		{
			form.Close();
		}
		else
		{
			var tickStamp = Environment.TickCount;
			var action = new Action(form.Close);
			while (Environment.TickCount - tickStamp < 1000)
			{
				try
				{
					form.Invoke(action);
					break;
				}
				catch (ObjectDisposedException)
				{
					break;
				}
				catch (InvalidOperationException)
				{
					System.Threading.Thread.Sleep(1);
				}
			}
		}
	}
}
