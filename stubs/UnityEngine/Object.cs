// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. A destroyed object reads as null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string ownName = "";

		public virtual string name { get => ownName; set => ownName = value; }

		public static implicit operator bool(Object o) => !IsNull(o);
		static bool IsNull(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

		public static void Destroy(Object obj) => Engine.Destroy(obj, 0);
		public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		/// <summary>
		/// Unity applies this only to a root GameObject, or to a component on one, and for a child
		/// it warns and does nothing; this stub instead marks the child's topmost ancestor as kept.
		/// Any object that is neither a GameObject nor a Component is ignored.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { if (obj is Component c) obj = c.gameObject; if (obj is GameObject g) g.transform.root.gameObject.kept = true; }
		public static Object Instantiate(Object original) => Engine.Clone(original);
		public static Object[] FindObjectsOfType(Type type)
		{
			// Only components on active objects are searched, so asking for GameObject gives an
			// empty array in this stub, whereas Unity returns the active GameObjects.
			var found = Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToList();
			var result = (Object[])System.Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result[i] = found[i];
			return result;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true, prefab, kept;
		public int layer;
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			prefab = Engine.buildingPrefab;
			transform = new Transform();
			transform.Attach(this);
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf => selfActive;
		public bool activeInHierarchy => !destroyed && selfActive && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool was = activeInHierarchy;
			selfActive = value;
			if (!was && activeInHierarchy) Engine.Activate(this);
			else if (was && !activeInHierarchy) Engine.Deactivate(this);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.Attach(this);
			components.Add(c);
			Engine.FillDefaults(c, 0);
			if (activeInHierarchy) Engine.Activate(this);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

		public void SendMessage(string methodName) => Engine.Send(this, methodName, Engine.NoValue, SendMessageOptions.RequireReceiver, false);
		public void SendMessage(string methodName, object value) => Engine.Send(this, methodName, value, SendMessageOptions.RequireReceiver, false);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, value, options, false);
		public void BroadcastMessage(string methodName) => Engine.Send(this, methodName, Engine.NoValue, SendMessageOptions.RequireReceiver, true);
		public void BroadcastMessage(string methodName, object value) => Engine.Send(this, methodName, value, SendMessageOptions.RequireReceiver, true);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, value, options, true);

		/// <summary>The first active object of that name in the level.</summary>
		public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object
	{
		GameObject owner;
		internal void Attach(GameObject g) => owner = g;
		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public T GetComponent<T>() where T : Component => owner.GetComponent<T>();
		public void SendMessage(string methodName) => owner.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);
		public void BroadcastMessage(string methodName) => owner.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object value) => owner.BroadcastMessage(methodName, value);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => owner.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		public bool enabled
		{
			get => enabledField;
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy) Engine.SetLive(mb, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		[Obsolete("StartCoroutine_Auto has been deprecated. Use StartCoroutine instead")]
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 local, scale = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		public Transform parent
		{
			get => parentField;
			set
			{
				var (p, r, s) = (position, rotation, lossyScale);
				bool was = gameObject.activeInHierarchy;
				parentField?.children.Remove(this);
				parentField = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				var ps = value is null ? Vector3.one : value.lossyScale;
				scale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
				if (!was && gameObject.activeInHierarchy) Engine.Activate(gameObject);
				else if (was && !gameObject.activeInHierarchy) Engine.Deactivate(gameObject);
			}
		}
		public Transform root => parentField is null ? this : parentField.root;

		public Vector3 localPosition { get => local; set => local = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => scale; set => scale = value; }
		public Vector3 lossyScale => parentField is null ? scale : Vector3.Scale(parentField.lossyScale, scale);
		public Vector3 position
		{
			get => parentField is null ? local : parentField.TransformPoint(local);
			set => local = parentField is null ? value : parentField.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentField is null ? localRot : parentField.rotation * localRot;
			set => localRot = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value;
		}
		/// <summary>Degrees, each from 0 to 360.</summary>
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = Quaternion.Inverse(rotation) * (p - position);
			var s = lossyScale;
			return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		/// <summary>A zero direction keeps the rotation.</summary>
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 point)
		{
			var d = point - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d);
		}
		/// <summary>Moves along the transform's own axes.</summary>
		public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

		/// <summary>A direct child of that name.</summary>
		public Transform Find(string n) => children.FirstOrDefault(c => !c.destroyed && c.name == n);
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}
}
