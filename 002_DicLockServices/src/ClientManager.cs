using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;

namespace DicLockServices
{
	public class ClientManager: DebugTrace
	{
		const int CLIENTID_BLOCK = 100;

		private List< IClient > mClients = new List< IClient >( CLIENTID_BLOCK );
		
		private static ClientManager mInstance;
		public static ClientManager Instance { get { return mInstance; } }

		private int mClientSerialNumber;
		
		private int mCreatedCount;

		
		private ClientManager(): base( "CLIENTS" )
		{
		}
		
		
		public static void Start()
		{
			SystemStatus.ShuttingDown = false;
			mInstance = new ClientManager();
			// The id read from the file is written back at once, so a restart before the next
			// block boundary still starts above every id this run can issue.
			mInstance.mClientSerialNumber = mInstance.ReadClientIdFromFile();
			mInstance.WriteClientIdToFile();
			mInstance.Trace( CLINFO, "ClientManager startup completed (starting ID at {0})", mInstance.mClientSerialNumber );
		}
		
		
		public static void Stop()
		{
			SystemStatus.ShuttingDown = true;
			mInstance.Trace( CLINFO, "ClientManager shutdown begin" );
			
			lock ( mInstance.mClients )
			{
				foreach ( var client in mInstance.mClients )
				{
					// Runs under the list lock, so no client can be added or deregistered while
					// every client is told to shut down.
					client.OnForceShutdown();
				}
				mInstance.mClients.Clear();
			}
						
			mInstance.Trace( CLINFO, "ClientManager shutdown completed" );
			// After Stop, Instance is null until Start is called again.
			mInstance = null;
		}
		
		
		public void CreateClient( Socket aSocket )
		{
			string s = null;
			int id = 0;
			try
			{
				lock( mClients )
				{
					mCreatedCount++;
					id = mClientSerialNumber++;
					// Persists once per crossing of a block boundary, so the file stays ahead of
					// the ids in use without a write per connection.
					if ( ( mClientSerialNumber % CLIENTID_BLOCK ) == 0 )
						WriteClientIdToFile();
					
					Trace( CLDEBUG, "CLI-{0}: create client", id );
					// The Client constructor may throw TooManyHandlesException; the client is
					// added to the list only when construction succeeds.
					var c = new Client( id, aSocket );
					mClients.Add( c );
				}
			}
			catch ( EventReactor.TooManyHandlesException )
			{
				Trace( CLERROR, "CLI-{0}: create failed, too many connections", id );
				s = "ERROR too many connections\r\n";
			}
			catch ( Exception e )
			{
				Trace( CLERROR, "CLI-{0}: create failed, internal error, {1}", id, e );
				s = "ERROR internal error\r\n";
			}
			finally
			{
				//
				// Because we're not sure what to expect from the peer, we'll
				// attempt a 'nice' connection close, i.e. by attempting to 
				// send the shutdown sequence (via TCPSocket.Shutdown()).
				// For a nice shutdown, the peer is expected to take a note and
				// do the same before closing the connection itself, e.g. in a 
				// Socket class (System.Net.Sockets) you'd do 
				// Socket.Shutdown(SocketShutdown.Both).
				//
				// If the peer is actually malfunctioning, it will just receive
				// bytes without processing them, and therefore not send 
				// back the shutdown sequence. Therefore our close()ing of the
				// connection will be 'hard' (i.e. there will be no proper TCP
				// connection close sequence, but will stay open until some 
				// timeout expires, or an RST is sent by the peer).
				//
				// If we simple throw in a TCPSocket.Close() right away, the
				// situation will be the same as in the case of the peer not
				// responding to the shutdown().
				//
				// If there is no error message to send (i.e. s == null),
				// the client was created and owns the socket, so it stays open.
				if ( s != null )
				{
					try
					{
						aSocket.Send( Encoding.UTF8.GetBytes( s ) );
					}
					catch ( Exception e )
					{
						Trace( CLERROR, "CLI-{0}: Exception during final send, {1}", id, e.Message );
					}
				
					try
					{
						aSocket.Shutdown( SocketShutdown.Send );
						
						// Wait a time-limited period of time for a proper shutdown 
						// from the client. Note that the SO_RCVTIMEO is required
						// because the client may configure SO_LINGER to drain 
						// incoming packets until the FIN arrives. 
						try
						{
							// Draining waits at most 500 ms per receive, and stops once about 500 ms
							// have passed in total, even if the peer keeps sending.
							aSocket.ReceiveTimeout = 500;
							var drainDeadline = DateTime.UtcNow.AddMilliseconds( 500 );
							var buffer = new byte[ 1024 ];
							var received = aSocket.Receive( buffer );
							// A zero-byte receive means the peer has sent its FIN.
							while ( received > 0 && DateTime.UtcNow < drainDeadline )
								received = aSocket.Receive( buffer );
						}
						catch
						{
							// Draining should quit when FIN arrived or timeout 
							// occured. Both throw exceptions, so we just 
							// ignore them, and proceed with the close().
						}
						
						// Client has replied, so receive channel is closed. 
						aSocket.Shutdown( SocketShutdown.Receive );
					}
					catch ( Exception e )
					{
						Trace( CLDEBUG, "CLI-{0}: Exception during socket shutdown, {1}", id, e.Message );
					}
				
					//
					// TCP connection close.
					try
					{
						aSocket.Close();
					}
					catch ( Exception e )
					{
						Trace( CLERROR, "CLI-{0}: Exception during socket close, {1}", id, e.Message );
					}
					
					Trace( CLDEBUG, "CLI-{0}: connection closed", id );
				}
			}
		}

		
		public void Deregister( IClient aClient )
		{
			lock( mClients )
			{
				mClients.Remove( aClient );
			}
		}
		
		
		public void GetStats( StringBuilder sb, IClient aRequestingClient )
		{
			lock ( mClients )
			{
                sb.Append( "<h2>ClientManager</h2>" );
                sb.Append( "<h3>Summary</h3><table>" );
                // Both counts are reduced by one, leaving out one client from the totals, and
                // details are listed only when more than one client is present.
                sb.AppendFormat( "<tr><th>Total Clients:</th><td>{0}</td></tr>", mCreatedCount - 1 );
                sb.AppendFormat( "<tr><th>Current Clients:</th><td>{0}</td></tr>", mClients.Count - 1 );
                sb.Append( "</table>" );
                if ( mClients.Count > 1 )
				{
					sb.Append( "<h3>Details</h3><table>" );
					sb.Append( "<tr><th>ID</th><th>EngineID</th><th>Endpoint</th><th>Connected</th>" );
                    sb.Append( "<th>State</th><th>Last Change</th><th>RequestID</th><th>UpdateID</th></th>" );
                    foreach ( var client in mClients )
                    {
                        // The client asking for the statistics is left out of the details.
                        if ( client != aRequestingClient )
                            sb.Append( client.Details );
                    }
                    sb.Append( "</table>" );
                }
            }
        }
		
		
		public bool ForceDisconnect( int aClientID )
		{
			lock ( mClients )
			{
				// The finder carries the wanted id into the Find predicate.
				var finder = new ClientFinder();
				finder.ID = aClientID;
				var client = mClients.Find( finder.HasID );
				if ( client != null )
				{
					// The client is removed here as well as notified, so the list no longer holds
					// it even if it also deregisters itself.
					client.OnForceShutdown();
					mClients.Remove( client );
					return true;
				}
				else
				{
					return false;
				}
			}
        }


