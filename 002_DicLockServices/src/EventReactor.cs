using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;


namespace DicLockServices {
   public class EventReactor:DebugTrace {

      #region declarations and constructors

      /// <summary>
      /// WaitHandle.WaitAny accepts at most 64 handles, and the wakeup event takes one of those
      /// slots.
      /// </summary>
      const int MAX_WAIT_HANDLES = 64;

      /// <summary>
      /// There is one reactor per process; Stop sets this back to null, so Instance is null before
      /// Start and after Stop.
      /// </summary>
      static EventReactor mInstance;
      Thread mThread;
      public static EventReactor Instance { get { return mInstance; } }

      readonly TimerManager mTimerManager = new TimerManager();
      bool mContinue = true;
      /// <summary>
      /// Register, Deregister, SetTimer, Queue and Stop set this to break WaitAny so the loop
      /// rebuilds its handle list and recomputes the timeout.
      /// </summary>
      AutoResetEvent mWakeup = new AutoResetEvent(false);

      /// <summary>
      /// This is a snapshot of mNextItems, indexed like mCurrHandles, so the index WaitAny returns
      /// maps to its WaitItem. Only the reactor thread reads it, so handlers run without holding
      /// the lock.
      /// </summary>
      WaitItem[] mCurrItems = new WaitItem[MAX_WAIT_HANDLES];
      /// <summary>
      /// This is the pending list that other threads edit under its own lock. ResetWaitHandles
      /// copies it at the top of each loop.
      /// </summary>
      ArrayList mNextItems = new ArrayList(MAX_WAIT_HANDLES);
      WaitHandle[] mCurrHandles = new WaitHandle[0];

      EventReactor():base("EVENTS") {
         // The wakeup item must stay at index 0, because Run treats a WaitAny result of 0 as
         // wakeup and never calls its null handler. Deregister(mWakeup) would break that rule.
         mNextItems.Add(new WaitItem("WAKEUP", mWakeup, null, "WAKEUP"));
      }

      public static void Start() {
         SystemStatus.ShuttingDown = false;
         mInstance = new EventReactor();
         mInstance.Trace(LOG.NORMAL+1, "EventReactor startup begin");
         mInstance.mThread = new Thread(new ThreadStart(mInstance.Run));
         mInstance.mThread.Name = "EventReactor";
         // A foreground thread keeps the process alive until Stop clears mContinue and joins it.
         mInstance.mThread.IsBackground = false;
         mInstance.mThread.Start();
         Thread.Sleep(0);        // give our new thread a chance to execute before we return to the caller
         mInstance.Trace(LOG.NORMAL+1, "EventReactor startup completed");
      }

      public static void Stop() {
         SystemStatus.ShuttingDown = true;
         mInstance.Trace(LOG.NORMAL+1, "EventReactor shutdown begin");
         // Clearing the flag before Set means the woken loop sees false at its next check and
         // exits instead of waiting again.
         mInstance.mContinue = false;
         mInstance.mWakeup.Set();
         mInstance.mThread.Join();
         mInstance.Trace(LOG.NORMAL+1, "EventReactor shutdown completed");
         mInstance = null;
      }
      #endregion

