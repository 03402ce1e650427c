// Stand-in for the Unity engine's Android bridge (AndroidJavaClass/AndroidJavaObject). It knows the one Java class the app
// calls, the app's own "androidPlugin" (com/dorbetor/golfgear/androidPlugin/androidPlugin): moveSDCardWithMkdir moves a file
// into a DCIM folder under the device's data folder and answers 0; networkState answers true. Any other call throws, as
// an unknown Java class or method would.
using System;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaException : Exception { public AndroidJavaException(string m) : base(m) { } }

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T Call<T>(string method, params object[] args)
		{
			if (className == AndroidJavaClass.Plugin + "#mContext")
			{
				if (method == "networkState") return (T)(object)true;
				if (method == "moveSDCardWithMkdir")
				{
					string from = (string)args[0], dir = Path.Combine(Application.DataDir, "DCIM", "golfgear");
					Directory.CreateDirectory(dir);
					File.Move(from, Path.Combine(dir, Path.GetFileName(from)), true);
					return (T)(object)0;
				}
			}
			throw new AndroidJavaException("No method " + method + " in " + className);
		}
		public void Call(string method, params object[] args) { Call<object>(method, args); }
		public T GetStatic<T>(string field)
		{
			if (className == AndroidJavaClass.Plugin && field == "mContext" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(className + "#mContext");
			throw new AndroidJavaException("No field " + field + " in " + className);
		}
		public T CallStatic<T>(string method, params object[] args) { throw new AndroidJavaException("No method " + method + " in " + className); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		internal const string Plugin = "com/dorbetor/golfgear/androidPlugin/androidPlugin";
		public AndroidJavaClass(string className) : base(className) { }
	}
}
