/*
 * Maps each pair of device type and command number to an edit view that is built on first use, and
 * forwards control-view events to that view. Initialize stores the log callback, the operation
 * callback and the elevator locations, then fills the map once. OnControlViewChanged looks up the
 * view for the event's device type and command identifier and calls the view method that matches
 * the event's action, mostly under a shared lock. Each view sits in a ControlHolder, so repeated
 * events for the same pair reach the same instance until it is disposed, after which a new one is
 * built. Before Initialize the map is empty, so events are dropped without logging.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

using ZalvaRel.Configuration;
using ZalvaRel.IoC;

using ZENBEZA.CommandControl;
using ZENBEZA.CommandControl.Views;
using ZENBEZA.CommandControl.PirCam;
using ZENBEZA.Utilities;

/// <summary>
/// Hosts the views that are used for specific device commands.
/// </summary>
internal sealed class ControlHost2
{
	#region Fields

	/// <summary>
	/// Read only inside the factory lambdas and the Report branch, so services are resolved when a
	/// view is built or a report is made, not at registration.
	/// </summary>
	private readonly IServiceProvider serviceProvider;

	/// <summary>
	/// Passed to each view through StartOperation; views raise it to send an operation back to the
	/// device.
	/// </summary>
	private EventHandler<EventUdDevicePerformOperationParameters> deviceControlOperationRequested;

	/// <summary>
	/// Null until Initialize; logDebug skips logging while it is null.
	/// </summary>
	private EventHandler<EventUdDeviceLog> deviceLog;

	/// <summary>
	/// Guarded by syncRoot and set only after Register completes, so a second Initialize call
	/// returns instead of adding the same keys again.
	/// </summary>
	private bool registered;

	/// <summary>
	/// Dictionary that holds mapping between device type and action index and the control factory.
	/// </summary>
	private readonly Dictionary<KeyValuePair<ZENBEZADevices, int>, Func<IUserEditView>> controls;
	/// <summary>
	/// The elevator factory lambda reads this field each time it builds a view, so it sees the
	/// value Initialize stored.
	/// </summary>
	private ICollection<KeyValuePair<short, string>> elevatorLocations;
	private Func<DateTime, DateTime> timeProvider;
	/// <summary>
	/// Shared by Initialize and most view calls; the Close and Report branches run without it.
	/// </summary>
	private readonly object syncRoot = new object();
	#endregion

	#region Construction

	/// <summary>
	/// Initializes a new instance of the <see cref="ControlHost2"/> class.
	/// </summary>
	/// <param name="serviceProvider">The service provider.</param>
	internal ControlHost2(IServiceProvider serviceProvider)
	{
		this.serviceProvider = serviceProvider;

		// Create control dictionary
		controls = new Dictionary<KeyValuePair<ZENBEZADevices, int>, Func<IUserEditView>>();
	}

	/// <summary>
	/// Gets the time provider.
	/// </summary>
	/// <returns>The time provider.</returns>
	internal Func<DateTime, DateTime> GetTimeProvider()
	{
		return timeProvider;
	}

	/// <summary>
	/// Sets the time provider.
	/// </summary>
	/// <param name="value">The time provider.</param>
	internal void SetTimeProvider(Func<DateTime, DateTime> value)
	{
		timeProvider = value;
	}

	/// <summary>
	/// Resolves the control.
	/// </summary>
	/// <param name="deviceType">Type of the device.</param>
	/// <param name="actionIndex">Index of the action.</param>
	/// <returns>The control, or <c>null</c> if none is registered.</returns>
	/// <remarks>Allocates the requested control.</remarks>	
	private IUserEditView ResolveControl(ZENBEZADevices deviceType, int actionIndex)
	{
		Func<IUserEditView> del;
		// The key is a value pair, so any pair with an equal device type and index finds the
		// entry; invoking the stored delegate may construct a new view.
		if ( controls.TryGetValue(new KeyValuePair<ZENBEZADevices,int>(deviceType, actionIndex), out del) )
			return del();
		return null;
	}

	/// <summary>
	/// Registers the specified device type.
	/// </summary>
	/// <param name="deviceType">Type of the device.</param>
	/// <param name="index">The index.</param>
	/// <param name="resolver">The resolver.</param>
	private void Register<T>(ZENBEZADevices deviceType, int index, Func<T> resolver) where T : Control, IUserEditView
	{
		// Each registration gets its own holder, so keys registered with the same view type, such
		// as SecurityPanel 1, 2 and 3, get separate instances.
		ControlHolder<T> value = new ControlHolder<T>(resolver);
		// Dictionary.Add throws on a duplicate key, so each pair may be registered only once.
		controls.Add(new KeyValuePair<ZENBEZADevices, int>(deviceType, index), value.GetInstance);
	}

	/// <summary>
	/// Registers this instance.
	/// </summary>
	private void Register()
	{
		// Only factories are stored here; no view is built until an event asks for its key.
		Register<FailureLoggingControl>(ZENBEZADevices.SecurityPanel, 1, () =>
			{
				return new FailureLoggingControl(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<FailureLoggingPanel>(ZENBEZADevices.SecurityPanel, 4, () =>
			{
				return new FailureLoggingPanel(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<FailureLoggingControl>(ZENBEZADevices.SecurityPanel, 2, () =>
			{
				return new FailureLoggingControl(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<FailureLoggingControl>(ZENBEZADevices.SecurityPanel, 3, () =>
			{
				return new FailureLoggingControl(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<DeviceSelectionForm>(ZENBEZADevices.SecurityPanel, 6, () =>
			{
				return new DeviceSelectionForm(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<ProgressLogForm>(ZENBEZADevices.SecurityPanel, 5, () =>
			{
				return new ProgressLogForm(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<FailureLoggingForm>(ZENBEZADevices.CameraPTZ, 1, () =>
			{
				return new FailureLoggingForm(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<OperationDialog>(ZENBEZADevices.ElevatorDevice, 1, () =>
			{
				// Passes the elevator locations held at the time the view is built.
				return new OperationDialog(serviceProvider.Resolve<IUdFailureLog>(), this.elevatorLocations);
			});
		Register<ItemGridForm>(ZENBEZADevices.LocalNetworkConfiguration, 1, () =>
			{
				return new ItemGridForm(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<AsyncControlUserEditView>(ZENBEZADevices.MiddlewareDevice, 6, () =>
			{
				return new AsyncControlUserEditView(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<AsyncControlUserMoveRegionView>(ZENBEZADevices.MiddlewareDevice, 7, () =>
			{
				return new AsyncControlUserMoveRegionView(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<CardUserForm>(ZENBEZADevices.MiddlewareDevice, 8, () =>
			{
				return new CardUserForm(serviceProvider.Resolve<IZenbezaSettings>());
			});
		Register<CdcDevicePanel>(ZENBEZADevices.Clock, 1, () =>
			{
				return new CdcDevicePanel(serviceProvider.Resolve<IUdFailureLog>(), serviceProvider.Resolve<IUdDbConnectionFactory>());
			});
		Register<PirCamDlg>(ZENBEZADevices.PIRWithCamera, 1, () =>
			{
				// The second constructor argument is passed as null.
				return new PirCamDlg(serviceProvider.Resolve<IUdFailureLog>(), null);
			});
		Register<PirCameraQueryForm>(ZENBEZADevices.PIRWithCamera, 2, () =>
			{
				return new PirCameraQueryForm(serviceProvider.Resolve<IUdFailureLog>());
			});
		Register<OperationProgressForm>(ZENBEZADevices.Firmware, 1, () =>
			{
				return new OperationProgressForm(serviceProvider.Resolve<IUdFailureLog>(), serviceProvider.Resolve<TypeMaker>());
			});
		Register<TypeMakerPanel>(ZENBEZADevices.Firmware, 2, () =>
			{
				return new TypeMakerPanel(serviceProvider.Resolve<IUdFailureLog>(), serviceProvider.Resolve<TypeMaker>());
			});
		Register<TypeMakerDialog>(ZENBEZADevices.Firmware, 5, () =>
			{
				return new TypeMakerDialog(serviceProvider.Resolve<IUdFailureLog>(), serviceProvider.Resolve<TypeMaker>());
			});
		Register<OperationDialog2>(ZENBEZADevices.SecurityPanel, 11, () =>
			{
				return new OperationDialog2(serviceProvider.Resolve<IUdFailureLog>());
			});
	}
	#endregion


	/// <summary>
	/// Formats source with messages, e.g. "Refreshing device {0} action {1}" with Clock and 1 gives
	/// "Refreshing device Clock action 1", and sends it at Information severity with a fixed code.
	/// </summary>
	private void logDebug(string source, object[] messages)
	{
		if ( deviceLog != null )
			deviceLog(this, new EventUdDeviceLog(0, UdLogSeverity.Information, 12649216, string.Format(source, messages)));
	}

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	internal void Initialize(EventHandler<EventUdDeviceLog> deviceLog, EventHandler<EventUdDevicePerformOperationParameters> deviceControlOperationRequested, ICollection<KeyValuePair<short, string>> elevatorLocations)
	{
		// Holding the lock across the check, the assignments and Register means a concurrent call
		// waits and then returns on the flag.
		lock ( syncRoot )
		{
			// Only allow initialize once
			if ( registered )
				return;
			this.deviceControlOperationRequested = deviceControlOperationRequested;
			this.deviceLog = deviceLog;
			this.elevatorLocations = elevatorLocations;
			// Register controls
			Register();
			registered = true;
		}
	}

	internal void OnControlViewChanged(CommandControlView view, EventUdDeviceControlViewChangedParameters e)
	{
		// The integer device type is cast to the enum; a type or command with no registration
		// gives null.
		IUserEditView control = ResolveControl((ZENBEZADevices)e.DeviceType, e.CommandIdentifier);
		// This early return also skips the OperationStep handling at the end.
		if ( control == null )
		{
			logDebug("Unable to resolve device {0} action {1}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier });
			return;
		}
		switch ( e.ViewAction )
		{
			case ControlViewAction.Initialize:
				lock ( syncRoot )
				{
					logDebug("Initializing device {0} action {1}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier });

					// The view is bound to its context, device type, command and callback before
					// RequestReset runs, so anything the reset sends can use that binding.
					control.StartOperation(view.GetContext(), e.DeviceType, e.CommandIdentifier, this.deviceControlOperationRequested);

					control.RequestReset();
				}
				break;
			case ControlViewAction.RefreshDevice:
				lock ( syncRoot )
				{
					logDebug("Refreshing device {0} action {1}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier });
					control.OnIdle();
				}
				break;
			case ControlViewAction.Reset:
				lock ( syncRoot )
				{
					logDebug("Reset device {0} action {1}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier });
					control.ResetForm();
				}
				break;
			case ControlViewAction.Close:
				// Close runs outside the lock, so it does not wait for another event that holds
				// it.
				logDebug("Close device {0} action {1}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier });
				control.CloseView();
				break;
			case ControlViewAction.SetOperationStepAsInteger:
				lock ( syncRoot )
				{
					// ObjectValue must be an object array whose first element is a boxed int;
					// unboxing another type throws InvalidCastException.
					logDebug("Set device {0} action {1} step to {2}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier, ((object[])e.ObjectValue)[0] });
					control.SetOperationKind((int)((object[])e.ObjectValue)[0]);
				}
				break;
			case ControlViewAction.SetOperationStepAsIntArray:
				lock ( syncRoot )
				{
					// Logs the step while the whole array goes to the view.
					logDebug("Set device {0} action {1} step to {2}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier, e.OperationStep });
					control.ReceiveParams((object[])e.ObjectValue);
				}
				break;
			case ControlViewAction.SetOperationStepAsObject:
				lock ( syncRoot )
				{
					logDebug("Set device {0} action {1} step to {2}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier, e.OperationStep });
					control.ReceiveObject(e);
				}
				break;
			case ControlViewAction.SetOperationStepAsByte:
				lock ( syncRoot )
				{
					// The first element must be a boxed short exactly, because unboxing does not
					// convert, so a boxed int throws.
					logDebug("Set device {0} action {1} step to {2}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier, ((object[])e.ObjectValue)[0] });
					control.ReceiveShort((short)((object[])e.ObjectValue)[0]);
				}
				break;
			case ControlViewAction.Report:
				// The report resolves the failure log and is run through UiExtensions.InvokeSafely
				// with the view as target.
				Action reportError = new Action(() =>
				{
					IUdFailureLog failureLog = serviceProvider.Resolve<IUdFailureLog>();
					Helpers.ReportToUdFailureLog(view, failureLog, "Control not implemented for " + e.ToString());
				});
				UiExtensions.InvokeSafely(view, serviceProvider.Resolve<IUdFailureLog>(), reportError);
				break;
			case ControlViewAction.SetOperationStepAsStringIntByteArray:
				lock ( syncRoot )
				{
					logDebug("Set device {0} action {1} step to {2}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier, e.OperationStep });
					control.ReceiveIntObject(e.OperationStep, (object[])e.ObjectValue);
				}
				break;
			case ControlViewAction.DataManipulationResult:
				lock ( syncRoot )
				{
					logDebug("Set device {0} action {1} step to {2}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier, e.OperationStep });
					control.ReceiveIntArrays(e.ResultType, (object[])e.ObjectValue, e.File);
				}
				break;
			default:
				break;
		}
		// Runs after every branch, including Report and the default; e.g. an Initialize event with
		// step 2 calls StartOperation, RequestReset and then ResetFormIndex(2).
		if ( e.OperationStep != 0 )
		{
			lock ( syncRoot )
			{
				logDebug("Set device {0} action {1} step to {2}", new object[] { (ZENBEZADevices)e.DeviceType, e.CommandIdentifier, e.OperationStep });
				control.ResetFormIndex((int)e.OperationStep);
			}
		}
	}

	/// <summary>
	/// Holds a control that is created on first use and recreated after it was disposed.
	/// </summary>
	/// <typeparam name="T">Type of the control.</typeparam>
	private sealed class ControlHolder<T> where T : Control, IUserEditView
	{
		/// <summary>
		/// Builds the control when none is held or the held one is disposed.
		/// </summary>
		private readonly Func<T> factory;
		/// <summary>
		/// Null until first use, and cleared again by OnDisposed.
		/// </summary>
		private T instance;

		internal ControlHolder(Func<T> factory)
		{
			this.factory = factory;
			instance = default(T);
		}

		/// <summary>
		/// Gets the control, creating it when needed.
		/// </summary>
		/// <returns>The control.</returns>
		internal T GetInstance()
		{
			// Reads the field once, so the null and disposed checks apply to the same object.
			T control = instance;
			if ( control == null || control.IsDisposed )
			{
				control = factory();
				// Subscribes before publishing, so disposing this control clears the field.
				control.Disposed += new EventHandler(OnDisposed);
				// Stores the new control only when the field is null and returns the value the
				// field held before.
				T existing = Interlocked.CompareExchange<T>(ref instance, control, default(T));
				// Null means the new control was stored; otherwise the value already held in the
				// field is returned.
				if ( existing == null )
					existing = control;
				control = existing;
			}
			return control;
		}

		private void OnDisposed(object sender, EventArgs e)
		{
			// Clears the field only while it still holds the disposed sender, so a control stored
			// later is left in place.
			Interlocked.CompareExchange<T>(ref instance, default(T), sender as T);
		}
	}
}
