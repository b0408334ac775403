// Stand-in for the Unity engine, the host that loads the game's scenes and runs its scripts; only
// what the scripts call. Objects and components live through Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable and OnDestroy as in the engine, coroutines wait on null, WaitForSeconds
// (game time), WWW and Coroutine, and the added Application.Frame steps one frame. LoadLevel asks
// the host, through Application.levelRequested, to build a level. PlayerPrefs live in memory.
// It prints what a player would see: a level loaded, a URL opened, quit, an object shown or hidden.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		public static implicit operator bool(Object o)
		{
			return (object) o != null && !o.destroyed;
		}

		/// <summary>
		/// Destruction happens at once here, OnDestroy included, while Unity delays it until after
		/// the current update loop.
		/// </summary>
		public static void Destroy(Object o)
		{
			GameObject go = o as GameObject;
			if(go)
			{
				foreach(Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
				foreach(MonoBehaviour b in go.Behaviours())
				{
					if(b.live) b.Message("OnDisable", null);
					b.live = false;
					b.Message("OnDestroy", null);
					b.destroyed = true;
				}
				GameObject.all.Remove(go);
				go.transform.parent = null;
			}
			o.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object o)
		{
			((GameObject) o).kept = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			return GameObject.all.Where(go => go.activeInHierarchy).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
		}

		public static Object Instantiate(Object original)
		{
			// Gives an empty object named with "(Clone)", unlike Unity, which copies the original
			// with its components and children.
			return new GameObject(original.name + "(Clone)");
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool kept;
		bool active = true;
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			all.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public static GameObject Find(string name)
		{
			// A name is matched whole here, while Unity reads a '/' in it as a path through the
			// hierarchy.
			return all.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		public void SetActive(bool value)
		{
			if(active == value) return;
			active = value;
			if(!Application.loading) Console.WriteLine(name + (value ? " shown" : " hidden"));
			Refresh();
		}

		// Wakes, enables or disables the behaviours here and below as they come to be shown or hidden.
		internal void Refresh()
		{
			if(Application.loading || destroyed) return;
			foreach(MonoBehaviour b in Behaviours())
			{
				if(!b.awoken && activeInHierarchy)
				{
					b.awoken = true;
					b.Message("Awake", null);
				}
				if(b.awoken && b.live != (activeInHierarchy && b.enabled))
				{
					b.live = !b.live;
					b.Message(b.live ? "OnEnable" : "OnDisable", null);
				}
			}
			foreach(Transform child in transform.children.ToArray()) child.gameObject.Refresh();
		}

		internal MonoBehaviour[] Behaviours()
		{
			return components.OfType<MonoBehaviour>().Where(b => !b.destroyed).ToArray();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			Refresh();
			return component;
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type);
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => type.IsInstanceOfType(c)).ToArray();
		}

		// A method that returns IEnumerator runs as a coroutine; no receiver is no error.
		public void SendMessage(string method, object value = null)
		{
			foreach(MonoBehaviour b in Behaviours()) b.Message(method, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Transform transform { get { return gameObject.transform; } }

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return gameObject.GetComponent(type);
		}

		public void SendMessage(string method, object value = null)
		{
			gameObject.SendMessage(method, value);
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform up;
		public Vector3 position;
		public Vector3 eulerAngles;

		public Transform parent
		{
			get { return up; }
			set
			{
				if(up != null) up.children.Remove(this);
				up = value;
				if(up != null) up.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}
	}

	public class Behaviour : Component
	{
		bool on = true;

		public bool enabled
		{
			get { return on; }
			set
			{
				on = value;
				gameObject.Refresh();
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, live, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			coroutine.Next();
			Coroutine.running.Add(coroutine);
			return coroutine;
		}

		public static void print(object message)
		{
			Console.WriteLine(message);
		}

		internal void Message(string method, object value)
		{
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m == null || destroyed) return;
			IEnumerator routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator;
			if(routine != null) StartCoroutine(routine);
		}
	}

	public class Coroutine
	{
		internal static List<Coroutine> running = new List<Coroutine>();
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		float until;

		internal bool Ready()
		{
			if(wait is WWW) return ((WWW) wait).isDone;
			if(wait is Coroutine) return ((Coroutine) wait).done;
			return Time.time >= until;
		}

		internal void Next()
		{
			done = !routine.MoveNext();
			wait = done ? null : routine.Current;
			WaitForSeconds seconds = wait as WaitForSeconds;
			until = seconds == null ? 0 : Time.time + seconds.seconds;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Application
	{
		// The host builds the named level's objects, as the scene holds them.
		public static event Action<string> levelRequested;
		internal static bool loading;

		public static void LoadLevel(string level)
		{
			foreach(GameObject go in GameObject.all.ToArray())
				if(!go.kept) Object.Destroy(go);
			LoadLevelAdditive(level);
		}

		public static void LoadLevelAdditive(string level)
		{
			Console.WriteLine("level loaded: " + level);
			loading = true;
			if(levelRequested != null) levelRequested(level);
			loading = false;
			foreach(GameObject go in GameObject.all.ToArray()) go.Refresh();
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("URL opened: " + url);
		}

		public static void Quit()
		{
			Console.WriteLine("quit");
		}

		// Added for the host: runs one frame, and game time moves on by Time.deltaTime.
		public static void Frame()
		{
			foreach(MonoBehaviour b in Behaviours())
			{
				if(!b.live || b.started) continue;
				b.started = true;
				b.Message("Start", null);
			}
			foreach(Coroutine c in Coroutine.running.ToArray())
			{
				if(c.done || c.owner.destroyed) Coroutine.running.Remove(c);
				else if(c.Ready()) c.Next();
			}
			foreach(MonoBehaviour b in Behaviours()) if(b.live && b.started) b.Message("Update", null);
			foreach(MonoBehaviour b in Behaviours()) if(b.live && b.started) b.Message("LateUpdate", null);
			if(WWW.pending > 0) Thread.Sleep(20);
			Time.deltaTime = 0.1f * Time.timeScale;
			Time.time += Time.deltaTime;
		}

		// Added for the host: a new start of the player, with no object, coroutine, pref or time left.
		public static void Restart()
		{
			foreach(GameObject go in GameObject.all.ToArray()) Object.Destroy(go);
			Coroutine.running.Clear();
			PlayerPrefs.DeleteAll();
			levelRequested = null;
			Time.time = 0;
			Time.timeScale = 1;
			RenderSettings.fog = true;
		}

		static MonoBehaviour[] Behaviours()
		{
			return GameObject.all.SelectMany(go => go.Behaviours()).ToArray();
		}
	}

	public static class Time
	{
		public static float time, deltaTime = 0.1f, timeScale = 1;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		static T Get<T>(string key, T value)
		{
			object saved;
			return prefs.TryGetValue(key, out saved) && saved is T ? (T) saved : value;
		}

		public static int GetInt(string key, int value = 0) { return Get(key, value); }
		public static string GetString(string key, string value = "") { return Get(key, value); }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static void DeleteAll() { prefs.Clear(); }

		// Nothing to write: the prefs live in memory for this run.
		public static void Save() { }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1280 by 720, where Unity reports the real screen.
		/// </summary>
		public static int width = 1280, height = 720;
		public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight;
	}

	public static class Resources
	{
		// Nothing to free: assets here are plain objects that the runtime collects.
		public static void UnloadUnusedAssets() { }
	}

	public static class RenderSettings
	{
		public static bool fog = true;
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public override string ToString()
		{
			return FormattableString.Invariant($"({x:F1}, {y:F1})");
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 && this == (Vector3) o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	// An orthographic camera: the viewport spans orthographicSize above and below its centre, and
	// the screen's aspect across; its rotation turns z, then x, then y, as the engine's does.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000;

		static Vector3 Turn(Vector3 v, float degrees, int axis)
		{
			double r = degrees * Math.PI / 180;
			float c = (float) Math.Cos(r), s = (float) Math.Sin(r);
			if(axis == 0) return new Vector3(v.x, v.y * c - v.z * s, v.y * s + v.z * c);
			if(axis == 1) return new Vector3(v.x * c + v.z * s, v.y, v.z * c - v.x * s);
			return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}

		float width { get { return 2 * orthographicSize * Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 e = transform.eulerAngles;
			Vector3 v = Turn(Turn(Turn(p - transform.position, -e.y, 1), -e.x, 0), -e.z, 2);
			return new Vector3(v.x / width + 0.5f, v.y / (2 * orthographicSize) + 0.5f, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 e = transform.eulerAngles;
			Vector3 v = new Vector3((p.x - 0.5f) * width, (p.y - 0.5f) * 2 * orthographicSize, p.z);
			return transform.position + Turn(Turn(Turn(v, e.z, 2), e.x, 0), e.y, 1);
		}
	}

	public class Material : Object { }

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Canvas : Object
	{
		public float planeDistance;
	}

	public class AssetBundle : Object
	{
		public Object LoadAsset(string name)
		{
			// Gives a bare object bearing the name, unlike Unity, which loads that asset from the
			// bundle.
			return new Object { name = name };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			// Only marks the bundle destroyed and ignores the argument; in Unity true also
			// destroys the objects loaded from it.
			destroyed = true;
		}
	}

	// A download: a GET over http(s), or a read of a file:// address, running while frames pass.
	public class WWW : IDisposable
	{
		static HttpClient client = new HttpClient();
		internal static int pending;
		readonly string url;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task<byte[]> download;
		long received, length;

		public WWW(string url)
		{
			this.url = url;
			Interlocked.Increment(ref pending);
			download = Fetch();
		}

		async Task<byte[]> Fetch()
		{
			try
			{
				if(url.StartsWith("file://")) return await File.ReadAllBytesAsync(new Uri(url).LocalPath, cancel.Token);
				using(HttpResponseMessage answer = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
				{
					answer.EnsureSuccessStatusCode();
					length = answer.Content.Headers.ContentLength ?? 0;
					Stream body = await answer.Content.ReadAsStreamAsync(cancel.Token);
					MemoryStream data = new MemoryStream();
					byte[] buffer = new byte[8192];
					int n;
					while((n = await body.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
					{
						data.Write(buffer, 0, n);
						received += n;
					}
					return data.ToArray();
				}
			}
			finally
			{
				Interlocked.Decrement(ref pending);
			}
		}

		public bool isDone { get { return download.IsCompleted; } }
		public float progress { get { return isDone ? 1 : length > 0 ? (float) received / length : 0; } }
		public byte[] bytes { get { return download.IsCompletedSuccessfully ? download.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>
		/// A new empty texture named after the address, whatever was downloaded, where Unity
		/// decodes the image data.
		/// </summary>
		public Texture2D texture { get { return new Texture2D { name = url }; } }
		/// <summary>
		/// A new bundle whatever was downloaded, where Unity builds it from the data.
		/// </summary>
		public AssetBundle assetBundle { get { return new AssetBundle { name = url }; } }

		public string error
		{
			get { return download.IsFaulted ? download.Exception.GetBaseException().Message : download.IsCanceled ? "canceled" : null; }
		}

		public void Dispose()
		{
			cancel.Cancel();
		}
	}
}