      /// <summary>
      /// Each pass fires expired timers, snapshots the handles, then waits on either the next timer
      /// or a handle. Errors are counted, and the thread rethrows and dies after more than 100 of
      /// them.
      /// </summary>
      void Run() {
         Trace(LOG.NORMAL+1, "Run() entry");
         int handled = 0;
         int errors = 0;

         try {
            while(mContinue) {
               Trace(LOG.NORMAL+2, "Start event processing loop");
               try {
                  mTimerManager.ProcessTimeouts();
                  ResetWaitHandles();
               } catch (Exception e) {
                  // A failed prep retries the whole pass at once without waiting, so the error
                  // count is what stops a fast spin.
                  LogStrangeException(LOG.ERROR,"loop prep", handled, e);
                  if(++errors>100) {
                     throw;
                  } else {
                     continue;
                  }
               }

               TimeSpan timeout = mTimerManager.NextTimeout;
               // A zero timeout means a timer is already due, so the loop goes straight back to
               // ProcessTimeouts instead of calling WaitAny.
               if(timeout == TimeSpan.Zero) continue;
               if(timeout.TotalMilliseconds > int.MaxValue) timeout = new TimeSpan(0,0,0,0,int.MaxValue);

               try {
                  LogItems(LOG.NORMAL+2, "Event");
                  // Timeout.Infinite comes through as a -1 ms TimeSpan, which WaitAny accepts as
                  // "wait forever".
                  handled = WaitHandle.WaitAny(mCurrHandles, timeout, false);
               } catch(ObjectDisposedException) {
                  // the AutoResetEvent only gets disposed during CLR shutdown, so if we're shutting down it's ok to keep looping
                  // until we find out that our AutoResetEvent has been set by the FileProcessor during shutdown
                  if(!mWakeup.WaitOne(0,false)) {
                     throw;
                  } else {
                     Trace(LOG.NORMAL+2, "Ignoring ObjectDisposedException as wakeup event is set");
                     continue;
                  }
               }

               if(handled == WaitHandle.WaitTimeout) {
                  Trace(LOG.NORMAL+2, "Event {0}: timeout", handled);
               }else if(handled == 0) {
                  Trace(LOG.NORMAL+2, "Event {0}: wakeup", handled);
               } else {
                  Trace(LOG.NORMAL+2, "Event {0}: general", handled);
                  // Handler exceptions are already swallowed inside handleItem, so false here
                  // means only that the item lookup failed.
                  if(!handleItem(handled)) {
                     if(++errors>100) {
                        throw new Exception("too many errors");
                     }
                  }
                  // when more than one event is signalled at the same time, only the lowest handle is returned, so
                  // look for others, then go back to Wait
                  handled ++;
                  // WaitOne(0) on an auto-reset handle consumes its signal, so each extra
                  // signalled handle is handled exactly once in this pass.
                  for(; handled<mCurrHandles.Length; handled++) {
                     try {
                        if(!mCurrHandles[handled].WaitOne(0,false)) continue;
                     } catch (Exception e) {
                        LogStrangeException(LOG.ERROR,"handle deref", handled, e);
                        if(++errors>100) {
                           throw;
                        } else {
                           break;
                        }
                     }
                     if(!handleItem(handled)) {
                        if(++errors>100) {
                           throw new Exception("too many errors");
                        } else {
                           break;
                        }
                     }
                  }
                  // The error count resets only after a full scan with no early break.
                  if(handled == mCurrHandles.Length) errors = 0;
               }
            }
         } catch (Exception e) {
            LogStrangeException(LOG.ALWAYS,"main loop", handled, e);
            throw;
         }
         Trace(LOG.NORMAL+1, "Run() exit");
      }

      /// <summary>
      /// A handler that throws is logged but not removed, despite the message, and the call still
      /// counts as handled and returns true.
      /// </summary>
      bool handleItem(int n){
         try{
            WaitItem w = mCurrItems[n];
            try {
               Trace(LOG.NORMAL+2, "Handling item {0}: {1}", n , w.Name);
               w.EventHandler(w.Context);
            } catch(Exception e) {
               Trace(LOG.STRANGE, "Exception thrown by event handler for item {0}: {1}. Removing event handler.\n{2}", n, w, e);
            }
            return true;
         }catch(Exception e){
            LogStrangeException(LOG.ERROR,"event deref", n, e);
            return false;
         }
      }

      /// <summary>
      /// This dumps the sizes of both lists and the current snapshot next to the exception to help
      /// match an index to its item.
      /// </summary>
      void LogStrangeException(int aLevel, string aLoc, int aCurr, Exception e) {
         Trace(aLevel, "Exception in {0} (n {1}, curri {2}, currh {3}, nexti {4})\n{5}", aLoc, aCurr, mCurrItems.Length, mCurrHandles.Length,mNextItems.Count, e);
         LogItems(aLevel, "Exception");
      }

      void LogItems(int aLevel, string aMessage){
         StringBuilder sb = new StringBuilder();
         int count = 0;
         for(int i=0;i<mCurrItems.Length;i++) {
            if(mCurrItems[i]!=null) {
               sb.AppendFormat("{0}:{1}, ", i, mCurrItems[i].Name);
               count ++;
            }
         }
         Trace(aLevel, "{0} items = {1}; {2}", aMessage, count, sb.ToString());
      }

