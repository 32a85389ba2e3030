// Stand-in of the Unity engine (UnityEngine): objects, components, the hierarchy and activation,
// with Unity's semantics as far as the project's scripts rely on them. Written for this project;
// the frame loop the host drives is in EngineLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal static readonly object s_Sync = new object();

		public string name;
		[NonSerialized] internal bool m_Destroyed;

		/// <summary>
		/// Only the bool conversion is defined here, with no == overload. Comparing a destroyed
		/// object with null is therefore a plain reference test and gives false, unlike Unity,
		/// where it gives true.
		/// </summary>
		public static implicit operator bool(Object o)
		{
			return o is not null && !o.m_Destroyed;
		}

		/// <summary>Clones a GameObject tree; fields pointing inside the original point inside the clone.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = source.CloneTree(map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component component)
				{
					((Component)pair.Value).CopyFields(component, map);
				}
			}
			clone.OnActivated();
			return (T)(Object)clone;
		}

		/// <summary>
		/// Only GameObjects are destroyed here; a component passed in is ignored, unlike Unity,
		/// which removes it. The object is also marked and detached at once, with no OnDisable or
		/// OnDestroy, whereas Unity waits for the end of the frame and calls both.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null || go.m_Destroyed)
			{
				return;
			}
			go.MarkDestroyed();
			go.transform.SetParent(null, false);
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_All = new List<GameObject>();
		internal readonly List<Component> m_Components = new List<Component>();
		private bool m_ActiveSelf = true;
		public string tag = "Untagged";
		public readonly Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = new RectTransform();
			Attach(transform);
			lock (s_Sync)
			{
				s_All.Add(this);
			}
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.parent;
				return m_ActiveSelf && !m_Destroyed && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		private void Attach(Component component)
		{
			component.m_GameObject = this;
			lock (s_Sync)
			{
				m_Components.Add(component);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component component = AttachNew(type);
			if (activeInHierarchy && component is MonoBehaviour behaviour)
			{
				behaviour.Activate();
			}
			return component;
		}

		internal Component[] Components()
		{
			lock (s_Sync)
			{
				return m_Components.ToArray();
			}
		}

		public T GetComponent<T>()
		{
			return Components().OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		private void CollectInChildren<T>(List<T> found)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			found.AddRange(Components().OfType<T>());
			foreach (Transform child in transform)
			{
				child.gameObject.CollectInChildren(found);
			}
		}

		/// <summary>
		/// Deactivating calls no OnDisable here, unlike Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			if (!wasActive && activeInHierarchy)
			{
				OnActivated();
			}
		}

		/// <summary>Awake (first time) and OnEnable for every newly active object of the tree.</summary>
		internal void OnActivated()
		{
			if (!m_ActiveSelf)
			{
				return;
			}
			foreach (MonoBehaviour behaviour in Components().OfType<MonoBehaviour>())
			{
				behaviour.Activate();
			}
			foreach (Transform child in transform)
			{
				child.gameObject.OnActivated();
			}
		}

		public void SendMessage(string methodName, object value)
		{
			foreach (MonoBehaviour behaviour in Components().OfType<MonoBehaviour>())
			{
				behaviour.Call(methodName, value);
			}
		}

		/// <summary>
		/// Only the plain name is matched; Unity also reads a name containing / as a path.
		/// </summary>
		public static GameObject Find(string name)
		{
			return AllActive().FirstOrDefault(go => go.name == name);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return AllActive().Where(go => go.tag == tag).ToArray();
		}

		internal static GameObject[] AllActive()
		{
			GameObject[] all;
			lock (s_Sync)
			{
				all = s_All.ToArray();
			}
			return all.Where(go => go.activeInHierarchy).ToArray();
		}

		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(name);
			clone.m_ActiveSelf = m_ActiveSelf;
			clone.tag = tag;
			map[this] = clone;
			foreach (Component component in Components())
			{
				map[component] = component is Transform ? clone.transform : clone.AttachNew(component.GetType());
			}
			foreach (Transform child in transform)
			{
				child.gameObject.CloneTree(map).transform.SetParent(clone.transform, false);
			}
			return clone;
		}

		/// <summary>Adds a new component of the type without waking it.</summary>
		private Component AttachNew(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			Attach(component);
			return component;
		}

		internal void MarkDestroyed()
		{
			m_Destroyed = true;
			lock (s_Sync)
			{
				s_All.Remove(this);
			}
			foreach (Component component in Components())
			{
				component.m_Destroyed = true;
			}
			foreach (Transform child in transform)
			{
				child.gameObject.MarkDestroyed();
			}
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		/// <summary>Per-frame work of engine components (Animator, Graphic), after the scripts' Update.</summary>
		internal virtual void Tick(float deltaTime)
		{
		}

		/// <summary>Copies what Unity serializes: engine state, and the scripts' public fields.</summary>
		internal void CopyFields(Component source, Dictionary<Object, Object> map)
		{
			for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
			{
				bool engine = type.Assembly == typeof(Component).Assembly;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((field.Attributes & FieldAttributes.NotSerialized) != 0 || field.IsInitOnly || !(engine || field.IsPublic))
					{
						continue;
					}
					object value = field.GetValue(source);
					if (value is Object reference && map.TryGetValue(reference, out Object inner))
					{
						value = inner;
					}
					field.SetValue(this, value);
				}
			}
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		[NonSerialized] private bool m_Awoken;
		[NonSerialized] internal bool m_Started;

		public void StartCoroutine(IEnumerator routine)
		{
			EngineLoop.StartCoroutine(this, routine);
		}

		internal bool IsLive
		{
			get { return !m_Destroyed && enabled && m_GameObject.activeInHierarchy; }
		}

		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				Call("Awake");
			}
			if (enabled)
			{
				Call("OnEnable");
			}
		}

		/// <summary>Calls a message method found by name, whatever its access; what it throws is logged.</summary>
		internal void Call(string methodName, params object[] args)
		{
			MethodInfo method;
			string key = GetType().FullName + "." + methodName + "/" + args.Length;
			lock (s_Methods)
			{
				if (!s_Methods.TryGetValue(key, out method))
				{
					for (Type type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
					{
						method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
					}
					s_Methods[key] = method;
				}
			}
			if (method != null)
			{
				EngineLoop.Guard(() => method.Invoke(this, args));
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] private Transform m_Parent;
		[NonSerialized] private readonly List<Transform> m_Children = new List<Transform>();
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			bool wasActive = gameObject.activeInHierarchy;
			lock (s_Sync)
			{
				if (m_Parent != null)
				{
					m_Parent.m_Children.Remove(this);
				}
				m_Parent = parent;
				if (parent != null)
				{
					parent.m_Children.Add(this);
				}
			}
			if (!wasActive && gameObject.activeInHierarchy)
			{
				gameObject.OnActivated();
			}
		}

		public void SetAsLastSibling()
		{
			lock (s_Sync)
			{
				if (m_Parent != null)
				{
					m_Parent.m_Children.Remove(this);
					m_Parent.m_Children.Add(this);
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			lock (s_Sync)
			{
				return m_Children.ToArray().GetEnumerator();
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
	}
}
