// Stand-in for the game's CDN: the manifest, data files and asset packs, from the Resources folder.
using System.Net;
using System.Text;

namespace GameServer
{
	class Cdn
	{
		readonly Server mServer;

		public Cdn(Server server) { mServer = server; }

		public void Handle(HttpListenerContext context)
		{
			Server.Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
		}
	}
}
