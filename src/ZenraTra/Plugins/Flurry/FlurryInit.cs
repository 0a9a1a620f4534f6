using UnityEngine;

namespace ZenraTra.Plugins.Flurry
{
	/// <summary>
	/// Flurry init.
	/// </summary>
	public static class FlurryInit
	{
		/// <summary>
		/// The is test build.
		/// </summary>
		private const bool IsTestBuild = false;
		
		/// <summary>
		/// The initialized.
		/// </summary>
		private static bool initialized = false; 
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public static void Initialize()
		{
			// The session starts and the user ID is set at most once per process; repeat calls
			// return here.
			if(initialized)
				return;
			
			initialized = true;
			
			FlurryAndroid.onStartSession(PluginManager.ANDROID_FlurryApiKey, true, IsTestBuild);
			FlurryAndroid.setUserID(SystemInfo.deviceUniqueIdentifier);
		}
	}
}