      #region methods for event registration
      public class TooManyHandlesException:Exception {public TooManyHandlesException():base() {}}

      public delegate void OnEvent(object aContext);

      #region supporting class declarations

      class WaitItem {
         public readonly string Name;
         public readonly WaitHandle WaitHandle;
         public readonly OnEvent EventHandler;
         public readonly object Context;

         public WaitItem(string aName, WaitHandle aWaitHandle, OnEvent aHandler, object aContext) {
            Name = aName;
            WaitHandle = aWaitHandle;
            EventHandler = aHandler;
            Context = aContext;
         }
      }
      #endregion

      /// <summary>
      /// Registers a WaitHandle with the EventReactor so that the appropriate event handler gets called when the handle is
      /// signalled. 
      /// </summary>
      public void Register(string aName, WaitHandle aWaitHandle, OnEvent aHandler, object aContext) {
         // A null handler is accepted here. If its handle is signalled, the call throws inside
         // handleItem and is only logged.
         WaitItem newItem = new WaitItem(aName, aWaitHandle, aHandler, aContext);

         lock(mNextItems) {
            // The limit counts the wakeup item too, so at most 63 caller handles fit.
            if(mNextItems.Count >= MAX_WAIT_HANDLES) {
               Trace(LOG.STRANGE, "Too many wait handles (curri {0}, currh {1}, nexti {2})",mCurrItems.Length, mCurrHandles.Length,mNextItems.Count); 
               throw new TooManyHandlesException();
            }
            mNextItems.Add(newItem);
            Trace(LOG.NORMAL+1, "Registered wait handle (curri {0}, currh {1}, nexti {2})",mCurrItems.Length, mCurrHandles.Length,mNextItems.Count); 
         }

         // wake up the EventReactor so it can start waiting on the new handle
         mWakeup.Set();
      }

      public bool Deregister(WaitHandle aWaitHandle) {
         bool result = false;
         WaitItem w;

         lock(mNextItems) {
            for(int i=0;i<mNextItems.Count; i++) {
               w = (WaitItem)mNextItems[i];
               // Matching is by reference, and only the first match is removed. A handle
               // registered twice needs two calls.
               if(object.ReferenceEquals(w.WaitHandle, aWaitHandle)) {
                  result = true;
                  mNextItems.RemoveAt(i);
                  Trace(LOG.NORMAL+1, "Deregistered wait handle (curri {0}, currh {1}, nexti {2})",mCurrItems.Length, mCurrHandles.Length,mNextItems.Count); 
                  break;
               }
            }
         }

         // The reactor may be waiting on the removed handle, so it is woken to drop it from the
         // snapshot.
         if(result) mWakeup.Set();

         return result;
      }

      void ResetWaitHandles() {
         lock(mNextItems) {
            // The array is reallocated only when the count changes; otherwise it is overwritten in
            // place. WaitAny reads it only on this same thread.
            if(mCurrHandles.Length != mNextItems.Count) mCurrHandles = new WaitHandle[mNextItems.Count];
            for(int i=0;i<mNextItems.Count;i++) {
               WaitItem w = (WaitItem)mNextItems[i];
               mCurrItems[i] = w;
               mCurrHandles[i] = w.WaitHandle;
            }
            // Slots past the new count are cleared so LogItems does not list stale items.
            for(int i=mNextItems.Count;i<mCurrItems.Length; i++) mCurrItems[i] = null;
         }
      }

      public delegate void OnTimer(int aTimerId, object aContext);
      public class InvalidTimerException:Exception{public InvalidTimerException(){}}

      /// <summary>
      /// Registers a timer for any (future) time.
      /// </summary>
      /// <param name="aTimerId">Must be a positive value > 0</param>
      public void SetTimer(string aName, int aTimerId, OnTimer aHandler, object aContext, DateTime aWhen) {
         // Id 0 is reserved for queued callbacks, so caller timers must use id 1 or higher.
         if(aHandler == null || aTimerId < 1) throw new InvalidTimerException();
         if(mTimerManager.Add(aName, aTimerId, aHandler, aContext, aWhen)) {
            // wake up the EventReactor so it can start waiting on the new timer
            mWakeup.Set();
         }
      }

