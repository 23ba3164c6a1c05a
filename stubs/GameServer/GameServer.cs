// Stand-in for the game's own server ("RED server") and its CDN: a small HTTP listener on 127.0.0.1.
// Requests under /api/ go to the account server (Api), the rest to the CDN (Cdn), which serves the
// game's data files from a Resources folder. State lives in a folder; nothing is canned.
// Settings: BOLDMOVES_SERVER_PORT (default 8642), BOLDMOVES_SERVER_STATE (default ./server-state),
// BOLDMOVES_RESOURCES (default src/Resources of this checkout).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
	public class Server : IDisposable
	{
		public const int kDefaultPort = 8642;

		readonly HttpListener mListener = new HttpListener();
		readonly Thread mThread;
		readonly object mLock = new object();

		public int Port { get; }
		public string StateFolder { get; }
		public string ResourcesFolder { get; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		internal Api Api { get; }
		internal Cdn Cdn { get; }

		public Server(int port, string stateFolder, string resourcesFolder)
		{
			Port = port;
			StateFolder = Path.GetFullPath(stateFolder);
			ResourcesFolder = Path.GetFullPath(resourcesFolder);
			Directory.CreateDirectory(StateFolder);
			Api = new Api(this);
			Cdn = new Cdn(this);
			mListener.Prefixes.Add(BaseUrl);
			mListener.Start();
			mThread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			mThread.Start();
		}

		void Serve()
		{
			while (mListener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = mListener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			try
			{
				lock (mLock)
				{
					if (context.Request.Url.AbsolutePath.StartsWith("/api/"))
						Api.Handle(context);
					else
						Cdn.Handle(context);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[GameServer] " + e);
				Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
			}
		}

		internal static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
		{
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = contentType;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			mListener.Close();
		}

		static int Main(string[] args)
		{
			int port = int.TryParse(Environment.GetEnvironmentVariable("BOLDMOVES_SERVER_PORT"), out int p) ? p : kDefaultPort;
			string state = Environment.GetEnvironmentVariable("BOLDMOVES_SERVER_STATE") ?? "server-state";
			string resources = Environment.GetEnvironmentVariable("BOLDMOVES_RESOURCES") ?? FindResources();
			using (var server = new Server(port, state, resources))
			{
				Console.WriteLine("GameServer listening on " + server.BaseUrl + " (state " + server.StateFolder + ", resources " + server.ResourcesFolder + ")");
				var done = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
				done.WaitOne();
			}
			return 0;
		}

		/// The src/Resources folder of the checkout this program was built in.
		static string FindResources()
		{
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources")))
					return Path.Combine(dir.FullName, "src", "Resources");
			return "Resources";
		}
	}
}
