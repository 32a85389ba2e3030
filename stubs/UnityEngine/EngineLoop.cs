// Stand-in of the Unity engine: the frame loop, coroutines, the main-thread queue and
// UnitySendMessage. Not Unity API: the small part its host (player/) calls to run a scene.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public const float FrameSeconds = 1f / 30f;
		private static readonly ConcurrentQueue<Action> s_MainThread = new ConcurrentQueue<Action>();
		private static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> s_Coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

		/// <summary>Runs the action on the main thread at the start of the next frame; callable from any thread.</summary>
		public static void Post(Action action)
		{
			s_MainThread.Enqueue(action);
		}

		/// <summary>What a native plugin calls to reach a script: delivered in the next frame.</summary>
		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			Post(() =>
			{
				GameObject target = GameObject.Find(objectName);
				if (target != null)
				{
					target.SendMessage(methodName, message);
				}
			});
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (Guard(() => routine.MoveNext()))
			{
				s_Coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine));
			}
		}

		/// <summary>An exception in one script is logged and the frame goes on, as in Unity.</summary>
		internal static bool Guard(Func<bool> call)
		{
			try
			{
				return call();
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Console.Error.WriteLine("Exception: " + inner);
				return false;
			}
		}

		internal static void Guard(Action call)
		{
			Guard(() => { call(); return true; });
		}

		/// <summary>One frame: queued calls, Start for new scripts, Update, engine components, coroutines.</summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			while (s_MainThread.TryDequeue(out Action action))
			{
				Guard(action);
			}
			Component[] components = GameObject.AllActive().SelectMany(go => go.Components()).ToArray();
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
			{
				if (behaviour.IsLive && !behaviour.m_Started)
				{
					behaviour.m_Started = true;
					behaviour.Call("Start");
				}
			}
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
			{
				if (behaviour.IsLive && behaviour.m_Started)
				{
					behaviour.Call("Update");
				}
			}
			foreach (Behaviour behaviour in components.OfType<Behaviour>())
			{
				if (!behaviour.m_Destroyed && behaviour.gameObject.activeInHierarchy)
				{
					behaviour.Tick(deltaTime);
				}
			}
			foreach (KeyValuePair<MonoBehaviour, IEnumerator> coroutine in s_Coroutines.ToArray())
			{
				if (!coroutine.Key.IsLive || !Guard(() => coroutine.Value.MoveNext()))
				{
					s_Coroutines.Remove(coroutine);
				}
			}
		}

		/// <summary>Runs frames in real time, about 30 a second, for the given seconds.</summary>
		public static void Run(float seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			do
			{
				Thread.Sleep(TimeSpan.FromSeconds(FrameSeconds));
				double now = clock.Elapsed.TotalSeconds;
				Frame((float)(now - last));
				last = now;
			}
			while (last < seconds);
		}

		/// <summary>Destroys every object and forgets queued work, so that a new scene can be loaded.</summary>
		public static void Reset()
		{
			GameObject[] all;
			lock (Object.s_Sync)
			{
				all = GameObject.s_All.ToArray();
			}
			foreach (GameObject go in all)
			{
				go.MarkDestroyed();
			}
			s_Coroutines.Clear();
			s_MainThread.Clear();
			Time.time = 0f;
		}
	}
}
