using System;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace DicLockServices
{
	public class ListenManager : DebugTrace
	{
		private const int MAX_BACKLOG = 100;

		private static object mLock = new object();
		private static ListenManager mInstance = null;
		private Socket[] mSockets;

		public static void Start()
		{
			// Initially set shuting down to false, it will be set to true on Stop()
			DicLockServices.SystemStatus.ShuttingDown = false;
			mInstance = new ListenManager();
			mInstance.Trace(CLINFO, "ListenManager startup completed");
		}

		public static void Stop()
		{
			// Shares the lock with the accept callback, so closing the sockets never overlaps a
			// callback that is creating a client.
			lock (mLock)
			{
				DicLockServices.SystemStatus.ShuttingDown = true;
				mInstance.Trace(CLINFO, "ListenManager shutdown begin");

				// Closing a listening socket completes its pending BeginAccept, and EndAccept then
				// throws ObjectDisposedException, which the callback ignores.
				foreach (var lSocket in mInstance.mSockets)
					lSocket.Close();

				// No more Traces
				mInstance.Trace(CLINFO, "ListenManager shutdown completed");

				mInstance = null;
			}
		}

		private ListenManager(): base("LISTEN")
		{
			try
			{
				// Start IPv4 listening
				mSockets = new Socket[1];
				mSockets[0] = ListenOn(Configuration.Instance.ListenIP);
			}
			catch (Exception lExc)
			{
				throw new FatalException("Failed to start listening. " + lExc.Message);
			}
		}


		private Socket ListenOn(IPAddress aAddress)
		{
			Socket lSocket;
			IPEndPoint lEndPoint = new IPEndPoint(aAddress, Configuration.Instance.ListenPort);
			lSocket = new Socket(lEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			lSocket.Bind(lEndPoint);
			lSocket.Listen(MAX_BACKLOG);
			Trace(CLINFO, "Listening on {0}", lEndPoint);
			// The first accept is queued here; each callback queues the next through
			// StartListening.
			lSocket.BeginAccept(new AsyncCallback(OnAcceptCallback), lSocket);
			return lSocket;
		}



		private void StartListening(Socket listenSocket)
		{
			try
			{
				Trace(CLDEBUG, "Listening is starting.");
				
				// Start waiting for a new client
				listenSocket.BeginAccept(new AsyncCallback(OnAcceptCallback), listenSocket);
				Trace(CLDEBUG, "Listening is started.");
			}
			catch (System.ObjectDisposedException lExc)
			{
				// A disposed socket is expected only during shutdown; at any other time it is
				// rethrown.
				if (SystemStatus.ShuttingDown)
				{
					// Ignore this as we are shutting down
					Trace(CLDEBUG, "ObjectDisposedException is ignored. {0}", lExc.Message);
					Trace(CLDEBUG, "{0}", lExc);
				}
				else
				{
					Trace(CLERROR, "ObjectDisposedException. {0}", lExc.Message);
					Trace(CLERROR, "{0}", lExc);
					DebugTraceService.LogCommandFlush();
					throw;
				}
			}
			catch (Exception lExc)
			{
				Trace(CLERROR, "Failed to start listening. {0}", lExc.Message);
				DebugTraceService.LogCommandFlush();
				throw;
			}
		}


		private void OnAcceptCallback(IAsyncResult ar)
		{
			Trace(CLDEBUG, "ListenManager OnAcceptCallback begin.");

			lock (mLock)
			{
				Socket listenSocket = null;

				try
				{
					// Get the old listening socket from the async state
					listenSocket = (Socket)ar.AsyncState;

					// Accept the socket
					Socket lClientSocket = listenSocket.EndAccept(ar);
				
					// A connection accepted while shutting down is closed at once instead of
					// becoming a client.
					if (SystemStatus.ShuttingDown)
					{
						Trace(CLDEBUG, "Ignoring accepted socket as in system shutdown");
						lClientSocket.Close();
						return;
					}

					// Create a new client
					// After this call the client is considered alive until the socket is closed
					// The client will then again be eligible for garbage collection
					Trace(CLDEBUG, "Creating a new Client");
					Trace(CLDEBUG, "{0}, connection from {1}", lClientSocket.LocalEndPoint, lClientSocket.RemoteEndPoint);
					ClientManager.Instance.CreateClient(lClientSocket);
				}
				catch (ObjectDisposedException lExc)
				{
					Trace(CLDEBUG, "ObjectDisposedException is ignored. {0}", lExc.Message);
					Trace(CLDEBUG, "{0}", lExc);
				}
				catch (SocketException lExc)
				{
					Trace(CLDEBUG, "SocketException is ignored. {0}", lExc.Message);
					Trace(CLDEBUG, "{0}", lExc);
				}
				catch (Exception lExc)
				{
					Trace(CLERROR, "Failed to accept a client. {0}", lExc.Message);
					Trace(CLERROR, "{0}", lExc);
					DebugTraceService.LogCommandFlush();
					// Any other error is rethrown, so no further accept is queued on this socket.
					throw;
				}

				// Start listening for other clients
				// This is done even if the above accept failed
				// One Client failing to connect should not stop other clients from connecting
				StartListening(listenSocket);
			}
		}
	}
}
