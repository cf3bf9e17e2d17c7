/*
 * Routes control-view actions to cached WinForms controls chosen by device type and command
 * identifier. Initialize stores the log and operation handlers and the lookup values, and fills
 * the factory table once. After that, HandleViewChanged fetches the control for the pair, logs the
 * action and calls the matching Execute, Pause, Resume, PrepareQuery or Stop. Each pair's control
 * is created lazily and reused until it is disposed. Most actions run under syncRoot, so they do
 * not overlap with each other or with Initialize.
 */
using EvteTix.CommandControl;
using EvteTix.CommandControl.PirCam;
using EvteTix.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class DeviceControlRouter
{
	private EventHandler<EventUdDevicePerformOperationParameters> performOperationHandler;

	private EventHandler<EventUdDeviceLog> logHandler;

	private bool initialized;

	private readonly object syncRoot = new object();

	private readonly IUdFailureLog failureLog;

	/// <summary>
	/// Keyed by the device and command pair, so PIRCam with 1 and PIRCam with 2 map to different
	/// controls; each value returns the cached control for its pair.
	/// </summary>
	private readonly Dictionary<KeyValuePair<ATSDevices, int>, Func<ICommandExecutor>> factories;

	private ICollection<KeyValuePair<short, string>> lookupValues;

	private Func<DateTime, DateTime> timeConverter;

	internal DeviceControlRouter(IUdFailureLog failureLog)
	{
		this.failureLog = failureLog;
		factories = new Dictionary<KeyValuePair<ATSDevices, int>, Func<ICommandExecutor>>();
	}

	internal Func<DateTime, DateTime> GetTimeConverter()
	{
		return timeConverter;
	}

	internal void SetTimeConverter(Func<DateTime, DateTime> value)
	{
		timeConverter = value;
	}

	private ICommandExecutor GetExecutor(ATSDevices device, int commandIdentifier)
	{
		if (!factories.TryGetValue(new KeyValuePair<ATSDevices, int>(device, commandIdentifier), out var factory))
		{
			return null;
		}
		return factory();
	}

	private void Register<T>(ATSDevices device, int commandIdentifier, Func<T> factory) where T : Control, ICommandExecutor
	{
		// Dictionary.Add throws on a duplicate pair, so registration may run only once, which the
		// initialized flag in Initialize ensures. The holder makes every lookup return the same
		// control until it is disposed.
		factories.Add(new KeyValuePair<ATSDevices, int>(device, commandIdentifier), new LazyControlHolder<T>(factory).GetInstance);
	}

	private void RegisterFactories()
	{
		Register(ATSDevices.Sarp, 1, () => new DeviceSetupControl());
		Register(ATSDevices.Vds5k, 1, CreateLookupTableControl);
		Register(ATSDevices.Aonir, 1, CreateFailureLogControl);
		Register(ATSDevices.PIRCam, 1, CreatePirCamDialog);
		Register(ATSDevices.PIRCam, 2, () => new DeviceListForm());
	}

	private void Log(string format, params object[] args)
	{
		// Nothing is logged until Initialize supplies a handler, so a missing-factory message
		// before Initialize is lost. The text is built with string.Format, so the arguments must
		// match the placeholders.
		if (logHandler != null)
		{
			logHandler(this, new EventUdDeviceLog(0, UdLogSeverity.Information, 12649216, string.Format(format, args)));
		}
	}

	internal void Initialize(EventHandler<EventUdDeviceLog> log, EventHandler<EventUdDevicePerformOperationParameters> performOperation, ICollection<KeyValuePair<short, string>> values)
	{
		lock (syncRoot)
		{
			if (!initialized)
			{
				performOperationHandler = performOperation;
				logHandler = log;
				lookupValues = values;
				// Handlers and lookup values are stored before registering because factories and
				// Execute calls read them later; a second Initialize call changes nothing.
				RegisterFactories();
				initialized = true;
			}
		}
	}

	internal void HandleViewChanged(CommandControlView view, EventUdDeviceControlViewChangedParameters parameters)
	{
		ICommandExecutor control = GetExecutor((ATSDevices)parameters.DeviceType, parameters.CommandIdentifier);
		if (control == null)
		{
			Log("Missing factory entry for device {0}, command {1}. Cannot create control", (ATSDevices)parameters.DeviceType, parameters.CommandIdentifier);
			return;
		}
		switch (parameters.ViewAction)
		{
		// Unlisted actions, Create and ControlFactory do nothing, although the control has already
		// been obtained, and created if needed, above.
		default:
			return;
		case ControlViewAction.InitialValues:
			lock (syncRoot)
			{
				Log("Control view action is: InitialValues. Going to set initial values", new object[0]);
				control.Execute(view.GetContext(), parameters.DeviceType, parameters.CommandIdentifier, performOperationHandler);
				control.Resume();
				break;
			}
		case ControlViewAction.SetFactoryLimitations:
			lock (syncRoot)
			{
				Log("Control view action is: SetFactoryLimitations", new object[0]);
				control.Pause();
				break;
			}
		case ControlViewAction.ApplyViewLimitations:
			lock (syncRoot)
			{
				Log("Control view action is: ApplyViewLimitations", new object[0]);
				control.PrepareQuery();
				break;
			}
		case ControlViewAction.PrintViewToBitmap:
			Log("Control view action is: PrintViewToBitmap", new object[0]);
			control.Stop();
			break;
		case ControlViewAction.SetCommandIdentifier:
			lock (syncRoot)
			{
				// ObjectValue must be an object array whose first element is a boxed int,
				// otherwise the cast throws.
				Log("Control view action is: SetCommandIdentifier. Going to set device identifier to: {0}", ((object[])parameters.ObjectValue)[0]);
				control.Execute((int)((object[])parameters.ObjectValue)[0]);
				break;
			}
		case ControlViewAction.SetControlValues:
			lock (syncRoot)
			{
				Log("Control view action is: SetControlValues", new object[0]);
				control.Execute((object[])parameters.ObjectValue);
				break;
			}
		case ControlViewAction.SetControlValue:
			lock (syncRoot)
			{
				Log("Control view action is: SetControlValue", new object[0]);
				// Unboxing needs the exact type, so the first element must be a boxed short; a
				// boxed int 5 would throw InvalidCastException.
				control.Execute((short)((object[])parameters.ObjectValue)[0]);
				break;
			}
		case ControlViewAction.Enable:
			UiThreadHelper.RunOnUiThread(view, delegate
			{
				control.Execute((object)null);
			});
			break;
		case ControlViewAction.TwoStepOperation:
			lock (syncRoot)
			{
				Log("Control view action is: TwoStepOperation", new object[0]);
				control.Execute(parameters.OperationStep, (object)(object[])parameters.ObjectValue);
				break;
			}
		case ControlViewAction.EmbeddedViewClosed:
			lock (syncRoot)
			{
				Log("Control view action is: EmbeddedViewClosed", new object[0]);
				control.Execute(parameters.ResultType, (object[])parameters.ObjectValue, parameters.File);
				break;
			}
		case ControlViewAction.Create:
		case ControlViewAction.ControlFactory:
			break;
		}
	}

	private LookupTableControl CreateLookupTableControl()
	{
		return new LookupTableControl(lookupValues);
	}

	private FailureLogControl CreateFailureLogControl()
	{
		return new FailureLogControl(failureLog);
	}

	private PirCamDlg CreatePirCamDialog()
	{
		return new PirCamDlg(failureLog, null);
	}

	/// <summary>
	/// Holds at most one live control per registration and recreates it through the factory once
	/// the previous one is disposed.
	/// </summary>
	private sealed class LazyControlHolder<T> where T : Control, ICommandExecutor
	{
		private readonly Func<T> factory;

		private T instance;

		internal LazyControlHolder(Func<T> factory)
		{
			this.factory = factory;
			instance = default(T);
		}

		internal T GetInstance()
		{
			T current = instance;
			// A null or disposed instance triggers creation; the new control is hooked to Disposed
			// so the field is cleared when it goes away.
			if (current == null || current.IsDisposed)
			{
				current = factory();
				current.Disposed += OnInstanceDisposed;
				// Stores the new control only if the field is still null; with instance null,
				// CompareExchange stores A and returns null, so A is returned, but if another
				// thread stored one first, that one is returned.
				T existing = Interlocked.CompareExchange(ref instance, current, default(T));
				if (existing == null)
				{
					existing = current;
				}
				current = existing;
			}
			return current;
		}

		private void OnInstanceDisposed(object sender, EventArgs e)
		{
			// Clears the field only while it still refers to the disposed control, so a newer
			// instance stored meanwhile is kept.
			Interlocked.CompareExchange(ref instance, default(T), sender as T);
		}
	}
}
