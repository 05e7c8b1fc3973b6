// Stand-in for the Unity engine (not Unity itself): the player loop. It keeps Unity's order each frame (Start before an
// object's first Update, then Update, coroutines, LateUpdate, OnGUI, then Destroy and a level load take effect), and takes
// the console's commands as the screen, mouse and keyboard. A host builds each scene's objects through sceneBuilder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class Player
	{
		/// Builds the objects of the named scene, as Unity loads a scene file.
		public static Action<string> sceneBuilder;
		public static bool quitting;
		public static readonly List<Exception> errors = new List<Exception>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static string nextLevel;
		private static readonly HashSet<Component> started = new HashSet<Component>();
		private static readonly List<Component> awaiting = new List<Component>();
		private static bool building;
		private static readonly List<Routine> routines = new List<Routine>();
		private static readonly Queue<Action> inputs = new Queue<Action>();

		private class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public object wait;
			public float until;
			public Coroutine handle = new Coroutine();
		}

		internal static IEnumerable<FieldInfo> Serialized(Type type) => type.GetFields(BindingFlags.Public | BindingFlags.Instance)
			.Where(f => f.DeclaringType.IsSubclassOf(typeof(Component)) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly);

		private static void Call(Component c, string method, params object[] args)
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null);
			if (m == null) return;
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		private static void Report(Exception e)
		{
			errors.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static void Awake(Component c)
		{
			if (building) awaiting.Add(c);
			else Call(c, "Awake");
		}

		/// A blank placeholder that is not in the scene (an asset, such as a prefab).
		public static GameObject Asset(string name, params Type[] components)
		{
			GameObject o = new GameObject(name, false);
			foreach (Type t in components) o.Add(t, false);
			return o;
		}

		/// Starts afresh, as a new run of the program: time 0, no objects, the named scene loaded.
		public static void Reset(string scene)
		{
			Time.time = 0;
			quitting = false;
			routines.Clear();
			inputs.Clear();
			errors.Clear();
			Load(scene);
		}

		private static void Load(string scene)
		{
			foreach (GameObject o in objects) Remove(o);
			objects.Clear();
			started.Clear();
			nextLevel = null;
			Application.loadedLevelName = scene;
			GUI.shown = new List<string>();
			building = true;
			sceneBuilder(scene);
			building = false;
			foreach (Component c in awaiting.ToList()) Call(c, "Awake");
			awaiting.Clear();
		}

		private static void Remove(Object o)
		{
			o.destroyed = true;
			if (o is GameObject g)
			{
				foreach (Component c in g.components) c.destroyed = true;
				foreach (Transform child in g.transform.Children.ToList()) Remove(child.gameObject);
			}
			else if (o is Component c) c.gameObject.components.Remove(c);
		}

		public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body };
			routines.Add(r);
			Resume(r);
			return r.handle;
		}

		private static void Resume(Routine r)
		{
			bool more;
			try { more = r.body.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more) { r.handle.done = true; routines.Remove(r); return; }
			r.wait = r.body.Current;
			if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
			if (r.wait is IEnumerator nested) r.wait = StartCoroutine(r.owner, nested);
		}

		private static bool Ready(Routine r) => r.wait is WaitForSeconds ? Time.time >= r.until : r.wait is WWW www ? www.isDone : !(r.wait is Coroutine c) || c.done;

		private static List<Component> Behaviours() => objects.Where(o => o && o.active).SelectMany(o => o.components.ToList()).Where(c => c is Behaviour b && b.enabled).ToList();

		/// Runs one frame of dt seconds, with the next waiting input act.
		public static void Step(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Input.keys.Clear();
			Input.axes.Clear();
			Input.mouseUp = false;
			settled = inputs.Count == 0;
			if (inputs.Count > 0)
				try { inputs.Dequeue()(); }
				catch (Exception e) { Report(e); }
			foreach (Component c in Behaviours().Where(c => started.Add(c))) if (c) Call(c, "Start");
			foreach (Component c in Behaviours()) if (c && started.Contains(c)) Call(c, "Update");
			foreach (Routine r in routines.ToList())
			{
				if (!r.owner) routines.Remove(r);
				else if (Ready(r)) Resume(r);
			}
			foreach (Component c in Behaviours()) if (c && started.Contains(c)) Call(c, "LateUpdate");
			GUI.drawn = new List<string>();
			GUI.drawnRects = new List<Rect>();
			foreach (Component c in Behaviours().Where(started.Contains))
			{
				GUI.skin = null;
				GUI.offset = Vector2.zero;
				GUI.enabled = true;
				if (c) Call(c, "OnGUI");
			}
			GUI.shown = GUI.drawn;
			GUI.shownRects = GUI.drawnRects;
			GUI.clickAt = null;
			GUI.actIndex = -1;
			foreach (Object o in destroyQueue.ToList()) Remove(o);
			destroyQueue.Clear();
			objects.RemoveAll(o => !o);
			if (nextLevel != null) Load(nextLevel);
		}

		/// Quits as a player would: OnApplicationQuit runs, then the program ends.
		public static void Quit()
		{
			foreach (Component c in Behaviours()) Call(c, "OnApplicationQuit");
			quitting = true;
		}

		private static void Send(GameObject o, string message)
		{
			foreach (Component c in o.components.ToList()) Call(c, message);
		}

		private static GameObject StandingOn(string square)
		{
			Vector3 p = GameObject.Find(square).transform.position;
			return objects.FirstOrDefault(o => o && o.GetComponent("PieceControl") && Math.Abs(o.transform.position.x - p.x) < 0.7f && Math.Abs(o.transform.position.z - p.z) < 0.7f);
		}

		/// A click in the middle of control N, or of the first button, toggle or grid entry with that text, as shown last frame.
		private static void Click(string target)
		{
			int n = int.TryParse(target, out int i) ? i : GUI.shown.FindIndex(c => Regex.IsMatch(c, "^(Button|Toggle|Grid) \"" + Regex.Escape(target) + "( \\[(x|on|off)\\])?\""));
			if (n < 0 || n >= GUI.shownRects.Count) return;
			Rect r = GUI.shownRects[n];
			GUI.actValue = null;
			GUI.clickAt = new Vector2(r.x + r.width / 2, r.y + r.height / 2);
		}

		/// One console command (look, click, type, slide, key, mouse, drag, quit); its acts run one a frame.
		/// Returns what the command prints.
		public static string Command(string line)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) return "";
			string rest = line.Trim().Substring(w[0].Length).Trim();
			switch (w[0])
			{
				case "look": return Look();
				case "quit": inputs.Enqueue(Quit); return "";
				case "click": inputs.Enqueue(() => Click(rest)); return "";
				case "type":
				case "slide": inputs.Enqueue(() => { GUI.actIndex = int.Parse(w[1]); GUI.actValue = w.Length > 2 ? w[2] : ""; }); return "";
				case "key":
					// A key held for one frame, "mouse 1" the right button; "NAME=VALUE" a mouse axis for that frame.
					inputs.Enqueue(() =>
					{
						foreach (string k in rest.Split('+'))
							if (k.Contains('=')) Input.axes[k.Split('=')[0]] = float.Parse(k.Split('=')[1], CultureInfo.InvariantCulture);
							else Input.keys.Add(k == "ctrl" ? "left ctrl" : k);
					});
					return "";
				case "mouse": inputs.Enqueue(() => { GameObject o = GameObject.Find(rest); Send(o, "OnMouseDown"); Input.mouseUp = true; Send(o, "OnMouseUp"); }); return "";
				case "drag":
					GameObject piece = null;
					Vector3 from = Vector3.zero, to = Vector3.zero;
					inputs.Enqueue(() =>
					{
						piece = StandingOn(w[1]);
						from = Camera.main.WorldToScreenPoint(piece.transform.position);
						to = Camera.main.WorldToScreenPoint(GameObject.Find(w[2]).transform.position);
						Input.mousePosition = from;
						Send(piece, "OnMouseDown");
					});
					for (int i = 1; i <= 10; i++)
					{
						float t = i / 10f;
						inputs.Enqueue(() => { Input.mousePosition = Vector3.Lerp(from, to, t); Send(piece, "OnMouseDrag"); });
					}
					inputs.Enqueue(() => { Input.mouseUp = true; Send(piece, "OnMouseUp"); });
					return "";
				default: return "unknown command: " + w[0];
			}
		}

		/// Whether every input act given so far has run, and a whole frame since.
		public static bool Idle => inputs.Count == 0 && settled;
		private static bool settled;

		public static string Look()
		{
			StringBuilder s = new StringBuilder("scene " + Application.loadedLevelName + "\n");
			for (int i = 0; i < GUI.shown.Count; i++) s.Append("  ").Append(i).Append(": ").Append(GUI.shown[i]).Append('\n');
			foreach (GameObject o in objects.Where(o => o && o.active))
			{
				Vector3 p = o.transform.position;
				int f = (int)Math.Round((p.x + 4.9) / 1.4), r = (int)Math.Round((p.z + 4.9) / 1.4);
				bool onBoard = o.GetComponent("PieceControl") && f >= 0 && f < 8 && r >= 0 && r < 8;
				s.Append("  ").Append(o.name).Append(' ').Append(p).Append(onBoard ? " on " + (char)('a' + f) + (r + 1) : "").Append('\n');
			}
			return s.ToString();
		}
	}
}
