// Stand-in for UnityScript's runtime library (not the real library): its growable Array, as the game calls it.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	/// <summary>
	/// Wraps a List of objects: Push appends and returns the new count, and ToBuiltin copies the
	/// items into a typed array.
	/// </summary>
	public class Array
	{
		private readonly List<object> items;

		public Array(params object[] items) { this.items = new List<object>(items); }

		public static implicit operator Array(string[] items) => new Array(items);

		public int length => items.Count;
		public int Count => items.Count;
		public object this[int index] { get => items[index]; set => items[index] = value; }
		public int Push(object item) { items.Add(item); return items.Count; }

		public object Pop()
		{
			object last = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
			return last;
		}

		public void Clear() => items.Clear();

		public System.Array ToBuiltin(System.Type type)
		{
			System.Array result = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
			return result;
		}
	}
}
