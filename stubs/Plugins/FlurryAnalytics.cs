// Analytics stand-in (not the plug-in): logs the session and the events.
using UnityEngine;

namespace Prime31 {
	public static class FlurryAnalytics {
		public static void startSession(string apiKey, bool sendCrashReports){
			Debug.Log("Analytics: session started with key " + apiKey);
		}

		public static void logEvent(string eventName, bool isTimed){
			Debug.Log("Analytics: " + eventName);
		}
	}
}
