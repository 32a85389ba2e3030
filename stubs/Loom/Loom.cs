// Stand-in of the third-party Loom threading library (its source can't be had here): the calls
// the project's screens make, written from those callers.
using System;
using System.Threading;
using Garvavik.Threading;
using UnityEngine;

public static class Loom
{
	/// <summary>Starts a background thread; in safe mode what it throws is logged.</summary>
	public static Thread StartSingleThread(ThreadStart work, System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal, bool safeMode = true)
	{
		Thread thread = new Thread(() =>
		{
			try
			{
				work();
			}
			catch (Exception e) when (safeMode)
			{
				Console.Error.WriteLine("Loom thread exception: " + e);
			}
		});
		thread.IsBackground = true;
		thread.Priority = priority;
		thread.Start();
		return thread;
	}

	/// <summary>Runs the call on the main thread in a coming frame.</summary>
	public static void DispatchToMainThread(ThreadDispatchDelegate dispatchCall, bool waitForExecution = false, bool safeMode = true)
	{
		ManualResetEventSlim done = new ManualResetEventSlim(false);
		EngineLoop.Post(() =>
		{
			try
			{
				dispatchCall();
			}
			catch (Exception e) when (safeMode)
			{
				Console.Error.WriteLine("Loom dispatch exception: " + e);
			}
			finally
			{
				done.Set();
			}
		});
		if (waitForExecution)
		{
			done.Wait();
		}
	}

	/// <summary>Sleeps the calling worker thread.</summary>
	public static void WaitForSeconds(float seconds)
	{
		Thread.Sleep(TimeSpan.FromSeconds(seconds));
	}
}
