// Stand-in for the service's server, written for this project's tests and trials.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace ServerStandIn
{
	/// <summary>
	/// The settings of the stand-in, as given on its command line.
	/// </summary>
	public class ServerOptions
	{
		/// <summary>Port to listen on (127.0.0.1 only); 0 picks a free port. Default 8420.</summary>
		public int Port = 8420;
		/// <summary>What `version` answers. Default 1.0.0.</summary>
		public string Version = "1.0.0";
		/// <summary>File whose bytes `download` serves; none by default.</summary>
		public string Installer;
		/// <summary>Accounts that exist from the start (name, password).</summary>
		public List<KeyValuePair<string, string>> Users = new List<KeyValuePair<string, string>>();
		/// <summary>Most sessions one user may hold at once. Default 3.</summary>
		public int MaxSessions = 3;
		/// <summary>Most accounts that may be registered from one client address. Default 5.</summary>
		public int AccountsPerAddress = 5;
		/// <summary>Bytes each user may keep in briefcase files and photos. Default 10 MB.</summary>
		public long Quota = 10L * 1024 * 1024;
		/// <summary>Seconds the client waits between two `timer` calls. Default 60.</summary>
		public int TimerSeconds = 60;

		/// <summary>The option list printed on a bad command line.</summary>
		public const string Usage = "Server.exe [--port N] [--version x.y.z] [--installer FILE] [--user NAME:PASSWORD]... " +
			"[--max-sessions N] [--accounts-per-address N] [--quota BYTES|nKB|nMB|nGB] [--timer SECONDS]";

		/// <summary>
		/// Reads the options from a command line; throws ArgumentException on a bad one.
		/// </summary>
		public static ServerOptions Parse(string[] args)
		{
			ServerOptions o = new ServerOptions();
			for (int i = 0; i < args.Length; i += 2)
			{
				string name = args[i];
				if (i + 1 >= args.Length) throw new ArgumentException("Missing value after " + name);
				string v = args[i + 1];
				switch (name)
				{
					case "--port": o.Port = Number(name, v); break;
					case "--version": o.Version = v; break;
					case "--installer": o.Installer = v; break;
					case "--max-sessions": o.MaxSessions = Number(name, v); break;
					case "--accounts-per-address": o.AccountsPerAddress = Number(name, v); break;
					case "--quota": o.Quota = ParseSize(v); break;
					case "--timer": o.TimerSeconds = Number(name, v); break;
					case "--user":
						int colon = v.IndexOf(':');
						if (colon <= 0) throw new ArgumentException("--user wants NAME:PASSWORD");
						o.Users.Add(new KeyValuePair<string, string>(v.Substring(0, colon), v.Substring(colon + 1)));
						break;
					default: throw new ArgumentException("Unknown option " + name);
				}
			}
			return o;
		}

		/// <summary>
		/// Reads a size such as 10485760, 512KB, 10MB or 1GB.
		/// </summary>
		public static long ParseSize(string s)
		{
			string t = s.Trim().ToUpperInvariant();
			int power = t.EndsWith("KB") ? 1 : t.EndsWith("MB") ? 2 : t.EndsWith("GB") ? 3 : 0;
			double d;
			if (!double.TryParse(power > 0 ? t.Substring(0, t.Length - 2) : t, NumberStyles.Float, CultureInfo.InvariantCulture, out d) || d < 0)
			{
				throw new ArgumentException("Bad size " + s);
			}
			return (long)(d * Math.Pow(1024, power));
		}

		private static int Number(string name, string v)
		{
			int n;
			if (!int.TryParse(v, out n) || n < 0) throw new ArgumentException("Bad number for " + name + ": " + v);
			return n;
		}
	}

	/// <summary>
	/// Starts the stand-in from the command line and waits forever.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Entry point: `mono Server.exe --port 8420 --user NAME:PASSWORD ...`.
		/// </summary>
		public static int Main(string[] args)
		{
			ServerOptions options;
			try
			{
				options = ServerOptions.Parse(args);
			}
			catch (ArgumentException e)
			{
				Console.Error.WriteLine(e.Message + "\n" + ServerOptions.Usage);
				return 2;
			}
			StandInServer server = new StandInServer(options);
			server.Start();
			Console.WriteLine("Server stand-in listening on " + server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
