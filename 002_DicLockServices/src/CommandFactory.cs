/*
 * Turns one line of text into a Command object. The whole line must match a single anchored regex
 * of alternatives, and then its first four characters choose which subclass to build from the
 * named groups. Text that does not match throws ParseException. GET lines other than "GET / " fall
 * through to path checks that map them to DISCONNECT, RESET or RELOADCONFIG, or else to NOTFOUND.
 */
using System.Text.RegularExpressions;


namespace DicLockServices {
   public static class CommandFactory {
      public static Command Parse(string aText) {
         Match m = mRegex.Match(aText);

         if(m.Success) {
            // Substring(0, 4) cannot overflow here, because every alternative that matches is at
            // least four characters long, the shortest being "HOLA".
            switch(aText.Substring(0, 4)) {
            // the first four letters of the text portion of valid commands must distinguish all
            // the commands we care about
            case "GET ":
               if(aText.Substring(0, 6) == "GET / ") return new Command.STATS();            // browser: get stats with refresh
               break;
            case "STAT":
               return new Command.STATS();
            case "DISC":
               return new Command.DISCONNECT(m.Groups["disc"].Value);
            case "RESE":
               return new Command.RESET(m.Groups["rese"].Value);
            case "PRET":
               return new Command.PRETEND(m.Groups["pret"].Value);
            case "HOLA":
               return new Command.HOLA();
            case "ENGI":
               return new Command.ENGINE(m.Groups["engid"].Value);
            case "ABOR":
               return new Command.ABORT();
            case "DONE":
               return new Command.DONE(m.Groups["done"].Value);
            case "PREP":
               return new Command.PREPARE(m.Groups["prep"].Value);
            case "CREA":
               return new Command.CREATED(m.Groups["crea"].Value);
            case "UPDA":
               return new Command.UPDATED(m.Groups["upda"].Value);
            case "DELE":
               return new Command.DELETED(m.Groups["dele"].Value);
            case "UNLO":
               return new Command.UNLOCK();
            case "LOCK":
               return new Command.LOCK(
                  m.Groups["reqid"].Value,
                  m.Groups["lock"].Value,
                  m.Groups["ldid"].Captures,
                  m.Groups["ltype"].Captures);
            default:
               throw new ParseException("invalid command");
            }
            // For example, "GET /disconnect/7 HTTP/1.1" yields DISCONNECT 7. "GET /disconnect/x
            // HTTP/1.1" matches only the catch-all branch, so getd is empty and DISCONNECT throws
            // "invalid ID".
            if(aText.Contains("/disconnect/")) return new Command.DISCONNECT(m.Groups["getd"].Value);
            if(aText.Contains("/reset/")) return new Command.RESET(m.Groups["getr"].Value);
            if(aText.Contains("/reloadconfig/")) return new Command.RELOADCONFIG();
            // Other GET paths, such as "GET /favicon.ico HTTP/1.1", match the catch-all branch and
            // end up here.
            return new Command.NOTFOUND(aText);
         }
         throw new ParseException("invalid command");
      }

      /// <summary>
      /// The ^ and $ anchors force the whole line to match one alternative. A LOCK line reads, for
      /// example, "LOCK reqid:ab1 30 10001 R 10002 W", where the reqid part is optional and the
      /// DID/type pairs can repeat zero or more times.
      /// </summary>
      const string regex = @"^(?:STATS" +
         //                                            browser
         @"|GET / HTTP/1\..|GET /reloadconfig/ HTTP/1\..|GET /disconnect/(?'getd'[0-9]+) HTTP/1\..|GET /reset/(?'getr'THIS|ALL|\d+\.\d+\.\d+\.\d+) HTTP/1\..|GET /[^ ]+.*" +
         // note the 'command.stats' is a special browser request; see Command.STATS.ToString()
         @"|DISCONNECT (?'disc'\d+)" +
         @"|RESET (?'rese'THIS|ALL|\d+\.\d+\.\d+\.\d+)" +
         @"|PRETEND (?'pret'\d+\.\d+\.\d+\.\d+)" +
         // api
         @"|HOLA" +
         @"|ENGINE (?'engid'.+)" +
         @"|ABORT" +
         @"|DONE (?'done'\d+)" +
         @"|PREPARE (?'prep'\d+)" +
         @"|CREATED (?'crea'\d+)" +
         @"|UPDATED (?'upda'\d+)" +
         @"|DELETED (?'dele'\d+)" +
         @"|UNLOCK|LOCK (?:reqid:(?'reqid'[a-zA-Z0-9]*) )?(?'lock'\d+)(?: (?'ldid'\d+) (?'ltype'R|W))*" +
         @")$";

      /// <summary>
      /// Built once and shared by every Parse call.
      /// </summary>
      static Regex mRegex = new Regex(regex, RegexOptions.Compiled);
   }
}
