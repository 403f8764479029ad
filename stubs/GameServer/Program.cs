// Part of the stand-in for the game's server (see Server.cs): the console program.
//   dotnet run --project stubs/GameServer -- [port]
// Listens on 127.0.0.1:<port> (a free port when none is given), prints "listening on http://127.0.0.1:<port>/",
// logs each request, and runs until Ctrl+C or SIGTERM.
using System;
using System.Globalization;
using System.Threading;

namespace GameServer {
	public static class Program {
		public static int Main(string[] args) {
			int port = 0;
			if (args.Length > 0 && (!int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535)) {
				Console.Error.WriteLine("usage: GameServer [port]");
				return 2;
			}
			using (ManualResetEvent stop = new ManualResetEvent(false))
			using (Server server = new Server(Console.Out)) {
				server.Start(port);
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
				Console.WriteLine("listening on " + server.BaseUrl);
				Console.WriteLine("data: " + (GameData.Folder ?? "(no data folder found)"));
				stop.WaitOne();
				server.Stop();
			}
			return 0;
		}
	}
}
