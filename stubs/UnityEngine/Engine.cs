// Stand-in for the Unity engine's player loop: calls the scripts' messages by name, runs coroutines and Invoke, destroys at the end of a frame, clones for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		/// <summary>Destroys every object and restarts the clock: a new run of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Objects.ToArray()) DestroyNow(go);
			Objects.Clear();
			s_pendingDestroy.Clear();
			Time.Reset();
			Resources.Unload();
		}

		static MethodInfo Method(Type t, string name)
		{
			string key = t.FullName + ":" + name;
			MethodInfo m;
			if (!s_methods.TryGetValue(key, out m))
			{
				for (Type s = t; s != null && m == null; s = s.BaseType)
					foreach (MethodInfo c in s.GetMethods(Flags | BindingFlags.DeclaredOnly))
						if (c.Name == name && c.GetParameters().Length <= 1 && !c.IsGenericMethod) { m = c; break; }
				s_methods[key] = m;
			}
			return m;
		}

		/// <summary>Calls a message on a script as the engine does; an exception is logged and the frame goes on.</summary>
		internal static bool Call(Component c, string name, object value = null)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result, name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		static bool Live(Behaviour b) { return !b.m_destroyed && b.enabled && b.gameObject != null && b.gameObject.activeInHierarchy; }

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
			if (Live(mb)) Call(mb, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.GetComponentsInChildren(typeof(MonoBehaviour), true))
			{
				MonoBehaviour mb = (MonoBehaviour)c;
				if (nowActive && mb.gameObject.activeInHierarchy) Wake(mb);
				else if (!nowActive && mb.m_awoken && mb.enabled)
				{
					Call(mb, "OnDisable");
					mb.m_coroutines.Clear();
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null) return;
			if (value) Wake(mb);
			else if (mb.m_awoken) Call(mb, "OnDisable");
		}

		internal static void Send(IEnumerable<GameObject> targets, string method, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour && !c.m_destroyed) received |= Call(c, method, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { m_owner = owner, m_name = name };
			c.m_stack.Push(routine);
			owner.m_coroutines.Add(c);
			Advance(c);
			return c;
		}

		static bool Waiting(Coroutine c, bool endOfFrame)
		{
			object w = c.m_wait;
			if (w is WaitForSeconds) return Time.time < ((WaitForSeconds)w).m_until;
			if (w is WaitForEndOfFrame) return !endOfFrame;
			if (w is Coroutine) return !((Coroutine)w).m_done;
			if (w is WWW) return !((WWW)w).isDone;
			return false;
		}

		static void Advance(Coroutine c)
		{
			c.m_wait = null;
			while (!c.m_done && c.m_stack.Count > 0)
			{
				IEnumerator e = c.m_stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.m_done = true; break; }
				if (!more) { c.m_stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { c.m_stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) ((WaitForSeconds)y).m_until = Time.time + ((WaitForSeconds)y).m_seconds;
				c.m_wait = y;
				return;
			}
			c.m_done = true;
		}

		static void RunCoroutines(MonoBehaviour mb, bool endOfFrame)
		{
			foreach (Coroutine c in mb.m_coroutines.ToArray())
				if (!c.m_done && !Waiting(c, endOfFrame) && (!endOfFrame || c.m_wait is WaitForEndOfFrame)) Advance(c);
			mb.m_coroutines.RemoveAll(c => c.m_done);
		}

		static void RunInvokes(MonoBehaviour mb)
		{
			foreach (KeyValuePair<string, float> i in mb.m_invokes.ToArray())
				if (i.Value <= Time.time && mb.m_invokes.Remove(i)) Call(mb, i.Key);
		}

		static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in Objects.ToArray())
				foreach (Component c in go.m_components)
					if (c is MonoBehaviour) all.Add((MonoBehaviour)c);
			return all;
		}

		/// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame, destroys.</summary>
		public static void Step()
		{
			Time.Advance();
			foreach (MonoBehaviour mb in Scripts())
				if (Live(mb) && mb.m_awoken && !mb.m_started) { mb.m_started = true; Call(mb, "Start"); }
			// FixedUpdate runs exactly once per Step here, just before Update and on the same
			// clock. Unity runs it on its own fixed timestep, so it may run zero, one or several
			// times in a single frame.
			foreach (string message in new[] { "FixedUpdate", "Update", null, "LateUpdate" })
				foreach (MonoBehaviour mb in Scripts())
				{
					if (!Live(mb) || !mb.m_started) continue;
					if (message != null) Call(mb, message);
					else { RunInvokes(mb); RunCoroutines(mb, false); }
				}
			foreach (MonoBehaviour mb in Scripts()) if (Live(mb)) RunCoroutines(mb, true);
			foreach (KeyValuePair<Object, float> d in s_pendingDestroy.ToArray())
				if (d.Value <= Time.time) { s_pendingDestroy.Remove(d); DestroyNow(d.Key); }
		}

		internal static void ScheduleDestroy(Object o, float delay) { s_pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

		internal static void DestroyNow(Object o)
		{
			if (o.m_destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.m_components.ToArray()) DestroyNow(c);
				go.m_destroyed = true;
				go.transform.parent = null;
				Objects.Remove(go);
				return;
			}
			MonoBehaviour mb = o as MonoBehaviour;
			if (mb != null && mb.m_awoken)
			{
				if (Live(mb)) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
				mb.m_coroutines.Clear();
			}
			o.m_destroyed = true;
		}

		/// <summary>Instantiate: copies the object, its children and their components' fields; references inside the copy point into the copy.</summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!(original is GameObject) && !(original is Component))
			{
				Object copy = (Object)CopyFields(original, new Dictionary<Object, Object>(), false);
				copy.m_destroyed = false;
				return copy;
			}
			GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component) CopyFields(pair.Key, map, true, pair.Value);
			clone.name = source.name + "(Clone)";
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			foreach (Component c in clone.GetComponentsInChildren(typeof(MonoBehaviour), true))
				if (c.gameObject.activeInHierarchy) Wake((MonoBehaviour)c);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name);
			clone.m_activeSelf = source.m_activeSelf;
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[source] = clone;
			map[source.transform] = clone.transform;
			foreach (Component c in source.m_components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				clone.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform)
			{
				Transform t = CloneTree(child.gameObject, map).transform;
				t.SetParent(clone.transform, false);
			}
			return clone;
		}

		static readonly HashSet<string> s_engineFields = new HashSet<string> { "m_gameObject", "m_coroutines", "m_invokes", "m_awoken", "m_started", "m_parent", "m_children" };

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null) && map.ContainsKey(o)) return map[o];
			if (value is Array && !(value.GetType().GetElementType().IsPrimitive))
			{
				Array a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList l = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) l.Add(Remap(item, map));
				return l;
			}
			return value;
		}

		static object CopyFields(object source, Dictionary<Object, Object> map, bool skipEngine, object target = null)
		{
			Type t = source.GetType();
			if (target == null) target = Activator.CreateInstance(t);
			// Every instance field that is not readonly is copied here, including private fields
			// without SerializeField, which Unity's Instantiate leaves at their defaults. Remap
			// hands the copy the very same instance for any field holding a plain class object,
			// where Unity gives the clone its own copy of a serialized class field.
			for (Type s = t; s != null && s != typeof(object); s = s.BaseType)
				foreach (FieldInfo f in s.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!(skipEngine && s_engineFields.Contains(f.Name)) && !f.IsInitOnly)
						f.SetValue(target, Remap(f.GetValue(source), map));
			return target;
		}
	}
}
