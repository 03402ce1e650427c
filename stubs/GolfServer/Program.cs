// Stand-in for the app's back-end server (not rebuilt here): starts GolfServer.Server from the command line.
// Port: args[0], else environment GOLFSERVER_PORT, else 5080. Runs until Ctrl+C or SIGTERM (so it can run in the background).
using System;
using System.Threading;

namespace GolfServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			string text = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GOLFSERVER_PORT");
			int port = 5080;
			if (!string.IsNullOrEmpty(text) && !int.TryParse(text, out port))
			{
				Console.Error.WriteLine("usage: GolfServer [port]");
				return 2;
			}
			using (var server = new Server(port))
			{
				server.Start();
				Console.WriteLine("GolfServer listening on http://127.0.0.1:" + server.Port + "/");
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
				stop.Wait();
			}
			return 0;
		}
	}
}
