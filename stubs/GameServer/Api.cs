// Stand-in for the game's account server: the /api/ requests that REST.Restful makes.
using System.Net;
using System.Text;

namespace GameServer
{
	class Api
	{
		readonly Server mServer;

		public Api(Server server) { mServer = server; }

		public void Handle(HttpListenerContext context)
		{
			Server.Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("no such request"));
		}
	}
}
