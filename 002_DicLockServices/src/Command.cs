/*
 * Holds the parsed form of each protocol command as a nested subclass of an abstract base that
 * exposes the command keyword through Name. Constructors take text already captured by the parser,
 * convert and range-check it, and throw ParseException on bad input. ToString rebuilds a readable
 * line from the parsed fields, which is used for display and logs.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;

namespace DicLockServices {
   public abstract class Command {
      public abstract string Name { get; }
      /// <summary>
      /// Protected, so instances come only from the nested subclasses.
      /// </summary>
      protected Command() {}

      public class PRETEND:Command {
         public readonly string Computer;
         public override string Name { get { return "PRETEND"; } }
         public PRETEND(string aText) {
            throw new ParseException("invalid command");
         }
         public override string ToString() { return string.Format("PRETEND {0}", Computer); }
      }

      public class STATS:Command {
         public override string Name { get { return "STATS"; } }
         public STATS() {}
         public override string ToString() { return Name; }
      }

      public class RELOADCONFIG:Command {
         public override string Name { get { return "RELOADCONFIG"; } }
         public RELOADCONFIG() {}
         public override string ToString() { return Name; }
      }

      public class NOTFOUND:Command {
         public readonly string mText;
         public override string Name { get { return "NOTFOUND"; } }
         /// <summary>
         /// Keeps the raw request line, and ToString echoes it unchanged.
         /// </summary>
         public NOTFOUND(string aText) { mText = aText; }
         public override string ToString() { return mText; }
      }

      public class DISCONNECT:Command {
         public readonly int ID;
         public override string Name { get { return "DISCONNECT"; } }
         public DISCONNECT(string aText) {
            try {
               // Any parse failure becomes ParseException, including digit strings too large for
               // an int such as "99999999999".
               ID = int.Parse(aText);
            } catch { throw new ParseException("invalid ID"); }
         }
         public override string ToString() { return string.Format("DISCONNECT {0}", ID); }
      }

      public class HOLA:Command {
         public override string Name { get { return "HOLA"; } }
         public HOLA() {}
         public override string ToString() { return Name; }
      }

      public class ENGINE:Command {
         public readonly string EngineId;
         public override string Name { get { return "ENGINE"; } }
         public ENGINE(string aEngineId) { EngineId = aEngineId; }
         public override string ToString() { return string.Format("{0} {1}", Name, EngineId); }
      }

      public class ABORT:Command {
         public override string Name { get { return "ABORT"; } }
         public ABORT() {}
         public override string ToString() { return Name; }
      }

      public class LOCK:Command {
         public readonly string RequestId;
         public readonly int Timeout;
         public readonly LockRequest[] Locks;
         public override string Name { get { return "LOCK"; } }
         /// <summary>
         /// aDID and aType are the captures of the repeated pair group, matched up by index, so
         /// their counts must be equal.
         /// </summary>
         public LOCK(string aRequestId, string aTimeout, CaptureCollection aDID, CaptureCollection aType) {
            RequestId = aRequestId;
            try {
               Timeout = int.Parse(aTimeout);
            } catch { throw new ParseException("invalid timeout"); }
            if(aDID.Count != aType.Count) throw new ParseException("invalid lock data");
            // With no pairs captured, Locks is an empty array rather than null.
            Locks = new LockRequest[aDID.Count];
            for(int i=0;i<Locks.Length;i++) {
               try {
                  Locks[i].DID = int.Parse(aDID[i].Value);
               } catch { throw new ParseException("invalid did"); }
               // DIDs below 10000 are rejected, so "9999" fails and "10000" passes.
               if(Locks[i].DID < 10000) throw new ParseException("invalid did");
               // Only the first character is tested: 'R' gives READ and anything else gives WRITE.
               // The regex lets only R or W through.
               Locks[i].Lock = (aType[i].Value[0]=='R') ? LOCKTYPE.READ : LOCKTYPE.WRITE;
            }
         }
         /// <summary>
         /// For example, it produces "LOCK reqid(ab1) 30 10001 R 10002 W". The reqid part is
         /// printed even when none was sent, as "LOCK reqid() 30".
         /// </summary>
         public override string ToString() {
            StringBuilder sb = new StringBuilder(100);
            sb.AppendFormat("LOCK reqid({0}) {1}", RequestId, Timeout);
            foreach(LockRequest lr in Locks) {
               sb.AppendFormat(" {0} {1}", lr.DID, lr.Lock == LOCKTYPE.READ ? "R" : "W");
            }
            return sb.ToString();
         }
      }

      /// <summary>
      /// Shared base for commands that carry one DID. The subclass passes its keyword, which
      /// becomes Name, and the DID text, which gets the same 10000 minimum as LOCK.
      /// </summary>
      public abstract class SingleDID:Command {
         private readonly string mCommand;
         public readonly int DID;
         public override string Name { get { return mCommand; } }
         public SingleDID(string aCommand, string aText) {
            mCommand = aCommand;
            try {
               DID = int.Parse(aText);
            } catch { throw new ParseException("invalid did"); }
            if(DID < 10000) throw new ParseException("invalid did");
         }
         /// <summary>
         /// For example, DONE with 12345 prints "DONE 12345".
         /// </summary>
         public override string ToString() { return string.Format("{0} {1}", Name, DID); }
      }

      public class DONE:SingleDID {
         public DONE(string aDID) : base("DONE", aDID) {}
      }

      public class PREPARE:SingleDID {
         public PREPARE(string aDID) : base("PREPARE", aDID) {}
      }

      public class CREATED:SingleDID {
         public CREATED(string aDID) : base("CREATED", aDID) {}
      }

      public class UPDATED:SingleDID {
         public UPDATED(string aDID) : base("UPDATED", aDID) {}
      }

      public class DELETED:SingleDID {
         public DELETED(string aDID) : base("DELETED", aDID) {}
      }

      public class UNLOCK:Command {
         public override string Name { get { return "UNLOCK"; } }
         public UNLOCK() {}
         public override string ToString() { return "UNLOCK"; }
      }

      public class RESET:Command {
         public readonly string What;
         public override string Name { get { return "RESET"; } }
         public RESET(string aText) {
            What = aText;
            if(What.IndexOf('.')>0) {
               try {
                  IPAddress dummy = IPAddress.Parse(What);
               } catch { throw new ParseException("invalid IP address"); }
            }
         }
         public override string ToString() { return string.Format("RESET {0}", What); }
      }
   }
}
