// Stand-in for the Unity 4 engine (UnityEngine): only what the game's scripts and the host call, with
// Unity's meaning, and Engine, which does the engine's part for the host: loading drops the scene, and
// each frame starts new behaviours, runs Update, coroutines, animations and the physics step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	internal static float dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	internal static Vector3 cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	internal static Vector3 scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	internal static Vector3 unscale(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);
	/// <summary>
	/// Two decimals, where Unity's Vector3.ToString gives one.
	/// </summary>
	public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
}

// Rotations as quaternions; Euler angles follow Unity: rotation = Y · X · Z, each angle in 0–360.
internal struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);
	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
		a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		var u = new Vector3(q.x, q.y, q.z);
		return u * (2 * Vector3.dot(u, v)) + v * (q.w * q.w - Vector3.dot(u, u)) + Vector3.cross(u, v) * (2 * q.w);
	}
	public Quaternion inverse => new Quaternion(-x, -y, -z, w);
	static Quaternion axis(Vector3 a, float degrees) {
		float h = degrees * MathF.PI / 360, s = MathF.Sin(h);
		return new Quaternion(a.x * s, a.y * s, a.z * s, MathF.Cos(h));
	}
	public static Quaternion euler(Vector3 e) => axis(new Vector3(0, 1, 0), e.y) * axis(new Vector3(1, 0, 0), e.x) * axis(new Vector3(0, 0, 1), e.z);
	public Vector3 euler_angles {
		get {
			float m12 = 2 * (y * z - x * w), m02 = 2 * (x * z + y * w), m22 = 1 - 2 * (x * x + y * y);
			float m10 = 2 * (x * y + z * w), m11 = 1 - 2 * (x * x + z * z), m20 = 2 * (x * z - y * w), m00 = 1 - 2 * (y * y + z * z);
			float ax = MathF.Asin(Math.Clamp(-m12, -1, 1)), ay, az = 0;
			if (MathF.Abs(m12) < 0.9999f) { ay = MathF.Atan2(m02, m22); az = MathF.Atan2(m10, m11); }
			else ay = MathF.Atan2(-m20, m00);
			return normalized(new Vector3(ax, ay, az) * (180 / MathF.PI));
		}
	}
	internal static Vector3 normalized(Vector3 e) => new Vector3(angle(e.x), angle(e.y), angle(e.z));
	static float angle(float a) {
		a %= 360;
		if (a < 0) a += 360;
		return a > 359.9999f ? 0 : a;
	}
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public struct Bounds {
	public Vector3 center, size;
	internal Vector3 min => center - size * 0.5f;
	internal Vector3 max => center + size * 0.5f;
}

public struct Ray {
	public Vector3 origin, direction;
	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
}

public struct RaycastHit {
	public Collider collider;
	public Vector3 point;
}

public struct ContactPoint {
	public Vector3 point;
}

public class Collision {
	public Collider collider;
	public ContactPoint[] contacts;
	public Vector3 relativeVelocity;
}

public struct Touch {
	public TouchPhase phase;
	public Vector2 position;
}

public enum TouchPhase { Began, Moved, Ended }
public enum KeyCode { Escape }
public enum Space { World, Self }

[Flags]
public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionZ = 8, FreezeRotation = 112 }

public class HideInInspector : Attribute { }

public class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class Coroutine {
	internal MonoBehaviour owner;
	internal IEnumerator routine;
	internal string name;
	internal double wake;
	internal int frame;
	internal bool done;
}

public class Object {
	public virtual string name { get; set; }

	// Copies the object's tree with its components' field values; references inside the tree point at the copies.
	public static T Instantiate<T>(T original) where T : Object {
		var source = original is Component c ? c.gameObject : original as GameObject;
		var map = new Dictionary<Object, Object>();
		var copy = copy_tree(source, null, map);
		copy.name = source.name + "(Clone)";
		foreach (var pair in map) {
			if (!(pair.Value is MonoBehaviour behaviour)) continue;
			for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (field.GetValue(behaviour) is Object o && map.TryGetValue(o, out var mapped)) field.SetValue(behaviour, mapped);
		}
		Engine.refresh(copy.transform);
		return (T)map[original];
	}

