/*
 * Frames protobuf MessageContainer messages over an SslStream, keeping at most one asynchronous
 * write and one asynchronous read outstanding at a time. Outgoing messages wait in writeq, and
 * whoever finds write_result null starts the next write. OnWrite then hands off to Continue, which
 * starts the write after it. Incoming bytes collect in read_buffer until Deserialize can cut out a
 * whole length-prefixed message, and OnDeserialized routes it to the onStatus, onPong,
 * onApplicationData or onError delegates. Each begin arms write_timeout_timer to fire OnPing,
 * which sends a ping carrying the random payload and arms ping_timer; a pong echoing that payload
 * disarms it, otherwise OnPingTimeout closes the channel.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Collections.Generic;
using System.Threading;
using UdPluginApi.Utilities;
using ProtoBuf;
using garrilix.ixviro.messages.srp;

internal sealed class MessageChannel
{
   /// <summary>
   /// Reading starts here, before any handler delegate can be assigned; Emit drops whatever arrives
   /// while a delegate is still null.
   /// </summary>
   internal MessageChannel( IUdFailureLog failure_log, SslStream ssl_stream, int write_timeout_msec, int ping_interval_msec )
   {
      this.failure_log = failure_log;
      this.ssl_stream = ssl_stream;
      this.write_timeout_msec = write_timeout_msec;
      this.ping_interval_msec = ping_interval_msec;
      // write_timeout_timer runs OnPing and ping_timer runs OnPingTimeout. Both start disarmed and
      // are only ever armed as one-shots (period -1).
      this.write_timeout_timer = new Timer( OnPing );
      this.ping_timer = new Timer( OnPingTimeout );
      this.payload = new byte[16];
      new Random( GetHashCode() ).NextBytes( payload );
      BeginRead();
   }

   /// <summary>
   /// Pending messages are discarded under the queue lock. From the point closed is set, Send
   /// throws and begin, OnPing and BeginRead return early. A write already in flight is not
   /// cancelled here.
   /// </summary>
   internal void Close()
   {
      lock ( writeq )
      {
         writeq.Clear();
      }
      ssl_stream.Close();
      closed = true;
   }

   /// <summary>
   /// Queued messages go out in FIFO order, interleaved with pings from OnPing. If no write is in
   /// flight the message starts at once; otherwise Continue picks it up after the current write.
   /// </summary>
   internal void Send( MessageContainer message )
   {
      if ( closed )
      {
         throw new System.IO.IOException( "Can't write: closed" );
      }
      lock ( writeq )
      {
         writeq.Enqueue( message );
         if ( write_result == null )
         {
            begin( writeq.Dequeue() );
         }
      }
   }

   private static MessageContainer MakePing( bool want_pong, byte [] payload )
   {
      MessageContainer msg = new MessageContainer();
      msg.type = MessageContainer.MsgType.PING;
      msg.ping = new Ping();
      msg.ping.payload = payload;
      msg.ping.want_pong = want_pong;
      return msg;
   }

   /// <summary>
   /// Delegate fields stay null until a handler is added, so every notification goes through this
   /// check.
   /// </summary>
   private static void Emit<T>( Action<T> action, T value )
   {
      if ( action != null )
      {
         action( value );
      }
   }

   /// <summary>
   /// Fires once write_timeout_msec passes after the last begin with no later begin resetting the
   /// countdown.
   /// </summary>
   private void OnPing( object state )
   {
      if ( closed )
      {
         return;
      }
      MessageContainer ping = new MessageContainer();
      ping.type = MessageContainer.MsgType.PING;
      ping.ping = new Ping();
      ping.ping.want_pong = true;
      ping.ping.payload = payload;
      lock ( writeq )
      {
         writeq.Enqueue( ping );
         if ( write_result == null )
         {
            begin( writeq.Dequeue() );
         }
         // Re-armed on every ping, so the deadline counts from the latest ping, and only a pong
         // echoing payload disarms it.
         ping_timer.Change( ping_interval_msec, -1 );
      }
   }

   private void OnPingTimeout( object state )
   {
      Close();
   }

   /// <summary>
   /// Every caller holds writeq's lock and has found write_result null. The Base128 varint length
   /// prefix is the framing that Deserialize expects on the receiving side.
   /// </summary>
   private void begin( MessageContainer message )
   {
      if ( closed )
      {
         return;
      }
      byte [] bytes;
      using ( MemoryStream ms = new MemoryStream() )
      {
         Serializer.SerializeWithLengthPrefix( ms, message, PrefixStyle.Base128 );
         bytes = ms.ToArray();
      }
      // If BeginWrite throws, write_result keeps its null value, so the next Send or Continue can
      // start a new write.
      try
      {
         write_result = ssl_stream.BeginWrite( bytes, 0, bytes.Length, OnWrite, message );
      }
      catch ( Exception ex )
      {
         if ( failure_log.LogOn )
         {
            failure_log.Write( string.Format( "begin() BeginWrite failed: msg={0}, error={1}", message, ex ) );
         }
         Emit( onError, ex );
      }
      // Armed even when BeginWrite failed; each begin restarts this one-shot countdown.
      write_timeout_timer.Change( write_timeout_msec, -1 );
   }

   /// <summary>
   /// Errors are reported but do not stall the queue, because Continue is queued in every case. If
   /// the write completed synchronously inside BeginWrite, Continue blocks on writeq's lock until
   /// begin's caller releases it, so write_result is cleared only after begin has stored it.
   /// </summary>
   private void OnWrite( IAsyncResult ar )
   {
      try
      {
         ssl_stream.EndWrite( ar );
      }
      catch ( Exception ex )
      {
         if ( failure_log.LogOn )
         {
            failure_log.Write( string.Format( "OnWrite() EndWrite error: msg={0}, error={1}", ar, ex ) );
         }
         Emit( onError, ex );
      }
      ThreadPool.QueueUserWorkItem( Continue, ar );
   }

   /// <summary>
   /// The loop skips a message whose begin throws, for example during serialization. It stops after
   /// the first message that starts, which keeps a single write in flight. On an empty queue it
   /// leaves write_result null, so the next Send starts immediately.
   /// </summary>
   private void Continue( object state )
   {
      lock ( writeq )
      {
         write_result = null;
         while ( writeq.Count > 0 )
         {
            try
            {
               begin( writeq.Dequeue() );
               break;
            }
            catch ( Exception ex )
            {
               if ( failure_log.LogOn )
               {
                  failure_log.Write( string.Format( "Continue() begin failed: {0}, {1}", state, ex ) );
               }
               Emit( onError, ex );
            }
         }
      }
   }

   /// <summary>
   /// Reads into the free tail of read_buffer, after the readlen bytes already held. OnRead drains
   /// complete messages before calling this, so held bytes are always a partial message. For
   /// example, 15400 held bytes leave 984 free, which is below 1024 and ends the connection.
   /// </summary>
   private void BeginRead()
   {
      if ( closed )
      {
         return;
      }
      try
      {
         int readpos = readlen;
         int n = read_buffer.Length - readpos;
         if ( n < 1024 )
         {
            ssl_stream.Close();
            Emit( onError, new InvalidOperationException( "message too big" ) );
         }
         else
         {
            ssl_stream.BeginRead( read_buffer, readpos, n, OnRead, null );
         }
      }
      catch ( ObjectDisposedException ex )
      {
         if ( failure_log.LogOn )
         {
            failure_log.Write( string.Format( "BeginRead() error: {0}", ex ) );
         }
         return;
      }
   }

   /// <summary>
   /// Returns null whenever no whole message is buffered, leaving readlen unchanged so the next
   /// read appends.
   /// </summary>
   private MessageContainer Deserialize()
   {
      int datalen = readlen;
      MemoryStream ms = new MemoryStream( read_buffer, 0, datalen, false, false );
      int messageoffset;
      int messagelen;
      try
      {
         // An absent or partial varint prefix appears either as false or as EndOfStreamException;
         // both mean waiting for more bytes.
         if ( !Serializer.TryReadLengthPrefix( ms, PrefixStyle.Base128, out messagelen ) )
         {
            return null;
         }
         messageoffset = (int) ms.Position;
      }
      catch ( EndOfStreamException )
      {
         return null;
      }
      finally
      {
         ms.Dispose();
      }
      // For example, 50 bytes buffered with a one-byte prefix announcing 60 gives 1 + 60 > 50, so
      // nothing is consumed.
      if ( messageoffset + messagelen > datalen )
      {
         return null;
      }
      ms = new MemoryStream( read_buffer, messageoffset, messagelen, false, false );
      MessageContainer message;
      try
      {
         message = Serializer.Deserialize<MessageContainer>( ms );
      }
      finally
      {
         ms.Dispose();
      }
      // With 50 bytes and a 30-byte message at offset 1, left = 50 - 1 - 30 = 19, so bytes 31 to
      // 49 move to positions 0 to 18.
      int left = datalen - messageoffset - messagelen;
      if ( left > 0 )
      {
         System.Buffer.BlockCopy( read_buffer, messageoffset + messagelen, read_buffer, 0, left );
      }
      readlen = left;
      return message;
   }

   /// <summary>
   /// A zero-byte read means the peer closed the connection. Otherwise all buffered complete
   /// messages are dispatched on the read callback's thread before the next read is issued.
   /// </summary>
   private void OnRead( IAsyncResult ar )
   {
      try
      {
         int amount = ssl_stream.EndRead( ar );
         if ( amount > 0 )
         {
            readlen += amount;
            MessageContainer message;
            while ( (message = Deserialize()) != null )
            {
               OnDeserialized( message );
            }
         }
         else
         {
            Close();
            Emit( onError, new EndOfStreamException( "connection closed by remote side" ) );
            return;
         }
         BeginRead();
      }
      catch ( ObjectDisposedException ex )
      {
         if ( failure_log.LogOn )
         {
            failure_log.Write( string.Format( "OnRead() object disposed: {0}, {1}", ar, ex ) );
         }
         return;
      }
      catch ( Exception ex )
      {
         if ( failure_log.LogOn )
         {
            failure_log.Write( string.Format( "OnRead() error: {0}, {1}", ar, ex ) );
         }
         Emit( onError, ex );
      }
   }

   /// <summary>
   /// A null array or one of a different length counts as not equal.
   /// </summary>
   private bool EqualsArray( byte [] other )
   {
      if ( other == null )
      {
         return false;
      }
      if ( other.Length != payload.Length )
      {
         return false;
      }
      for ( int i = 0; i < payload.Length; ++i )
      {
         if ( other[i] != payload[i] )
         {
            return false;
         }
      }
      return true;
   }

   private void OnDeserialized( MessageContainer message )
   {
      switch ( message.type )
      {
      case MessageContainer.MsgType.STATUS:
         Emit( onStatus, message.status );
         break;

      case MessageContainer.MsgType.PONG:
         if ( EqualsArray( message.pong.payload_echo ) )
         {
            ping_timer.Change( -1, -1 ); // disable ping timer
            // Remote side is alive.
         }
         else
         {
            Emit( onPong, message.pong ); // Pass to the next layer.
         }
         break;

      case MessageContainer.MsgType.APPLICATION_DATA:
         Emit( onApplicationData, message.application_data );
         break;

      // This covers PING and REMOTE_SESSION_REQUEST from the peer, which are reported as errors,
      // not answered.
      default:
         string text = string.Format( "unknown message type '{0}' from server", message.type );
         Emit( onError, new NotSupportedException( text ) );
         break;
      }
   }

   private readonly IUdFailureLog failure_log;
   private readonly SslStream ssl_stream;
   private readonly int write_timeout_msec;
   private readonly int ping_interval_msec;
   private readonly Timer write_timeout_timer;
   private readonly Timer ping_timer;
   private readonly byte [] payload;
   /// <summary>
   /// Set only by begin and cleared only by Continue, both under writeq's lock.
   /// </summary>
   private volatile IAsyncResult write_result;
   private volatile bool closed;
   /// <summary>
   /// Once more than 15360 bytes are held without a complete message, BeginRead ends the
   /// connection.
   /// </summary>
   private readonly byte [] read_buffer = new byte[16384];
   private volatile int readlen = 0;
   private readonly Queue<MessageContainer> writeq = new Queue<MessageContainer>();
   /// <summary>
   /// These may be invoked on an I/O callback thread, on a thread-pool thread, or synchronously
   /// inside Send.
   /// </summary>
   internal Action<Exception> onError;
   internal Action<Status> onStatus;
   internal Action<Pong> onPong;
   internal Action<ApplicationData> onApplicationData;
}
