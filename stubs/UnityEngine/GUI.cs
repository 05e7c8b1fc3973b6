// Stand-in for the Unity engine (not Unity itself): immediate-mode GUI drawn as a numbered list of controls on the console.
// Each frame's controls are recorded with their places; a click lands on a point of the next frame, `type` and `slide` on a number.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight }
	public enum ScaleMode { StretchToFill }

	public class GUIStyleState { public Color textColor; }

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		/// <summary>
		/// Each line counts 20 high here, and the width and style are ignored; Unity measures with
		/// the style's font and wraps to the width.
		/// </summary>
		public float CalcHeight(GUIContent content, float width) => 20 * (content.text ?? "").Split('\n').Length;
	}

	public class GUISkin : Object { public GUIStyle label = new GUIStyle(); }

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class RenderTexture : Texture { }

	public class GUI
	{
		public delegate void WindowFunction(int id);

		private static GUISkin current;
		private static readonly GUISkin defaultSkin = new GUISkin();
		public static GUISkin skin { get => current ?? defaultSkin; set => current = value; }
		public static bool enabled = true;
		public static Matrix4x4 matrix;

		internal static List<string> drawn = new List<string>(), shown = new List<string>();
		internal static List<Rect> drawnRects = new List<Rect>(), shownRects = new List<Rect>();
		// A click lands on a point of the screen, and the first enabled control drawn there takes it, as in Unity;
		// `type` and `slide` set the control with that number.
		internal static Vector2? clickAt;
		internal static int actIndex = -1;
		internal static string actValue;
		internal static Vector2 offset;

		private static int Draw(string kind, string text, Rect r, bool interactive = true)
		{
			drawn.Add(kind + " \"" + text + "\"" + (interactive && !enabled ? " (disabled)" : ""));
			drawnRects.Add(new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height));
			return drawn.Count - 1;
		}

		private static bool Acted(int index)
		{
			if (!enabled) return false;
			if (index == actIndex) { actIndex = -1; return true; }
			if (clickAt == null || !drawnRects[index].Contains(clickAt.Value)) return false;
			clickAt = null;
			return true;
		}

		public static void Label(Rect r, string text) => Draw("Label", text, r, false);
		public static void Label(Rect r, string text, GUIStyle style) => Draw("Label", text, r, false);
		/// <summary>
		/// An empty text draws nothing in this stub, while Unity still draws the box.
		/// </summary>
		public static void Box(Rect r, string text) { if (text != "") Draw("Box", text, r, false); }
		/// <summary>
		/// Draws nothing in this stub; Unity draws the texture.
		/// </summary>
		public static void DrawTexture(Rect r, Texture t, ScaleMode mode, bool alpha, float aspect) { }
		/// <summary>
		/// Windows never move in this stub; Unity lets the user drag them.
		/// </summary>
		public static void DragWindow() { }
		private static readonly Stack<Vector2> offsets = new Stack<Vector2>();

		/// <summary>
		/// Returns the position unchanged, so the view never scrolls here; Unity returns the
		/// position the user scrolled to.
		/// </summary>
		public static Vector2 BeginScrollView(Rect r, Vector2 position, Rect view)
		{
			offsets.Push(offset);
			offset += new Vector2(r.x - position.x, r.y - position.y);
			return position;
		}

		public static void EndScrollView() => offset = offsets.Pop();
		public static bool Button(Rect r, string text) => Acted(Draw("Button", text, r));
		public static bool Toggle(Rect r, bool value, string text) => Acted(Draw("Toggle", text + (value ? " [on]" : " [off]"), r)) ? !value : value;
		public static string TextField(Rect r, string text) => Acted(Draw("TextField", text, r)) && actValue != null ? actValue : text;
		public static string PasswordField(Rect r, string text, char mask) => Acted(Draw("PasswordField", new string(mask, text.Length), r)) && actValue != null ? actValue : text;

		public static float HorizontalSlider(Rect r, float value, float min, float max) =>
			Acted(Draw("Slider", value.ToString("0.00") + " (" + min + ".." + max + ")", r)) && actValue != null ? Mathf.Clamp(float.Parse(actValue, System.Globalization.CultureInfo.InvariantCulture), min, max) : value;

		public static int SelectionGrid(Rect r, int selected, string[] texts, int xCount)
		{
			int result = selected;
			int rows = (texts.Length + xCount - 1) / xCount;
			for (int i = 0; i < texts.Length; i++)
			{
				Rect cell = new Rect(r.x + i % xCount * r.width / xCount, r.y + i / xCount * r.height / rows, r.width / xCount, r.height / rows);
				if (Acted(Draw("Grid", (texts[i] != "" ? texts[i] : skin.name) + (i == selected ? " [x]" : ""), cell))) result = i;
			}
			return result;
		}

		public static Rect Window(int id, Rect r, WindowFunction func, string title)
		{
			Draw("Window", title, r, false);
			offsets.Push(offset);
			offset = new Vector2(r.x, r.y);
			func(id);
			offset = offsets.Pop();
			return r;
		}
	}
}
