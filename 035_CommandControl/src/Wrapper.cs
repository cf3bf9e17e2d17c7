/*
 * Windows Forms helpers for the user interface. They resolve the device id from a context, build
 * image lists, run code on a control's UI thread and close forms from other threads. A dictionary
 * of per-key description flags can be filtered by a text prefix.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZENBEZA.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

internal static class UiExtensions
{
    internal static int GetDeviceIdentifier(
        this IUdContext udContext)
    {
        return udContext.Resolve<IUdContextInfo>().DeviceIdentifier;
    }

    internal static ImageList CreateIconList()
    {
        return new ImageList
                   {
                       Images = { LocalizedStrings.GetResourceIcon117(), LocalizedStrings.GetResourceIcon118() }
                   };
    }

    /// <summary>
    /// Images are keyed by ClassID name so that GetImageIndex can look them up. Floor and
    /// ANUnitSingle share one image.
    /// </summary>
    internal static ImageList CreateClassImageList()
    {
        return new ImageList
                   {
                       Images =
                           {
                                { ClassID.Panel.ToString(), LocalizedStrings.GetResourceImage018() }, 
                                { ClassID.ZoneOK.ToString(), LocalizedStrings.GetResourceImage011() }, 
                                { ClassID.Point.ToString(), LocalizedStrings.GetResourceImage016() }, 
                                { ClassID.Area.ToString(), LocalizedStrings.GetResourceImage013() }, 
                                { ClassID.Floor.ToString(), LocalizedStrings.GetResourceImage015() }, 
                                { ClassID.ANUnitSingle.ToString(), LocalizedStrings.GetResourceImage015() }, 
                                { ClassID.Output.ToString(), LocalizedStrings.GetResourceImage012() }, 
                                { ClassID.PCModule.ToString(), LocalizedStrings.GetResourceImage014() }, 
                                { ClassID.Relay.ToString(), LocalizedStrings.GetResourceImage017() }
                           }
                   };
    }

    /// <summary>
    /// IndexOfKey gives -1 for a class without an image.
    /// </summary>
    internal static int GetImageIndex(this ImageList self, ClassID classId)
    {
        return self.Images.IndexOfKey(classId.ToString());
    }

    /// <summary>
    /// Does nothing on a disposed control. Off the UI thread, the action runs synchronously through
    /// Invoke. An ObjectDisposedException, raised when the control goes away between the check and
    /// the call, is only logged; any other exception reaches the caller.
    /// </summary>
    internal static void InvokeSafely(this Control control, IUdFailureLog logger, System.Action action)
    {
        if (!control.IsDisposed)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    _ = control.Invoke(action);
                }
                else
                {
                    action();
                }
            }
            catch (System.ObjectDisposedException ex)
            {
                if (logger.LogOn)
                {
                    logger.Write(string.Format(ResourceDecoder.GetString(1698606104), control, action.Method.Name, ex));
                }
            }
        }
    }

    /// <summary>
    /// Off the UI thread, Invoke is retried every millisecond for up to one second while it throws
    /// InvalidOperationException, as it does before the window handle exists. A successful close
    /// ends the loop, and so does a disposed form, which is logged. The TickCount difference stays
    /// correct across a wrap, because int subtraction wraps the same way.
    /// </summary>
    internal static void CloseSafely(this Form form, IUdFailureLog logger)
    {
        if (!form.InvokeRequired)
        {
            form.Close();
            return;
        }

        int start = System.Environment.TickCount;
        System.Action action = form.Close;
        while ((System.Environment.TickCount - start) < 1000)
        {
            try
            {
                form.Invoke(action);
            }
            catch (System.ObjectDisposedException ex)
            {
                if (logger.LogOn)
                {
                    logger.Write(string.Format(ResourceDecoder.GetString(1698606215), form.Name, ex));
                }
            }
            catch (System.InvalidOperationException)
            {
                System.Threading.Thread.Sleep(1);
                continue;
            }

            break;
        }
    }
}

/// <summary>
/// Maps an int key to on/off flags by description text.
/// </summary>
internal sealed class FilterByKeysDictionary : Dictionary<int, IDictionary<string, bool>>
{
    public FilterByKeysDictionary()
        : base()
    {
    }

    /// <summary>
    /// Keeps, for each key, only the descriptions that start with descriptions[0], and ignores
    /// later elements. Keys with a null inner dictionary are left out, and empty ones are kept
    /// empty. For example, {1: {"Door A": true, "Window": false}} filtered by ["Door"] gives {1:
    /// {"Door A": true}}. StartsWith here compares with the current culture.
    /// </summary>
    internal FilterByKeysDictionary FilterByKeys(string[] descriptions)
    {
        var result = new FilterByKeysDictionary();
        foreach (var zone in this)
        {
            if (zone.Value != null)
            {
                var descriptionToState = zone.Value;
                var filtered = descriptionToState
                    .Where(description => description.Key.StartsWith(descriptions[0]))
                    .ToDictionary(d => d.Key, d => d.Value);
                result.Add(zone.Key, filtered);
            }
        }

        return result;
    }
}
