/*
 * Implements three panel controls on top of ControlRegistry sessions: card learning, test calls
 * and monitor start, stop and pause. LearnCardControl and TestCallControl derive from ControlBase
 * and send requests through its message helpers, while MonitorPanelControl talks directly to the
 * session's PanelConnection. Card learning works two ways. LearnCardForUser actively asks the
 * panel for a card and raises OnLearnCard or OnLearnError, while incoming panel events are
 * filtered by MatchesCardMessage and passed to OnNewCard subscribers. Each control is built only
 * through its static Create method.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Ace;
using Ace.Ats;
using EvteTix.Panel.Connection;
using EvteTix.Utilities;

#endregion

internal sealed class LearnCardControl : ControlBase, IControlLearnCard
{
	#region Construction

	private LearnCardControl( ControlRegistry session, int[] subscribedPanelIds )
		: base( session, subscribedPanelIds, ClasseIds.CommandLearnCardRequest )
	{
	}

	#endregion

	#region IControlLearnCard Members

	#region Public Events

	public event ControlLearnCard_NewCardDelegate	OnNewCard;

	#endregion

	#region Public Methods

	/// <summary>
	/// Only In and MixedAccess are listable; any other type returns null, and a missing
	/// availability array returns an empty array. Index i stands for device number i + 1: for
	/// available = [false, true, true], numbers 2 and 3 are queried and kept only if their names
	/// are non-empty.
	/// </summary>
	KeyValuePair<int, string>[] IControlLearnCard.GetAvailableDevices( int deviceTypeId )
	{
		ATSDevices devType = (ATSDevices)deviceTypeId;

		switch ( devType )
		{
			case ( ATSDevices.In ):
			case ( ATSDevices.MixedAccess ):
			{
				var available = GetAvailableNames( devType );

				if ( available == null )
				{
					return new KeyValuePair<int, string>[0];
				}
				else
				{
					var devices = new List<KeyValuePair<int, string>>();

					for ( int i = 0; i < available.Length; ++i )
					{
						if ( available[i] )
						{
							int num  = i + 1;
							var name = GetAvailableNames( devType, num );

							if ( !string.IsNullOrEmpty( name ) )
								devices.Add( new KeyValuePair<int, string>( num, name ) );
						}
					}

					return devices.ToArray();
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Users are looked up in the NumberSpace table by number; the result is whatever
	/// GetAvailableNames returns for it.
	/// </summary>
	string IControlLearnCard.GetUserName( int userNum )
	{
		return GetAvailableNames( ATSDevices.NumberSpace, userNum );
	}

	void IControlLearnCard.LearnCardForUser( int userNum, byte[] learnIdentity )
	{
		// Set just before OnLearnCard is raised, so an exception thrown after that point,
		// including one from a handler, is rethrown without also raising OnLearnError.
		bool Event = false;

		try
		{
			IMessage request, response;
			bool supportsMixIn;

			// This message pair is tried first; if creating either message throws, both are
			// rebuilt from the In-specific properties and the In path below is used.
			try 
			{
				request = CreateMessage( PropertyIds.LearnCardRequestIdentity, true );
				response = CreateMessage( StringLookup.Get( 1514107423 ), true );
				supportsMixIn = true;
			}
			catch ( Exception )
			{
				request = CreateMessage( PropertyIds.LearnCardRequestIdentityIn, false );
				response = CreateMessage( PropertyIds.LearnCardIdentityIn, false );
				supportsMixIn = false;
			}

			if ( supportsMixIn )
			{
				request.SetProperty( PropertyIds.LearnCardDevice, 0, userNum );
				request.SetProperty( PropertyIds.LearnCardIdentity, 0, learnIdentity );

				response.SetProperty( PropertyIds.LearnCardDevice, 0, userNum );

				// Here the request and the reply-carrying message are sent one after the other,
				// and the event reports the caller's userNum rather than a value read back.
				SendMessage( request, true );
				IMessage msg = SendMessage( response, true );

				if ( string.Equals( Identifiers.LearnCard, msg.Info.Id ) )
				{
					byte[] learnedIdentity = (byte[])msg.GetProperty( PropertyIds.LearnCardIdentity, 0, typeof( byte[] ) );

					Event = true;

					if ( OnLearnCard != null )
						OnLearnCard( userNum, learnedIdentity );
				}
			}
			else 
			{
				request.SetProperty( PropertyIds.LearnCardDeviceIn, 0, userNum );
				request.SetProperty( PropertyIds.LearnCardIdentity, 0, learnIdentity );

				response.SetProperty( PropertyIds.LearnCardDeviceIn, 0, userNum );

				// This path sends both together and only accepts a second returned message with
				// the LearnCardIn id; the reported device number comes from that reply. Any other
				// outcome returns quietly with no event.
				IMessage[] ret = SendMessages( request, response );

				if ( ret != null && ret.Length >= 2 && ret[1] != null && 
					string.Equals( Identifiers.LearnCardIn, ret[1].Info.Id ) )
				{
					IMessage msg = ret[1];
					int device = (int)msg.GetProperty( PropertyIds.LearnCardDeviceIn, 0, typeof( int ) );
					byte[] learnedIdentity = (byte[])msg.GetProperty( PropertyIds.LearnCardIdentity, 0, typeof( byte[] ) );
					
					Event = true;
							
					if ( OnLearnCard != null )
						OnLearnCard( device, learnedIdentity );
				}
			}
		}
		catch ( Exception ex )
		{
			// Every failure is rethrown to the caller; OnLearnError only adds a notification when
			// no success event was raised.
			if ( !Event )
			{
				if ( OnLearnError != null )
					OnLearnError( ex );
			}

			throw;
		}
	}
	
	#endregion

	#region Public Events

	public event ControlLearnCard_LearnCardDelegate	OnLearnCard;
	public event Action<Exception>					OnLearnError;

	#endregion
	
	#endregion

	#region Construction

	internal static IControlLearnCard CreateLearnCard( ControlRegistry session, int[] subscribedPanelIds )
	{
		return new LearnCardControl( session, subscribedPanelIds );
	}

	#endregion

	#region Event processing

	/// <summary>
	/// Only events whose id matches the looked-up string are examined; all others report false.
	/// </summary>
	protected override bool MatchesCardMessage( IMessage evt )
	{
		if ( evt.Info.Id == StringLookup.Get( 1514102395 ) )
		{
			return HandleLearnCardEvent( evt );
		}

		return false;
	}

	private bool HandleLearnCardEvent( IMessage evt )
	{
		// Without an OnNewCard subscriber, or without both the identity and panel class
		// properties, the event is not handled.
		if ( OnNewCard == null )
			return false;
		
		if ( evt.GetPropertyStatus( PropertyIds.LearnCardIdentity, 0 ) != PropertyStatus.Available ||
			evt.GetPropertyStatus( PropertyIds.PanelClassId, 0 ) != PropertyStatus.Available )
			return false;
		
		int classId = (int)evt.GetProperty( PropertyIds.PanelClassId, 0, typeof( int ) );

		ATSDevices deviceType = (ATSDevices)(-1);
		int deviceNum = 0;

		// Protocol-dependent events carry the device class and number directly;
		// protocol-independent ones must carry the LearnCardIndependent subsystem id and are
		// treated as In devices numbered by UserNum.
		if ( classId != (int)ClassID.ProtocolIndependent )
		{
			deviceType = EventLogUtils.ClassID2ATSDevices( (ClassID)(int)evt.GetProperty(
				PropertyIds.DeviceClassId, 0, typeof( int ) ) );

			deviceNum = (int)evt.GetProperty( PropertyIds.DeviceNum, 0, typeof( int ) );
		}
		else 
		{
			if ( evt.GetPropertyStatus( PropertyIds.EventSubsysId, 0 ) != PropertyStatus.Available ||
				evt.GetPropertyStatus( PropertyIds.UserNum, 0 ) != PropertyStatus.Available )
				return false;

			if ( (int)evt.GetProperty( PropertyIds.EventSubsysId, 0, typeof( int ) ) != 
				(int)ProtocolsEvtSubsysId.LearnCardIndependent)
				return false;

			deviceType = ATSDevices.In;
			deviceNum = (int)evt.GetProperty( PropertyIds.UserNum, 0, typeof( int ) );
		}

		byte[] learnedIdentity = (byte[])evt.GetProperty( PropertyIds.LearnCardIdentity, 0, typeof( byte[] ) );
		// An unmapped class conversion fails IsDefined, and a device number of 0 or less is
		// rejected, so OnNewCard only sees positive numbers of known types; its return value
		// becomes the match result.
		if ( deviceNum > 0 && Enum.IsDefined( typeof( ATSDevices ), deviceType ) )
			return OnNewCard( (int)deviceType, deviceNum, learnedIdentity );
		
		return false;
	}
	
	#endregion
}

internal sealed class TestCallControl : ControlBase, IControlTestCall
{
	#region Construction

	private TestCallControl( ControlRegistry session, int[] subscribedPanelIds )
		: base( session, subscribedPanelIds, ClasseIds.CommandTestCallRequest )
	{
	}

	#endregion

	#region IControlTestCall Members

	/// <summary>
	/// Success is judged by IsOperable on the reply to the request carrying doorNr.
	/// </summary>
	bool IControlTestCall.StartTest( int doorNr )
	{
		return IsOperable( CreateAndSendMessage( PropertyIds.TestCallRequestDevice, doorNr ) );
	}

	short IControlTestCall.GetTestState()
	{
		return State( GetAvailableNames( PropertyIds.TestCallState ) );
	}

	#endregion

	#region Construction

	internal static IControlTestCall CreateTestCall( ControlRegistry session, int[] subscribedPanelIds )
	{
		return new TestCallControl( session, subscribedPanelIds );
	}

	#endregion
}

internal sealed partial class MonitorPanelControl : IMonitorControl
{
	#region IMonitorControl Members

	bool IMonitorControl.Start()
	{
		return CommandExecutionSucceed( PropertyIds.StartCommandRequest );
	}

	bool IMonitorControl.Stop()
	{
		return CommandExecutionSucceed( PropertyIds.StopCommandRequest );
	}

	bool IMonitorControl.Pause()
	{
		return CommandExecutionSucceed( PropertyIds.PauseCommandRequest );
	}
	#endregion

	#region IDisposable Members

	void IDisposable.Dispose()
	{
		ReleaseResources( true );
		GC.SuppressFinalize( this );
	}

	#endregion

	#region Construction

	private MonitorPanelControl( PanelConnection client )
	{
		parent = client;
	}

	/// <summary>
	/// The monitor uses the session's connection directly instead of going through ControlBase.
	/// </summary>
	internal static IMonitorControl CreateMonitor( ControlRegistry session, int[] subscribedPanelIds )
	{
		return new MonitorPanelControl( session.GetConnection() );
	}

	#endregion

	#region Implementation

	protected internal void ReleaseResources( bool disposing )
	{
	}
	
	/// <summary>
	/// Begin and End are paired at once, so the call blocks until the reply arrives. An
	/// AtsFaultException with code 2 becomes false; any other fault propagates, and a normal reply
	/// is judged by ControlBase.IsOperable.
	/// </summary>
	private bool CommandExecutionSucceed( string commandProperty )
	{
		IMessage sent = null;

		try
		{
			PanelConnection cn = parent;
			sent = cn.EndSendRequest( cn.BeginSendRequest( cn.CreateMessage( commandProperty ), null ) );
		}
		catch ( AtsFaultException ex )
		{
			if ( ex.Code == 2 )
				return false;
			else
				throw;
		}
		
		return ControlBase.IsOperable( sent );
	}

	#endregion
}
