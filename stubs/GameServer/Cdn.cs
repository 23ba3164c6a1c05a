// Stand-in for the game's CDN: the manifest, data files and asset packs, from the Resources folder.
// GET Data/<file> answers the file published to the state folder (cdn/Data/<file>) or else the one in
// Resources/Data. PUT Data/<file> publishes a file (editors' uploads, the check-out lock file) and
// counts as a change of the manifest, which the next log in reports.
// GET AssetBundles/<platform>_<pack> answers a zip built from Resources/AssetBundles/<pack>/, its
// entries named as Unity names a bundle's assets (assets/assetbundles/<pack>/<file>); an empty
// image file there stands for a blank placeholder picture, made here.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace GameServer
{
	class Cdn
	{
		readonly Server mServer;

		public Cdn(Server server) { mServer = server; }

		string PublishedFolder { get { return Path.Combine(mServer.StateFolder, "cdn"); } }

		public void Handle(HttpListenerContext context)
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
			if (path.Contains("..") || path.Contains("\\"))
			{
				Server.Reply(context, 400, "text/plain", Encoding.UTF8.GetBytes("bad path"));
				return;
			}
			string method = context.Request.HttpMethod;
			if (method == "PUT" && path.StartsWith("Data/") && path.Length > 5)
			{
				string file = Path.Combine(PublishedFolder, path);
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				using (var stream = File.Create(file))
					context.Request.InputStream.CopyTo(stream);
				mServer.Api.Changed(true, path.Substring(5));
				Server.Reply(context, 200, "text/plain", Encoding.UTF8.GetBytes("published"));
				return;
			}
			if (method != "GET")
			{
				Server.Reply(context, 405, "text/plain", Encoding.UTF8.GetBytes("not allowed"));
				return;
			}

			if (path.StartsWith("AssetBundles/"))
			{
				string name = path.Substring("AssetBundles/".Length);
				string pack = name.Substring(name.IndexOf('_') + 1);
				string folder = Find(Path.Combine("AssetBundles", pack), Directory.Exists);
				if (pack.Length > 0 && folder != null)
				{
					Server.Reply(context, 200, "application/octet-stream", Zip(folder, pack));
					return;
				}
			}
			else
			{
				string file = Find(path, File.Exists);
				if (file != null)
				{
					Server.Reply(context, 200, path.EndsWith(".json") ? "application/json" : "application/octet-stream", File.ReadAllBytes(file));
					return;
				}
			}
			Server.Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
		}

		/// The published copy of a path, else the one in Resources.
		string Find(string path, Func<string, bool> exists)
		{
			foreach (string root in new[] { PublishedFolder, mServer.ResourcesFolder })
			{
				string full = Path.Combine(root, path);
				if (exists(full))
					return full;
			}
			return null;
		}

		static byte[] Zip(string folder, string pack)
		{
			using (var memory = new MemoryStream())
			{
				using (var zip = new ZipArchive(memory, ZipArchiveMode.Create))
					foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					{
						string entry = "assets/assetbundles/" + pack + "/" + Path.GetRelativePath(folder, file).Replace('\\', '/').ToLowerInvariant();
						byte[] bytes = File.ReadAllBytes(file);
						if (bytes.Length == 0 && (file.EndsWith(".jpg") || file.EndsWith(".png")))
							bytes = BlankPng(8, 8);
						using (var stream = zip.CreateEntry(entry).Open())
							stream.Write(bytes, 0, bytes.Length);
					}
				return memory.ToArray();
			}
		}

		/// A light grey RGB picture.
		static byte[] BlankPng(int width, int height)
		{
			var pixels = new MemoryStream();
			using (var deflate = new ZLibStream(pixels, CompressionLevel.Optimal, true))
				for (int y = 0; y < height; y++)
				{
					deflate.WriteByte(0);
					for (int x = 0; x < width * 3; x++)
						deflate.WriteByte(0xEE);
				}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new MemoryStream();
			header.Write(BigEndian((uint)width), 0, 4);
			header.Write(BigEndian((uint)height), 0, 4);
			header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", header.ToArray());
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);
			png.Write(BigEndian((uint)data.Length), 0, 4);
			png.Write(body, 0, body.Length);
			png.Write(BigEndian(Crc32(body)), 0, 4);
		}

		static uint Crc32(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return ~crc;
		}

		static byte[] BigEndian(uint value)
		{
			return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}
	}
}
