// Stand-in for the Unity engine, which can't be had here: a plain replacement written for this
// project from its callers, with only the members that src/ and the host call. Engine runs the
// frames and coroutines as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this, routine = routine, frame = Engine.frame };
			Engine.coroutines.Add(c);
			c.advance();
			return c;
		}

		public void StopCoroutine(Coroutine routine) {
			if (routine != null) routine.done = true;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this) c.done = true;
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;
		internal double resumeAt;
		internal bool done;

		internal void advance() {
			if (done || !routine.MoveNext()) {
				done = true;
				return;
			}
			resumeAt = routine.Current is WaitForSeconds w ? Engine.scaledTime + w.seconds : 0;
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>The host's side of the engine: the scene's objects and the frame loop.</summary>
	public static class Engine {
		public const float step = 0.02f;
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frame;
		internal static double scaledTime;
		public static double unscaledTime;

		/// <summary>Runs frames for that many unscaled seconds.</summary>
		public static void run(float seconds) {
			for (int n = (int)Math.Round(seconds / step); n > 0; n--) runFrame();
		}

		public static void runFrame() {
			frame++;
			Time.deltaTime = step * Time.timeScale;
			scaledTime += Time.deltaTime;
			unscaledTime += step;
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				// Here Awake runs at the start of the next frame; Unity calls it inside
				// AddComponent, as soon as the component is added to an active object.
				if (!b.awoken) {
					b.awoken = true;
					call(b, "Awake");
				}
			}
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.enabled && !b.started) {
					b.started = true;
					call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.enabled && b.started) call(b, "Update");
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.done && c.frame < frame && scaledTime >= c.resumeAt - 1e-4) c.advance();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.enabled && b.started) call(b, "LateUpdate");
		}

		/// <summary>Calls a method with no parameters, private or public, if the object has one.</summary>
		public static void call(object target, string method) {
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			target.GetType().GetMethod(method, flags, Type.EmptyTypes)?.Invoke(target, null);
		}

		/// <summary>Empties the scene and sets the engine's global state back, for tests.</summary>
		public static void clear() {
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			frame = 0;
			scaledTime = unscaledTime = 0;
			Time.timeScale = 1f;
			Time.deltaTime = 0f;
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
			AudioListener.volume = 1f;
			Application.quitRequested = false;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf = true;
		readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this, name = name };
			components.Add(c);
			if (c is MonoBehaviour b) Engine.behaviours.Add(b);
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in components) if (c is T t) return t;
			return null;
		}

		internal IEnumerable<Component> allComponents => components;

		/// <summary>
		/// Only the flag changes here; in Unity, deactivating an object also stops its behaviours'
		/// updates and coroutines and hides its colliders from raycasts.
		/// </summary>
		public void SetActive(bool value) {
			activeSelf = value;
		}

		/// <summary>Calls the method on every behaviour of this object, as an animation event or a button does.</summary>
		public void SendMessage(string methodName) {
			// A method that no behaviour has is skipped silently here, whereas Unity's SendMessage
			// by default logs an error for a message with no receiver.
			foreach (Component c in components.ToArray()) if (c is MonoBehaviour) Engine.call(c, methodName);
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get => parentTransform;
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform = value;
				position = p;
				rotation = r;
			}
		}

		public Vector3 localEulerAngles {
			get => localRotation.eulerAngles;
			set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
		}

		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);
	}

	public record struct Vector3(float x, float y, float z) {
		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 Normalize(Vector3 v) => v.magnitude > 1e-5f ? v * (1f / v.magnitude) : zero;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	}

	public record struct Quaternion(float x, float y, float z, float w) {
		const float toRad = MathF.PI / 180f;
		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		/// <summary>Rolls around z, then pitches around x, then turns around y, as the engine does.</summary>
		public static Quaternion Euler(float x, float y, float z) =>
			axis(0f, 1f, 0f, y) * axis(1f, 0f, 0f, x) * axis(0f, 0f, 1f, z);

		static Quaternion axis(float ax, float ay, float az, float degrees) {
			float s = MathF.Sin(degrees * toRad / 2f);
			return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(degrees * toRad / 2f));
		}

		/// <summary>Angles in degrees from 0 to 360.</summary>
		public Vector3 eulerAngles => new Vector3(
			wrap(MathF.Asin(Math.Clamp(2f * (w * x - y * z), -1f, 1f))),
			wrap(MathF.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y))),
			wrap(MathF.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z))));

		static float wrap(float radians) {
			float d = radians / toRad % 360f;
			return d < 0f ? d + 360f : d;
		}

		/// <summary>Turns the z axis onto forward with no roll.</summary>
		public static Quaternion LookRotation(Vector3 forward) {
			Vector3 f = Vector3.Normalize(forward);
			return Euler(-MathF.Asin(Math.Clamp(f.y, -1f, 1f)) / toRad, MathF.Atan2(f.x, f.z) / toRad, 0f);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0f) {
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			float wa = 1f - t, wb = t;
			if (dot < 0.9995f) {
				float angle = MathF.Acos(dot);
				wa = MathF.Sin(wa * angle) / MathF.Sin(angle);
				wb = MathF.Sin(wb * angle) / MathF.Sin(angle);
			}
			Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
			float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}
	}

	public record struct Color(float r, float g, float b, float a) {
		public static Color white => new Color(1f, 1f, 1f, 1f);
	}

	public static class Mathf {
		public static float Clamp01(float t) => Math.Clamp(t, 0f, 1f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float Abs(float f) => Math.Abs(f);
	}

	public static class Random {
		static readonly System.Random random = new System.Random();
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Time {
		public static float timeScale = 1f;
		public static float deltaTime;
		public static float fixedDeltaTime = 0.02f;
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60f;

		/// <summary>The camera of the GameObject tagged MainCamera.</summary>
		public static Camera main => Engine.objects.Find(o => o.tag == "MainCamera")?.GetComponent<Camera>();
	}

	public class Light : Behaviour {
		public float intensity = 1f;
	}

	/// <summary>A blank placeholder: a named clip with no sound in it.</summary>
	public class AudioClip : Object {
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		/// <summary>The clips played, in order, for the host to show.</summary>
		public readonly List<AudioClip> played = new List<AudioClip>();

		/// <summary>
		/// No sound is made, unlike Unity; the clip is only recorded, null included.
		/// </summary>
		public void Play() {
			played.Add(clip);
		}
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	public class Material : Object {
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Color color {
			get => GetColor("_Color");
			set => SetColor("_Color", value);
		}

		public void SetFloat(string property, float value) => floats[property] = value;
		public float GetFloat(string property) => floats.GetValueOrDefault(property);
		public void SetColor(string property, Color value) => colors[property] = value;
		public Color GetColor(string property) => colors.GetValueOrDefault(property, Color.white);
	}

	public class Renderer : Component {
		public Material material;
	}

	/// <summary>An axis-aligned box around its transform's position.</summary>
	public class Collider : Component {
		public bool enabled = true;
		public Vector3 size = new Vector3(1f, 1f, 1f);
	}

	public class CharacterController : Collider {
		/// <summary>
		/// Settable here; in Unity the controller's velocity is read-only and comes from its
		/// movement.
		/// </summary>
		public Vector3 velocity;
	}

	public class Animation : Behaviour {
		public int timesPlayed;

		public void Play() {
			timesPlayed++;
		}
	}

	public class Animator : Behaviour {
		public string state;

		public void Play(string stateName) {
			state = stateName;
		}
	}

	public class Canvas : Behaviour {
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor {
		public static CursorLockMode lockState;
		public static bool visible = true;
	}

	public static class Application {
		/// <summary>Set by Quit; the host decides when to stop.</summary>
		public static bool quitRequested;

		/// <summary>
		/// Only raises the flag; Unity's Quit ends the player application.
		/// </summary>
		public static void Quit() {
			quitRequested = true;
		}
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
	}

	public static class Physics {
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
			Raycast(origin, direction, out hitInfo, float.PositiveInfinity);

		/// <summary>The nearest enabled box along the ray; a box around the origin lets the ray out.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			// Every enabled Collider counts as an axis-aligned box of its size around its
			// position, with rotation ignored, unlike Unity, which casts against each collider's
			// actual shape.
			hitInfo = new RaycastHit();
			Vector3 d = Vector3.Normalize(direction);
			float best = maxDistance;
			bool found = false;
			foreach (GameObject o in Engine.objects) {
				foreach (Component c in o.allComponents) {
					if (c is not Collider box || !box.enabled) continue;
					Vector3 min = box.transform.position - box.size * 0.5f;
					Vector3 max = box.transform.position + box.size * 0.5f;
					float near = 0f, far = float.PositiveInfinity;
					bool inside = true;
					for (int i = 0; i < 3; i++) {
						inside &= origin[i] >= min[i] && origin[i] <= max[i];
						float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
						if (float.IsNaN(t1) || float.IsNaN(t2)) continue;
						near = Math.Max(near, Math.Min(t1, t2));
						far = Math.Min(far, Math.Max(t1, t2));
					}
					if (inside || near > far || near > best) continue;
					best = near;
					found = true;
					hitInfo.distance = near;
					hitInfo.point = origin + d * near;
				}
			}
			return found;
		}
	}
}

namespace UnityEngine.Audio {
	public class AudioMixerSnapshot : Object {
		/// <summary>The weight the last transition aims this snapshot at.</summary>
		public float weight;
	}

	public class AudioMixer : Object {
		/// <summary>
		/// Weights are applied at once and timeToReach is ignored; Unity blends toward them over
		/// that time.
		/// </summary>
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) {
			for (int i = 0; i < snapshots.Length; i++) snapshots[i].weight = weights[i];
		}
	}
}

namespace UnityEngine.UI {
	public class Slider : Behaviour {
		public float minValue;
		public float maxValue = 1f;
		float current;

		public float value {
			get => current;
			// Changing minValue or maxValue later does not re-clamp the stored value here, unlike
			// Unity's Slider, and no change event fires.
			set => current = Math.Clamp(value, minValue, maxValue);
		}
	}
}

namespace UnityEngine.SceneManagement {
}
