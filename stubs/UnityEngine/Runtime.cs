// Stand-in for the Unity engine (not Unity itself): application, time, input, sound, camera, preferences and web requests,
// only the members the game calls. The console is the screen, mouse and keyboard (see Player).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
	/// <summary>
	/// Stands in for Unity's static services in a console run: input reads the keys and axes that
	/// Player.Step clears each frame and an input act may fill, time and level loads follow Player,
	/// preferences go to a tab-separated file, and WWW sends real HTTP on a background task.
	/// </summary>
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum SystemLanguage { English, Spanish, French, German, Italian, Portuguese, Russian, Chinese, Japanese, Korean, Arabic, Hindi, Unknown }
	public enum KeyCode { LeftControl, RightControl, LeftCommand, RightCommand, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position, deltaPosition;
		public int tapCount;
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// The platform is fixed at LinuxPlayer, unlike Unity, which reports the platform the
		/// player runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static string dataPath => AppContext.BaseDirectory;
		public static string persistentDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config/unity3d/Chess");
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = (Environment.GetEnvironmentVariable("LC_ALL") ?? Environment.GetEnvironmentVariable("LANG") ?? "") + "  ";
				int i = Array.IndexOf(new[] { "en", "es", "fr", "de", "it", "pt", "ru", "zh", "ja", "ko", "ar", "hi" }, lang.Substring(0, 2));
				return i < 0 ? SystemLanguage.Unknown : (SystemLanguage)i;
			}
		}
		public static void LoadLevel(string name) => Player.nextLevel = name;
		public static void OpenURL(string url) => Debug.Log("open " + url);
		/// <summary>
		/// Only the flag is set and no OnApplicationQuit is sent, unlike Unity, which sends it
		/// before the player closes.
		/// </summary>
		public static void Quit() => Player.quitting = true;
		public static void CancelQuit() { }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Never applied: Player.Step moves time and deltaTime by the whole frame, unlike Unity,
		/// where both scale with timeScale.
		/// </summary>
		public static float timeScale = 1;
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Input
	{
		internal static HashSet<string> keys = new HashSet<string>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static bool mouseUp;
		public static Vector3 mousePosition;
		public static Touch[] touches => new Touch[0];
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => touches[index];
		public static bool GetKey(string name) => keys.Contains(name);
		/// <summary>
		/// True whenever the key is in this frame's set, the same as GetKey, unlike Unity, where it
		/// is true only in the frame the key goes down.
		/// </summary>
		public static bool GetKeyDown(string name) => keys.Contains(name);
		public static bool GetKey(KeyCode key) => keys.Contains(new[] { "left ctrl", "right ctrl", "left cmd", "right cmd", "escape" }[(int)key]);
		public static bool GetKeyDown(KeyCode key) => GetKey(key);
		public static bool GetMouseButton(int button) => keys.Contains("mouse " + button);
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
	}

	/// Preferences kept in a file under the home folder, read again whenever the home folder changes.
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedFrom;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");

		private static Dictionary<string, string> Values
		{
			get
			{
				if (loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom) ? File.ReadAllLines(loadedFrom).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\")) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		private static string Get(string key) => Values.TryGetValue(key, out string v) ? v : null;
		public static string GetString(string key, string defaultValue) => Get(key) ?? defaultValue;
		public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key), out int v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue) => float.TryParse(Get(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
		public static void SetString(string key, string value) => Values[key] = value;
		public static void SetInt(string key, int value) => Values[key] = value.ToString();
		public static void SetFloat(string key, float value) => Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t")));
		}
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1, volume = 1;
		private float endTime = -1;
		public bool isPlaying => Time.time < endTime;

		public void Play()
		{
			endTime = Time.time + (clip ? clip.length : 0);
			Debug.Log("sound: " + (clip ? clip.name : "none"));
		}
	}

	public class Light : Behaviour { }

	public class Material : Object { public Texture mainTexture; }

	public class Renderer : Component
	{
		private Material own;
		public Material material => own ?? (own = new Material());
	}

	/// A camera looking straight down on the board: 40 pixels a unit, the origin at the middle of the screen.
	public class Camera : Behaviour
	{
		public static Camera main => Player.objects.Where(o => o && o.active).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);
		public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(Screen.width / 2f + p.x * 40, Screen.height / 2f + p.z * 40, 10);
		public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3((p.x - Screen.width / 2f) / 40, 0, (p.y - Screen.height / 2f) / 40);
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Coroutine
	{
		internal bool done;
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
		public void AddField(string name, int value) => AddField(name, value.ToString());
	}

	/// Real HTTP through HttpClient. The setting UNITY_WWW_HOSTS ("host=127.0.0.1:port,...") points a host name at this machine.
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string text { get; private set; } = "";
		public string error { get; private set; }
		private volatile bool done;
		public bool isDone => done;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			System.Threading.Tasks.Task.Run(async () =>
			{
				try
				{
					UriBuilder uri = new UriBuilder(url);
					string map = (Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS") ?? "").Split(',').Select(m => m.Split('='))
						.Where(m => m.Length == 2 && m[0] == uri.Host).Select(m => m[1]).FirstOrDefault();
					if (map != null) { uri.Host = map.Split(':')[0]; uri.Port = int.Parse(map.Split(':')[1]); }
					HttpResponseMessage response = form == null ? await client.GetAsync(uri.Uri) : await client.PostAsync(uri.Uri, new FormUrlEncodedContent(form.fields));
					text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
				done = true;
			});
		}
	}
}
