// Stand-in launcher for the game's servers: starts the backend/asset-server and game-server stand-ins on loopback.
using System;
using System.IO;
using System.Threading;

namespace Servers
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
			Backend backend = new Backend(dataDir);
			int httpPort = backend.Start(18080);
			GameServer game = new GameServer(dataDir);
			int gamePort = game.Start(19933);
			Console.WriteLine("Backend and asset server: http://127.0.0.1:" + httpPort + "/");
			Console.WriteLine("Game server: 127.0.0.1:" + gamePort);
			Console.WriteLine("Press Ctrl+C to stop.");

			// Runs until Ctrl+C or termination; standard input is not read, so it may run in the background.
			ManualResetEventSlim stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.Wait();
			game.Stop();
			backend.Stop();
		}
	}
}