      public bool CancelTimer(int aTimerId) {
         if(aTimerId < 1) throw new InvalidTimerException();
         // Queued callbacks all have id 0 and cannot be cancelled through this method.
         return mTimerManager.Remove(aTimerId);
      }

      #region queued events

      /// <summary>
      /// Queues an event to be called back on the reactor thread as soon as possible, so
      /// it can be resolved asynchronously.
      /// </summary>
      public void Queue(string aName, OnEvent aHandler, object aContext) {
         // The wrapper adapts OnEvent to OnTimer. Id 0 makes Add put it at the head, so it runs at
         // the next ProcessTimeouts.
         OnTimer dummy = delegate(int t, object o) {aHandler(aContext);};
         if(mTimerManager.Add(aName, 0, dummy, null, DateTime.Now)) {
            // wake up the EventReactor so it can start waiting on the new timer
            mWakeup.Set();
         }
      }

      #endregion
      #endregion

      #region timer management

      class TimerManager:DebugTrace {
         class TimerItem {
            public readonly string Name;
            public readonly int TimerId;
            public readonly OnTimer EventHandler;
            public readonly object Context;
            public readonly DateTime When;

            public TimerItem(string aName, int aTimerId, OnTimer aHandler, object aContext, DateTime aWhen) {
               Name = aName;
               TimerId = aTimerId;
               EventHandler = aHandler;
               Context = aContext;
               When = aWhen;
            }

            /// <summary>
            /// Equality uses TimerId only, so Remove deletes the first entry with that id whatever
            /// its time or name. Duplicate ids are not rejected.
            /// </summary>
            public override bool Equals(object obj) {
               if(obj==null || obj.GetType()!=typeof(TimerItem)) return false;
               return this.TimerId == ((TimerItem)obj).TimerId;
            }

            public override int GetHashCode(){return TimerId.GetHashCode();}
            /// <summary>
            /// a.Equals throws when a is null.
            /// </summary>
            public static bool operator == (TimerItem a, TimerItem b) {return a.Equals(b);}
            public static bool operator !=(TimerItem a, TimerItem b) {return !(a==b);}
         }

         readonly LinkedList<TimerItem> mTimeouts = new LinkedList<TimerItem>();

         public TimerManager():base("TIMERMGR"){}

         /// <summary>
         /// May add immediate callbacks by using timer id ZERO.
         /// </summary>
         public bool Add(string aName, int aTimerId, OnTimer aHandler, object aContext, DateTime aWhen) {
            TimerItem t = new TimerItem(aName, aTimerId, aHandler, aContext, aWhen);

            if(aTimerId < 1) {
               Trace(LOG.NORMAL+2, "Queuing immediate callback for {0}", t.Name);
               lock(mTimeouts) {
                  // Immediate callbacks go in front of everything. Several queued together
                  // therefore run newest first.
                  mTimeouts.AddFirst(t);
               }
               return true;
            }

            TimeSpan delta = aWhen - DateTime.Now;
            Trace(LOG.NORMAL+2, "Adding timer id {0}, {1}, expiring in {2} ms", t.TimerId, t.Name, (int)delta.TotalMilliseconds);

            lock(mTimeouts) {
               // We always insert before existing entries that occur after the new item, so older
               // entries get fired first if any others have the same expiration time.
               LinkedListNode<TimerItem> node = mTimeouts.First;
               // A strictly earlier time becomes the new head. Equal times fall through so they
               // are placed after existing entries.
               if(node == null || t.When < node.Value.When) {
                  mTimeouts.AddFirst(t);
                  return true;
               }

               node = node.Next;
               while(node != null && t.When >= node.Value.When) node = node.Next;


               if(node == null) {
                  mTimeouts.AddLast(t);
                  return false;
               }

               mTimeouts.AddBefore(node, t);
               return false;
            }
         }

         /// <summary>
         /// Returns true if there was a timer with a matching timer id, false otherwise.
         /// </summary>
         public bool Remove(int aTimerId) {
            TimerItem t = new TimerItem(null, aTimerId, null, null, DateTime.MinValue);
            lock(mTimeouts) {
               return mTimeouts.Remove(t);
            }
         }

