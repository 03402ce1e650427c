// Plain stand-ins for the device, ad and analytics plug-ins of the app: there is no phone, store, ad SDK or analytics
// service here. Each does what is safe off the device: GoogleAnalytics records nothing, MobilePlugins answers the app's
// version, Binding says Google Maps cannot be opened, androidSystemFilePath gives a folder under persistentDataPath, and
// TSPAdJNI (the ad SDK's JNI bridge) throws, as there is no Java VM (the app calls it only on Android).
using System;
using System.IO;
using UnityEngine;

public static class GoogleAnalytics
{
	public static void PageTracking(MonoBehaviour caller, string page) { }
	public static void EventTracking(MonoBehaviour caller, string category, string action) { }
}

public static class MobilePlugins
{
	/// <summary>The installed app's version name (the player's build is 1.0.0).</summary>
	public static string GetAppVersion() { return "1.0.0"; }
}

public static class Binding
{
	public static bool CanOpenGoogleMap() { return false; }
}

/// <summary>The Android files folder the map pictures are kept in; its path ends with "/".</summary>
public class androidSystemFilePath : MonoBehaviour
{
	public string dataPath
	{
		get
		{
			string p = Path.Combine(Application.persistentDataPath, "files");
			Directory.CreateDirectory(p);
			return p + "/";
		}
	}
}

public static class TSPAdJNI
{
	static Exception NoVM() { return new PlatformNotSupportedException("no Java VM: TSPAd runs on Android only"); }
	public static IntPtr FindClass(string name) { throw NoVM(); }
	public static IntPtr NewStringUTF(string s) { throw NoVM(); }
	public static int GetStaticMethodID(IntPtr cls, string name, string sig) { throw NoVM(); }
	public static int GetStaticFieldID(IntPtr cls, string name, string sig) { throw NoVM(); }
	public static void CallStaticVoidMethod(IntPtr cls, int method, params IntPtr[] args) { throw NoVM(); }
	public static IntPtr CallStaticObjectMethod(IntPtr cls, int method, params IntPtr[] args) { throw NoVM(); }
	public static IntPtr GetStaticObjectField(IntPtr cls, int field) { throw NoVM(); }
	public static IntPtr GetStringUTFChars(IntPtr s, int isCopy) { throw NoVM(); }
	public static void ReleaseStringUTFChars(IntPtr s, IntPtr chars) { throw NoVM(); }
}