	static GameObject copy_tree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
		var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active_self = source.active_self };
		// The root copy takes the original's local position, rotation and scale as its world
		// values, where Unity gives the clone the original's world position and rotation.
		copy.transform.copy_local(source.transform);
		map[source] = copy;
		map[source.transform] = copy.transform;
		foreach (var component in source.components.Skip(1)) map[component] = copy.add(component.copy());
		if (parent != null) copy.transform.attach(parent);
		foreach (var child in source.transform.children) copy_tree(child.gameObject, copy.transform, map);
		return copy;
	}
}

public class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool active_self = true;
	public string tag = "Untagged";
	public int layer;
	public Transform transform { get; }

	public GameObject(string name) {
		this.name = name;
		transform = (Transform)add(new Transform());
		Engine.objects.Add(this);
	}

	internal Component add(Component component) {
		component.gameObject = this;
		components.Add(component);
		Engine.register(component);
		return component;
	}

	public T AddComponent<T>() where T : Component, new() => (T)add(new T());
	public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
	public Rigidbody rigidbody => GetComponent<Rigidbody>();
	public Animation animation => GetComponent<Animation>();
	public AudioSource audio => GetComponent<AudioSource>();
	public bool activeSelf => active_self;
	public bool activeInHierarchy => active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

	public void SetActive(bool value) {
		if (active_self == value) return;
		active_self = value;
		Engine.refresh(transform);
	}

	/// <summary>
	/// A method that no behaviour has is skipped silently, where Unity's SendMessage logs an error
	/// for a message with no receiver.
	/// </summary>
	public void SendMessage(string method) {
		foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) Engine.send(behaviour, method, null);
	}

	/// <summary>
	/// Matches the whole name only; Unity also accepts a path such as a/b.
	/// </summary>
	public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
	public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public override string name { get => gameObject.name; set => gameObject.name = value; }
	public string tag { get => gameObject.tag; set => gameObject.tag = value; }
	public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	public Rigidbody rigidbody => gameObject.rigidbody;
	public Animation animation => gameObject.animation;
	public AudioSource audio => gameObject.audio;
	internal virtual Component copy() => (Component)MemberwiseClone();
}

public class Transform : Component {
	internal Transform parent_node;
	internal List<Transform> children = new List<Transform>();
	Vector3 local_position, local_scale = new Vector3(1, 1, 1);
	Quaternion local_rotation = Quaternion.identity;
	Vector3? euler_hint;

	internal void copy_local(Transform t) {
		local_position = t.local_position;
		local_scale = t.local_scale;
		local_rotation = t.local_rotation;
		euler_hint = t.euler_hint;
	}

	public Vector3 localPosition { get => local_position; set => local_position = value; }
	public Vector3 localScale { get => local_scale; set => local_scale = value; }
	public Vector3 localEulerAngles {
		get => euler_hint ?? local_rotation.euler_angles;
		set { euler_hint = Quaternion.normalized(value); local_rotation = Quaternion.euler(value); }
	}

	internal Quaternion rotation {
		get => parent_node == null ? local_rotation : parent_node.rotation * local_rotation;
		set { local_rotation = parent_node == null ? value : parent_node.rotation.inverse * value; euler_hint = null; }
	}

	internal Vector3 lossy_scale => parent_node == null ? local_scale : Vector3.scale(parent_node.lossy_scale, local_scale);

	internal Vector3 transform_point(Vector3 p) {
		var q = local_position + local_rotation * Vector3.scale(local_scale, p);
		return parent_node == null ? q : parent_node.transform_point(q);
	}

	Vector3 inverse_transform_point(Vector3 p) {
		var q = parent_node == null ? p : parent_node.inverse_transform_point(p);
		return Vector3.unscale(local_rotation.inverse * (q - local_position), local_scale);
	}

	public Vector3 position {
		get => parent_node == null ? local_position : parent_node.transform_point(local_position);
		set => local_position = parent_node == null ? value : parent_node.inverse_transform_point(value);
	}

	public Vector3 up => rotation * new Vector3(0, 1, 0);
	public Vector3 forward => rotation * new Vector3(0, 0, 1);

