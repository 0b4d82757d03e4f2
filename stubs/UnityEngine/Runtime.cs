// Stand-in for the Unity engine's runtime services: Time, Debug, Application, Screen, SystemInfo, PlayerPrefs (kept in a file), Resources (JSON data under src/Resources), yield instructions, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public const float FrameTime = 1f / 30f;
		static float s_time, s_realtime;
		public static float timeScale = 1;
		public static int frameCount { get; private set; }
		public static float time { get { return s_time; } }
		/// <summary>
		/// A fixed 1/30 s times timeScale, unlike Unity, which measures the real frame time.
		/// </summary>
		public static float deltaTime { get { return FrameTime * timeScale; } }
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static float timeSinceLevelLoad { get { return s_time; } }
		/// <summary>
		/// Time moves only through this call, never with the clock.
		/// </summary>
		internal static void Advance() { frameCount++; s_time += deltaTime; s_realtime += FrameTime; }
		internal static void Reset() { frameCount = 0; s_time = s_realtime = 0; timeScale = 1; }
	}

	public static class Debug
	{
		/// <summary>Where the log goes; the player prints it, tests may read it.</summary>
		public static Action<string> onLog = Console.WriteLine;
		public static bool isDebugBuild = true;
		public static void Log(object m) { onLog(Convert.ToString(m)); }
		public static void Log(object m, Object context) { Log(m); }
		public static void LogWarning(object m) { onLog("Warning: " + m); }
		public static void LogWarning(object m, Object context) { LogWarning(m); }
		public static void LogError(object m) { onLog("Error: " + m); }
		public static void LogError(object m, Object context) { LogError(m); }
		public static void LogException(Exception e) { onLog("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0].Trim()); }
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default(Color), float duration = 0) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c = default(Color), float duration = 0) { }
		public static void Break() { }
		public static void DebugBreak() { }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum SystemLanguage { English, French, German, Italian, Spanish, Unknown }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class Application
	{
		static string s_dataPath;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool isPlaying = true;
		public static bool isEditor = false;
		public static string loadedLevelName = "";
		public static int targetFrameRate = 30;
		public static bool quitRequested;
		/// <summary>A folder of this run: PERSISTENT_DATA_PATH, or "persistent" in the working folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				// An environment variable or a folder in the working folder, unlike Unity's
				// per-application platform folder; the setter below has no counterpart in Unity.
				if (s_dataPath == null) s_dataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.GetFullPath("persistent");
				Directory.CreateDirectory(s_dataPath);
				return s_dataPath;
			}
			set { s_dataPath = value; PlayerPrefs.Reload(); }
		}
		public static void LoadLevel(int index) { LoadLevel("#" + index); }
		/// <summary>
		/// No level is ever loaded, and every name or index ends in this logged error.
		/// </summary>
		public static void LoadLevel(string name) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); }
		public static void LoadLevelAdditive(string name) { LoadLevel(name); }
		public static void Quit()
		{
			quitRequested = true;
			Debug.Log("Application.Quit");
			// Only sets the flag and notifies, without ending the process, unlike a Unity player,
			// which stops.
			Engine.Send(Engine.Objects.ToArray(), "OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
		}
		/// <summary>
		/// Only logs the URL.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 160;
		public static bool fullScreen = true;
		public static int sleepTimeout;
	}

	public static class SystemInfo
	{
		public static string deviceModel = "Desktop";
		public static string deviceName = "Player";
		public static DeviceType deviceType = DeviceType.Desktop;
		/// <summary>
		/// A fixed value, unlike Unity's per-device identifier.
		/// </summary>
		public static string deviceUniqueIdentifier = "00000000";
		public static int graphicsMemorySize = 1024;
		public static int systemMemorySize = 4096;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values == null)
					s_values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
				return s_values;
			}
		}
		internal static void Reload() { s_values = null; }
		/// <summary>
		/// Every change is written to the file at once, unlike Unity, which writes on Save or at
		/// quit.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }
		public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void SetInt(string key, int v) { Set(key, v.ToString()); }
		public static void SetFloat(string key, float v) { Set(key, v.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string v) { Set(key, v); }
		/// <summary>
		/// Values are kept as text, so a string that holds a number reads back through GetInt,
		/// unlike Unity, which gives the default for a key stored with another type.
		/// </summary>
		public static int GetInt(string key, int d = 0) { string v; int r; return Values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : d; }
		public static float GetFloat(string key, float d = 0) { string v; float r; return Values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : d; }
		public static string GetString(string key, string d = "") { string v; return Values.TryGetValue(key, out v) ? v : d; }
	}

	/// <summary>Loads data shipped as JSON under src/Resources (embedded in the game's assembly): "$type" names the class, the other keys fill its fields.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		static string Find(string path)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				Stream s = a.GetManifestResourceStream("Resources/" + path + ".json");
				if (s != null) using (StreamReader r = new StreamReader(s)) return r.ReadToEnd();
			}
			return null;
		}

		public static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			Object o;
			if (s_loaded.TryGetValue(path, out o)) return AsType(o, type);
			string json = Find(path);
			if (json == null) return null;
			using (JsonDocument doc = Parse(json))
			{
				JsonElement typeName;
				// data without a class of its own is a text asset, as a .json file is in the engine
				if (type == typeof(TextAsset) || !doc.RootElement.TryGetProperty("$type", out typeName)) o = new TextAsset { text = json };
				else if (typeName.GetString() == "GameObject") o = Prefab(doc.RootElement, null, null);
				else o = (Object)Fill(FindType(typeName.GetString()), doc.RootElement);
			}
			o.name = Path.GetFileName(path);
			s_loaded[path] = o;
			return AsType(o, type);
		}

		/// <summary>A prefab loaded as one of its components, as the engine does for a Transform field.</summary>
		static Object AsType(Object o, Type type)
		{
			return o is GameObject && type != null && typeof(Component).IsAssignableFrom(type) ? ((GameObject)o).GetComponent(type) : o;
		}

		[ThreadStatic] static Transform s_prefabRoot;

		/// <summary>
		/// A prefab: an asset, not in the scene, whose scripts wake in its copies. "components" names
		/// each component with its fields (a field naming a child's path gets that child), "children"
		/// its child objects.
		/// </summary>
		static GameObject Prefab(JsonElement e, Transform parent, Transform root)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "Prefab");
			Engine.Objects.Remove(go);
			go.m_activeSelf = parent != null;
			if (parent != null) go.transform.SetParent(parent, false);
			root = root ?? go.transform;
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray()) Prefab(child, go.transform, root);
			if (e.TryGetProperty("components", out v))
				foreach (JsonProperty p in v.EnumerateObject())
				{
					Component c = go.AddComponent(FindType(p.Name));
					s_prefabRoot = root;
					FillFields(c, p.Value);
					s_prefabRoot = null;
				}
			if (parent == null) go.m_activeSelf = true;
			return go;
		}

		/// <summary>Makes a value of a type from JSON, as the engine fills serialized fields.</summary>
		public static object Fill(Type type, JsonElement e)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return e.GetString();
			if (type == typeof(bool)) return e.GetBoolean();
			if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt32());
			if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type);
			if (type.IsArray)
			{
				Array a = Array.CreateInstance(type.GetElementType(), e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Fill(type.GetElementType(), item), i++);
				return a;
			}
			if (typeof(System.Collections.IList).IsAssignableFrom(type))
			{
				System.Collections.IList l = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (JsonElement item in e.EnumerateArray()) l.Add(Fill(type.GetGenericArguments()[0], item));
				return l;
			}
			if (typeof(Object).IsAssignableFrom(type) && e.ValueKind == JsonValueKind.String)
			{
				if (s_prefabRoot == null || !(typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))) return Load(e.GetString(), type);
				Transform t = e.GetString() == "" ? s_prefabRoot : s_prefabRoot.Find(e.GetString());
				return t == null ? null : type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
			}
			return FillFields(Activator.CreateInstance(type), e);
		}

		internal static object FillFields(object o, JsonElement e)
		{
			foreach (JsonProperty p in e.EnumerateObject())
			{
				FieldInfo f = o.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) f.SetValue(o, Fill(f.FieldType, p.Value));
			}
			return o;
		}

		internal static JsonDocument Parse(string json) { return JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }); }

		public static Object[] FindObjectsOfTypeAll(Type t) { return Object.Find(t, true); }
		public static void UnloadUnusedAssets() { }
		internal static void Unload() { s_loaded.Clear(); }
	}

	public class TextAsset : Object { public string text; }

	/// <summary>Fills an object's fields from JSON, as the engine's serializer does.</summary>
	public static class JsonUtility
	{
		public static void FromJsonOverwrite(string json, object target) { using (JsonDocument doc = Resources.Parse(json)) Resources.FillFields(target, doc.RootElement); }
		public static T FromJson<T>(string json) { using (JsonDocument doc = Resources.Parse(json)) return (T)Resources.Fill(typeof(T), doc.RootElement); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds, m_until;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>No network here: a request ends at once with an error, but for the picture of someone the Facebook stand-in knows, which is a blank texture.</summary>
	public class WWW : IDisposable
	{
		public string url;
		public WWW(string url) { this.url = url; }
		public WWW(string url, WWWForm form) : this(url) { }
		public bool isDone { get { return true; } }
		public string error
		{
			get
			{
				System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(url, "graph\\.facebook\\.com/([^/]+)/picture$");
				return m.Success && global::Facebook.HasPicture(m.Groups[1].Value) ? null : "no network";
			}
		}
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }
		public Texture2D texture { get { return new Texture2D(1, 1); } }
		public void Dispose() { }
	}
	public class WWWForm { public void AddField(string k, string v) { } }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	/// <summary>
	/// The types given are discarded, so nothing can read them back from the attribute.
	/// </summary>
	public class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type u) { } }
	public class ContextMenu : Attribute { public ContextMenu(string name) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
}
