using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide scene, as Unity's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BoldMoves.Tests
{
	/// Gives each test an empty scene, a fresh DialogManager and its own persistent-data folder.
	public abstract class EngineTest : IDisposable
	{
		/// <summary>
		/// A new GUID per test instance, so no two tests share saved data.
		/// </summary>
		protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "boldmoves-tests", Guid.NewGuid().ToString("N"));

		protected EngineTest()
		{
			FrameLoop.Reset();
			ForgetSingletons();
			Directory.CreateDirectory(DataFolder);
			// Points the game's persistent-data folder at this test's own folder.
			Environment.SetEnvironmentVariable(Application.kPersistentDataSetting, DataFolder);
		}

		/// The canvases the game's Main object holds: "UI" (main dialogs) and "Tutorial".
		protected static Transform MakeCanvases()
		{
			var main = new GameObject("Main");
			main.AddComponent<UIBindings>();
			var ui = new GameObject("UI");
			ui.AddComponent<RectTransform>();
			ui.AddComponent<Canvas>();
			ui.AddComponent<CanvasBeacon>().Type = DialogType.Main;
			var tutorial = new GameObject("Tutorial");
			tutorial.AddComponent<Canvas>();
			tutorial.AddComponent<CanvasBeacon>().Type = DialogType.Tutorial;
			return ui.transform;
		}

		/// Runs frames paced in real time, as the host runs them (time-outs of downloads and requests
		/// count game time), until the condition holds; false if it did not within the time.
		protected static bool RunRealTime(Func<bool> done, float seconds)
		{
			// The condition is checked before every frame. The 5 ms sleep gives each step some
			// real time, and each step advances by the real time elapsed, so game timers keep pace
			// with the wall clock.
			var clock = System.Diagnostics.Stopwatch.StartNew();
			double last = 0;
			while (clock.Elapsed.TotalSeconds < seconds)
			{
				if (done())
					return true;
				System.Threading.Thread.Sleep(5);
				double now = clock.Elapsed.TotalSeconds;
				FrameLoop.Step((float)(now - last));
				last = now;
			}
			// A final check, so a condition met on the last frame still counts.
			return done();
		}

		/// Where the Game camera shows a point of the scene.
		protected static Vector2 ScreenPoint(Vector3 world)
		{
			return CameraManager.Instance.GetCamera("Game").WorldToScreenPoint(world);
		}

		/// A player's touch: fingers put on the screen and lifted, a frame each.
		protected static void Touch(params Vector2[] points)
		{
			TouchScreen.Press(points);
			FrameLoop.Step(FrameLoop.kFrameTime);
			TouchScreen.Release();
			FrameLoop.Step(FrameLoop.kFrameTime);
		}

		/// A loopback port no one listens on now: for a server started in the test.
		protected static int FreePort()
		{
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// A new run of the app starts without the game's singletons of the last run, and without its
		/// memory of a failed connection (which makes start-up skip its downloads). The last run's
		/// background jobs (a connection test under way …) end first, so none of them reports into the new run.
		protected static void ForgetSingletons()
		{
			var jobs = (JobQueue)typeof(JobQueue).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			if (jobs != null)
			{
				jobs.Initialize();
				var done = new System.Threading.ManualResetEventSlim();
				jobs.AddBackgroundJob(new DelegateJob(done.Set));
				// The wait is bounded at 10 s; if it runs out, the reset goes on anyway.
				done.Wait(TimeSpan.FromSeconds(10));
			}
			// DateTime.MinValue is "no failure remembered".
			typeof(NetworkTest).GetField("mLastFailure", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
			foreach (Type type in typeof(InitManager).Assembly.GetTypes())
			{
				// A static field whose type is its own class counts as a singleton. Readonly
				// fields and constants cannot be set, open generic types cannot take SetValue, and
				// value types cannot be null, so all of these are skipped.
				if (type.IsValueType || type.ContainsGenericParameters)
					continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral)
						field.SetValue(null, null);
				}
			}
		}

		public virtual void Dispose()
		{
			FrameLoop.Reset();
			ForgetSingletons();
			// The folder is deleted only after the singletons are gone, so nothing writes into it
			// afterwards.
			Directory.Delete(DataFolder, true);
		}
	}
}