	// Setting the parent keeps the world position and rotation.
	public Transform parent {
		get => parent_node;
		set {
			var p = position;
			var r = rotation;
			attach(value);
			position = p;
			rotation = r;
			Engine.refresh(this);
		}
	}

	internal void attach(Transform p) {
		parent_node?.children.Remove(this);
		parent_node = p;
		p?.children.Add(this);
	}

	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];

	public void Translate(float x, float y, float z) => Translate(x, y, z, Space.Self);
	public void Translate(float x, float y, float z, Space relative_to) {
		var v = new Vector3(x, y, z);
		position = position + (relative_to == Space.World ? v : rotation * v);
	}

	// Turns +z at the target with the world's up.
	public void LookAt(Transform target) {
		var d = target.position - position;
		float length = d.magnitude;
		if (length < 1e-6f) return;
		float yaw = MathF.Atan2(d.x, d.z) * 180 / MathF.PI, pitch = -MathF.Asin(d.y / length) * 180 / MathF.PI;
		rotation = Quaternion.euler(new Vector3(pitch, yaw, 0));
	}
}

public class Behaviour : Component {
	bool enabled_ = true;
	public bool enabled { get => enabled_; set { enabled_ = value; Engine.refresh(transform); } }
	internal bool active_and_enabled => enabled_ && gameObject.activeInHierarchy;
	internal virtual void refresh() { }
}

public class MonoBehaviour : Behaviour {
	internal bool started, live;

	internal override Component copy() {
		var c = (MonoBehaviour)base.copy();
		c.started = c.live = false;
		return c;
	}

	// OnEnable when the behaviour becomes active and enabled during play; OnDisable, and its coroutines
	// stopped, when it stops being so.
	internal override void refresh() {
		if (active_and_enabled && !live && Engine.playing) {
			live = true;
			Engine.send(this, "OnEnable", null);
		} else if (!active_and_enabled && live) {
			live = false;
			foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true;
			Engine.send(this, "OnDisable", null);
		}
	}

	public Coroutine StartCoroutine(IEnumerator routine) => Engine.start_coroutine(this, routine, null);

	public Coroutine StartCoroutine(string method_name, object value) {
		var method = Engine.find(GetType(), method_name);
		var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 1 ? new[] { value } : null);
		return Engine.start_coroutine(this, routine, method_name);
	}

	public void StopCoroutine(string method_name) {
		foreach (var c in Engine.coroutines) if (c.owner == this && c.name == method_name) c.done = true;
	}

	public static void print(object message) => Console.WriteLine(message);
}

public class Rigidbody : Component {
	public Vector3 velocity;
	public bool useGravity = true;
	public bool isKinematic;
	public RigidbodyConstraints constraints;
	/// <summary>
	/// Velocity changes at once, uses deltaTime and takes the mass as 1, where Unity applies the
	/// force in its next physics step, divided by the body's mass.
	/// </summary>
	public void AddForce(float x, float y, float z) => velocity = velocity + new Vector3(x, y, z) * Time.deltaTime;
}

// A box in the world: its centre, its three axes and its half sizes along them.
internal struct WorldBox {
	public Vector3 center, x, y, z, half;
	internal float radius(Vector3 axis) => half.x * MathF.Abs(Vector3.dot(x, axis)) + half.y * MathF.Abs(Vector3.dot(y, axis)) + half.z * MathF.Abs(Vector3.dot(z, axis));
	internal Bounds bounds => new Bounds { center = center, size = new Vector3(radius(new Vector3(1, 0, 0)), radius(new Vector3(0, 1, 0)), radius(new Vector3(0, 0, 1))) * 2 };

	// Separating axes: a box with no volume touches nothing, and boxes that only meet at a face do not overlap.
	internal bool overlaps(WorldBox b) {
		if (half.x * half.y * half.z == 0 || b.half.x * b.half.y * b.half.z == 0) return false;
		var axes = new List<Vector3> { x, y, z, b.x, b.y, b.z };
		foreach (var u in new[] { x, y, z })
			foreach (var v in new[] { b.x, b.y, b.z }) {
				var c = Vector3.cross(u, v);
				if (c.magnitude > 1e-5f) axes.Add(c * (1 / c.magnitude));
			}
		var a = this;
		var t = b.center - center;
		return axes.All(axis => MathF.Abs(Vector3.dot(t, axis)) < a.radius(axis) + b.radius(axis));
	}
}

