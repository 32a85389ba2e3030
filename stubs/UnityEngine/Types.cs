// Stand-in of the Unity engine (UnityEngine): value types, time, device and animation parts that
// the project's scripts call. The device parts print what they would do.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero
		{
			get { return new Vector2(0, 0); }
		}

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one
		{
			get { return new Vector3(1, 1, 1); }
		}
	}

	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion identity
		{
			get { return new Quaternion(); }
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			Quaternion q = new Quaternion();
			q.eulerAngles = new Vector3(x, y, z);
			return q;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black
		{
			get { return new Color(0, 0, 0, 1); }
		}

		public static Color white
		{
			get { return new Color(1, 1, 1, 1); }
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>A normal phone's density by default; the host may set it.</summary>
		public static float dpi { get; set; } = 320f;
		public static int width { get; set; } = 1080;
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		/// <summary>A network interface is always there; the IxvaRo stand-in decides about the internet.</summary>
		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full,
		Minimal,
		CancelOnInput,
		Hidden
	}

	public enum FullScreenMovieScalingMode
	{
		None,
		AspectFit,
		AspectFill,
		Fill
	}

	public static class Handheld
	{
		/// <summary>A movie can't be shown here: prints the file it would play.</summary>
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Console.WriteLine("PlayFullScreenMovie: " + path);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine("Debug.Log: " + message);
		}
	}

	public struct Touch
	{
	}

	public static class Input
	{
		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}
	}

	public class Camera : Behaviour
	{
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class WaitForEndOfFrame
	{
	}

	/// <summary>
	/// Plays clips that the scene gives it: each a linear ramp from 0 to 1, over the clip's length,
	/// of a named float field of a component on its own GameObject.
	/// </summary>
	public class Animator : Behaviour
	{
		[NonSerialized] private readonly Dictionary<string, KeyValuePair<string, float>> m_Clips = new Dictionary<string, KeyValuePair<string, float>>();
		private string m_State;
		private float m_Time;

		public void AddClip(string stateName, string fieldName, float length)
		{
			m_Clips[stateName] = new KeyValuePair<string, float>(fieldName, length);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName;
			m_Time = normalizedTime * m_Clips[stateName].Value;
		}

		internal override void Tick(float deltaTime)
		{
			if (!enabled || m_State == null)
			{
				return;
			}
			KeyValuePair<string, float> clip = m_Clips[m_State];
			m_Time += deltaTime;
			float value = Math.Min(1f, m_Time / clip.Value);
			foreach (Component component in gameObject.Components())
			{
				FieldInfo field = component.GetType().GetField(clip.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (field != null)
				{
					field.SetValue(component, value);
				}
			}
		}
	}
}
