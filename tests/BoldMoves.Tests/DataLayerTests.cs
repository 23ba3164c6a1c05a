using System;
using System.Threading;
using Xunit;

namespace BoldMoves.Tests
{
	public class DataLayerTests : EngineTest
	{
		// S3: work queued for the main thread waits for the frame's pump, whoever queued it.
		[Fact]
		public void JobQueueHandsBackgroundWorkToTheMainThreadPump()
		{
			JobQueue.Instance.Initialize();
			int mainThread = Environment.CurrentManagedThreadId;
			int workerThread = 0, pumpedThread = 0;
			var queued = new ManualResetEventSlim();
			JobQueue.Instance.AddBackgroundJob(new DelegateJob(() =>
			{
				workerThread = Environment.CurrentManagedThreadId;
				JobQueue.Instance.AddMainThreadJob(new DelegateJob(() => pumpedThread = Environment.CurrentManagedThreadId), true);
				queued.Set();
			}));

			Assert.True(queued.Wait(5000));
			// Still 0: the main-thread job runs only when Update pumps the queue, and it runs on
			// the thread that calls Update.
			Assert.Equal(0, pumpedThread);
			JobQueue.Instance.Update();

			Assert.NotEqual(mainThread, workerThread);
			Assert.Equal(mainThread, pumpedThread);
		}

		// S3: once the server has given the time, the game's clock and day follow it, not the device's.
		[Fact]
		public void TimeKeeperFollowsTheServerClockAfterLogIn()
		{
			TimeKeeper.Initialize();
			int deviceDay = TimeKeeper.UtcDay;
			// The server's time is two days ahead of the device's. The range around 48 hours
			// allows for the time that passes between the calls.
			TimeKeeper.PlayerLogin(DateTime.UtcNow.AddDays(2));

			Assert.True(TimeKeeper.AreYouSure);
			Assert.Equal(deviceDay + 2, TimeKeeper.UtcDay);
			Assert.InRange((TimeKeeper.SafeUtcTime - DateTime.UtcNow).TotalHours, 47.9, 48.1);
		}
	}
}