public class Collider : Component {
	public bool enabled = true;
	public bool isTrigger;
	internal virtual WorldBox box => default;
	public Bounds bounds => box.bounds;
	internal Rigidbody body {
		get {
			for (var t = transform; t != null; t = t.parent) if (t.rigidbody != null) return t.rigidbody;
			return null;
		}
	}
	internal bool live => enabled && gameObject.activeInHierarchy;
}

// A box in its object's space, turned and scaled with the object.
public class BoxCollider : Collider {
	public Vector3 center;
	public Vector3 size = new Vector3(1, 1, 1);
	internal override WorldBox box {
		get {
			var r = transform.rotation;
			var s = Vector3.scale(size, transform.lossy_scale) * 0.5f;
			return new WorldBox { center = transform.transform_point(center), x = r * new Vector3(1, 0, 0), y = r * new Vector3(0, 1, 0), z = r * new Vector3(0, 0, 1), half = new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z)) };
		}
	}
}

public class AnimationState {
	internal string clip;
	public float length = 1;
	public float speed = 1;
	public float time;
}

// One clip plays at a time; its time advances by deltaTime × speed and it ends past its length or below 0.
public class Animation : Behaviour {
	internal List<AnimationState> clips = new List<AnimationState>();
	internal AnimationState playing;

	/// <summary>
	/// Unity's AddClip takes an AnimationClip; here a clip is only a name and a length, one second
	/// by default.
	/// </summary>
	public void add_clip(string clip, float length = 1) => clips.Add(new AnimationState { clip = clip, length = length });

	internal override Component copy() {
		var c = (Animation)base.copy();
		c.clips = clips.Select(s => new AnimationState { clip = s.clip, length = s.length, speed = s.speed }).ToList();
		c.playing = null;
		return c;
	}

	internal override void refresh() {
		if (!gameObject.activeInHierarchy) Stop();
	}

	public AnimationState this[string clip] => clips.FirstOrDefault(s => s.clip == clip);
	public bool isPlaying => playing != null;
	public bool IsPlaying(string clip) => playing?.clip == clip;
	/// <summary>
	/// Plays the first added clip, where Unity plays the component's default clip.
	/// </summary>
	public bool Play() => clips.Count > 0 && Play(clips[0].clip);

	public bool Play(string clip) {
		var state = this[clip];
		if (state == null) return false;
		if (playing != state) state.time = state.speed < 0 ? state.length : 0;
		playing = state;
		return true;
	}

	public void Stop() => playing = null;

	internal void advance() {
		if (playing == null || !gameObject.activeInHierarchy) return;
		playing.time += Time.deltaTime * playing.speed;
		if (playing.time > playing.length || playing.time < 0) playing = null;
	}
}

// Makes no sound: isPlaying holds from Play until Stop.
public class AudioSource : Behaviour {
	public bool mute;
	public bool isPlaying { get; private set; }
	public void Play() => isPlaying = true;
	public void Stop() => isPlaying = false;
}

// Orthographic, looking along +z; the screen is 480 × 800 pixels.
public class Camera : Behaviour {
	/// <summary>
	/// A fixed 480 × 800 screen, where Unity uses the device's screen.
	/// </summary>
	internal const float screen_width = 480, screen_height = 800;
	public float orthographicSize = 5;
	public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault();

	public Ray ScreenPointToRay(Vector3 point) {
		float half_height = orthographicSize, half_width = half_height * screen_width / screen_height;
		var c = transform.position;
		// The camera's rotation is ignored: the ray always starts on the camera's plane and points
		// along +z.
		return new Ray(new Vector3(c.x + (point.x / screen_width * 2 - 1) * half_width, c.y + (point.y / screen_height * 2 - 1) * half_height, c.z), new Vector3(0, 0, 1));
	}
}

