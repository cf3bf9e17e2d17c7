/*
 * Runs a range test over cameras as a control view. Two flags must both be set, in either order,
 * before TryStart queues OnReady: viewReady, set on DiagnosticsReady, and testReady, set by the
 * Activate action. OnReady subscribes to OnTested and submits one test per camera. serviceStop
 * holds the progress and is changed through Interlocked: 0 is idle, 3 means tests are being
 * submitted, 1 means ready, and 2 means a start was requested. Each test result is forwarded to
 * the view, and StoppedFromDevice ends the control and unsubscribes.
 */
using System;
using System.Threading;
using BraleNix.CommandControl;
using BraleNix.Utilities;
using BraleNix.Utilities.common;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel;

internal sealed class RangeTestControl : ControlViewBase<IControlRangeTest, CommandGroup, ProcessState, ControlView>
{
	readonly int[] cameraIds;
	readonly DeviceModel testControl;
	int serviceStop;
	bool viewReady;
	bool testReady;

	/// <summary>
	/// Инициализирует новый экземпляр класса <see cref="RangeTestControl"/> для управления.
	/// </summary>
	/// <param name="log">Протокол операций.</param>
	/// <param name="control">Управляемая система.</param>
	/// <param name="deviceId">Идентификатор формы управления.</param>
	/// <param name="cameraIds">Идентификаторы камер.</param>
	/// <param name="logHandler">Обработчик журнала событий.</param>
	/// <param name="viewHandler">Обработчик отображения представления.</param>
	/// <param name="control105">Расширение управления тестированием пространства обзора.</param>
	internal RangeTestControl(IUdFailureLog log, IActiveSystemControl control, int deviceId, int[] cameraIds, EventHandler<EventUdDeviceLog> logHandler, EventHandler<EventUdDeviceControlViewChangedParameters> viewHandler, DeviceModel control105)
		: base(log, control, deviceId, CommandGroup.Idle, new int[0], viewHandler, logHandler, null, ControlFlags.NoFilters)
	{
		// The array is copied before sorting, so the caller's array is left unchanged. An empty
		// array means every camera the device reports is tested.
		this.cameraIds = (int[])cameraIds.Clone();
		Array.Sort(this.cameraIds);
		this.DeviceType = ATSDevices.Complex;
		this.testControl = control105;
	}

	#region implementation
	protected internal override sealed void ExecuteServiceAction(ServiceActions action, params object[] arguments)
	{
		switch (action)
		{
			case ServiceActions.Start:
				Start();
				break;

			case ServiceActions.Activate:
				this.testReady = true;
				TryStart();
				break;
		}
	}
	protected internal override sealed void OnControlStateEnter(ControlState newState)
	{
		switch (newState)
		{
			case ControlState.DiagnosticsReady:
				this.viewReady = true;
				TryStart();
				break;

			case ControlState.DiagnosticsRangeTest104:
				RaiseCountChanged(ProcessState.ActionFailed);
				break;

			case ControlState.StoppedFromDevice:
				Complete();
				break;
		}
	}
	protected internal override sealed void OnControlStateExit(ControlState expectableState)
	{
		switch (expectableState)
		{
			case ControlState.DiagnosticsReady:
				break;

			case ControlState.DiagnosticsRangeTest104:
				break;

			case ControlState.StoppedFromDevice:
				break;
		}
	}

	void Start()
	{
		// The state only moves from 1 to 2, so a Start that comes before the tests are ready, or a
		// repeated Start, does nothing.
		if (Interlocked.CompareExchange(ref this.serviceStop, 2, 1) == 1)
		{
			RaiseCountChanged(ProcessState.ActionOk);
			ZalvaRel.Utilities.FireAndForget(ControlContext(), ResourceStrings.Get(366773449), OnStart, null);
		}
	}

	void TryStart()
	{
		if (!this.viewReady || !this.testReady)
		{
			return;
		}
		ZalvaRel.Utilities.FireAndForget(ControlContext(), ResourceStrings.Get(366773433), OnReady, null);
	}

	void Complete()
	{
		EndControl();
		DisplayControl(ControlViewAction.EndAction);
		Control().OnTested -= OnRangeTest;
	}

	/// <summary>
	/// A false validation result, an exception and an empty camera list all count as failure. The
	/// ids are sorted in descending order, so [2, 7, 5] becomes [7, 5, 2].
	/// </summary>
	bool TestAll()
	{
		var ids = new int[0];
		try
		{
			if (!ExecuteMethodValidatingViewState(delegate { ids = this.testControl.Cameras(); }))
			{
				return false;
			}
		}
		catch (Exception)
		{
			return false;
		}
		if (ids.Length == 0)
		{
			return false;
		}
		Array.Sort(ids, (a, b) => -a.CompareTo(b));
		return TestAll(ids);
	}

	/// <summary>
	/// Uses each camera's own time-of-day range and stops at the first failure, so later cameras
	/// are not submitted.
	/// </summary>
	bool TestAll(int[] cameraIds)
	{
		foreach (var deviceId in cameraIds)
		{
			var range = this.testControl.GetRangeTestTimeOfDay(deviceId);
			try
			{
				if (!ExecuteMethodValidatingViewState(delegate { this.testControl.Test(deviceId, range.TimeOfDayBegin, range.TimeOfDayEnd, (int)range.TimeOfDayStep); }))
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}
		return true;
	}

	void OnRangeTest(IControlRangeTestStatus result)
	{
		if (result == null)
		{
			return;
		}
		RaiseActionChanged(2, new object[] { result.Camera, result.Status, result.Rssi, result.HdrQI });
	}

	void OnStart(object state)
	{
		DisplayControl(ControlViewAction.BeginAction);
		if (ExecuteMethodValidatingViewState(StartTest))
		{
			RaiseStateChanged(ControlView.Active);
			DisplayControl(ControlViewAction.Update);
		}
	}

	void StartTest()
	{
		Control().Start();
	}

	void OnReady(object state)
	{
		// The 0 to 3 exchange lets only one OnReady run the submission. On failure the handler is
		// removed and the state goes back to 0, so a later TryStart can run it again.
		if (Interlocked.CompareExchange(ref this.serviceStop, 3, 0) == 0)
		{
			Control().OnTested += OnRangeTest;
			if (this.cameraIds.Length != 0 ? TestAll(this.cameraIds) : TestAll())
			{
				Interlocked.Exchange(ref this.serviceStop, 1);
				RaiseStateChanged(ControlView.Ready);
				RaiseCountChanged(ProcessState.ActionOk);
			}
			else
			{
				Control().OnTested -= OnRangeTest;
				Interlocked.Exchange(ref this.serviceStop, 0);
			}
		}
		// If a Start has moved the state to 2 by this point, the state is set back to 1 and Ready
		// is reported again.
		if (Thread.VolatileRead(ref this.serviceStop) == 2)
		{
			this.serviceStop = 1;
			RaiseStateChanged(ControlView.Ready);
			RaiseCountChanged(ProcessState.ActionOk);
		}
	}
	#endregion
}
