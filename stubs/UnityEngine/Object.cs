// Stand-in for the Unity engine (not Unity itself): its object and component model, only the members the game calls.
// Awake runs when an object is made (after a scene is built, for a scene's objects), Start before its first Update,
// Destroy takes effect at the end of the frame, and a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => (!a || !b) ? (!a && !b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : (o == null && !this);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name;

		public static void Destroy(Object o) { if (o) Player.destroyQueue.Add(o); }

		/// Copies a placeholder with its components and their public field values, as Unity copies a prefab.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				Component n = copy.Add(c.GetType(), false);
				foreach (FieldInfo f in Player.Serialized(c.GetType()))
					f.SetValue(n, f.GetValue(c));
			}
			foreach (Component c in copy.components.ToList()) Player.Awake(c);
			return (original is GameObject ? copy : (Object)copy.GetComponent(original.GetType())) as T;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public Transform transform { get; }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = (Transform)Add(typeof(Transform), false);
			if (inScene) Player.objects.Add(this);
		}

		public void SetActive(bool value) => active = value;

		internal Component Add(Type type, bool awake)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			foreach (FieldInfo f in Player.Serialized(type).Where(f => f.FieldType == typeof(GUIStyle)))
				if (f.GetValue(c) == null) f.SetValue(c, new GUIStyle());
			components.Add(c);
			if (awake) Player.Awake(c);
			return c;
		}

		public Component AddComponent(Type type) => Add(type, Player.objects.Contains(this));
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
		public Component GetComponent(string type) => components.FirstOrDefault(c => c && c.GetType().Name == type);
		public T GetComponent<T>() where T : class => GetComponent(typeof(T)) as T;

		/// <summary>
		/// Matches only a whole name in this stub; Unity also takes a path of names joined by '/'.
		/// </summary>
		public static GameObject Find(string name) => Player.objects.FirstOrDefault(o => o && o.active && o.name == name);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so setting it sends no OnEnable or OnDisable, as Unity does.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		private Transform parentTransform;
		private readonly List<Transform> children = new List<Transform>();

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Transform parent
		{
			get => parentTransform;
			set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
		}

		internal IEnumerable<Transform> Children => children;

		/// <summary>
		/// Searches only the direct children by name; Unity's Transform.Find also follows a path
		/// joined by '/'.
		/// </summary>
		public Transform Find(string childName) => children.FirstOrDefault(c => c && c.gameObject.name == childName);
		public void Rotate(Vector3 euler) => rotation = rotation * Quaternion.Euler(euler);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
	}
}