public static class Time {
	internal const float step = 1 / 60f;
	internal static double now, real;
	public static float timeScale = 1;
	public static float deltaTime { get; internal set; }
	public static float time => (float)now;
	public static float realtimeSinceStartup => (float)real;
}

public static class Input {
	internal static List<Touch> touch_list = new List<Touch>();
	internal static HashSet<string> keys_up = new HashSet<string>();
	public static int touchCount => touch_list.Count;
	public static Touch[] touches => touch_list.ToArray();
	/// <summary>
	/// Gives the first touch of this frame, or zero when there is none, where Unity keeps the last
	/// position.
	/// </summary>
	public static Vector3 mousePosition => touch_list.Count > 0 ? touch_list[0].position : new Vector2();
	public static bool GetKeyUp(string key) => keys_up.Contains(key);
	public static bool GetKeyUp(KeyCode key) => keys_up.Contains(key.ToString().ToLowerInvariant());
	/// <summary>
	/// Always false: touches never count as mouse button 0, as they do on a phone in Unity.
	/// </summary>
	public static bool GetMouseButtonDown(int button) => false;
	public static bool GetMouseButtonUp(int button) => false;
}

public static class Application {
	public static bool isEditor => false;
	/// <summary>
	/// Prints the address instead of opening it.
	/// </summary>
	public static void OpenURL(string url) => Console.WriteLine("open " + url);
	/// <summary>
	/// Only sets the flag that ends the host's loop and Engine.run.
	/// </summary>
	public static void Quit() => Engine.quit_requested = true;
}

public static class PlayerPrefs {
	/// <summary>
	/// Held in memory and cleared by Engine.load, where Unity's PlayerPrefs persist between runs.
	/// </summary>
	internal static Dictionary<string, int> ints = new Dictionary<string, int>();
	internal static Dictionary<string, string> strings = new Dictionary<string, string>();
	public static int GetInt(string key) => ints.TryGetValue(key, out var v) ? v : 0;
	public static void SetInt(string key, int value) => ints[key] = value;
	public static string GetString(string key) => strings.TryGetValue(key, out var v) ? v : "";
	public static void SetString(string key, string value) => strings[key] = value;
}

public static class Random {
	/// <summary>
	/// Seeded with 1 and reseeded by Engine.load, so every run draws the same numbers; Unity seeds
	/// itself differently on each run.
	/// </summary>
	internal static System.Random generator = new System.Random(1);
	public static int Range(int min, int max) => max <= min ? min : min + generator.Next(max - min);
	/// <summary>
	/// Never returns max, where Unity's float Range can.
	/// </summary>
	public static float Range(float min, float max) => min + (max - min) * (float)generator.NextDouble();
}

public static class Mathf {
	public static float Abs(float f) => Math.Abs(f);
	public static float Ceil(float f) => MathF.Ceiling(f);
}

public static class Debug {
	public static void LogError(object message) => Console.WriteLine("error: " + message);
}

public static class Physics {
	public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	internal static HashSet<(int, int)> ignored = new HashSet<(int, int)>();
	internal static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();

	static (int, int) layers(int layer_1, int layer_2) => (Math.Min(layer_1, layer_2), Math.Max(layer_1, layer_2));

	public static void IgnoreLayerCollision(int layer_1, int layer_2, bool ignore) {
		if (ignore) ignored.Add(layers(layer_1, layer_2)); else ignored.Remove(layers(layer_1, layer_2));
	}

