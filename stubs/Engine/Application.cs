// Stand-in for the Unity engine's player (UnityEngine): the frame loop, scenes, time, input, logging,
// resources, PlayerPrefs kept in a file and WWW doing real HTTP. The editor's and the device's part
// (registering scenes and prefabs, typing keys, running frames) is left to the start in example/.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { Android, IPhonePlayer, WP8Player }

	public enum SystemLanguage { English, Spanish }

	public static class Application
	{
		public static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<GameObject> destroyed = new List<GameObject>();
		internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
		static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		static string levelToLoad;
		internal static int held;

		public static int targetFrameRate;
		public static bool quit;

		/// <summary>
		/// Always Android here, whereas Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;

		/// <summary>
		/// Read from LANG and limited to Spanish or English, whereas Unity reports the device's
		/// language.
		/// </summary>
		public static SystemLanguage systemLanguage =>
			(Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("es") ? SystemLanguage.Spanish : SystemLanguage.English;

		/// <summary>
		/// Only sets quit here, whereas Unity's Quit shuts the player down.
		/// </summary>
		public static void Quit() => quit = true;

		/// <summary>
		/// Prints the address here, whereas Unity opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

		// No renderer: writes a blank PNG placeholder.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			// superSize is ignored here, whereas Unity scales the capture by it.
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
			File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg=="));
		}

		// Takes effect at the end of the frame.
		public static void LoadLevel(string name) => levelToLoad = name;

		public static void AddLevel(string name, Action build) => levels.Add(new KeyValuePair<string, Action>(name, build));

		// Builds objects with their lifecycle held until all of them stand, then wakes the new active roots.
		public static void Build(Action build)
		{
			List<GameObject> before = roots.ToList();
			held++;
			build();
			held--;
			foreach (GameObject root in roots.Except(before).ToList()) Activate(root);
		}

		// Something waits for frames: a coroutine, a scene to load, an object to destroy or a behaviour to start.
		public static bool busy => coroutines.Count > 0 || levelToLoad != null || destroyed.Count > 0 || Behaviours().Any(b => b.isOn && !b.started);

		public static void RunFrame()
		{
			Time.NextFrame();
			Input.NextFrame();
			List<MonoBehaviour> behaviours = Behaviours().ToList();
			foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
				if (behaviour.isOn)
				{
					behaviour.started = true;
					behaviour.Send("Start");
				}
			foreach (MonoBehaviour behaviour in behaviours) if (behaviour.isOn && behaviour.started) behaviour.Send("Update");
			foreach (Coroutine coroutine in coroutines.ToList()) if (!coroutine.done && coroutine.Ready) coroutine.Step();
			coroutines.RemoveAll(c => c.done);
			foreach (GameObject go in destroyed.Distinct().ToList()) Remove(go);
			destroyed.Clear();
			if (levelToLoad != null) Load();
		}

		static void Load()
		{
			int index = levels.FindIndex(l => l.Key == levelToLoad);
			if (index < 0) Debug.Log("Level '" + levelToLoad + "' couldn't be loaded because it has not been registered");
			levelToLoad = null;
			if (index < 0) return;
			foreach (GameObject root in roots.Where(r => !kept.Contains(r)).ToList()) Remove(root);
			Build(levels[index].Value);
			foreach (MonoBehaviour behaviour in Behaviours().ToList()) behaviour.Send("OnLevelWasLoaded", index);
		}

		static void Remove(GameObject go)
		{
			// A removed object gets OnDisable but no OnDestroy, whereas Unity sends both.
			Deactivate(go);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			roots.Remove(go);
		}

		internal static IEnumerable<GameObject> All() => roots.ToList().SelectMany(Tree);

		static IEnumerable<GameObject> Tree(GameObject go) => new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

		static IEnumerable<MonoBehaviour> Behaviours() => All().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>());

		// Awake and OnEnable, once the object is active and nothing is held.
		internal static void Wake(MonoBehaviour behaviour)
		{
			if (held > 0 || !behaviour.gameObject.activeInHierarchy) return;
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				behaviour.Send("Awake");
			}
			if (!behaviour.isOn && behaviour.gameObject.activeInHierarchy)
			{
				behaviour.isOn = true;
				behaviour.Send("OnEnable");
			}
		}

		internal static void Activate(GameObject go)
		{
			if (held > 0 || !go.activeInHierarchy) return;
			foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList()) Wake(behaviour);
			foreach (Transform child in go.transform) Activate(child.gameObject);
		}

		// OnDisable, and the object's coroutines end.
		internal static void Deactivate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().Where(b => b.isOn).ToList())
			{
				behaviour.isOn = false;
				behaviour.Send("OnDisable");
				foreach (Coroutine coroutine in coroutines.Where(c => c.owner == behaviour)) coroutine.done = true;
			}
			foreach (Transform child in go.transform) Deactivate(child.gameObject);
		}
	}

	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static float time, deltaTime;
		public static int frameCount;

		// Real time, frames paced by Application.targetFrameRate.
		internal static void NextFrame()
		{
			if (Application.targetFrameRate > 0)
			{
				double wait = time + 1.0 / Application.targetFrameRate - clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
			float now = (float)clock.Elapsed.TotalSeconds;
			deltaTime = now - time;
			time = now;
			frameCount++;
		}
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		static readonly HashSet<string> typed = new HashSet<string>(), down = new HashSet<string>();

		// The device's part: a key typed now is down in the next frame.
		public static void Type(string key) => typed.Add(key.ToLowerInvariant());

		internal static void NextFrame()
		{
			down.Clear();
			down.UnionWith(typed);
			typed.Clear();
		}

		public static bool GetKeyDown(string name) => down.Contains(name.ToLowerInvariant());

		public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString());
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// The editor's part: the object leaves the scene and becomes the asset at that path.
		public static void Add(string path, GameObject asset)
		{
			Application.roots.Remove(asset);
			assets[path] = asset;
		}

		public static Object Load(string path)
		{
			if (assets.TryGetValue(path, out Object asset)) return asset;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
		}

		/// <summary>
		/// Does nothing here, whereas Unity frees the assets nothing references and returns an
		/// operation to wait on.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	// Kept in the file that the setting PLAYERPREFS names (PlayerPrefs.json by default).
	public static class PlayerPrefs
	{
		static readonly string file = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.json";
		static readonly Dictionary<string, string> prefs = File.Exists(file)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

		public static bool HasKey(string key) => prefs.ContainsKey(key);

		public static void SetString(string key, string value)
		{
			// Written to the file at every change, whereas Unity keeps changes until
			// PlayerPrefs.Save or quit.
			prefs[key] = value;
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}

		public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

		public static void SetFloat(string key, float value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

		public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out string value) ? value : defaultValue;

		/// <summary>
		/// A value set as text that is not a number throws here, whereas Unity returns the default.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? int.Parse(prefs[key], CultureInfo.InvariantCulture) : defaultValue;

		public static float GetFloat(string key, float defaultValue = 0f) => HasKey(key) ? float.Parse(prefs[key], CultureInfo.InvariantCulture) : defaultValue;
	}

	// A real HTTP GET or form POST; error is null when an answer came. The setting GAME_SERVER (such as
	// http://127.0.0.1:8080) sends every request to that server, path kept.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task request;

		public WWW(string url, byte[] postData = null)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (!string.IsNullOrEmpty(server)) url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
			request = Fetch(url, postData);
		}

		async Task Fetch(string url, byte[] postData)
		{
			try
			{
				var content = new ByteArrayContent(postData ?? new byte[0]);
				content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				// Any answer, even an HTTP error status, leaves error null here, whereas Unity's
				// WWW sets error for such statuses.
				HttpResponseMessage answer = postData == null ? await client.GetAsync(url) : await client.PostAsync(url, content);
				text = await answer.Content.ReadAsStringAsync();
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public bool isDone => request.IsCompleted;

		public string error { get; private set; }

		public string text { get; private set; } = "";
	}

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();

		public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));

		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
	}
}
