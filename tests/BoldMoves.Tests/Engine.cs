using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide scene, as Unity's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BoldMoves.Tests
{
	/// Gives each test an empty scene and its own persistent-data folder.
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "boldmoves-tests", Guid.NewGuid().ToString("N"));

		protected EngineTest()
		{
			FrameLoop.Reset();
			Directory.CreateDirectory(DataFolder);
			Environment.SetEnvironmentVariable(Application.kPersistentDataSetting, DataFolder);
		}

		public virtual void Dispose()
		{
			FrameLoop.Reset();
			Directory.Delete(DataFolder, true);
		}
	}
}