	/// <summary>
	/// A ray that starts inside a box hits it at distance 0, where Unity's Raycast skips colliders
	/// that contain the origin.
	/// </summary>
	public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) {
		hit = default;
		float best = float.MaxValue;
		foreach (var c in Engine.colliders.Where(c => c.live && (layerMask & (1 << c.gameObject.layer)) != 0)) {
			var b = c.box;
			var local_axes = new[] { b.x, b.y, b.z };
			float near = 0, far = distance;
			for (int axis = 0; axis < 3 && near <= far; axis++) {
				float o = Vector3.dot(ray.origin - b.center, local_axes[axis]), d = Vector3.dot(ray.direction, local_axes[axis]), h = get(b.half, axis);
				if (MathF.Abs(d) < 1e-9f) { if (o < -h || o > h) near = float.MaxValue; continue; }
				float t1 = (-h - o) / d, t2 = (h - o) / d;
				near = MathF.Max(near, MathF.Min(t1, t2));
				far = MathF.Min(far, MathF.Max(t1, t2));
			}
			if (near <= far && near < best) {
				best = near;
				hit = new RaycastHit { collider = c, point = ray.origin + ray.direction * near };
			}
		}
		return hit.collider != null;
	}

	static float get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

	static bool apart(Bounds a, Bounds b) {
		for (int axis = 0; axis < 3; axis++)
			if (MathF.Min(get(a.max, axis), get(b.max, axis)) <= MathF.Max(get(a.min, axis), get(b.min, axis))) return true;
		return false;
	}

	// Moves the bodies, then tells both sides of each overlap that starts (enter) or lasts (stay).
	internal static void step() {
		foreach (var body in Engine.bodies.Where(b => !b.isKinematic && b.gameObject.activeInHierarchy)) {
			if (body.useGravity) body.velocity = body.velocity + gravity * Time.deltaTime;
			var from = body.transform.position;
			var to = from + body.velocity * Time.deltaTime;
			if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0) to.x = from.x;
			if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0) to.z = from.z;
			body.transform.position = to;
		}
		var live = Engine.colliders.Where(c => c.live).Select(c => {
			var body = c.body;
			var box = c.box;
			return (collider: c, velocity: body?.velocity ?? default, side: body?.gameObject ?? c.gameObject, box, bounds: box.bounds, moves: body != null);
		}).ToList();
		var now = new Dictionary<(GameObject, GameObject), (int, int)>();
		for (int i = 0; i < live.Count; i++) {
			if (!live[i].moves) continue;
			for (int j = 0; j < live.Count; j++) {
				var (a, b) = (live[i], live[j]);
				var key = (a.side, b.side);
				if (a.side == b.side || now.ContainsKey(key) || now.ContainsKey((b.side, a.side))) continue;
				if (ignored.Contains(layers(a.collider.gameObject.layer, b.collider.gameObject.layer))) continue;
				if (!apart(a.bounds, b.bounds) && a.box.overlaps(b.box)) now[key] = (i, j);
			}
		}
		var messages = new List<(GameObject, string, object)>();
		foreach (var (key, (i, j)) in now) {
			var (a, b) = (live[i], live[j]);
			bool trigger = a.collider.isTrigger || b.collider.isTrigger, entered = !touching.Contains(key);
			if (trigger && entered) {
				messages.Add((key.Item1, "OnTriggerEnter", b.collider));
				messages.Add((key.Item2, "OnTriggerEnter", a.collider));
			} else if (!trigger) {
				Bounds ab = a.bounds, bb = b.bounds;
				// The contact point is the middle of the overlap of the two axis-aligned bounds,
				// not a point on the surfaces as in Unity.
				var point = new ContactPoint { point = (new Vector3(MathF.Max(ab.min.x, bb.min.x), MathF.Max(ab.min.y, bb.min.y), MathF.Max(ab.min.z, bb.min.z)) + new Vector3(MathF.Min(ab.max.x, bb.max.x), MathF.Min(ab.max.y, bb.max.y), MathF.Min(ab.max.z, bb.max.z))) * 0.5f };
				string message = entered ? "OnCollisionEnter" : "OnCollisionStay";
				messages.Add((key.Item1, message, new Collision { collider = b.collider, contacts = new[] { point }, relativeVelocity = b.velocity - a.velocity }));
				messages.Add((key.Item2, message, new Collision { collider = a.collider, contacts = new[] { point }, relativeVelocity = a.velocity - b.velocity }));
			}
		}
		touching = new HashSet<(GameObject, GameObject)>(now.Keys);
		foreach (var (target, message, argument) in messages)
			foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList()) Engine.send(behaviour, message, argument);
	}
}

