// Stand-in for the TNet networking library (not to be had here): a plain TCP client speaking the TNetServer stand-in's line protocol.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace TNet
{
	public enum Target { All }

	[AttributeUsage(AttributeTargets.Method)]
	public class RFCAttribute : Attribute { }

	public class TNObject
	{
		/// <summary>
		/// This stub sends no object id, so Deliver calls a matching [RFC] method on every active
		/// TNBehaviour. TNet itself routes an RFC to the TNObject with the same id.
		/// </summary>
		public void Send(string rfcName, Target target, params object[] args)
		{
			TNManager.SendRaw(Wire.Line("rfc", rfcName, (int)target, args));
		}
	}

	public class TNBehaviour : MonoBehaviour
	{
		[NonSerialized] private TNObject mTno;
		public TNObject tno { get { return mTno ?? (mTno = new TNObject()); } }
	}

	public static class TNManager
	{
		class Conn { public TcpClient client; public StreamWriter writer; }

		static readonly object sync = new object();
		static readonly Queue<KeyValuePair<Conn, string[]>> inbox = new Queue<KeyValuePair<Conn, string[]>>();
		static Conn conn;
		static bool connected;
		static readonly Action pump = Pump;

		public static int playerID { get; private set; }
		public static string playerName = "Guest";
		public static bool isConnected { get { return connected; } }

		public static void Connect(string address, int port)
		{
			Disconnect();
			if (!Engine.pumps.Contains(pump)) Engine.pumps.Add(pump);
			var c = new Conn { client = new TcpClient() };
			string name = playerName;
			lock (sync) conn = c;
			var t = new Thread(() => Run(c, address, port, name));
			t.IsBackground = true;
			t.Start();
		}

		/// <summary>
		/// Only the channel id reaches the server in this stub; the level name, persistence, player
		/// limit and password are ignored. TNet passes them to the channel, and a level name given
		/// there is loaded.
		/// </summary>
		public static void JoinChannel(int id, string levelName, bool persistent, int playerLimit, string password)
		{
			SendRaw(Wire.Line("join", id));
		}

		public static void Disconnect()
		{
			Conn c;
			lock (sync) { c = conn; conn = null; inbox.Clear(); }
			connected = false;
			if (c != null) try { c.client.Close(); } catch (Exception) { }
		}

		internal static void SendRaw(string line)
		{
			Conn c;
			lock (sync) c = conn;
			if (!connected || c == null || c.writer == null) return;
			try { lock (c) c.writer.Write(line + "\n"); }
			catch (Exception) { Queue(c, new[] { "lost" }); }
		}

		static void Queue(Conn c, string[] msg)
		{
			lock (sync) if (c == conn) inbox.Enqueue(new KeyValuePair<Conn, string[]>(c, msg));
		}

		static void Run(Conn c, string address, int port, string name)
		{
			bool welcomed = false;
			try
			{
				if (!c.client.ConnectAsync(address, port).Wait(5000)) throw new TimeoutException("Connection timed out");
				var stream = c.client.GetStream();
				c.writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
				lock (c) c.writer.Write(Wire.Line("hello", name) + "\n");
				var reader = new StreamReader(stream, Encoding.UTF8);
				c.client.ReceiveTimeout = 5000;
				string line = reader.ReadLine();
				if (line == null || !line.StartsWith("id\t")) throw new IOException("No answer from the server");
				c.client.ReceiveTimeout = 0;
				welcomed = true;
				do Queue(c, line.Split('\t')); while ((line = reader.ReadLine()) != null);
				Queue(c, new[] { "lost" });
			}
			catch (Exception e)
			{
				Queue(c, welcomed ? new[] { "lost" } : new[] { "fail", Wire.Enc(e.GetBaseException().Message) });
			}
		}

		static void Pump()
		{
			while (true)
			{
				KeyValuePair<Conn, string[]> m;
				lock (sync)
				{
					if (inbox.Count == 0) return;
					m = inbox.Dequeue();
					if (m.Key != conn) continue;
				}
				Handle(m.Key, m.Value);
			}
		}

		static void Handle(Conn c, string[] f)
		{
			switch (f[0])
			{
				case "id":
					playerID = (int)Wire.Dec(f[1]);
					connected = true;
					Engine.SendToAll("OnNetworkConnect", true, "");
					break;
				case "fail":
					lock (sync) if (conn == c) conn = null;
					connected = false;
					Engine.SendToAll("OnNetworkConnect", false, (string)Wire.Dec(f[1]));
					break;
				case "lost":
					Disconnect();
					break;
				case "joined":
					Engine.SendToAll("OnNetworkJoinChannel", true, "");
					break;
				case "rfc":
					var args = new object[f.Length - 2];
					for (int i = 0; i < args.Length; i++) args[i] = Wire.Dec(f[i + 2]);
					Deliver((string)Wire.Dec(f[1]), args);
					break;
			}
		}

		static void Deliver(string name, object[] args)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (var b in Engine.ActiveComponents<TNBehaviour>())
			{
				if (b == null) continue;
				for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo mi = null;
					foreach (var m in t.GetMethods(flags))
						if (m.Name == name && m.IsDefined(typeof(RFCAttribute), false) && m.GetParameters().Length == args.Length) { mi = m; break; }
					if (mi == null) continue;
					var ps = mi.GetParameters();
					var conv = new object[args.Length];
					for (int i = 0; i < args.Length; i++) conv[i] = Convert(args[i], ps[i].ParameterType);
					try { mi.Invoke(b, conv); }
					catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
					break;
				}
			}
		}

		static object Convert(object v, Type t)
		{
			if (v == null || t.IsInstanceOfType(v)) return v;
			if (t.IsEnum) return v is string ? Enum.Parse(t, (string)v) : Enum.ToObject(t, v);
			return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}
	}

	static class Wire
	{
		public static string Line(string cmd, params object[] args)
		{
			var sb = new StringBuilder(cmd);
			foreach (var a in args)
			{
				if (a is object[])
					foreach (var x in (object[])a) sb.Append('\t').Append(Enc(x));
				else sb.Append('\t').Append(Enc(a));
			}
			return sb.ToString();
		}

		public static string Enc(object v)
		{
			var ci = CultureInfo.InvariantCulture;
			if (v == null) return "n:";
			if (v is bool) return "b:" + ((bool)v ? "1" : "0");
			if (v is int || v is short || v is byte || v is Enum) return "i:" + System.Convert.ToInt32(v, ci).ToString(ci);
			if (v is long) return "l:" + ((long)v).ToString(ci);
			if (v is float) return "f:" + ((float)v).ToString("R", ci);
			if (v is double) return "d:" + ((double)v).ToString("R", ci);
			return "s:" + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(v.ToString()));
		}

		public static object Dec(string s)
		{
			var ci = CultureInfo.InvariantCulture;
			string v = s.Length > 2 ? s.Substring(2) : "";
			switch (s[0])
			{
				case 'b': return v == "1";
				case 'i': return int.Parse(v, ci);
				case 'l': return long.Parse(v, ci);
				case 'f': return float.Parse(v, ci);
				case 'd': return double.Parse(v, ci);
				case 's': return Encoding.UTF8.GetString(System.Convert.FromBase64String(v));
				default: return null;
			}
		}
	}
}