         /// <summary>
         /// Locks the mTimeouts list to find matching timers that have expired.  Removes any matching timers from the
         /// list, then unlocks the list and calls any registered callbacks for the timers that expired.
         /// 
         /// Note that this allows callbacks to re-register new timers as desired, without worrying about nested calls 
         /// of the list lock.
         /// </summary>
         public void ProcessTimeouts() {
            List<TimerItem> timeouts = null;

            lock(mTimeouts) {
               LinkedListNode<TimerItem> node = mTimeouts.First;
               // Allow anything within 1 millisecond
               DateTime deadline = DateTime.Now.AddMilliseconds(1);

               while(node != null && node.Value.When <= deadline) {
                  LinkedListNode<TimerItem> nodeToRemove = node;
                  node = node.Next;   // Move to the next node before removing the current one

                  // If this throws OOM anyway becuase we're trying to make 20 list items, then
                  // we're already toast so creating the list will be just a cherry on top of
                  // whatever exception gets thrown.
                  if(timeouts == null) timeouts = new List<TimerItem>(20);
                  timeouts.Add(nodeToRemove.Value);
                  mTimeouts.Remove(nodeToRemove);
               }
            }

            if(timeouts != null) {
               // Callbacks run outside the lock, so they may call Add or Remove. An exception here
               // is logged and the rest of this batch still runs.
               foreach(TimerItem t in timeouts) {
                  Trace(LOG.NORMAL+2, "Processing timeout of timer id {0}, {1}",t.TimerId,t.Name);
                  try {
                     t.EventHandler(t.TimerId, t.Context);
                  } catch(Exception e) {
                     Trace(LOG.STRANGE, "Exception thrown by timer handler for timer id {0}, {1}\n{2}", t.TimerId, t.Name, e);
                  }
               }
            }
         }

         /// <summary>
         /// This walks mTimeouts without the lock. It is only called from NextTimeout, which
         /// already holds it.
         /// </summary>
         private void LogTimers(DateTime aNow) {
            StringBuilder sb = new StringBuilder();
            int count = 0;
            foreach(TimerItem ti in mTimeouts) {
               sb.AppendFormat("{0}:({1},{2},{3:0.000}), ",count,ti.TimerId,ti.Name, ti.When.Subtract(aNow).TotalSeconds);
               count++;
            }
            Trace(LOG.NORMAL+2, "Timer items = {0}; {1}",count,sb.ToString());
         }

         /// <summary>
         /// Locks the mTimeouts list and looks for any active timers.  Returns:
         /// 1) Timeout.Infinite (-1 millisecond) if there are not active timers;
         /// 2) 0 milliseconds if there is an expired timer;
         /// 3) The amount of time until the next timer expires.
         /// 
         /// Allows a tolerance of 1 millisecond per waiting period.
         /// </summary>
         public TimeSpan NextTimeout {
            get {
               DateTime now = DateTime.Now;
               TimerItem ti;
               TimeSpan delta;

               lock(mTimeouts) {
                  if(mTimeouts.First == null) {
                     Trace(LOG.NORMAL+2, "Waiting with no timeout (empty timer list)");
                     // A TimeSpan of -1 ms equals Timeout.Infinite for WaitAny.
                     return new TimeSpan(0,0,0,0,Timeout.Infinite);
                  }
                  ti = mTimeouts.First.Value;
                  delta = ti.When.Subtract(now);
                  // For example, a head due in 0.8 ms returns zero, while one due in 1.5 ms
                  // returns a 1.5 ms wait.
                  if(delta.TotalMilliseconds <= 1) {
                     Trace(LOG.NORMAL+2, "Not waiting (timer id {0}, {1} has expired)", ti.TimerId, ti.Name);
                     return TimeSpan.Zero;
                  } else {
                     Trace(LOG.NORMAL+2, "Waiting for timer id {0}, {1}, expiring in {2:0.000}s", ti.TimerId, ti.Name, delta.TotalSeconds);
                     LogTimers(now);
                     return delta;
                  }
               }
            }
         }
      }
      #endregion
   }
}
