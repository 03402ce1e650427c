using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppTests
{
	/// <summary>Tests against a GolfServer of their own, started in-process on a free loopback port.</summary>
	public abstract class ServerTests : IDisposable
	{
		protected readonly GolfServer.Server server = new GolfServer.Server(0);
		protected ServerTests() { server.Log = TextWriter.Null; server.Start(); }
		public void Dispose()
		{
			server.Dispose();
			foreach (string dir in App.Made) Directory.Delete(dir, true);
			App.Made.Clear();
		}
	}

	/// <summary>
	/// One run of the app as the player runs it: a fresh copy of the app and the engine stand-in (their statics start anew,
	/// as in a new process), on a data folder (the device), talking to a GolfServer started in-process.
	/// </summary>
	public sealed class App : IDisposable
	{
		static readonly string[] Fresh = { "UnityPlayer", "Assembly-CSharp", "UnityEngine", "Plugins" };
		readonly AssemblyLoadContext context = new Context();
		readonly StringWriter output = new StringWriter();
		readonly object player;
		public readonly string DataDir;
		/// <summary>The data folders (devices) made for the test now running: gone when it ends.</summary>
		internal static readonly System.Collections.Generic.List<string> Made = new System.Collections.Generic.List<string>();

		sealed class Context : AssemblyLoadContext
		{
			public Context() : base(true) { }
			protected override Assembly Load(AssemblyName name)
			{
				return Array.IndexOf(Fresh, name.Name) < 0 ? null : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
			}
		}

		public App(GolfServer.Server server, string dataDir = null, bool purchase = false)
		{
			if (dataDir == null) Made.Add(dataDir = Directory.CreateTempSubdirectory("golfapp").FullName);
			DataDir = dataDir;
			Environment.SetEnvironmentVariable("UNITY_DATA_DIR", DataDir);
			Assembly app = context.LoadFromAssemblyName(new AssemblyName("Assembly-CSharp"));
			app.GetType("APIData").GetProperty("Address").SetValue(null, "127.0.0.1:" + server.Port + "/");
			if (purchase) Purchase();
			Type playerType = context.LoadFromAssemblyName(new AssemblyName("UnityPlayer")).GetType("Player");
			player = Activator.CreateInstance(playerType, (TextWriter)output);
			playerType.GetMethod("Start").Invoke(player, new object[] { "Splash" });
		}

		/// <summary>Runs player commands (one a line) and gives what the player printed for them.</summary>
		public string Run(params string[] lines)
		{
			output.GetStringBuilder().Clear();
			foreach (string line in lines) player.GetType().GetMethod("Run").Invoke(player, new object[] { line });
			return output.ToString();
		}

		public string Scene { get { return (string)Engine("Application").GetProperty("loadedLevelName").GetValue(null); } }
		public string Popup { get { return (string)player.GetType().GetMethod("PopupText").Invoke(null, null); } }

		/// <summary>A type of the engine stand-in as this run loaded it.</summary>
		public Type Engine(string name) { return context.LoadFromAssemblyName(new AssemblyName("UnityEngine")).GetType("UnityEngine." + name); }
		public Type AppType(string name) { return context.LoadFromAssemblyName(new AssemblyName("Assembly-CSharp")).GetType(name); }
		public object Static(string type, string member)
		{
			Type t = AppType(type);
			return t.GetProperty(member)?.GetValue(null) ?? t.GetField(member)?.GetValue(null);
		}

		/// <summary>Exceptions the app's scripts threw (the engine logs them and goes on, as Unity does).</summary>
		public System.Collections.IList Errors { get { return (System.Collections.IList)Engine("Engine").GetField("Errors").GetValue(null); } }

		/// <summary>For tests only: the billing stand-in's store now holds a paid monthly membership.</summary>
		public void Purchase()
		{
			Type iab = context.LoadFromAssemblyName(new AssemblyName("Plugins")).GetType("GoogleIAB");
			iab.GetMethod("SetPurchaseForTest").Invoke(null, new object[] { "com.dorbetor.golfgear.monthly02", "{\"orderId\":\"GPA.1\",\"productId\":\"com.dorbetor.golfgear.monthly02\"}", "sig" });
		}

		public void Dispose() { context.Unload(); }
	}
}
