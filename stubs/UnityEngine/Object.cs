// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject): not Unity, only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		string m_name;
		public HideFlags hideFlags;
		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && !Alive(this)); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		/// <summary>
		/// The runtime's identity hash code is used here, and it need not be unique, whereas Unity
		/// gives each live object its own instance ID.
		/// </summary>
		public int GetInstanceID() { return base.GetHashCode(); }

		public static void Destroy(Object o) { Destroy(o, 0); }
		public static void Destroy(Object o, float delay) { if (o) Engine.ScheduleDestroy(o, delay); }
		public static void DestroyImmediate(Object o) { if (o) Engine.DestroyNow(o); }
		/// <summary>
		/// Does nothing in this stub, so the object gets no special treatment on a scene load,
		/// unlike Unity, which keeps it alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) { }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }

		public static Object FindObjectOfType(Type t) { Object[] all = FindObjectsOfType(t); return all.Length > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type t) { return Find(t, false); }

		/// <summary>Every object of a type, as an array of that type; inactive ones too when asked.</summary>
		internal static Object[] Find(Type t, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.Objects)
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (t.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components)
					if (t.IsInstanceOfType(c) && !c.m_destroyed && (includeInactive || !(c is Behaviour) || ((Behaviour)c).enabled)) found.Add(c);
			}
			Object[] result = (Object[])Array.CreateInstance(t, found.Count);
			found.CopyTo(result);
			return result;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		/// <summary>
		/// Any string can be assigned here, unlike Unity, which throws when a tag not defined in
		/// the project's tag list is set.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.Objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		internal void Attach(Component c) { c.m_gameObject = this; c.name = name; m_components.Add(c); }

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
		}
		public void SetActiveRecursively(bool value) { SetActive(value); foreach (Transform t in transform) t.gameObject.SetActiveRecursively(value); }
		public bool CompareTag(string t) { return tag == t; }

		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t);
			Attach(c);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type t) { return m_components.Find(c => t.IsInstanceOfType(c) && !c.m_destroyed); }
		public Component GetComponent(string type) { return m_components.Find(c => c.GetType().Name == type && !c.m_destroyed); }
		public T GetComponent<T>() where T : class { Component c = GetComponent(typeof(T)); return c as T; }
		public Component[] GetComponents(Type t) { return m_components.FindAll(c => t.IsInstanceOfType(c) && !c.m_destroyed).ToArray(); }
		public T[] GetComponents<T>() where T : class { return Array.ConvertAll(GetComponents(typeof(T)), c => c as T); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			Collect(t, includeInactive, found);
			return found.ToArray();
		}
		void Collect(Type t, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents(t));
			foreach (Transform child in transform) child.gameObject.Collect(t, includeInactive, found);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => c as T); }
		public Component GetComponentInChildren(Type t) { Component[] all = GetComponentsInChildren(t); return all.Length > 0 ? all[0] : null; }
		public T GetComponentInChildren<T>() where T : class { return GetComponentInChildren(typeof(T)) as T; }

		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Engine.Send(new[] { this }, method, value, options); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			List<GameObject> all = new List<GameObject>();
			foreach (Transform t in GetComponentsInChildren<Transform>()) all.Add(t.gameObject);
			Engine.Send(all, method, value, options);
		}
		public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
		public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			List<GameObject> all = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.parent) all.Add(t.gameObject);
			Engine.Send(all, method, value, options);
		}
		public void SendMessageUpwards(string method, SendMessageOptions options) { SendMessageUpwards(method, null, options); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in Engine.Objects)
					if (root.transform.parent == null && root.name == parts[0] && root.activeInHierarchy)
					{
						Transform t = root.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Engine.Objects.Find(g => g.name == name && !g.m_destroyed && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.Objects.Find(g => g.tag == tag && !g.m_destroyed && g.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects.FindAll(g => g.tag == tag && !g.m_destroyed && g.activeInHierarchy).ToArray(); }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
		public Component GetComponent(string t) { return gameObject.GetComponent(t); }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type t) { return gameObject.GetComponents(t); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type t) { return gameObject.GetComponentInChildren(t); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return gameObject.GetComponentsInChildren(t, includeInactive); }
		public bool CompareTag(string t) { return gameObject.tag == t; }
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(method, value, options); }
		public void SendMessage(string method, SendMessageOptions options) { gameObject.SendMessage(method, null, options); }
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(method, value, options); }
		public void BroadcastMessage(string method, SendMessageOptions options) { gameObject.BroadcastMessage(method, null, options); }
		public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessageUpwards(method, value, options); }
		public void SendMessageUpwards(string method, SendMessageOptions options) { gameObject.SendMessageUpwards(method, null, options); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (gameObject != null && gameObject.activeInHierarchy) Engine.EnabledChanged(this, value);
			}
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal string m_name;
		internal MonoBehaviour m_owner;
		internal bool m_done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
		internal readonly List<KeyValuePair<string, float>> m_invokes = new List<KeyValuePair<string, float>>();
		internal bool m_awoken, m_started;

		public bool useGUILayout;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value)
		{
			// A method name that is not found leaves m null, so the next line throws in this stub,
			// whereas Unity logs an error that the coroutine couldn't be started and carries on.
			MethodInfo m = GetType().GetMethod(method, Engine.Flags);
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Engine.StartCoroutine(this, e, method);
		}
		public void StopCoroutine(string method) { foreach (Coroutine c in m_coroutines) if (c.m_name == method) c.m_done = true; }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in m_coroutines) if (c.m_stack.Contains(routine)) c.m_done = true; }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_done = true; }
		public void StopAllCoroutines() { foreach (Coroutine c in m_coroutines) c.m_done = true; }

		public void Invoke(string method, float delay) { m_invokes.Add(new KeyValuePair<string, float>(method, Time.time + delay)); }
		public void CancelInvoke() { m_invokes.Clear(); }
		public void CancelInvoke(string method) { m_invokes.RemoveAll(i => i.Key == method); }
		public bool IsInvoking(string method) { return m_invokes.Exists(i => i.Key == method); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type t) { return (ScriptableObject)Activator.CreateInstance(t); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
