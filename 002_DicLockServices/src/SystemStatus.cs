namespace DicLockServices {
   /// <summary>
   /// Global static access to selected system status items for use in log traces and diagnostic requests.
   /// </summary>
   static class SystemStatus {
      /// <summary>
      /// Starts as true so that anything reading it before Start sees the system as not running.
      /// volatile lets other threads see Start and Stop at once.
      /// </summary>
      static volatile bool mShuttingDown = true;
      /// <summary>
      /// Indicates whether the system is in the process of a shutdown.
      /// </summary>
      internal static bool ShuttingDown { get { return mShuttingDown; } set { mShuttingDown = value; } }
   }
}