// The engine's part for the host: the scene's objects, the frames, and the input of the next frame.
public static class Engine {
	internal static List<GameObject> objects = new List<GameObject>();
	internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	internal static List<Collider> colliders = new List<Collider>();
	internal static List<Rigidbody> bodies = new List<Rigidbody>();
	internal static List<Animation> animations = new List<Animation>();
	internal static List<Coroutine> coroutines = new List<Coroutine>();
	static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
	internal static bool playing;
	public static int frame_count { get; private set; }
	public static bool quit_requested;

	// Drops the scene (its behaviours get OnDisable) and every piece of engine and service state.
	public static void load() {
		foreach (var b in behaviours.Where(b => b.live).ToList()) send(b, "OnDisable", null);
		objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); animations.Clear(); coroutines.Clear();
		playing = quit_requested = false;
		frame_count = 0;
		Time.now = Time.real = 0;
		Time.timeScale = 1;
		Time.deltaTime = 0;
		Input.touch_list.Clear(); Input.keys_up.Clear();
		PlayerPrefs.ints.Clear(); PlayerPrefs.strings.Clear();
		Random.generator = new System.Random(1);
		Physics.ignored.Clear(); Physics.touching.Clear();
		PathologicalGames.PoolManager.Pools.Clear();
		Prime31.Services.reset();
	}

	internal static void register(Component c) {
		if (c is MonoBehaviour b) behaviours.Add(b);
		if (c is Collider collider) colliders.Add(collider);
		if (c is Rigidbody body) bodies.Add(body);
		if (c is Animation animation) animations.Add(animation);
	}

	internal static void refresh(Transform t) {
		foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList()) b.refresh();
		foreach (var child in t.children.ToList()) refresh(child);
	}

	internal static MethodInfo find(Type type, string name) {
		if (!methods.TryGetValue((type, name), out var m))
			methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
		return m;
	}

	// A message is a method found by name, private or not, with or without its one argument.
	internal static void send(MonoBehaviour target, string name, object argument) {
		var method = find(target.GetType(), name);
		if (method == null) return;
		try {
			method.Invoke(target, method.GetParameters().Length == 1 ? new[] { argument } : null);
		} catch (TargetInvocationException e) {
			report(e.InnerException);
		}
	}

	static void report(Exception e) => Console.WriteLine($"exception: {e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");

	internal static Coroutine start_coroutine(MonoBehaviour owner, IEnumerator routine, string name) {
		var c = new Coroutine { owner = owner, routine = routine, name = name };
		coroutines.Add(c);
		resume(c);
		return c;
	}

	static void resume(Coroutine c) {
		bool more;
		try {
			more = c.routine.MoveNext();
		} catch (Exception e) {
			report(e);
			more = false;
		}
		c.done |= !more;
		c.frame = frame_count;
		c.wake = Time.now + (more && c.routine.Current is WaitForSeconds w ? w.seconds : 0);
	}

	public static void touch(TouchPhase phase, float x, float y) => Input.touch_list.Add(new Touch { phase = phase, position = new Vector2(x, y) });
	public static void key(string name) => Input.keys_up.Add(name);

	/// <summary>
	/// Each frame advances game time by exactly 1/60 s × timeScale, and realtimeSinceStartup by
	/// 1/60 s whatever the scale, rather than following a clock.
	/// </summary>
	public static void frame() {
		playing = true;
		frame_count++;
		Time.deltaTime = Time.step * Time.timeScale;
		Time.now += Time.deltaTime;
		Time.real += Time.step;
		var fresh = behaviours.Where(b => !b.started && b.active_and_enabled).ToList();
		foreach (var b in fresh) b.refresh();
		foreach (var b in fresh.Where(b => b.active_and_enabled)) {
			b.started = true;
			send(b, "Start", null);
		}
		foreach (var b in behaviours.ToList()) if (b.started && b.active_and_enabled) send(b, "Update", null);
		foreach (var c in coroutines.ToList()) if (!c.done && c.frame < frame_count && Time.now + 1e-6 >= c.wake) resume(c);
		coroutines.RemoveAll(c => c.done);
		foreach (var a in animations) a.advance();
		Physics.step();
		Input.touch_list.Clear();
		Input.keys_up.Clear();
	}

	public static void run(float seconds) {
		for (int i = (int)Math.Round(seconds / Time.step); i > 0 && !quit_requested; i--) frame();
	}
}
}