		struct ClientFinder
		{
			public int ID;
			public bool HasID( IClient aClient ) { return ID == aClient.ID; }
		}
		
		
		// Creates a "clientid" file in the working directory if it doesn't already
		// exist. The file will contain a starting number for the next client id,
		// rounded up the nearest CLIENTID_BLOCK boundry. When a ClientManager is
		// constructed, the starting clientid is read from the file. Every CLIENTID_BLOCK
		// client ids, the "clientid" file is updated again.
		//
		// This allows us to maintain a block of unique clientids between restarts.
		// Note that clientid uniqueness isn't a hard requirement, and can be some
		// fraction of CLIENTID_BLOCK, for example:
		// * > 1 active connection at the same time.
		// * Application restarts less than once every ( ~4,000,000 / ( 350 * (CLIENTID_BLOCK-1) ) ) seconds.
		//
		// The worst case scenario from duplicated logger id's is that events get
		// mixed together.
		void WriteClientIdToFile()
		{
			try
			{
				// round up to the next block
				var idToWrite = ( ( mClientSerialNumber / CLIENTID_BLOCK ) + 1 ) * CLIENTID_BLOCK;
				File.WriteAllText( Configuration.Instance.ClientIdFile, idToWrite.ToString() );
			}
			catch ( Exception e )
			{
				Trace( CLERROR, "Failed to write clientid file: " + e.ToString() );
			}
		}
		
		
		int ReadClientIdFromFile()
		{
			string clientIdString = "";
			try
			{
				clientIdString = File.ReadAllText( Configuration.Instance.ClientIdFile ).Trim();
			}
			catch ( Exception e )
			{
				Trace( CLERROR, "Failed to read clientid file: {0}. Error: {1}", Configuration.Instance.ClientIdFile, e.Message );
				// Any read failure, an empty file, a non-number or a value of zero or less all
				// restart numbering at 1.
				return 1;
			}
			
			if ( String.IsNullOrEmpty( clientIdString ) )
				return 1;
			
			try
			{
				var num = int.Parse( clientIdString );
				return (num > 0) ? num : 1;
			}
			catch ( Exception e )
			{
				Trace( CLERROR, "Failed to parse clientid \"{0}\". Error: {1}", clientIdString, e.Message );
				return 1;
			}
		}
	}
}
