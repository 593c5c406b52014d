// Stand-in for the game's server (not to be had here): command line `port [interval forced banner]`, runs until Ctrl+C.
using System;
using System.Globalization;
using System.Threading;

public static class Program
{
	public static int Main(string[] args)
	{
		var ci = CultureInfo.InvariantCulture;
		int port = args.Length > 0 ? int.Parse(args[0], ci) : 5127;
		float interval = args.Length > 1 ? float.Parse(args[1], ci) : 60f;
		float forced = args.Length > 2 ? float.Parse(args[2], ci) : 120f;
		float banner = args.Length > 3 ? float.Parse(args[3], ci) : 1f;
		var server = new Server(port, interval, forced, banner);
		server.Start();
		var done = new ManualResetEvent(false);
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
		done.WaitOne();
		server.Stop();
		return 0;
	}
}
