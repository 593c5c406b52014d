// Stand-in for the game's server (not to be had here): TNet-like channels over a line protocol, answering SRV_TNK_register with the ad settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class Server
{
	class Player { public int id; public string name = ""; public int channel = -1; public TcpClient client; public StreamWriter writer; }

	readonly float interval, forced, banner;
	readonly object sync = new object();
	readonly List<Player> players = new List<Player>();
	TcpListener listener;
	int nextId = 1;
	public int Port;
	public bool Quiet;

	public Server(int port, float interval, float forced, float banner)
	{
		Port = port; this.interval = interval; this.forced = forced; this.banner = banner;
	}

	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, Port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Log("listening on 127.0.0.1:" + Port + " (interval " + F(interval) + ", forced " + F(forced) + ", banner " + F(banner) + ")");
		var t = new Thread(Accept) { IsBackground = true };
		t.Start();
	}

	public void Stop()
	{
		try { listener.Stop(); } catch (Exception) { }
		List<Player> all;
		lock (sync) { all = new List<Player>(players); players.Clear(); }
		foreach (var p in all) try { p.client.Close(); } catch (Exception) { }
		Log("stopped");
	}

	void Accept()
	{
		while (true)
		{
			TcpClient c;
			try { c = listener.AcceptTcpClient(); } catch (Exception) { return; }
			var p = new Player { client = c, writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { AutoFlush = true } };
			lock (sync) { p.id = nextId++; players.Add(p); }
			var t = new Thread(() => Serve(p)) { IsBackground = true };
			t.Start();
		}
	}

	void Serve(Player p)
	{
		Log("player " + p.id + " connected");
		Write(p, "id\ti:" + p.id);
		try
		{
			var reader = new StreamReader(p.client.GetStream(), Encoding.UTF8);
			string line;
			while ((line = reader.ReadLine()) != null) Handle(p, line.Split('\t'), line);
		}
		catch (Exception) { }
		lock (sync) players.Remove(p);
		try { p.client.Close(); } catch (Exception) { }
		Log("player " + p.id + " disconnected");
	}

	void Handle(Player p, string[] f, string line)
	{
		switch (f[0])
		{
			case "hello":
				p.name = Str(f[1]);
				Log("player " + p.id + " is named " + p.name);
				break;
			case "join":
				p.channel = int.Parse(f[1].Substring(2), CultureInfo.InvariantCulture);
				Log("player " + p.id + " joined channel " + p.channel);
				Write(p, "joined\ti:" + p.channel);
				break;
			case "rfc":
				string name = Str(f[1]);
				if (p.channel < 0) { Log("player " + p.id + " sent " + name + " outside a channel: dropped"); break; }
				var rest = new string[f.Length - 3];
				Array.Copy(f, 3, rest, 0, rest.Length);
				Log("player " + p.id + " sent " + name + " to channel " + p.channel);
				Channel(p, "rfc\t" + f[1] + (rest.Length > 0 ? "\t" + string.Join("\t", rest) : ""));
				if (name == "SRV_TNK_register")
				{
					Log("register from player " + p.id + ": answering RxRegister");
					Channel(p, "rfc\ts:" + Convert.ToBase64String(Encoding.UTF8.GetBytes("RxRegister")) + "\ti:" + p.id +
						"\tf:" + F(interval) + "\tf:" + F(forced) + "\tf:" + F(banner));
				}
				break;
		}
	}

	// Every RFC goes to all players in the sender's channel (the game sends only to Target.All).
	void Channel(Player from, string line)
	{
		var to = new List<Player>();
		lock (sync)
			foreach (var q in players)
				if (q.channel == from.channel) to.Add(q);
		foreach (var q in to) Write(q, line);
	}

	void Write(Player p, string line)
	{
		try { lock (p) p.writer.Write(line + "\n"); } catch (Exception) { }
	}

	static string Str(string field) { return Encoding.UTF8.GetString(Convert.FromBase64String(field.Substring(2))); }
	static string F(float v) { return v.ToString("R", CultureInfo.InvariantCulture); }
	void Log(string s) { if (!Quiet) Console.WriteLine("[server] " + s); }
}
