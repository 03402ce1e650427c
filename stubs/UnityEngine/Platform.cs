// Stand-in for the Unity engine: application, device, time, input, preferences and the on-screen keyboard.
// The device's inputs (taps, keys, GPS, keyboard text) are set by the player's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	public static class Application
	{
		/// <summary>The folder that holds this device's data (environment UNITY_DATA_DIR, else under the user's home).</summary>
		public static string DataDir
		{
			get
			{
				string d = Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
				if (string.IsNullOrEmpty(d)) d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".golfapp");
				return d;
			}
		}
		static string Folder(string name) { string p = Path.Combine(DataDir, name); Directory.CreateDirectory(p); return p; }
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string dataPath { get { return Folder("data"); } }
		public static RuntimePlatform platform
		{
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}
		public static string loadedLevelName { get; internal set; } = "";
		public static int targetFrameRate = 30;
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>URLs the app asked the device to open (mail, store, web pages): the player prints them.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); Engine.Log("OpenURL: " + url); }
		public static void Quit() { Engine.QuitRequested = true; Engine.Log("Application.Quit"); }
		public static void LoadLevel(string name) { Engine.LoadScene(name); }
	}

	public static class Screen
	{
		public static int width = 640, height = 1136;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static bool fullScreen = true;
		public static int sleepTimeout;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceModel { get { return "UnityPlayer stand-in"; } }
		public static string graphicsDeviceName { get { return "Software"; } }
		/// <summary>Stable per data folder, as a device's id is stable per device.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.DataDir, "device-id");
				if (!File.Exists(file)) { Directory.CreateDirectory(Application.DataDir); File.WriteAllText(file, Guid.NewGuid().ToString("N")); }
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath) Reload();
				return values;
			}
		}
		internal static void Reload()
		{
			loadedFrom = FilePath;
			values = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, JsonElement>();
		}
		static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); }
		public static void SetString(string key, string v) { Set(key, v); }
		public static void SetInt(string key, int v) { Set(key, v); }
		public static void SetFloat(string key, float v) { Set(key, v); }
		public static string GetString(string key, string def = "") { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def; }
		public static int GetInt(string key, int def = 0) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : def; }
		public static float GetFloat(string key, float def = 0f) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : def; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	public static class Time
	{
		public const float FrameTime = 1f / 30f;
		public static float time { get; private set; }
		public static float deltaTime { get { return FrameTime; } }
		public static float unscaledDeltaTime { get { return FrameTime; } }
		public static float realtimeSinceStartup { get { return time; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		internal static void Advance() { time += FrameTime; frameCount++; }
		internal static void Reset() { time = 0; frameCount = 0; }
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
	public struct LocationInfo
	{
		public float latitude, longitude, altitude, horizontalAccuracy, verticalAccuracy;
		public double timestamp;
	}
	public class LocationService
	{
		public bool isEnabledByUser { get { return true; } }
		public LocationServiceStatus status { get; private set; }
		public LocationInfo lastData { get; internal set; }
		public void Start() { status = LocationServiceStatus.Running; }
		public void Start(float accuracy, float distance) { Start(); }
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}
	public class Compass
	{
		public bool enabled;
		public float magneticHeading, trueHeading;
	}
	public struct Touch
	{
		public Vector2 position;
	}

	/// <summary>Mouse, keys, GPS and compass: the player's tap/drag/key/gps commands set them.</summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static readonly LocationService location = new LocationService();
		public static readonly Compass compass = new Compass();
		static bool down, held, up;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static int touchCount { get { return held ? 1 : 0; } }
		public static bool GetMouseButtonDown(int b) { return b == 0 && down; }
		public static bool GetMouseButton(int b) { return b == 0 && held; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && up; }
		public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
		public static bool GetKey(KeyCode k) { return keysDown.Contains(k); }

		/// <summary>Device stand-in: the pointer goes down (or moves, or goes up) at a point for the next frame.</summary>
		public static void Pointer(float x, float y, bool press, bool release)
		{
			mousePosition = new Vector3(x, y, 0);
			down = press; up = release; held = !release;
		}
		public static void PressKey(KeyCode k) { keysDown.Add(k); }
		public static void SetLocation(float latitude, float longitude, float heading)
		{
			location.lastData = new LocationInfo { latitude = latitude, longitude = longitude, horizontalAccuracy = 5, timestamp = Time.time };
			compass.magneticHeading = compass.trueHeading = heading;
		}
		internal static void EndFrame() { down = false; if (up) { up = false; held = false; } keysDown.Clear(); }
		internal static void Reset() { down = held = up = false; keysDown.Clear(); }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	/// <summary>The on-screen keyboard: Open makes it; the player's type command fills its text and sets done.</summary>
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard Current { get; private set; }
		public static bool visible { get { return Current != null && Current.active; } }
		public static bool hideInput;
		public string text;
		public bool done, wasCanceled, active;
		public TouchScreenKeyboardType type;
		public TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			this.text = text ?? ""; type = keyboardType; active = true;
		}
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			Current = new TouchScreenKeyboard(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder);
			return Current;
		}
		/// <summary>Device stand-in: the user types the text (the keyboard stays up; Done closes it).</summary>
		public static bool Type(string text)
		{
			if (Current == null || !Current.active) return false;
			Current.text = text;
			return true;
		}
		/// <summary>Device stand-in: the user taps Done.</summary>
		public static void Done()
		{
			if (Current != null) { Current.done = true; Current.active = false; }
		}
		internal static void Reset() { Current = null; }
	}

	public static class Resources
	{
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		/// <summary>An asset: a blank one named after its path (a prefab is kept out of the scene, as assets are).</summary>
		public static T Load<T>(string path) where T : Object, new()
		{
			T asset = new T { name = path };
			if (asset is GameObject g) Engine.roots.Remove(g);
			return asset;
		}
	}
	public class AsyncOperation : YieldInstruction { public bool isDone { get { return true; } } }

	public static class Debug
	{
		public static void Log(object m) { }
		public static void LogWarning(object m) { }
		public static void LogError(object m) { }
	}
}
