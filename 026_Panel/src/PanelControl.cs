/*
 * Exposes walk-test control over a ClassicConnection. The status getters and the failed-flag reset
 * read or write the connection's fields directly. Starting, cancelling and area or zone queries go
 * through PanelMessenger helpers with resolved command names. The static Create method builds an
 * instance from the same binder, connection and command list as the constructor.
 */
using System;
using System.Collections.Generic;
using Classic.Panel.Connection;
using Classic.Utilities;

internal sealed class PanelControl : PanelMessenger, IControlWalkTest, IPanelControl, IDisposable
{
	/// <summary>
	/// Holds the same connection passed to the base class, so the walk-test fields read here
	/// reflect what the messenger's commands change.
	/// </summary>
	private readonly ClassicConnection m_clcc;

	public PanelControl(ControlBinder binder, ClassicConnection connection, int[] commands) : base(binder, connection, commands)
	{
		this.m_clcc = connection;
	}

	int IControlWalkTest.GetWalkTestStatus()
	{
		return this.m_clcc.WalkTestStatus;
	}

	bool IControlWalkTest.GetWalkTestFailed()
	{
		return this.m_clcc.WalkTestFailed;
	}

	bool IControlWalkTest.GetEnabledLiveLog()
	{
		return this.m_clcc.EnabledLiveLog;
	}

	void IControlWalkTest.ResetWalkTestFailed()
	{
		// Only clears the connection's flag; no command is sent to the panel.
		this.m_clcc.WalkTestFailed = false;
	}

	int IControlWalkTest.GetEventSourceZone()
	{
		return this.m_clcc.EventSourceZone;
	}

	void IControlWalkTest.CancelEngWalkTest()
	{
		this.CreateAndExecute(StringResolver.ResolveString(-296946870));
	}

	void IControlWalkTest.CancelUserWalkTest()
	{
		this.CreateAndExecute(StringResolver.ResolveString(-296947013));
	}

	IList<object> IControlWalkTest.GetAreas(int cmd, int nbit)
	{
		return this.CollectValues(this.CreateWithProperties(StringResolver.ResolveString(-296947055), cmd, nbit));
	}

	Dictionary<object, IList<int>> IControlWalkTest.GetZones(int zoneType, SetOperation operation, int arrayCmd, int fieldCmd, int nbit)
	{
		return this.BuildDictionary(this.CreateWithProperties(StringResolver.ResolveString(-296946948), arrayCmd, fieldCmd), zoneType, operation, nbit);
	}

	void IControlWalkTest.StartUserWalkTest(object[] areas)
	{
		this.SetFlags(StringResolver.ResolveString(-296946997), areas);
	}

	void IControlWalkTest.StartEngWalkTest(object[] areas)
	{
		this.SetFlags(StringResolver.ResolveString(-296947168), areas);
	}

	object[] IControlWalkTest.GetAreasArmedStatuses()
	{
		List<bool> list = new List<bool>();
		// Queries areas 1 to 16 one by one, passing the area number as both command properties.
		// The result is always 16 boxed booleans in area order.
		for (int i = 1; i <= 16; i++)
		{
			list.Add(this.IsFlagged(this.CreateWithProperties(StringResolver.ResolveString(-296947184), i, i)));
		}
		return Array.ConvertAll<bool, object>(list.ToArray(), a => a);
	}

	internal static IControlWalkTest Create(ControlBinder binder, ClassicConnection connection, int[] commands)
	{
		return new PanelControl(binder, connection, commands);
	}
}
