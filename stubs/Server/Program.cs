// The game server's stand-in, as a program: `dotnet run --project stubs/Server [port]`.
// Settings (environment): GAME_SERVER_PORT (the port when no argument is given; 8099 when unset),
// GAME_SERVER_DAILY_BONUS=1 (every REST init offers the daily bonus).
// It runs until standard input closes (unless that is /dev/null), Ctrl+C or SIGTERM.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

public static class Program
{
	public static int Main(string[] args)
	{
		string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		int port = 8099;
		if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
		{
			Console.Error.WriteLine("usage: Server [port]");
			return 2;
		}
		GameServer server = new GameServer(port);
		server.Start();
		Console.WriteLine("Game server stand-in listening on " + server.BaseUrl + "/");

		ManualResetEvent done = new ManualResetEvent(false);
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
		using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; done.Set(); }))
		{
			if (!StdinIsNull())
				new Thread(() => { while (Console.In.ReadLine() != null) {} done.Set(); }) { IsBackground = true }.Start();
			done.WaitOne();
		}
		server.Stop();
		return 0;
	}

	static bool StdinIsNull()
	{
		try { return new FileInfo("/proc/self/fd/0").LinkTarget == "/dev/null"; }
		catch (Exception) { return false; }
	}
}
