using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;

namespace DicLockServices
{
    internal class Client : DebugTrace, IClient
    {
        private const string SYSTEM_SHUTDOWN_MSG = "ERROR system shutdown";
        private const string IDLE_TIMEOUT_MSG = "ERROR idle timeout";
        private const string LOCK_TIMEOUT_MSG = "ERROR lock maintained too long";
        private readonly int mID;
        private String mComputer = null;
        private String mUpdateId = null;
        private String mEngineId = String.Empty;
        private String mRequestId = String.Empty;
        private readonly String mEndpoint = null;
        private readonly ClientSocket mSocket = null;
        private STATE mState = STATE.Start;
        private DateTime mTimeConnected = DateTime.Now;
        private DateTime mTimeLastChange = DateTime.MinValue;

        public int ID { get { return mID; } }
        public String Computer { get { return mComputer; } }
        public String UpdateId { get { return mUpdateId; } set { mUpdateId = value; } }
        public String EngineId { get { return mEngineId; } }
        public String RequestId { get { return mRequestId; } }

        public String Details
        {
            get
            {
                DateTime now = DateTime.Now;
                TimeSpan time_connected = now.Subtract(mTimeConnected);
                TimeSpan time_last_change = now.Subtract(mTimeLastChange);
                return string.Format("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td><td>{6}</td><td>{7}</td><td><a href='/disconnect/{0}'>Disconnect!</a></td></tr>", mID, mEngineId, mEndpoint, FormatTimeSpan(time_connected), mState, FormatTimeSpan(time_last_change), mRequestId, mUpdateId);
            }
        }

        public static String FormatTimeSpan(TimeSpan aSpan)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (aSpan.Days >= 7)
                sb.AppendFormat("{0} weeks ", aSpan.Days / 7);
            if ((aSpan.Days % 7) != 0)
                sb.AppendFormat("{0} days ", aSpan.Days % 7);
            if (aSpan.Hours > 0)
                sb.AppendFormat("{0} hours ", aSpan.Hours);
            if (aSpan.Minutes > 0)
                sb.AppendFormat("{0} mins ", aSpan.Minutes);
            if (aSpan.Seconds > 0 || aSpan.TotalSeconds == 0)
                sb.AppendFormat("{0} secs", aSpan.Seconds);
            return sb.ToString();
        }

        public override String ToString()
        {
            return TraceModuleId;
        }

        public String Endpoint { get { return mEndpoint; } }

        public Client(int aUniqueId, System.Net.Sockets.Socket aSocket)
            : base("CLI-" + aUniqueId)
        {
            mID = aUniqueId;
            mEndpoint = aSocket.RemoteEndPoint.ToString();
            mComputer = ((System.Net.IPEndPoint)aSocket.RemoteEndPoint).Address.ToString();

            Trace(CLINFO, "Client startup, Computer = {0}, Endpoint = {1}", Computer, mEndpoint);

            mSocket = new ClientSocket(this, aSocket);

            SetState(STATE.Connected);

            mSocket.WantCommand();

            StartTimer(TraceModuleId + ":HOLA", Configuration.Instance.HolaTimeoutSecs);

            Trace(CLDEBUG, "Client startup completed");
        }

        public void OnForceShutdown()
        {
            String msg = null;
            if (SystemStatus.ShuttingDown)
                msg = SYSTEM_SHUTDOWN_MSG;
            Shutdown(false, msg);
        }

        private void Shutdown(bool aDeregister, String aFinalMessage)
        {
            if (mState == STATE.Shutdown)
                return;
            try
            {
                Trace(CLDEBUG, "Client shutdown started");
                SetState(STATE.Shutdown);
                StopTimer();
                LockManager.Instance.AbortLocks(this);
                if (aFinalMessage != null)
                {
                    try
                    {
                        mSocket.SendResponse(aFinalMessage);
                        System.Threading.Thread.Sleep(20);
                    }
                    catch { }
                }
            }
            finally
            {
                mSocket.Stop();
            }
            if (aDeregister && ClientManager.Instance != null)
                ClientManager.Instance.Deregister(this);
            Trace(CLINFO, "Client shutdown completed");
        }

