// Stand-in of the Unity engine's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems):
// the members the project's scripts call. Nothing is drawn; the host prints what is shown.
using System;

namespace UnityEngine.UI
{
	public class CanvasRenderer
	{
		private float m_Alpha = 1f;
		private float m_From;
		private float m_To;
		private float m_Duration;
		private float m_Elapsed = -1f;

		public void SetAlpha(float alpha)
		{
			m_Alpha = alpha;
		}

		public float GetAlpha()
		{
			return m_Alpha;
		}

		internal void Fade(float to, float duration)
		{
			m_From = m_Alpha;
			m_To = to;
			m_Duration = duration;
			m_Elapsed = 0f;
		}

		internal void Advance(float deltaTime)
		{
			if (m_Elapsed < 0f)
			{
				return;
			}
			m_Elapsed += deltaTime;
			float t = m_Duration > 0f ? Math.Min(1f, m_Elapsed / m_Duration) : 1f;
			m_Alpha = m_From + (m_To - m_From) * t;
			if (t >= 1f)
			{
				m_Elapsed = -1f;
			}
		}
	}

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		[NonSerialized] private CanvasRenderer m_CanvasRenderer;

		public CanvasRenderer canvasRenderer
		{
			get { return m_CanvasRenderer ??= new CanvasRenderer(); }
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.Fade(alpha, duration);
		}

		internal override void Tick(float deltaTime)
		{
			canvasRenderer.Advance(deltaTime);
		}
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class InputField : Behaviour
	{
		public string text = string.Empty;
	}

	/// <summary>Holds a position and a velocity; no physics moves the content here.</summary>
	public class ScrollRect : Behaviour
	{
		public Vector2 velocity;
		public float verticalNormalizedPosition = 1f;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}
