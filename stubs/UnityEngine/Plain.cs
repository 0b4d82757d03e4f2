// Plain stand-ins for the Unity engine's rendering, physics, audio, animation, particles, lights, input and immediate-mode GUI: they hold what is set on them and simulate or draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader in this stub, unlike Unity, which gives null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		/// <summary>
		/// The ID is the name's string hash, so two names can share one ID, unlike Unity, which
		/// gives each property name its own ID.
		/// </summary>
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}
	public class Texture : Object { public int width, height; public FilterMode filterMode; public TextureWrapMode wrapMode; }
	public class Texture2D : Texture
	{
		public Texture2D(int w, int h) { width = w; height = h; }
		/// <summary>
		/// Any non-empty data counts as loaded and nothing is decoded, so width and height stay as
		/// they were, unlike Unity, which decodes the image, resizes the texture and gives false on
		/// bad data.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public void Apply() { }
	}
	public class RenderTexture : Texture { }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public Material(Shader s) { shader = s; }
		public Material(Material m) { shader = m.shader; renderQueue = m.renderQueue; foreach (var p in m.m_props) m_props[p.Key] = p.Value; }
		public Material() { }
		public Material(string shaderSource) { shader = new Shader { name = shaderSource }; }
		public void SetTextureScale(string n, Vector2 s) { m_props[n + "_Scale"] = s; }
		public Vector2 GetTextureScale(string n) { return Get(n + "_Scale", Vector2.one); }
		/// <summary>
		/// Always succeeds and renders nothing.
		/// </summary>
		public bool SetPass(int pass) { return true; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		/// <summary>
		/// A field of its own, so SetTextureScale("_MainTex", …) does not change it, unlike Unity,
		/// where both are the same value.
		/// </summary>
		public Vector2 mainTextureScale = Vector2.one;
		T Get<T>(string n, T d) { object v; return m_props.TryGetValue(n, out v) ? (T)v : d; }
		public void SetColor(string n, Color c) { m_props[n] = c; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetFloat(string n, float f) { m_props[n] = f; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetTexture(string n, Texture t) { m_props[n] = t; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetTextureOffset(string n, Vector2 o) { m_props[n + "_ST"] = o; }
		public Vector2 GetTextureOffset(string n) { return Get(n + "_ST", Vector2.zero); }
		/// <summary>
		/// Always true, unlike Unity, which gives false for a property the shader lacks.
		/// </summary>
		public bool HasProperty(string n) { return true; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) return;
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>
		/// Leaves normals as they are, unlike Unity, which computes them from the triangles.
		/// </summary>
		public void RecalculateNormals() { }
		/// <summary>
		/// Keeps normals and bounds, unlike Unity, which clears all vertex data.
		/// </summary>
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material[] sharedMaterials = new Material[0];
		public bool castShadows, receiveShadows;
		public int sortingOrder;
		/// <summary>
		/// Enabled and active is enough here, unlike Unity, where a renderer is visible only while
		/// some camera renders it.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material material
		{
			// Hands back the shared material itself, or a new empty one when none is set, unlike
			// Unity, which makes this renderer its own copy on first access.
			get { if (sharedMaterial == null) sharedMaterial = new Material(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		/// <summary>
		/// The same array is read and written, unlike Unity, which returns copies.
		/// </summary>
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		/// <summary>
		/// A box at the object's position sized by its scale, unlike Unity, which bounds the
		/// rendered geometry.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; public bool updateWhenOffscreen; }
	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public bool useWorldSpace = true;
		public void SetVertexCount(int n) { Array.Resize(ref positions, n); }
		public void SetPosition(int i, Vector3 p) { positions[i] = p; }
		/// <summary>
		/// Width and colors are ignored here.
		/// </summary>
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
		public Rect rect = new Rect(0, 0, 1, 1);
		public static Camera main { get { return Array.Find(allCameras, c => c.CompareTag("MainCamera")); } }
		/// <summary>
		/// Always the main camera, unlike Unity, which gives the camera now rendering, or null
		/// outside rendering.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
		/// <summary>
		/// Uses the whole screen and ignores rect, unlike Unity, which uses the camera's own
		/// viewport.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z), w = h * aspect;
			return transform.TransformPoint(new Vector3((v.x * 2 - 1) * w, (v.y * 2 - 1) * h, v.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p);
			float h = HalfHeight(l.z), w = h * aspect;
			return new Vector3((l.x / w + 1) / 2, (l.y / h + 1) / 2, l.z);
		}
		/// <summary>
		/// Divides by the full screen size and ignores rect, unlike Unity, which maps through the
		/// camera's pixel rect.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		/// <summary>
		/// The ray points from the camera's position, so in orthographic mode it fans out, unlike
		/// Unity, which gives rays parallel to the view direction.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 s) { Vector3 p = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)); return new Ray(p, (p - transform.position).normalized); }
		public void Render() { }
	}
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 o, Vector3 d) { origin = o; direction = d; }
		public Vector3 GetPoint(float d) { return origin + direction * d; }
	}

	public class Light : Behaviour { public Color color = Color.white; public float intensity = 1, range = 10; }
	public class LensFlare : Behaviour { public float brightness = 1; public Color color = Color.white; }
	public class GUILayer : Behaviour { }

	public class AudioClip : Object { public float length; }
	public class AudioListener : Behaviour { public static float volume = 1; public static bool pause; }
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, time, minDistance = 1, maxDistance = 500, panLevel = 1, dopplerLevel = 1, spread;
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume, bypassEffects;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying { get; private set; }
		/// <summary>What this source was last asked to play, for a reader of the stand-in; no sound is made.</summary>
		public AudioClip lastPlayed;
		/// <summary>
		/// isPlaying never turns false when the clip ends, unlike Unity, which turns it false at
		/// the end of a clip that does not loop.
		/// </summary>
		public void Play() { isPlaying = clip != null; lastPlayed = clip; }
		/// <summary>
		/// The delay is ignored.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip c, float volumeScale = 1) { lastPlayed = c; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		/// <summary>
		/// Creates no object and plays nothing, unlike Unity, which spawns a temporary source.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip c, Vector3 p, float volume = 1) { }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum QueueMode { CompleteOthers, PlayNow }
	public enum PlayMode { StopSameLayer, StopAll }
	public enum AnimationBlendMode { Blend, Additive }
	public class AnimationState : TrackedReference
	{
		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float time, speed = 1, weight, length = 1;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
	}
	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference r) { return !ReferenceEquals(r, null); }
	}
	public class AnimationClip : Object { public float length = 1; public WrapMode wrapMode; }
	/// <summary>Holds named states and which one plays; no pose is computed.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;
		public bool playAutomatically = true;
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				// An unknown name makes a new state, unlike Unity, which gives null, so Play with
				// any name returns true.
				if (!m_states.TryGetValue(name, out s)) m_states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public IEnumerator GetEnumerator() { return m_states.Values.GetEnumerator(); }
		public bool isPlaying { get { foreach (AnimationState s in m_states.Values) if (s.enabled) return true; return false; } }
		public bool IsPlaying(string name) { return m_states.ContainsKey(name) && m_states[name].enabled; }
		public bool Play() { return clip != null && Play(clip.name); }
		/// <summary>
		/// Stops every state whatever its layer, unlike Unity's default, which stops only the same
		/// layer.
		/// </summary>
		public bool Play(string name) { Stop(); this[name].enabled = true; this[name].time = 0; this[name].weight = 1; return true; }
		public bool Play(string name, PlayMode mode) { return Play(name); }
		/// <summary>
		/// Switches at once, and the fade time is ignored.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fade) { Play(name); }
		public void CrossFade(string name, float fade, PlayMode mode) { Play(name); }
		/// <summary>
		/// While another state plays, the named one is returned but never started later, unlike
		/// Unity, which plays a queued copy once the others finish.
		/// </summary>
		public AnimationState PlayQueued(string name, QueueMode mode = QueueMode.CompleteOthers) { if (!isPlaying || mode == QueueMode.PlayNow) Play(name); return this[name]; }
		/// <summary>
		/// The weight is set at once, and the fade time is ignored.
		/// </summary>
		public void Blend(string name, float weight = 1, float fade = 0.3f) { this[name].enabled = true; this[name].weight = weight; }
		public void Stop() { foreach (AnimationState s in m_states.Values) s.enabled = false; }
		public void Stop(string name) { this[name].enabled = false; }
		public void Sample() { }
		public void Rewind() { foreach (AnimationState s in m_states.Values) s.time = 0; }
		public void AddClip(AnimationClip c, string name) { this[name].clip = c; this[name].length = c.length; }
		public AnimationClip GetClip(string name) { return this[name].clip; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true;
		public Vector3 rndVelocity, localVelocity, worldVelocity;
		public float minEmission, maxEmission, minSize, maxSize, minEnergy, maxEnergy;
		public int particleCount { get; private set; }
		/// <summary>
		/// Adds exactly one particle, and particles never expire, unlike Unity, which emits a
		/// number drawn from the emission range.
		/// </summary>
		public void Emit() { particleCount++; }
		public void Emit(int count) { particleCount += count; }
		public void ClearParticles() { particleCount = 0; }
	}
	public class ParticleAnimator : Component { public bool autodestruct; }
	public class ParticleRenderer : Renderer { }

	public class PhysicMaterial : Object { public float bounciness, dynamicFriction, staticFriction; }
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial material, sharedMaterial;
		/// <summary>
		/// Only this object is searched, unlike Unity, which also finds a rigidbody on a parent.
		/// </summary>
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
	public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
	public class CapsuleCollider : Collider { public Vector3 center; public float radius = 0.5f, height = 2; public int direction = 1; }
	public class MeshCollider : Collider { public Mesh sharedMesh; }
	public struct ContactPoint { public Vector3 point, normal; public Collider thisCollider, otherCollider; }
	public class Collision
	{
		public ContactPoint[] contacts = new ContactPoint[0];
		public Collider collider;
		public Vector3 relativeVelocity;
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}
	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool isKinematic, useGravity = true, detectCollisions = true, freezeRotation;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// With no simulation step, Force and Acceleration change nothing here, unlike Unity, which
		/// applies them over the physics step; Impulse divides by mass.
		/// </summary>
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) { if (mode == ForceMode.VelocityChange) velocity += f; else if (mode == ForceMode.Impulse) velocity += f / mass; }
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { }
		/// <summary>
		/// Turns about the transform's position, unlike Unity, which turns about the centre of
		/// mass.
		/// </summary>
		public Vector3 GetPointVelocity(Vector3 p) { return velocity + Vector3.Cross(angularVelocity, p - transform.position); }
		/// <summary>
		/// Moves at once, unlike Unity, which moves the body during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion q) { transform.rotation = q; }
		public void WakeUp() { }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
	}
	public class Joint : Component { public Rigidbody connectedBody; public Vector3 anchor, connectedAnchor, axis; }
	public class SpringJoint : Joint { public float spring, damper, minDistance, maxDistance; }
	public enum ConfigurableJointMotion { Locked, Limited, Free }
	public struct SoftJointLimit { public float limit, bounciness, spring, damper; }
	public class ConfigurableJoint : Joint
	{
		public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
		public SoftJointLimit linearLimit;
	}
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}
	/// <summary>No physics world: casts hit nothing, overlaps find nothing.</summary>
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int mask = -1) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int mask = -1) { hit = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = Mathf.Infinity, int mask = -1) { hit = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int mask = -1) { return new RaycastHit[0]; }
		public static bool Linecast(Vector3 a, Vector3 b, int mask = -1) { return false; }
		public static bool Linecast(Vector3 a, Vector3 b, out RaycastHit hit, int mask = -1) { hit = new RaycastHit(); return false; }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int mask = -1) { hit = new RaycastHit(); return false; }
		public static Collider[] OverlapSphere(Vector3 p, float r, int mask = -1) { return new Collider[0]; }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
		public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public int fingerId, tapCount; public Vector2 position, deltaPosition; public float deltaTime; public TouchPhase phase; }
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift = 304, LeftControl = 306, Menu = 319, Mouse0 = 323, Mouse1 }
	/// <summary>No input device: nothing is pressed or touched.</summary>
	public static class Input
	{
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static bool multiTouchEnabled = true;
		public static Touch GetTouch(int i) { return touches[i]; }
		public static bool GetKey(KeyCode k) { return false; }
		public static bool GetKeyDown(KeyCode k) { return false; }
		public static bool GetKeyUp(KeyCode k) { return false; }
		public static bool GetKey(string k) { return false; }
		public static bool GetKeyDown(string k) { return false; }
		public static bool GetButton(string b) { return false; }
		public static bool GetButtonDown(string b) { return false; }
		public static bool GetMouseButton(int b) { return false; }
		public static bool GetMouseButtonDown(int b) { return false; }
		public static bool GetMouseButtonUp(int b) { return false; }
		public static float GetAxis(string a) { return 0; }
	}

	public static class GL
	{
		public const int LINES = 1, TRIANGLES = 4, QUADS = 7;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
	}
	public class GUIStyleState { public Color textColor = Color.white; public Texture2D background; }
	public class RectOffset { public int left, right, top, bottom; public RectOffset() { } public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; } }
	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public RectOffset margin = new RectOffset(), padding = new RectOffset();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; normal = other.normal; hover = other.hover; active = other.active; margin = other.margin; padding = other.padding; }
	}
	public class GUISkin : Object { public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), scrollView = new GUIStyle(); }
	public class GUIContent { public string text; public GUIContent(string t) { text = t; } }
	public class GUILayoutOption { }
	/// <summary>The immediate-mode GUI draws nothing; a button is never pressed.</summary>
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static void Label(Rect r, string text) { }
		public static void Label(Rect r, string text, GUIStyle s) { }
		public static void Box(Rect r, string text) { }
		public static bool Button(Rect r, string text) { return false; }
		public static bool Button(Rect r, string text, GUIStyle s) { return false; }
		public static void DrawTexture(Rect r, Texture t) { }
		public static bool Toggle(Rect r, bool v, string text) { return v; }
		public static float HorizontalSlider(Rect r, float v, float min, float max) { return v; }
	}
	public static class GUILayout
	{
		public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
		public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
		public static void Label(string text, params GUILayoutOption[] o) { }
		public static void Label(string text, GUIStyle s, params GUILayoutOption[] o) { }
		public static bool Button(string text, params GUILayoutOption[] o) { return false; }
		public static bool Button(string text, GUIStyle s, params GUILayoutOption[] o) { return false; }
		public static Vector2 BeginScrollView(Vector2 p, GUIStyle h, GUIStyle v, params GUILayoutOption[] o) { return p; }
		public static Vector2 BeginScrollView(Vector2 p, bool alwaysH, bool alwaysV, GUIStyle h, GUIStyle v, params GUILayoutOption[] o) { return p; }
		public static bool Toggle(bool v, string text, GUIStyle s, params GUILayoutOption[] o) { return v; }
		public static bool Toggle(bool v, string text, params GUILayoutOption[] o) { return v; }
		public static float HorizontalSlider(float v, float min, float max, params GUILayoutOption[] o) { return v; }
		public static void BeginArea(Rect r) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 p, params GUILayoutOption[] o) { return p; }
		public static void EndScrollView() { }
		public static void BeginHorizontal(params GUILayoutOption[] o) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] o) { }
		public static void EndVertical() { }
		public static void Space(float s) { }
		public static void FlexibleSpace() { }
	}
	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawRay(Vector3 a, Vector3 d) { }
		public static void DrawCube(Vector3 c, Vector3 s) { }
		public static void DrawWireCube(Vector3 c, Vector3 s) { }
		public static void DrawSphere(Vector3 c, float r) { }
		public static void DrawWireSphere(Vector3 c, float r) { }
		public static void DrawIcon(Vector3 c, string name) { }
		public static void DrawIcon(Vector3 c, string name, bool allowScaling) { }
	}
}
