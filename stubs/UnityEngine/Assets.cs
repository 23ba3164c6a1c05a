// Stand-in of the Unity engine: assets (TextAsset, Sprite, Texture2D, Material, Shader, Font,
// AudioClip, Mesh), asset bundles (a zip of files) and WWW over http:// and file:// (a pack loaded
// from cache or download is kept by URL and version, see Caching). Art is a blank placeholder that
// keeps its name and, for an image, its bytes and size.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] mBytes;

		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		public TextAsset(byte[] bytes) { mBytes = bytes; }

		public byte[] bytes { get { return mBytes; } }
		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		byte[] mData;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// Keeps the image and reads its size from a PNG or JPEG header; false when it is neither.
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }

		/// <summary>
		/// Unity decodes the pixels into the texture; this stub only reads the width and height
		/// from the file header and keeps the bytes, and a JPEG with no 0xFFC0 or 0xFFC2 marker
		/// still returns true with its size unchanged.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length < 24)
				return false;
			if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				width = BigEndian(data, 16);
				height = BigEndian(data, 20);
			}
			else if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length; i++)
					if (data[i] == 0xFF && (data[i + 1] == 0xC0 || data[i + 1] == 0xC2))
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						break;
					}
			}
			else
				return false;
			mData = data;
			return true;
		}

		static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

		/// The image bytes as loaded (the stand-in does not re-encode).
		public byte[] EncodeToJPG() { return mData ?? new byte[0]; }
		/// <summary>
		/// Unity encodes the pixels in the format named, but here both calls return the loaded file
		/// as it is, so EncodeToJPG after loading a PNG gives PNG bytes.
		/// </summary>
		public byte[] EncodeToPNG() { return mData ?? new byte[0]; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		/// <summary>
		/// Unity offsets the center of the bounds by the pivot; this stub always centers them at
		/// zero and takes 100 pixels per unit.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			// Unity returns null for a shader it cannot find, but this stub makes and keeps one
			// for any name.
			if (!sShaders.TryGetValue(name, out Shader s))
				sShaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();

		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			name = source.name;
			foreach (var pair in source.mFloats)
				mFloats[pair.Key] = pair.Value;
		}

		public void SetFloat(string property, float value) { mFloats[property] = value; }
		public float GetFloat(string property) { return mFloats.TryGetValue(property, out float v) ? v : 0f; }
		public bool HasProperty(string property) { return mFloats.ContainsKey(property); }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public struct CharacterInfo
	{
		public int index;
		public int advance;
		public int size;
		public FontStyle style;
	}

	public class Font : Object
	{
		/// Every glyph of the placeholder font is six tenths of the size wide.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			info = new CharacterInfo { index = ch, size = size, style = style, advance = (int)Math.Round(size * 0.6f) };
			return true;
		}
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Unity gives the clip's length in seconds; this stub always gives 0.
		/// </summary>
		public float length { get { return 0f; } }
	}

	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public class Mesh : Object
	{
		public List<Vector3> vertices = new List<Vector3>();
		public List<Vector2> uv = new List<Vector2>();
		public int[] indices = new int[0];
		public MeshTopology topology;

		public void SetVertices(List<Vector3> v) { vertices = new List<Vector3>(v); }
		public void SetUVs(int channel, List<Vector2> uvs) { uv = new List<Vector2>(uvs); }

		public void SetIndices(int[] ind, MeshTopology top, int submesh)
		{
			indices = (int[])ind.Clone();
			topology = top;
		}
	}

	/// A pack of assets: here a zip archive whose entries are the assets' paths.
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> mEntries = new Dictionary<string, byte[]>();

		public static AssetBundle LoadFromMemory(byte[] data)
		{
			var bundle = new AssetBundle();
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/"))
							continue;
						using (var s = e.Open())
						using (var m = new MemoryStream())
						{
							s.CopyTo(m);
							bundle.mEntries[e.FullName.ToLowerInvariant()] = m.ToArray();
						}
					}
			}
			catch (InvalidDataException)
			{
				return null;
			}
			return bundle;
		}

		public string[] GetAllAssetNames() { return mEntries.Keys.ToArray(); }

		public bool Contains(string name) { return Key(name) != null; }

		string Key(string name)
		{
			string n = name.ToLowerInvariant();
			if (mEntries.ContainsKey(n))
				return n;
			return mEntries.Keys.FirstOrDefault(k => k.EndsWith("/" + n) || Path.GetFileNameWithoutExtension(k) == n);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			string key = Key(name);
			if (key == null)
				return null;
			Object asset = Resources.FromBytes(typeof(T), key, mEntries[key]);
			if (asset != null)
				asset.name = Path.GetFileNameWithoutExtension(key);
			return asset as T;
		}

		/// <summary>
		/// Unity given true also destroys the assets already loaded from the bundle; this stub
		/// ignores the argument and only drops its entries.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { mEntries.Clear(); }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal float mProgress;
		internal bool mDone;

		public bool allowSceneActivation = true;
		public bool isDone { get { return mDone; } }
		public float progress { get { return mProgress; } }
	}

	/// A web request: http:// and https:// through HttpClient, file:// from disk.
	public class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient();

		readonly Task mTask;
		byte[] mBytes;
		string mError;
		AssetBundle mBundle;

		public readonly string url;
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null) { }

		/// With a cache file: read from it when there, else downloaded and kept in it.
		WWW(string url, string cached)
		{
			this.url = url;
			mTask = Task.Run(() => Fetch(cached));
		}

		async Task Fetch(string cached)
		{
			try
			{
				var uri = new Uri(url);
				if (cached != null && File.Exists(cached))
					mBytes = File.ReadAllBytes(cached);
				else if (uri.IsFile)
					mBytes = File.ReadAllBytes(uri.LocalPath);
				else
				{
					using (HttpResponseMessage response = await sClient.GetAsync(uri))
					{
						mBytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
							mError = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				if (cached != null && mError == null && !File.Exists(cached) && AssetBundle.LoadFromMemory(mBytes) != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(cached));
					File.WriteAllBytes(cached, mBytes);
				}
			}
			catch (Exception e)
			{
				mError = e.Message;
				mBytes = new byte[0];
			}
		}

		/// An asset pack from the cache when this version of it was loaded before, else downloaded and cached.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, Caching.PathOf(url, version));
		}

		public bool isDone { get { return mTask.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { Wait(); return mError; } }
		public byte[] bytes { get { Wait(); return mBytes; } }
		public string text { get { Wait(); return mBytes == null ? "" : Encoding.UTF8.GetString(mBytes); } }

		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(8, 8);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (mBundle == null && error == null)
					mBundle = AssetBundle.LoadFromMemory(mBytes);
				return mBundle;
			}
		}

		void Wait() { mTask.Wait(); }

		public void Dispose() { }
	}
}
