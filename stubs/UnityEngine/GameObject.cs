// Stand-in for UnityEngine (the Unity engine): GameObject and Component.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;      // a prefab loaded by Resources.Load: never in the scene
		internal string m_prefabPath; // Resources path of the prefab file it was loaded from

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			m_transform = new Transform();
			m_transform.m_go = this;
			m_components.Add(m_transform);
			if (!asset) EngineLoop.Register(this);
		}

		public Transform transform => m_transform;
		/// <summary>
		/// Any string is accepted here, while Unity throws for a tag that is not defined in the tag
		/// manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy
		{
			get
			{
				for (var t = m_transform; t != null; t = t.m_parent)
					if (!t.m_go.m_activeSelf || t.m_go.m_destroyed) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now && !m_isAsset) EngineLoop.ActiveChanged(this, now);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_go = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb && !m_isAsset) EngineLoop.Added(mb, activeInHierarchy);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (var c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<Component>();
			Collect(typeof(T), list);
			var arr = new T[list.Count];
			for (int i = 0; i < arr.Length; i++) arr[i] = (T)(object)list[i];
			return arr;
		}
		// the active objects of the subtree
		void Collect(Type type, List<Component> into)
		{
			if (!activeInHierarchy) return;
			foreach (var c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) into.Add(c);
			foreach (var child in m_transform.m_children.ToArray())
				child.m_go.Collect(type, into);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var go in EngineLoop.LiveObjects())
				{
					if (go.m_transform.m_parent != null || go.name != parts[0]) continue;
					var t = parts.Length > 1 ? go.m_transform.Find(parts[1]) : go.m_transform;
					if (t != null && t.m_go.activeInHierarchy) return t.m_go;
				}
				return null;
			}
			foreach (var go in EngineLoop.LiveObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_go;

		public GameObject gameObject => m_go;
		public Transform transform => m_go?.m_transform;
		public override string name { get => m_go != null ? m_go.name : base.name; set { if (m_go != null) m_go.name = value; else base.name = value; } }

		public T GetComponent<T>() => m_go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>();
	}
}
