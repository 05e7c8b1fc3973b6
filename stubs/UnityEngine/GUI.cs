// Stand-in for the Unity engine (not Unity itself): immediate-mode GUI drawn as a numbered list of controls on the console.
// Each frame's controls are recorded; `click`, `type` and `slide` act on a control of the next frame by its number or text.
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
		// The pending act: the control's number (or -1 with its text), and what it sets.
		internal static int actIndex = -2;
		internal static string actText, actValue;

		private static int Draw(string kind, string text, bool interactive = true)
		{
			drawn.Add(kind + " \"" + text + "\"" + (interactive && !enabled ? " (disabled)" : ""));
			return drawn.Count - 1;
		}

		private static bool Acted(int index, string text)
		{
			if (!enabled || !(actIndex == index || (actIndex == -1 && actText == text))) return false;
			actIndex = -2;
			return true;
		}

		public static void Label(Rect r, string text) => Draw("Label", text, false);
		public static void Label(Rect r, string text, GUIStyle style) => Draw("Label", text, false);
		public static void Box(Rect r, string text) { if (text != "") Draw("Box", text, false); }
		public static void DrawTexture(Rect r, Texture t, ScaleMode mode, bool alpha, float aspect) { }
		public static void DragWindow() { }
		public static void EndScrollView() { }
		public static Vector2 BeginScrollView(Rect r, Vector2 position, Rect view) => position;
		public static bool Button(Rect r, string text) => Acted(Draw("Button", text), text);
		public static bool Toggle(Rect r, bool value, string text) => Acted(Draw("Toggle", text + (value ? " [on]" : " [off]")), text) ? !value : value;

		public static string TextField(Rect r, string text) => Acted(Draw("TextField", text), text) ? actValue : text;

		public static string PasswordField(Rect r, string text, char mask) => Acted(Draw("PasswordField", new string(mask, text.Length)), null) ? actValue : text;

		public static float HorizontalSlider(Rect r, float value, float min, float max) =>
			Acted(Draw("Slider", value.ToString("0.00") + " (" + min + ".." + max + ")"), null) ? Mathf.Clamp(float.Parse(actValue, System.Globalization.CultureInfo.InvariantCulture), min, max) : value;

		public static int SelectionGrid(Rect r, int selected, string[] texts, int xCount)
		{
			int result = selected;
			for (int i = 0; i < texts.Length; i++)
			{
				string text = texts[i] != "" ? texts[i] : skin.name;
				if (Acted(Draw("Grid", text + (i == selected ? " [x]" : "")), text)) result = i;
			}
			return result;
		}

		public static Rect Window(int id, Rect r, WindowFunction func, string title)
		{
			Draw("Window", title, false);
			func(id);
			return r;
		}
	}
}
