using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace BoldMoves.Tests
{
	/// The data layer against the stand-in server, started in this process.
	public class DataDownloadTests : EngineTest
	{
		/// <summary>
		/// The free port is picked first and then handed to the in-process server.
		/// </summary>
		readonly int mPort = FreePort();
		readonly GameServer.Server mServer;

		/// Does what GameControl does each frame for the data layer.
		class JobPump : MonoBehaviour
		{
			void Update() { JobQueue.Instance.Update(); }
		}

		public DataDownloadTests()
		{
			mServer = new GameServer.Server(mPort, Path.Combine(DataFolder, "server"), Resources.Root);
			// The URL is set before the managers are initialized. Tests that move the server
			// re-initialize the managers after changing it.
			Globals.URL = "http://127.0.0.1:" + mPort + "/";
			new GameObject("GameControl").AddComponent<JobPump>();
			JobQueue.Instance.Initialize();
			DataManager.Instance.Initialize();
			ManifestManager.Instance.Initialize();
		}

		public override void Dispose()
		{
			// The server goes first, because base.Dispose deletes DataFolder, which holds the
			// server's files.
			mServer.Dispose();
			base.Dispose();
		}

		// S3: the manifest and a data file come from the CDN; the file is kept in the persistent-data folder.
		[Fact]
		public void DownloadsADataFileToThePersistentDataFolder()
		{
			Assert.True(DownloadManifest());
			Assert.Equal(DataSource.Internet, ManifestManager.Instance.ManifestSource);

			Assert.True(Download<LikesData>(DataType.Likes));

			Assert.True(File.Exists(Path.Combine(DataFolder, "Data", "Likes.json")));
			LikesData likes = DataManager.Instance.GetData<LikesData>(DataType.Likes, AccessLevel.StartAtServer);
			Assert.Equal(DataSource.Internet, likes.Source);
			Assert.Equal(256, likes.Likes["3"]);
		}

		// S3: with the server down the game uses its local copies: the one downloaded before, else its own.
		[Fact]
		public void FallsBackToLocalDataWithTheServerDown()
		{
			Assert.True(DownloadManifest());
			Assert.True(Download<LikesData>(DataType.Likes));
			// A fresh free port with nothing listening on it: the server is down.
			Globals.URL = "http://127.0.0.1:" + FreePort() + "/";
			DataManager.Instance.Initialize();
			ManifestManager.Instance.Initialize();

			Assert.False(DownloadManifest());
			Assert.Equal(DataSource.Resources, ManifestManager.Instance.ManifestSource);
			Assert.False(Download<LikesData>(DataType.Likes));
			// A failed download leaves no data in memory, even with a copy on disk from before.
			Assert.False(DataManager.Instance.HasData(DataType.Likes));

			Assert.True(DataManager.Instance.LoadLocalData<LikesData>(DataType.Likes));
			Assert.True(DataManager.Instance.LoadLocalData<TuningData>(DataType.Tuning));
			// Likes come from the earlier downloaded copy, so they keep Internet as their source.
			// Tuning was never downloaded, so it comes from the game's own Resources.
			Assert.Equal(DataSource.Internet, DataManager.Instance.GetDataSource(DataType.Likes));
			Assert.Equal(DataSource.Resources, DataManager.Instance.GetDataSource(DataType.Tuning));
			Assert.Equal(30, DataManager.Instance.GetData<TuningData>(DataType.Tuning, AccessLevel.StartAtServer).Lives.MinutesToGainLife);
		}

		// S3: killing the downloads under way does not stop later ones.
		[Fact]
		public void DownloadsAgainAfterKillingDownloads()
		{
			Assert.True(DownloadManifest());
			bool? first = null;
			DataManager.Instance.DownloadData<TuningData>(DataType.Tuning, (success, type) => first = success);
			// One frame, so the download is under way when it is killed.
			FrameLoop.Step(FrameLoop.kFrameTime);
			DataManager.Instance.KillDataDownloads();
			// A killed download still calls back, and with a result.
			Assert.True(RunRealTime(() => first != null, 20f));

			Assert.True(Download<TuningData>(DataType.Tuning));
		}

		// S3: a CDN that takes the request and never answers: the manifest download gives up in time.
		[Fact]
		public void GivesUpOnAManifestTheServerNeverSends()
		{
			// This listener accepts but never answers. The time-out counts game time, which
			// RunRealTime advances.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			Globals.URL = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
			try
			{
				Assert.False(DownloadManifest());
				Assert.Equal(DataSource.Resources, ManifestManager.Instance.ManifestSource);
			}
			finally
			{
				silent.Stop();
			}
		}

		// S3: a download that cannot start (a malformed address) fails, and the file downloads once the
		// address is right.
		[Fact]
		public void ADownloadThatCannotStartFailsAndLaterOnesRun()
		{
			string cdn = Globals.URL;
			// "cdn/" has no scheme or host, so the request cannot start.
			Globals.URL = "cdn/";
			Assert.False(Download<LikesData>(DataType.Likes));
			Globals.URL = cdn;
			Assert.True(Download<LikesData>(DataType.Likes));
		}

		// S3: a file asked for again while it downloads is fetched once; each caller hears once.
		[Fact]
		public void AFileAskedForWhileItDownloadsCallsBackOnce()
		{
			int calls = 0;
			Downloader.Instance.Download(Globals.URL, "Data/Likes.json", (success, bytes) => calls++);
			// One frame, so the first download is under way when the same file is asked for again.
			FrameLoop.Step(FrameLoop.kFrameTime);
			Downloader.Instance.Download(Globals.URL, "Data/Likes.json", (success, bytes) => calls++);
			// The Downloader object is gone once every download has finished.
			Assert.True(RunRealTime(() => GameObject.Find("Downloader") == null, 20f));
			Assert.Equal(2, calls);
		}

		// T1: a lock file the CDN fails to send (a server error) is no empty lock table: the check-out
		// fails and uploads nothing over the other editors' locks.
		[Fact]
		public void CheckOutFailsWhenTheLockFileCannotBeRead()
		{
			// Reads get 500 and PUTs get 200, and any PUT is recorded. GetContext throws once the
			// listener is disposed, which ends the loop.
			using var cdn = new HttpListener();
			Globals.URL = "http://127.0.0.1:" + FreePort() + "/";
			cdn.Prefixes.Add(Globals.URL);
			cdn.Start();
			bool uploaded = false;
			System.Threading.Tasks.Task.Run(() =>
			{
				for (;;)
				{
					HttpListenerContext context = cdn.GetContext();
					uploaded |= context.Request.HttpMethod == "PUT";
					context.Response.StatusCode = context.Request.HttpMethod == "PUT" ? 200 : 500;
					context.Response.Close();
				}
			});

			Assert.False(DataManager.Instance.CheckOutFile(DataType.Levels, out string user));
			// "ERROR" stands for the lock owner when the lock file cannot be read.
			Assert.Equal("ERROR", user);
			Assert.False(uploaded);
		}

		bool DownloadManifest()
		{
			bool? result = null;
			ManifestManager.Instance.DownloadManifest(success => result = success);
			Assert.True(RunRealTime(() => result != null, 20f));
			return result.Value;
		}

		bool Download<T>(DataType type) where T : DataFile
		{
			bool? result = null;
			DataManager.Instance.DownloadData<T>(type, (success, t) => result = success);
			Assert.True(RunRealTime(() => result != null, 20f));
			return result.Value;
		}

	}
}
