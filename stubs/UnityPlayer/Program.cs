// The start of the app in this stand-in: `dotnet run --project stubs/UnityPlayer`; commands come on standard input.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		// The server's address: GOLF_SERVER (host:port/), else the app's own default (localhost:5080/).
		string server = Environment.GetEnvironmentVariable("GOLF_SERVER");
		if (!string.IsNullOrEmpty(server)) APIData.Address = server;
		Player player = new Player(Console.Out);
		player.Start(args.Length > 0 ? args[0] : "Splash");
		player.Report();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			if (!player.Run(line)) break;
		}
		return 0;
	}
}
