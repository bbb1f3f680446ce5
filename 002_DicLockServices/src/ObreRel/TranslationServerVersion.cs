/*
 * Defines the server and engine version strings and the event log source, mutex names and registry
 * key paths built from them; CreateMutexes creates two named server mutexes.
 */
namespace ObreRel
{
	public static class TranslationServerVersion
	{
		public const string CL_ENGINE_VERSION = "4.7";
		public const string CL_SERVER_VERSION = "4.7.2";
		public const string CL_SERVER_REVISION = "52475";

		public const string CL_EVENTLOG_SOURCE = "Translation Server " + CL_SERVER_VERSION;

		/// <summary>
		/// Names and keys embed the version string, so another version gives a different mutex and
		/// registry subkey.
		/// </summary>
		public const string CL_SERVER_MUTEX_NAME = "ObreRelTranslationServer-" + CL_SERVER_VERSION;
		public const string CL_SERVER_REG_KEY = @"SOFTWARE\ObreRel\TranslationServer";
		public const string CL_SERVER_REG_KEY_VERSION = CL_SERVER_REG_KEY + @"\" + CL_SERVER_VERSION;
		public const string CL_SERVER_REG_KEY_WOW6432 = @"SOFTWARE\Wow6432Node\ObreRel\TranslationServer";
		public const string CL_SERVER_REG_KEY_VERSION_WOW6432 = CL_SERVER_REG_KEY_WOW6432 + @"\" + CL_SERVER_VERSION;
		public const string CL_SERVER_VERSION_ID = "Translation Server " + CL_SERVER_VERSION;

		public const string CL_ENGINE_MUTEX_NAME = "ObreRelEngines-" + CL_ENGINE_VERSION;
		public const string CL_ENGINE_REG_KEY = @"SOFTWARE\ObreRel\Engines";
		public const string CL_ENGINE_REG_KEY_VERSION = CL_ENGINE_REG_KEY + @"\" + CL_ENGINE_VERSION;
		public const string CL_ENGINE_VERSION_ID = "Translation Server Engines " + CL_ENGINE_VERSION;

		/// <summary>
		/// Slot 0 holds the session-local mutex and slot 1 the Global one; the static field keeps
		/// both referenced after CreateMutexes returns.
		/// </summary>
		private static System.Threading.Mutex[] mMutexes = new System.Threading.Mutex[2];

		public static void CreateMutexes()
		{
			System.Security.AccessControl.MutexSecurity MSec = new System.Security.AccessControl.MutexSecurity();
			// Grants full control to the world SID so processes under other accounts can open
			// these mutexes.
			System.Security.AccessControl.MutexAccessRule MuAR = new System.Security.AccessControl.MutexAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), System.Security.AccessControl.MutexRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
			MSec.AddAccessRule(MuAR);
			bool ignore;
			// false leaves the mutex unowned, and the discarded flag means an already existing
			// mutex is simply opened.
			mMutexes[0] = new System.Threading.Mutex(false, TranslationServerVersion.CL_SERVER_MUTEX_NAME, out ignore, MSec);
			mMutexes[1] = new System.Threading.Mutex(false, "Global\\" + TranslationServerVersion.CL_SERVER_MUTEX_NAME, out ignore, MSec);
		}
	}
}