        private void OnTextLine(String aLine)
        {
            if (SystemStatus.ShuttingDown)
                return;

            try
            {
                Command cmd = CommandFactory.Parse(aLine);
                OnCommand(cmd);
            }
            catch (ParseException ex)
            {
                OnErrorInvalidCommand(aLine, ex.Message);
            }
        }

        private void OnCommand(Command aCommand)
        {
            if (SystemStatus.ShuttingDown)
                return;

            try
            {
                Trace(CLINFO, "{0} Command: {1}", mRequestId, aCommand);

                if (aCommand.GetType() == typeof(Command.ABORT))
                {
                    Shutdown(true, null);
                    return;
                }

                switch (mState)
                {
                    case STATE.Connected:

                        if (aCommand.GetType() == typeof(Command.NOTFOUND))
                        {
                            mSocket.SendData(String.Format("HTTP/1.0 404 Not Found\r\nServer: Translation Server {0} R{1} Dictionary\r\nConnection: close\r\n\r\n<html><head><title>Not Found</title></head><body><h1>404 Not Found</h1></body></html>", "4.7.2", "52475"));
                            Shutdown(true, null);

                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.STATS))
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            sb.AppendFormat("HTTP/1.0 200 OK\r\nServer: Translation Server {0} R{1} Dictionary\r\nContent-Type: text/html; charset=UTF-8\r\nConnection: close\r\n\r\n<html><head><title>Translation Server {0} Dictionary Server</title>", "4.7.2", "52475");
                            sb.Append("<style type=\"text/css\"><!-- body { font-size: smaller; font-family: helvetica, impact, sans-serif; background: #ccffff; } th { text-align: left; padding-left: 0.3em; padding-top: 0.3em; } td { text-align: right; padding-left: 0.3em; padding-top: 0.3em; } .left td { text-align: left; } .lefttop th { text-align: left; vertical-align: top; } .lefttop td { text-align: left; vertical-align: top; }  --></style></head><body>");
                            sb.AppendFormat("<h1>Translation Server {0} Dictionary Server</h1><table>", "4.7.2", "52475");
                            sb.Append("<p><a href='/'>Reload</a></p>");
                            Configuration.Instance.GetStats(sb);
                            ClientManager.Instance.GetStats(sb, this);
                            LockManager.Instance.GetStats(sb);
                            sb.Append("</body></html>");
                            mSocket.SendData(sb.ToString());
                            Shutdown(true, null);
                            DebugTraceService.LogCommandFlush();
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.DISCONNECT))
                        {
                            Command.DISCONNECT cmd = ((Command.DISCONNECT)aCommand);
                            ClientManager.Instance.ForceDisconnect(cmd.ID);
                            mSocket.SendData(String.Format("HTTP/1.0 302 Found\r\nServer: Translation Server {0} R{1} diclock\r\nConnection: close\r\nLocation: /\r\n\r\n", "4.7.2", "52475"));
                            Shutdown(true, null);
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.RESET))
                        {
                            Command.RESET cmd = aCommand as Command.RESET;
                            LockManager.Instance.ResetCacheStatus(this, cmd.What);
                            
                            mSocket.SendData(String.Format("HTTP/1.0 302 Found\r\nServer: Translation Server {0} R{1} diclock\r\nConnection: close\r\nLocation: /\r\n\r\n", "4.7.2", "52475"));
                            Shutdown(true, null);
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.RELOADCONFIG))
                        {
                            Configuration.Instance.ReloadConfiguration();

                            mSocket.SendData(String.Format("HTTP/1.0 302 Found\r\nServer: Translation Server {0} R{1} diclock\r\nConnection: close\r\nLocation: /\r\n\r\n", "4.7.2", "52475"));
                            Shutdown(true, null);
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.PRETEND))
                        {
                            Command.PRETEND cmd = ((Command.PRETEND)aCommand);
                            mComputer = cmd.Computer;
                            Trace(CLINFO, "Client pretending to be on computer = {0}", Computer);
                            mSocket.SendResponse("OK");
                            mSocket.WantCommand();
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.HOLA))
                        {
                            SetState(STATE.Idle);
                            mSocket.SendResponse("ALOHA " + ID + " id");
                            mSocket.WantCommand();
                            StartTimer(TraceModuleId + ":IDLE", Math.Max(Configuration.Instance.IdleTimeoutSecs, 30));
                            return;
                        }
                        break;

                    case STATE.Idle:
                        if (aCommand.GetType() == typeof(Command.ENGINE))
                        {
                            Command.ENGINE cmd = aCommand as Command.ENGINE;
                            mEngineId = cmd.EngineId;
                            Trace(CLDEBUG, "{0} Engine ID is {1}", mRequestId, mEngineId);
                            mSocket.WantCommand();
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.LOCK))
                        {
                            Command.LOCK cmd = aCommand as Command.LOCK;
                            mRequestId = cmd.RequestId;
                            Trace(CLDEBUG, "{0} Requesting locks", mRequestId);
                            SetState(STATE.LockWait);
                            LockManager.Instance.RequestLocks(this, cmd.Locks, cmd.Timeout);
                            return;
                        }
                        break;

                    case STATE.Caching:
                        if (aCommand.GetType() == typeof(Command.DONE))
                        {
                            Command.DONE cmd = aCommand as Command.DONE;
                            CacheClientState cs = LockManager.Instance.CacheUpdateCompleted(this, cmd.DID);
                            if (cs == CacheClientState.SystemIsCurrent)
                                OnCachingCompleted();
                            else
                                mSocket.WantCommand();
                            return;
                        }
                        break;

                    case STATE.Locked:
                        if (aCommand.GetType() == typeof(Command.PREPARE))
                        {
                            Command.PREPARE cmd = aCommand as Command.PREPARE;
                            SetState(STATE.UpdateWait);
                            LockManager.Instance.DictionaryUpdate(UpdateType.Prepare, this, cmd.DID);
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.CREATED))
                        {
                            Command.CREATED cmd = aCommand as Command.CREATED;
                            SetState(STATE.UpdateWait);
                            LockManager.Instance.DictionaryUpdate(UpdateType.Create, this, cmd.DID);
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.UPDATED))
                        {
                            Command.UPDATED cmd = aCommand as Command.UPDATED;
                            SetState(STATE.UpdateWait);
                            LockManager.Instance.DictionaryUpdate(UpdateType.Update, this, cmd.DID);
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.DELETED))
                        {
                            Command.DELETED cmd = aCommand as Command.DELETED;
                            SetState(STATE.UpdateWait);
                            LockManager.Instance.DictionaryUpdate(UpdateType.Delete, this, cmd.DID);
                            return;
                        }
                        if (aCommand.GetType() == typeof(Command.UNLOCK))
                        {
                            Trace(CLDEBUG, "{0} Releasing locks", mRequestId);
                            SetState(STATE.Idle);
                            LockManager.Instance.ReleaseLocks(this);
                            mSocket.SendResponse("OK");
                            mUpdateId = String.Empty;
                            mRequestId = String.Empty;
                            if (Configuration.Instance.IdleTimeoutSecs > 0)
                            {
                                mSocket.WantCommand();
                                StartTimer(TraceModuleId + ":IDLE", Configuration.Instance.IdleTimeoutSecs);
                            }
                            else
                            {
                                Shutdown(true, IDLE_TIMEOUT_MSG);
                            }
                            return;
                        }
                        break;
                }

                OnErrorClient(String.Format("command {0} is not valid now", aCommand.Name));
            }
            catch (Exception ex)
            {
                Trace(CLERROR, "{0} Unexpected error: {1}", mRequestId, ex);
                Shutdown(true, "ERROR internal server error");
            }
        }

        public void OnLockRequestGranted(LockRequest[] aLockRequest, CacheDicStatus[] aDicStatus)
        {
            if (mState != STATE.LockWait)
            {
                OnErrorInternal("invalid state");
                return;
            }

            SetState(STATE.Caching);

            StartTimer(TraceModuleId + ":TICK", Configuration.Instance.TickTimeoutSecs);

            if (aDicStatus == null)
            {
                OnCachingCompleted();
                return;
            }

            for (int ii = 0; ii < aLockRequest.Length; ii++)
            {
                if (aDicStatus[ii] == CacheDicStatus.UpdateRequired)
                {
                    mSocket.SendResponse("COPY " + aLockRequest[ii].DID);
                }
                else if (aDicStatus[ii] == CacheDicStatus.DeleteRequired)
                {
                    mSocket.SendResponse("REMOVE " + aLockRequest[ii].DID);
                }
            }

            mSocket.WantCommand();
        }

        public void OnLockRequestTimeout(LockRequest[] aLockRequest)
        {
            if (mState != STATE.LockWait)
            {
                OnErrorInternal("invalid state");
                return;
            }

            SetState(STATE.Idle);
            mSocket.SendResponse("TIMEOUT");
            mSocket.WantCommand();

            StartTimer(TraceModuleId + ":IDLE", Configuration.Instance.IdleTimeoutSecs);
        }

        public void OnDictionaryUpdateCompleted(int aDID)
        {
            if (mState != STATE.UpdateWait)
            {
                OnErrorInternal("invalid state");
                return;
            }

            SetState(STATE.Locked);
            mSocket.SendResponse("OK");
            mSocket.WantCommand();
        }

        public void OnDictionaryUpdateError(int aDID, String aError)
        {
            if (mState != STATE.UpdateWait)
            {
                OnErrorInternal("invalid state");
                return;
            }

            OnErrorInternal(aError);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != typeof(Client))
                return false;
            return ((Client)obj).ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public static bool operator ==(Client a, Client b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.ID == b.ID;
        }

        public static bool operator !=(Client a, Client b)
        {
            return !(a == b);
        }

        private class InvalidStateException : Exception
        {
            public InvalidStateException() : base() { }
        }

        private void OnCachingCompleted()
        {
            if (SystemStatus.ShuttingDown)
                return;

            SetState(STATE.Locked);
            mSocket.SendResponse("LOCKED " + mUpdateId);
            mSocket.WantCommand();
        }

        private void OnErrorInvalidCommand(String aLine, String aError)
        {
            Trace(CLERROR, "{0} Client error: invalid command ({1}): {2}", mRequestId, aError, aLine);
            Shutdown(true, "ERROR " + aError);
        }

        private void OnErrorClient(String aMessage)
        {
            Trace(CLERROR, "{0} Client error: {1}", mRequestId, aMessage);
            Shutdown(true, "ERROR " + aMessage);
        }

        private void OnErrorInternal(String aMessage)
        {
            Trace(CLERROR, "{0} Internal error: {1}", mRequestId, aMessage);
            Shutdown(true, "ERROR " + aMessage);
        }

        private void OnErrorSocket(String aDetail)
        {
            Trace(CLERROR, "{0} Socket error: {1}", mRequestId, aDetail);
            Shutdown(true, null);
        }

        private void OnConnectionClosed(bool aExpected)
        {
            if (mState == STATE.Idle || aExpected)
                Trace(CLINFO, "{0} Socket connection closed", mRequestId);
            else
                Trace(CLERROR, "{0} Socket error: connection closed", mRequestId);
            Shutdown(true, null);
        }

        private void StartTimer(String aName, int aTimeoutSecs)
        {
            Trace(CLDEBUG, "{0} StartTimer: {1} secs, {2}", mRequestId, aTimeoutSecs, aName);
            EventReactor.Instance.CancelTimer(mID);
            EventReactor.Instance.SetTimer(aName, mID, new EventReactor.OnTimer(OnTimeout), null, DateTime.Now.AddSeconds(aTimeoutSecs));
        }

        private void StopTimer()
        {
            Trace(CLDEBUG, "{0} StopTimer()", mRequestId);
            EventReactor.Instance.CancelTimer(mID);
        }

        private void OnTimeout(int aTimerId, object aState)
        {
            Trace(CLDEBUG, "{0} OnTimeout()", mRequestId);

            if (mState == STATE.Idle)
            {
                Trace(CLINFO, "{0} Client idle for too long, shutting down", mRequestId);
                Shutdown(true, IDLE_TIMEOUT_MSG);
                return;
            }

            if (mState == STATE.Connected)
            {
                Trace(CLDEBUG, "{0} Timed out waiting for HOLA command", mRequestId);
                OnErrorClient("timeout");
                return;
            }

            if (mState == STATE.Caching || mState == STATE.Locked || mState == STATE.UpdateWait)
            {
                DateTime now = DateTime.Now;
                TimeSpan time_locked = now.Subtract(mTimeLastChange);
                if (time_locked.TotalSeconds > Configuration.Instance.LockTimeoutSecs)
                {
                    Trace(CLFATAL, "{0} Terminating client and lock. Lock was maintained for more than {1}", mRequestId, FormatTimeSpan(time_locked));
                    Shutdown(true, LOCK_TIMEOUT_MSG);
                    return;
                }
                mSocket.SendResponse("TICK");
                StartTimer(TraceModuleId + ":TICK", Configuration.Instance.TickTimeoutSecs);
            }
        }

        private void SetState(STATE aNewState)
        {
            mTimeLastChange = DateTime.Now;
            mState = aNewState;
        }

        enum STATE
        {
            Start = 0,

            Connected = 1,
            Idle = 2,
            LockWait = 3,
            Caching = 4,
            Locked = 5,
            UpdateWait = 6,

            Shutdown = 7
        }

        private class ClientSocket : DebugTrace, IDisposable
        {
            private Client mClient = null;

            private Socket mSocket = null;

            private byte[] mAsyncRecvBuf = new byte[16384];
            private int mAsyncRecvBufLen = 0;

            private ManualResetEvent mHaveTextLine = new ManualResetEvent(false);
            private bool mWaitingForTextLine = false;
            private String mTextLine = null;

            internal ClientSocket(Client aClient, Socket aSocket)
                : base(aClient.TraceModuleId)
            {
                mClient = aClient;
                mSocket = aSocket;

                DebugTraceService.LogCommand(LOGTYPE.CONNECT, mClient, mClient.ToString());

                mSocket.SendTimeout = 1000;
                mSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, 4096);
                LingerOption lingerOption = new LingerOption(true, 30);
                mSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, lingerOption);
                mSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, true);

                Trace(CLINFO, "Registering client {0} with EventReactor", mClient);
                EventReactor.Instance.Register(TraceModuleId, mHaveTextLine, OnLineAvailable, this);
            }

            public override String ToString()
            {
                return TraceModuleId;
            }

            public void Dispose()
            {
                try { mHaveTextLine.Close(); }
                catch { }
                try { mSocket.Close(); }
                catch { }
            }

            internal void Stop()
            {
                if (mSocket == null)
                    return;
                Trace(CLINFO, "Stopping socket", mClient);
                try
                {
                    Trace(CLDEBUG, "EventReactor.Instance.Deregister(mHaveTextLine)");
                    EventReactor.Instance.Deregister(mHaveTextLine);
                }
                catch (Exception ex)
                {
                    Trace(CLDEBUG, "Exception during EventReactor.Instance.Deregister: {0}", ex);
                }
                try
                {
                    Trace(CLDEBUG, "mHaveTextLine.Close");
                    mHaveTextLine.Close();
                }
                catch (Exception ex)
                {
                    Trace(CLDEBUG, "Exception during mHaveTextLine.Close: {0}", ex);
                }
                try
                {
                    Trace(CLDEBUG, "mSocket.Shutdown(SocketShutdown.Send)");
                    mSocket.Shutdown(SocketShutdown.Send);
                }
                catch (Exception ex)
                {
                    Trace(CLDEBUG, "Exception during mSocket.Shutdown(SocketShutdown.Send): {0}", ex);
                }
                System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                try
                {
                    mSocket.ReceiveTimeout = 100;
                    Trace(CLDEBUG, "mSocket.Receive");
                    int len = mSocket.Receive(mAsyncRecvBuf);
                    while (len > 0)
                    {
                        mSocket.ReceiveTimeout = 50;
                        Trace(CLDEBUG, "mSocket.Receive: received {0} bytes", len);
                        len = mSocket.Receive(mAsyncRecvBuf);
                    }
                }
                catch (Exception ex)
                {
                    Trace(CLDEBUG, "Exception during draining the socket: {0}", ex);
                }
                stopwatch.Stop();
                long time = stopwatch.ElapsedMilliseconds;
                Trace(CLDEBUG, "Drain the socket {0} ms", time);
                try
                {
                    Trace(CLDEBUG, "mSocket.Shutdown(SocketShutdown.Receive)");
                    mSocket.Shutdown(SocketShutdown.Receive);
                }
                catch (Exception ex)
                {
                    Trace(CLDEBUG, "Exception during mSocket.Shutdown(SocketShutdown.Receive): {0}", ex);
                }
                try
                {
                    Trace(CLDEBUG, "mSocket.Close");
                    mSocket.Close();
                }
                catch (Exception ex)
                {
                    Trace(CLDEBUG, "Exception during mSocket.Close: {0}", ex);
                }
                Trace(CLDEBUG, "Socket stopped");
                DebugTraceService.LogCommand(LOGTYPE.DISCONNECT, mClient, null);
                mHaveTextLine = null;
                mSocket = null;
            }

            internal void WantCommand()
            {
                mWaitingForTextLine = true;
                if (mTextLine != null)
                {
                    Trace(CLDEBUG, "{0} WantCommand() : already have a line", mClient.RequestId);
                    mHaveTextLine.Set();
                    return;
                }
                mTextLine = ExtractLineFromBuffer();
                if (mTextLine != null)
                {
                    Trace(CLDEBUG, "{0} WantCommand() : found a line in the buffer", mClient.RequestId);
                    mHaveTextLine.Set();
                }
                else
                {
                    Trace(CLDEBUG, "{0} WantCommand() : waiting for more data", mClient.RequestId);
                    BeginAsyncReceive();
                }
            }

            internal void SendResponse(String aMessage)
            {
                try
                {
                    Trace(CLDEBUG, "{0} Sending: {1}", mClient.RequestId, aMessage);
                    DebugTraceService.LogCommand(LOGTYPE.SEND, mClient, aMessage);
                    mSocket.Send(Encoding.UTF8.GetBytes(aMessage + "\r\n"));
                }
                catch (Exception ex)
                {
                    mClient.OnErrorSocket("send error: " + ex.Message);
                }
            }

            internal void SendData(String aMessage)
            {
                try
                {
                    Trace(CLDEBUG, "{0} Sending data:\n--{1}--", mClient.RequestId, aMessage);
                    DebugTraceService.LogCommand(LOGTYPE.SEND, mClient, "data, length = " + aMessage.Length);
                    mSocket.Send(Encoding.UTF8.GetBytes(aMessage));
                }
                catch (Exception ex)
                {
                    Trace(CLERROR, "{0} Unexpected exception in Send: {1}", mClient.RequestId, ex);
                    mClient.OnErrorSocket("send error");
                }
            }

            private void OnLineAvailable(object aState)
            {
                mWaitingForTextLine = false;
                mHaveTextLine.Reset();
                String line = mTextLine;
                mTextLine = null;

                DebugTraceService.LogCommand(LOGTYPE.RECEIVE, mClient, line);
                mClient.OnTextLine(line);
            }

            private void BeginAsyncReceive()
            {
                if (mAsyncRecvBufLen >= mAsyncRecvBuf.Length)
                {
                    mClient.OnErrorSocket("input buffer overflow");
                    return;
                }
                try
                {
                    mSocket.BeginReceive(mAsyncRecvBuf, mAsyncRecvBufLen, mAsyncRecvBuf.Length - mAsyncRecvBufLen, SocketFlags.None, new AsyncCallback(EndAsyncReceive), null);
                }
                catch (SocketException ex)
                {
                    Trace(CLERROR, "{0} Unexpected exception in BeginReceive: {1}", mClient.RequestId, ex);
                    mClient.OnErrorSocket("client shutdown?");
                }
                catch (ObjectDisposedException)
                {
                }
            }

            private void EndAsyncReceive(IAsyncResult ar)
            {
                if (SystemStatus.ShuttingDown)
                {
                    Trace(CLDEBUG, "{0} Ignoring async receive as in system shutdown", mClient.RequestId);
                    try { mSocket.EndReceive(ar); }
                    catch { }
                    return;
                }

                try
                {
                    int len = mSocket.EndReceive(ar);
                    if (len < 1)
                    {
                        mClient.OnConnectionClosed(false);
                        return;
                    }
                    mAsyncRecvBufLen += len;
                    mTextLine = ExtractLineFromBuffer();
                    if (mTextLine == null)
                    {
                        BeginAsyncReceive();
                        return;
                    }
                    if (mWaitingForTextLine)
                    {
                        Trace(CLDEBUG, "{0} Found line in buffer", mClient.RequestId);
                        mHaveTextLine.Set();
                    }
                }
                catch (ObjectDisposedException) { return; }
                catch (NullReferenceException) { return; }
                catch (SocketException ex)
                {
                    if (mClient.mState == STATE.Shutdown)
                    {
                        Trace(CLWARN, "{0} SocketException in EndReceive (ErrorCode: {1}, State: {2}):\r\n{3} ", mClient.RequestId, ex.ErrorCode, mClient.mState, ex);
                    }
                    else if (ex.ErrorCode == 10054)
                    {
                        Trace(CLWARN, "{0} SocketException in EndReceive (ErrorCode: {1}, State: {2}):\r\n{3} ", mClient.RequestId, ex.ErrorCode, mClient.mState, ex);
                        mClient.OnConnectionClosed(true);
                    }
                    else
                    {
                        Trace(CLERROR, "{0} Unexpected SocketException in EndReceive (ErrorCode: {1}, State: {2}):\r\n{3} ", mClient.RequestId, ex.ErrorCode, mClient.mState, ex);
                        mClient.OnErrorSocket("internal error");
                    }
                }
                catch (Exception ex)
                {
                    Trace(CLERROR, "{0} Unexpected Exception in EndReceive (State: {1}):\r\n{2} ", mClient.RequestId, mClient.mState, ex);
                    mClient.OnErrorSocket("internal error");
                }
            }

            private String ExtractLineFromBuffer()
            {
                bool cr = false;
                bool lf = false;
                for (int ii = 1; ii < mAsyncRecvBufLen; ii++)
                {
                    cr = mAsyncRecvBuf[ii - 1] == 13;
                    lf = mAsyncRecvBuf[ii] == 10;
                    if (cr && lf)
                    {
                        String line = Encoding.UTF8.GetString(mAsyncRecvBuf, 0, ii - 1);

                        int thisEnd = ii + 1;
                        int nextLen = mAsyncRecvBufLen - thisEnd;
                        Array.Copy(mAsyncRecvBuf, thisEnd, mAsyncRecvBuf, 0, nextLen);
                        mAsyncRecvBufLen = nextLen;
                        return line;
                    }
                }
                return null;
            }
        }
    }


    public class FatalException : Exception
    {
        public FatalException(String aMessage) : base(aMessage) { }
    }

    public class ParseException : Exception
    {
        public ParseException(String err)
            : base(err) { }
    }

    public class DictionaryUpdateException : Exception
    {
        public DictionaryUpdateException(String aMessage) : base(aMessage) { }
    }

    public class InvalidClientException : Exception
    {
        public InvalidClientException() : base() { }
    }

    public class InvalidClientStateException : Exception
    {
        public InvalidClientStateException() : base() { }
        public InvalidClientStateException(String err) : base(err) { }
    }

}
