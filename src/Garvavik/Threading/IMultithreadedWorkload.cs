namespace Garvavik.Threading
{	
	/// <summary>
	/// The simplest worker to behave within the persistent worker thread.
	/// </summary>
	public interface IThreadWorkerObject
	{
		/// <summary>
		/// Executes the threaded work.
		/// </summary>
		void ExecuteThreadedWork();
		
		/// <summary>
		/// Aborts the threaded work.
		/// </summary>
		void AbortThreadedWork();
	}

	/// <summary>
	/// A delegate to perform an action on the main thread of execution.
	/// </summary>
	public delegate void ThreadDispatchDelegate();
	
	/// <summary>
	/// A delegate to perform an action, with parameters, on the main thread of execution.
	/// </summary>
	public delegate void ThreadDispatchDelegateArg(object arg);
	
	/// <summary>
	/// A delegate to be invoked on main thread, this time with a workLoad of item.
	/// </summary>
	public delegate void MultithreadedWorkloadComplete<T>(T[] workLoad);
	
	/// <summary>
	/// A delegate to be invoked on main thread, this time with a workLoad of item and range information.
	/// </summary>
	public delegate void MultithreadedWorkloadPackageComplete<T>(T[] workLoad, int firstIndex, int lastIndex);
}
