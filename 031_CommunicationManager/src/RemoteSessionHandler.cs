/*
 * Sends one remote-session request for a terminal and preset type over a MessageChannel, and
 * settles the operation from the server's status replies. While the operation runs, its handlers
 * are attached to the channel's delegates. A PROCESSING status keeps it waiting, OK finishes it,
 * and any other status fails it with the server's status text.
 */
using System;
using UdPluginApi.Utilities;
using garrilix.ixviro.messages.srp;

internal sealed class RemoteSessionHandler : PollingOperation
{
   internal RemoteSessionHandler( IUdFailureLog failure_log, ConnectionSettings settings, MessageChannel stream, AsyncCallback callback, object state )
      : base( failure_log, stream, callback, state )
   {
      this.settings = settings;
   }

   internal void SendRemoteSessionRequest( string terminal_id, string preset_type )
   {
      MessageContainer request = Create( terminal_id, preset_type );
      HandlePoll( request, settings.ResponseTimeout() );
   }

   /// <summary>
   /// Start and OnComplete must attach and detach the same four handlers; otherwise a reused
   /// channel keeps calling this finished operation.
   /// </summary>
   protected override void Start( MessageChannel stream )
   {
      stream.onApplicationData += HandleData;
      stream.onPong += HandlePong;
      stream.onError += FailWith;
      stream.onStatus += OnStatus;
   }

   protected override void OnComplete( MessageChannel stream )
   {
      stream.onApplicationData -= HandleData;
      stream.onPong -= HandlePong;
      stream.onError -= FailWith;
      stream.onStatus -= OnStatus;
   }

   /// <summary>
   /// The request carries no equipment parameters, only the terminal id and the preset type.
   /// </summary>
   private static MessageContainer Create( string terminal_id, string preset_tyoe )
   {
      MessageContainer result = new MessageContainer();
      result.type = MessageContainer.MsgType.REMOTE_SESSION_REQUEST;
      result.remote_session_request = new RemoteSessionRequest();
      result.remote_session_request.terminal_id = terminal_id;
      result.remote_session_request.remote_equipment_preset_type = preset_tyoe;
      result.remote_session_request.remote_equipment_params = null;
      return result;
   }

   private void OnStatus( Status status )
   {
      switch (status.status_code)
      {
      case Status.StatusCode.PROCESSING:
         break;

      case Status.StatusCode.OK:
         Finish();
         SetException 
         (
            null
         );
         break;

      default:
         Exception exception = new Exception( status.status_text );
         FailWith(exception);
         break;
      }
   }

   private readonly ConnectionSettings settings;
}
