using System.Collections.Generic;
using elritor;
using ServerStandIn;

namespace Client.Tests
{
	/// <summary>
	/// Starts the server stand-in on a free port and points the program's connection at it
	/// </summary>
	static class Serve
	{
		public static StandInServer Start(params string[] args)
		{
			List<string> all = new List<string> { "--port", "0" };
			all.AddRange(args);
			StandInServer server = new StandInServer(all.ToArray());
			server.Start();
			SymphonyConnection.Website = server.BaseUrl;
			SymphonyMain.Connection.website = server.BaseUrl;
			return server;
		}
	}
}
